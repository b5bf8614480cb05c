/*
 * Sends one request holding a <<Ref>> placeholder through SqlHelper to SQLite, MariaDB and ODBC.
 * Each time the placeholder is expected to be filled from the zone named Ref. That zone's sample
 * has surrounding spaces and an apostrophe, while the stored customer code is the trimmed value
 * with its apostrophe. A match therefore needs the sample trimmed and its quote kept intact inside
 * the SQL string literal. The MariaDB and ODBC tests build their database and users with the mysql
 * client first.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using PeldaRa.Input;
using Xunit;

namespace PeldaRa.Tests
{
    /// <summary>
    /// ERP requests with &lt;&lt;Index&gt;&gt; placeholders filled from the model zones. MariaDB runs on
    /// localhost (started by .ci/run); the test makes its database gescom_erp and user gescom (no
    /// password) through the mysql client as root.
    /// </summary>
    public class SqlHelperTests
    {
        /// <summary>
        /// The placeholder sits inside single quotes, so the filled value must not end the SQL
        /// literal early.
        /// </summary>
        private const string Request = "SELECT name FROM customer WHERE code = '<<Ref>>'";

        /// <summary>
        /// Only the zone whose Value is Ref matches the placeholder. The other zone's sample is
        /// itself a stored code, so picking it would return the wrong customer name.
        /// </summary>
        private static List<ZoneIndex> Zones()
        {
            return new List<ZoneIndex>
            {
                new ZoneIndex { Value = "Other", Sample = "C-2" },
                new ZoneIndex { Value = "Ref", Sample = " O'NEIL " }
            };
        }

        private static void MariaDb(string sql)
        {
            // The SQL is wrapped in double quotes on the mysql command line, so it must not
            // contain double quotes itself.
            var process = System.Diagnostics.Process.Start(new ProcessStartInfo("mysql", "-e \"" + sql + "\"") { UseShellExecute = false, RedirectStandardError = true });
            // Standard error is read to the end before WaitForExit, so a full error pipe cannot
            // block the child process.
            string error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            // A non-zero exit code fails the test with the client's error text as the message.
            Assert.True(process.ExitCode == 0, error);
        }

        private static void CreateMariaDbCustomers()
        {
            MariaDb("CREATE DATABASE IF NOT EXISTS gescom_erp; " +
                    "CREATE USER IF NOT EXISTS 'gescom'@'localhost' IDENTIFIED BY ''; CREATE USER IF NOT EXISTS 'gescom'@'127.0.0.1' IDENTIFIED BY ''; " +
                    "GRANT SELECT ON gescom_erp.* TO 'gescom'@'localhost'; GRANT SELECT ON gescom_erp.* TO 'gescom'@'127.0.0.1'; " +
                    "CREATE USER IF NOT EXISTS 'gescom_pw'@'localhost' IDENTIFIED BY 'Pw-1'; GRANT SELECT ON gescom_erp.* TO 'gescom_pw'@'localhost'; " +
                    "CREATE TABLE IF NOT EXISTS gescom_erp.customer (code VARCHAR(20), name VARCHAR(50)); DELETE FROM gescom_erp.customer; " +
                    "INSERT INTO gescom_erp.customer VALUES ('O''NEIL', 'Tom O Neil'), ('C-2', 'Other');");
        }

        [Fact]
        public void SqliteRequestGetsItsPlaceholderFromTheZones()
        {
            // A fresh database file is used, and the connection is disposed before SqlHelper opens
            // its own.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
            using (var connection = new SQLiteConnection("Data Source=" + file))
            {
                connection.Open();
                new SQLiteCommand("CREATE TABLE customer (code TEXT, name TEXT); INSERT INTO customer VALUES ('O''NEIL', 'Tom O Neil'), ('C-2', 'Other');", connection).ExecuteNonQuery();
            }
            // For SQLite, the file path is given as Server.
            var config = new DataBaseConfiguration { DataBaseType = DataBaseType.SQLite, Server = file };

            Assert.True(SqlHelper.TestConnection(config));
            Assert.Equal("Tom O Neil", SqlHelper.ExecuteRequest(config, Request, Zones(), DataBaseType.SQLite));
        }

        [Fact]
        public void MariaDbRequestGetsItsPlaceholderFromTheZones()
        {
            CreateMariaDbCustomers();
            var config = new DataBaseConfiguration { DataBaseType = DataBaseType.MYSQL, Server = "localhost", DataBase = "gescom_erp", UserName = "gescom" };

            Assert.Equal("Tom O Neil", SqlHelper.ExecuteRequest(config, Request, Zones(), DataBaseType.MYSQL));
            // A request on a table that does not exist is expected to give null rather than throw.
            Assert.Null(SqlHelper.ExecuteRequest(config, "SELECT name FROM missing_table", Zones(), DataBaseType.MYSQL));
        }

        [Fact]
        public void OdbcRequestGoesThroughTheDataSource()
        {
            CreateMariaDbCustomers();
            string odbcIni = Path.Combine(Path.GetTempPath(), "gescom-odbc.ini");
            // Defines a data source named GescomErp that uses the MariaDB Unicode driver against
            // the gescom_erp database.
            File.WriteAllText(odbcIni, "[GescomErp]\nDriver=MariaDB Unicode\nServer=localhost\nDatabase=gescom_erp\n");
            // ODBCINI points the ODBC driver manager at that file as its list of data sources.
            Environment.SetEnvironmentVariable("ODBCINI", odbcIni);
            // For ODBC, DataBase holds the data-source name rather than a database name.
            var config = new DataBaseConfiguration { DataBaseType = DataBaseType.ODBC, DataBase = "GescomErp", UserName = "gescom" };

            Assert.True(SqlHelper.TestConnection(config));
            Assert.Equal("Tom O Neil", SqlHelper.ExecuteRequest(config, Request, Zones(), DataBaseType.ODBC));

            // TestConnection and TestRequest take the password as typed, not encrypted
            var typed = new DataBaseConfiguration { DataBaseType = DataBaseType.ODBC, DataBase = "GescomErp", UserName = "gescom_pw", PassWord = "Pw-1" };
            Assert.True(SqlHelper.TestConnection(typed));
            Assert.True(SqlHelper.TestRequest(typed, "SELECT name FROM customer", DataBaseType.ODBC));
        }
    }
}
