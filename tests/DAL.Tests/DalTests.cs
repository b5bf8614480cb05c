/*
 * Each test starts from Clean(), then goes down one of three paths: an ERP import through
 * PopulateErpTable (from a temporary SQLite file, from MariaDB, or from a failing query);
 * coherence rows changed directly through DataBaseHelper; or CoherenceVerifier judging a payslip
 * model against those rows. The tests share the SQLite database, the CSV files and the matching
 * file, so the assembly turns off parallel runs and each test must clean first.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GESCOMBLL;
using GESCOMDAL;
using PeldaRa;
using PeldaRa.Configuration;
using PeldaRa.Input;
using Xunit;
using static PeldaRa.GESCOMEnum;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DAL.Tests
{
    /// <summary>
    /// ERP staff import and consistency data in the local SQLite database (ErpManager.db, created
    /// from the shipped schema). MariaDB runs on localhost (started by .ci/run); the test makes its
    /// database gescomdal_erp and user gescomdal (no password) through the mysql client as root.
    /// </summary>
    public class DalTests
    {
        /// <summary>
        /// After a successful import no file is left at this path in the historic folder, and the
        /// backup file holds its rows.
        /// </summary>
        private const string CsvFile = "ErpData.csv";

        /// <summary>Empty ERP and consistency tables and a new helper.</summary>
        private static DataBaseHelper Clean()
        {
            // Runs before the connection is opened, so that the DELETE below has the database it
            // provides to work on.
            GESCOMUtility.CreateHistoricDatabase();
            using (var connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
            {
                connection.Open();
                // Both tables are emptied because every test uses the same database file and
                // several assert with Single(), which fails on rows left by another test.
                new SQLiteCommand("DELETE FROM T_ERP_DATA; DELETE FROM T_CONSISTENCY_DATA;", connection).ExecuteNonQuery();
            }
            // Import tests check that the backup exists or what it holds, so one left by an
            // earlier run must not count.
            if (File.Exists(GESCOMConst.ERP_CSV_DATA_FILE_BACKUP))
                File.Delete(GESCOMConst.ERP_CSV_DATA_FILE_BACKUP);
            return new DataBaseHelper();
        }

        private static void MariaDb(string sql)
        {
            // The SQL goes inside double quotes on the command line, so it may hold only single
            // quotes. The error stream is read to its end before WaitForExit, so a full pipe
            // cannot block the process.
            var process = Process.Start(new ProcessStartInfo("mysql", "-e \"" + sql + "\"") { UseShellExecute = false, RedirectStandardError = true });
            string error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            // A non-zero exit fails the test with the text mysql wrote to its error stream.
            Assert.True(process.ExitCode == 0, error);
        }

        [Fact]
        public void ImportFromSqliteFillsErpDataAndKeepsTheCsvAsBackup()
        {
            DataBaseHelper helper = Clean();
            // A new file name for each run; SQLite creates the file when the connection opens.
            string erp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
            using (var connection = new SQLiteConnection("Data Source=" + erp))
            {
                connection.Open();
                // M001 has an employer, a hiring date and no quit date; M002 has a NULL employer
                // and a quit date. Their consents are Oui and Non.
                new SQLiteCommand("CREATE TABLE staff (employer TEXT, number TEXT, name TEXT, hired DATETIME, quit DATETIME, paid DATETIME, mail TEXT, accept TEXT); " +
                                  "INSERT INTO staff VALUES ('ACME', 'M001', 'Jean Dupont', '2020-01-06 00:00:00', NULL, '2024-02-29 00:00:00', 'jd@acme.test', 'Oui'), " +
                                  "(NULL, 'M002', 'Marie Curie', '2021-03-01 00:00:00', '2023-12-31 00:00:00', '2023-12-29 00:00:00', 'mc@acme.test', 'Non');", connection).ExecuteNonQuery();
            }
            // For SQLite the Server field holds the database file path. The MariaDB test selects
            // five columns without the three dates, and that import also succeeds.
            var config = new ErpDataConfiguration(new DataBaseConfiguration { DataBaseType = DataBaseType.SQLite, Server = erp },
                "SELECT employer, number, name, hired, quit, paid, mail, accept FROM staff");
            string csv = Path.Combine(GESCOMConst.HISTORIC_FOLDER, CsvFile);

            Assert.True(helper.PopulateErpTable(csv, config, out string error));
            Assert.Equal(string.Empty, error);
            // A successful import turns double verification on; the failing-request test shows it
            // stays off otherwise.
            Assert.True(helper.IsDoubleVerificationEnabled());
            Assert.Equal("Oui", helper.GetErpAcceptation("M001", "Jean Dupont", "ACME"));
            // a row without employer matches any employer
            Assert.True(helper.IsEmployeeExistErp("M002", "Marie Curie", "ACME"));
            // M001 exists, but only with Jean Dupont, so the number and the name must match
            // together.
            Assert.False(helper.IsEmployeeExistErp("M001", "Marie Curie", "ACME"));
            Assert.False(File.Exists(csv));
            // The NULL employer of M002 does not affect this check, which only looks for the
            // number and name side by side, separated by semicolons.
            Assert.Contains("M002;Marie Curie;", File.ReadAllText(GESCOMConst.ERP_CSV_DATA_FILE_BACKUP));
            // a date the ERP leaves empty stays empty
            using (var connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
            {
                connection.Open();
                // SQLite returns COUNT(*) as a long, so the expected value must be 1L; a boxed int
                // 1 would not equal it. This matches M001, which was hired and has not quit.
                Assert.Equal(1L, new SQLiteCommand("SELECT COUNT(*) FROM T_ERP_DATA WHERE SerialNumber = 'M001' AND StartDate IS NOT NULL AND EndDate IS NULL", connection).ExecuteScalar());
            }
        }

        [Fact]
        public void ImportFromMariaDbReplacesThePreviousErpData()
        {
            DataBaseHelper helper = Clean();
            // This row is gone after the import, so an import replaces the ERP table rather than
            // adding to it.
            helper.InsertErpData(new T_ERP_DATA { SerialNumber = "OLD", NameSurname = "Old Row" });
            MariaDb("CREATE DATABASE IF NOT EXISTS gescomdal_erp; " +
                    "CREATE USER IF NOT EXISTS 'gescomdal'@'localhost' IDENTIFIED BY ''; CREATE USER IF NOT EXISTS 'gescomdal'@'127.0.0.1' IDENTIFIED BY ''; " +
                    "GRANT SELECT ON gescomdal_erp.* TO 'gescomdal'@'localhost'; GRANT SELECT ON gescomdal_erp.* TO 'gescomdal'@'127.0.0.1'; " +
                    "CREATE TABLE IF NOT EXISTS gescomdal_erp.staff (employer VARCHAR(40), number VARCHAR(10), name VARCHAR(60), mail VARCHAR(60), accept VARCHAR(5)); " +
                    "DELETE FROM gescomdal_erp.staff; INSERT INTO gescomdal_erp.staff VALUES ('ACME', 'M100', 'Paul Martin', 'pm@acme.test', 'Oui');");
            // No password is given, matching the empty password of the account made above.
            var config = new ErpDataConfiguration(new DataBaseConfiguration { DataBaseType = DataBaseType.MYSQL, Server = "localhost", DataBase = "gescomdal_erp", UserName = "gescomdal" },
                "SELECT employer, number, name, mail, accept FROM staff");

            Assert.True(helper.PopulateErpTable(Path.Combine(GESCOMConst.HISTORIC_FOLDER, CsvFile), config, out string error));
            Assert.True(helper.IsEmployeeExistErp("M100", "Paul Martin", "ACME"));
            // The old row had no employer, so it is looked up with a null employer.
            Assert.False(helper.IsEmployeeExistErp("OLD", "Old Row", null));
            Assert.True(File.Exists(GESCOMConst.ERP_CSV_DATA_FILE_BACKUP));
        }

        [Fact]
        public void FailingRequestIsReportedAndLeavesNoErpData()
        {
            DataBaseHelper helper = Clean();
            // A new temporary file with no tables, so the query fails on missing_table.
            var config = new ErpDataConfiguration(new DataBaseConfiguration { DataBaseType = DataBaseType.SQLite, Server = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db") },
                "SELECT * FROM missing_table");

            Assert.False(helper.PopulateErpTable(Path.Combine(GESCOMConst.HISTORIC_FOLDER, CsvFile), config, out string error));
            // The error is the translated RequestError text, not the database's own message.
            Assert.Equal(OPI.I18n._("GESCOMUIL.Controls.Indexation.SqlRequestConfiguration.RequestError"), error);
            Assert.False(helper.IsDoubleVerificationEnabled());
        }

        [Fact]
        public void UpdateCoherencePrefersTheEmployerRowAndMovesTheDateOnlyWhenConsentChanges()
        {
            DataBaseHelper helper = Clean();
            // M7 gets two rows: one without an employer and one for ACME, both with consent Non.
            helper.InsertCoherence("M7", null, "Ann Lee", "Non", false);
            helper.InsertCoherence("M7", "ACME", "Ann Lee", "Non", true);
            // The test keeps this instance and reads its ValidationDate after each UpdateCoherence
            // without fetching it again, so it relies on the update changing this same object.
            T_CONSISTENCY_DATA acme = helper.GetCoherences().Single(c => c.Employer == "ACME");
            DateTime? validated = acme.ValidationDate;

            // The consent stays Non, so the date must not move; the Oui update just after must
            // move it.
            helper.UpdateCoherence("M7", "ACME", "Ann Lee", "Non");
            Assert.Equal(validated, acme.ValidationDate);
            helper.UpdateCoherence("M7", "ACME", "Ann Lee", "Oui");
            Assert.NotEqual(validated, acme.ValidationDate);
            // Only the ACME row changed; the row without an employer still says Non.
            Assert.Equal("Non", helper.GetCoherences().Single(c => c.Employer == null).ElectronicAccept);

            // another employer claims the row without employer; an unknown number is inserted as validated
            helper.UpdateCoherence("M7", "BETA", "Ann Lee", "Oui");
            helper.UpdateCoherence("M8", "ACME", "Bob Ray", "Oui");
            // M7 now has exactly ACME and BETA, so no row without an employer is left.
            Assert.Equal(new[] { "ACME", "BETA" }, helper.GetCoherences().Where(c => c.SerialNumber == "M7").Select(c => c.Employer).OrderBy(e => e));
            Assert.True(helper.GetCoherences().Single(c => c.SerialNumber == "M8").InitialValidation);
        }

        /// <summary>Model "Bulletin" whose zones Matricule, Nom and Employeur hold the given values.</summary>
        private static ZoneModel Payslip(string serialNumber, string name)
        {
            // Saved to the shared matching file, so each call overwrites the mapping from zone
            // names to column names.
            var matching = new MatchingModels();
            matching.MatchModels.Add(new MatchingModel("Bulletin", new List<MatchIndex> { new MatchIndex("Matricule", "SerialNumber"), new MatchIndex("Nom", "NameSurname"), new MatchIndex("Employeur", "Employer") }));
            matching.Save(GESCOMConst.MODELS_MATCHING_INDEX_FILE);
            // The employer zone always holds ACME, whatever the number and name.
            return new ZoneModel
            {
                Name = "Bulletin",
                Zones = new List<ZoneIndex> { new ZoneIndex { Value = "Matricule", Sample = serialNumber }, new ZoneIndex { Value = "Nom", Sample = name }, new ZoneIndex { Value = "Employeur", Sample = "ACME" } }
            };
        }

        [Fact]
        public void VerifyChecksTheNameOfAKnownSerialNumber()
        {
            DataBaseHelper helper = Clean();
            helper.InsertCoherence("M1", "ACME", "Jean Dupont", "Oui", true);

            // Verify returns true with None when the name matches the stored row. It returns false
            // with CheckIndex when the number is known under another name. It returns null for a
            // number seen for the first time.
            Assert.True(new CoherenceVerifier().Verify(Payslip("M1", "Jean Dupont"), "f1", "f1.pdf", out ErrorMessage error, true));
            Assert.Equal(ErrorMessage.None, error);
            Assert.False(new CoherenceVerifier().Verify(Payslip("M1", "Paul Martin"), "f2", "f2.pdf", out error, true));
            Assert.Equal(ErrorMessage.CheckIndex, error);
            // a serial number met for the first time is not decided, and recorded as not validated yet
            Assert.Null(new CoherenceVerifier().Verify(Payslip("M2", "Paul Martin"), "f3", "f3.pdf", out error, true));
            Assert.False(new DataBaseHelper().GetCoherences().Single(c => c.SerialNumber == "M2").InitialValidation);
        }

        [Fact]
        public void VerifyUsesTheErpDataOnceImported()
        {
            DataBaseHelper helper = Clean();
            // With ERP data present and a last argument of false, an unknown number (M6) is
            // refused outright, unlike M2 in the previous test, which stayed undecided.
            helper.InsertErpData(new T_ERP_DATA { Employer = "ACME", SerialNumber = "M5", NameSurname = "Ann Lee", ElectronicAccept = "Oui" });

            Assert.False(new CoherenceVerifier().Verify(Payslip("M6", "Bob Ray"), "f4", "f4.pdf", out ErrorMessage error, false));
            Assert.True(new CoherenceVerifier().Verify(Payslip("M5", "Ann Lee"), "f5", "f5.pdf", out error, false));
            // validated by a person: recorded with the consent of the ERP
            T_CONSISTENCY_DATA recorded = new DataBaseHelper().GetCoherences().Single();
            Assert.Equal(new[] { "M5", "Oui" }, new[] { recorded.SerialNumber, recorded.ElectronicAccept });
            // Only one coherence row exists afterwards, so the refused M6 was not recorded.
            Assert.True(recorded.InitialValidation);
        }

        [Fact]
        public void GetIndexesIsNullWhenTheSageDatabaseCannotBeRead()
        {
            // No SQL Server runs here: the lookup of any reference fails, which 009 reports as SqlError.
            GescomConfiguration.Instance.DataBaseConnexion.ConnectionString = "Server=127.0.0.1,1;Database=SAGE;User Id=sa;Password=x;Connect Timeout=2";
            // Port 1 and a two-second timeout make the connection fail fast. The failure gives
            // null rather than an exception. The connection string stays set on the singleton
            // configuration for the rest of the process.
            Assert.Null(new DocumentDetailsBo().GetIndexes("FA99999"));
        }
    }
}
