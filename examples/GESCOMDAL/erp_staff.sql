-- ERP staff table read by the GESCOMDAL example (run as root: mysql < erp_staff.sql).
CREATE DATABASE IF NOT EXISTS gescom_example;
CREATE USER IF NOT EXISTS 'gescom_example'@'localhost' IDENTIFIED BY '';
CREATE USER IF NOT EXISTS 'gescom_example'@'127.0.0.1' IDENTIFIED BY '';
GRANT SELECT ON gescom_example.* TO 'gescom_example'@'localhost';
GRANT SELECT ON gescom_example.* TO 'gescom_example'@'127.0.0.1';
CREATE TABLE IF NOT EXISTS gescom_example.staff (employer VARCHAR(40), number VARCHAR(10), name VARCHAR(60), mail VARCHAR(60), accept VARCHAR(5));
DELETE FROM gescom_example.staff;
INSERT INTO gescom_example.staff VALUES
  ('ACME', 'M001', 'Jean Dupont', 'jean.dupont@acme.test', 'Oui'),
  ('ACME', 'M002', 'Marie Curie', 'marie.curie@acme.test', 'Non'),
  (NULL, 'M003', 'Paul Martin', 'paul.martin@acme.test', 'Oui');
