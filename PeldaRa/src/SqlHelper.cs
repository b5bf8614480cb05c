/*
 * Static helpers for four database kinds: MySQL, SQL Server through OLE DB, SQLite and ODBC, each
 * handled in its own switch branch with the matching ADO.NET classes. Two builders produce
 * connection strings with the same layouts. GetConnectionString decrypts the stored password and
 * feeds ExecuteRequest, while CreateConnectionString uses the password as given and feeds
 * TestConnection and TestRequest. ExecuteRequest opens a connection for each call, can first
 * replace <<name>> placeholders with escaped sample values from the zones, and returns the first
 * column of the first row as text. Each public method catches and logs exceptions, returning
 * false, null or an empty string instead.
 */
using PeldaRa.Configuration;
using PeldaRa.Input;
using MySql.Data.MySqlClient;
using OPI;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SQLite;
using System.Linq;
using System.Text.RegularExpressions;

namespace PeldaRa
{
    /// <summary>
    /// Holds no state. Each call opens its own connection inside using blocks, so the connection is
    /// closed and disposed before the method returns, even on error.
    /// </summary>
    public class SqlHelper
    {
        /// <summary>
        /// Test connexion à la base non chiffrée
        /// </summary>
        /// <param name="connectionString">chaine à tester</param>
        public static bool TestConnection(string connectionString, DataBaseType dataBaseType)
        {
            try
            {
                switch (dataBaseType)
                {
                    case DataBaseType.MYSQL:
                        // The only test is whether Open succeeds with the string exactly as passed
                        // in. A bad host, bad login or malformed string throws and ends in the
                        // catch, which returns false.
                        using (MySqlConnection connection = new MySqlConnection(connectionString))
                        {
                            connection.Open();
                        }
                        return true;
                    case DataBaseType.SQLSERVER:
                        using (OleDbConnection connection = new OleDbConnection(connectionString))
                        {
                            connection.Open();
                        }
                        return true;
                    case DataBaseType.SQLite:
                        using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                        {
                            connection.Open();
                        }
                        return true;
                    case DataBaseType.ODBC:
                        using (OdbcConnection connection = new OdbcConnection(connectionString))
                        {
                            connection.Open();
                        }
                        return true;
                    // A type outside the four handled ones counts as a failure, and no connection
                    // is attempted.
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and mapped to false, whether it comes from Open or from
                // creating the connection object with a malformed string.
                LogFileManager.Error("Une erreur est survenue lors du test de la connection", typeof(SqlHelper), ex);
                return false;
            }
        }

        /// <summary>
        /// Test connexion à la base non chiffrée
        /// </summary>
        /// <param name="dataBaseConfiguration">configuration à tester</param>
        public static bool TestConnection(DataBaseConfiguration dataBaseConfiguration)
        {
            try
            {
                // Built by CreateConnectionString, so the configuration's password is used exactly
                // as stored, with no decryption.
                string connectionString = CreateConnectionString(dataBaseConfiguration);

                // The driver follows the configuration's own DataBaseType, the same value that
                // chose the connection string layout.
                switch (dataBaseConfiguration.DataBaseType)
                {
                    case DataBaseType.MYSQL:
                        using (MySqlConnection connection = new MySqlConnection(connectionString))
                        {
                            connection.Open();
                        }
                        return true;
                    case DataBaseType.SQLSERVER:
                        using (OleDbConnection connection = new OleDbConnection(connectionString))
                        {
                            connection.Open();
                        }
                        return true;
                    case DataBaseType.SQLite:
                        using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                        {
                            connection.Open();
                        }
                        return true;
                    case DataBaseType.ODBC:
                        using (OdbcConnection connection = new OdbcConnection(connectionString))
                        {
                            connection.Open();
                        }
                        return true;
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors du test de la connection", typeof(SqlHelper), ex);
                return false;
            }
        }

        /// <summary>
        /// Crée la string de connection à la base avec déchiffrement du password
        /// </summary>
        public static string GetConnectionString(DataBaseConfiguration dataBase)
        {
            // Returned as an empty string when the type matches no case or when any step below
            // throws.
            string connectionString = string.Empty;
            try
            {
                // Decrypted before the switch, so if this call throws, the result is empty even
                // for SQLite or integrated SQL Server, which do not use the password.
                string password = GESCOMUtility.Decryption(dataBase.PassWord, GESCOMConst.Key);
                switch (dataBase.DataBaseType)
                {
                    case DataBaseType.MYSQL:
                        // Example: Server "srv", DataBase "sales", UserName "app" and decrypted
                        // password "pw" give "server=srv;database=sales;uid=app;pwd=pw;".
                        connectionString = string.Format("server={0};database={1};uid={2};pwd={3};", dataBase.Server, dataBase.DataBase, dataBase.UserName, password);
                        break;
                    case DataBaseType.SQLSERVER:
                        // A null or empty user name selects Windows integrated security (SSPI) and
                        // leaves the password out. Otherwise a SQL login with user name and
                        // password is used.
                        if (!string.IsNullOrEmpty(dataBase.UserName))
                            connectionString = string.Format("Provider=SQLOLEDB.1;Data Source={0};Initial Catalog={1};User Id={2};Password={3};", dataBase.Server, dataBase.DataBase, dataBase.UserName, password);
                        else
                            connectionString = string.Format("Provider=SQLOLEDB.1;Data Source={0};Initial Catalog={1};Integrated Security=SSPI;", dataBase.Server, dataBase.DataBase);
                        break;
                    case DataBaseType.SQLite:
                        // For SQLite the Server field is the data source, the database file.
                        // UserName, password and DataBase are not used.
                        connectionString = string.Format("Data Source={0};Version=3;", dataBase.Server);
                        break;
                    case DataBaseType.ODBC:
                        // For ODBC the DataBase field names the DSN, and Server is not used.
                        connectionString = "Dsn=" + dataBase.DataBase + ";Uid=" + dataBase.UserName + ";Pwd=" + GESCOMUtility.Decryption(dataBase.PassWord, GESCOMConst.Key) + ";";
                        break;
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors de la creation de la chaine de connection", typeof(SqlHelper), ex);
            }
            // Callers get an empty string on failure rather than an exception, so a failed build
            // shows up only when a caller tries to use that string.
            return connectionString;
        }

        /// <summary>
        /// Crée la string de connection à la base sans chiffrement du password
        /// </summary>
        public static string CreateConnectionString(DataBaseConfiguration dataBase)
        {
            // Same layouts as GetConnectionString, except that PassWord is inserted verbatim. A
            // type with no case, or an exception, leaves the result empty.
            string connectionString = string.Empty;
            try
            {
                switch (dataBase.DataBaseType)
                {
                    case DataBaseType.MYSQL:
                        connectionString = string.Format("server={0};database={1};uid={2};pwd={3};", dataBase.Server, dataBase.DataBase, dataBase.UserName, dataBase.PassWord);
                        break;
                    case DataBaseType.SQLSERVER:
                        if (!string.IsNullOrEmpty(dataBase.UserName))
                            connectionString = string.Format("Provider=SQLOLEDB.1;Data Source={0};Initial Catalog={1};User Id={2};Password={3};", dataBase.Server, dataBase.DataBase, dataBase.UserName, dataBase.PassWord);
                        else
                            connectionString = string.Format("Provider=SQLOLEDB.1;Data Source={0};Initial Catalog={1};Integrated Security=SSPI;", dataBase.Server, dataBase.DataBase);
                        break;
                    case DataBaseType.SQLite:
                        connectionString = string.Format("Data Source={0};Version=3;", dataBase.Server);
                        break;
                    case DataBaseType.ODBC:
                        // Uid and Pwd are appended even when empty, so DSN "Stock" with no
                        // credentials gives "Dsn=Stock;Uid=;Pwd=;".
                        connectionString = "Dsn=" + dataBase.DataBase + ";Uid=" + dataBase.UserName + ";Pwd=" + dataBase.PassWord + ";";
                        break;
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors de la creation de la chaine de connection", typeof(SqlHelper), ex);
            }
            return connectionString;
        }

        /// <summary>
        /// Execute la requete sur la base en lui passant les zones de champ pour la visualisation
        /// </summary>
        public static string ExecuteRequest(DataBaseConfiguration dataBase, string request, List<ZoneIndex> modelZones, DataBaseType dataBaseType)
        {
            try
            {
                // Uses GetConnectionString, so dataBase.PassWord must hold the stored, encrypted
                // form here.
                var connectionString = GetConnectionString(dataBase);
                // Placeholders are written <<name>> in the request text. Each name found is
                // replaced by a value from the zones before the query runs.
                List<string> extractString = ExtractString(request);
                var reqStr = request;
                // Runs once per placeholder occurrence, in request order. If none are found, the
                // request is used unchanged.
                foreach (var index in extractString)
                {
                    // Takes the Sample of the first zone whose TypeZone is Index and whose Value
                    // equals the placeholder name. With no such zone the value is null, and
                    // EscapeLiteral turns it into an empty string.
                    var value = modelZones.Where(zone => zone.TypeZone == TypeZone.Index).Where(cust => cust.Value == index).Select(cust => cust.Sample).FirstOrDefault();
                    // Example: "SELECT label FROM item WHERE ref='<<Ref>>'" with an Index zone
                    // whose Value is "Ref" and Sample is " O'Neil " becomes "...ref='O''Neil'".
                    // Replace handles every occurrence, so a name listed twice finds nothing left
                    // on its second pass.
                    reqStr = reqStr.Replace("<<" + index + ">>", EscapeLiteral(value, dataBaseType));
                }

                // The logged query already contains the substituted sample values.
                LogFileManager.Info("Query = " + reqStr, typeof(SqlHelper), null);

                // Stays empty when the query returns no row or the type matches no case. A DBNull
                // first column also yields an empty string.
                var result = string.Empty;
                // The driver follows the dataBaseType argument, while the connection string layout
                // follows dataBase.DataBaseType, so callers must pass matching values.
                switch (dataBaseType)
                {
                    case DataBaseType.MYSQL:
                        using (MySqlConnection connection = new MySqlConnection(connectionString))
                        {
                            connection.Open();
                            // The command runs the fully substituted text, with the values
                            // embedded as literals rather than passed as parameters.
                            using (MySqlCommand command = new MySqlCommand(reqStr, connection))
                            {
                                // The timeout comes from the shared configuration; ADO.NET command
                                // timeouts are in seconds.
                                command.CommandTimeout = GescomConfiguration.Instance.DatabaseQueryTimeout;
                                LogFileManager.Info("MySqlCommand timeout = " + command.CommandTimeout, typeof(SqlHelper), null);

                                // A database error throws here, and the method then returns null
                                // through the catch.
                                MySqlDataReader reader = command.ExecuteReader();
                                // The break stops after the first row, so only column 0 of row 0
                                // is appended; later rows and columns are ignored.
                                while (reader.Read())
                                {
                                    result += reader[0].ToString();
                                    break;
                                }
                                reader.Close();
                            }
                        }
                        break;
                    case DataBaseType.SQLSERVER:
                        // SQL Server is reached through OLE DB, which matches the
                        // Provider=SQLOLEDB.1 strings built above.
                        using (OleDbConnection connection = new OleDbConnection(connectionString))
                        {
                            connection.Open();
                            using (OleDbCommand command = new OleDbCommand(reqStr, connection))
                            {
                                command.CommandTimeout = GescomConfiguration.Instance.DatabaseQueryTimeout;
                                LogFileManager.Info("OleDbCommand timeout = " + command.CommandTimeout, typeof(SqlHelper), null);

                                OleDbDataReader reader = command.ExecuteReader();
                                while (reader.Read())
                                {
                                    result += reader[0].ToString();
                                    break;
                                }
                                reader.Close();
                            }
                        }
                        break;
                    case DataBaseType.SQLite:
                        using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                        {
                            connection.Open();
                            using (SQLiteCommand command = new SQLiteCommand(reqStr, connection))
                            {
                                command.CommandTimeout = GescomConfiguration.Instance.DatabaseQueryTimeout;
                                LogFileManager.Info("SQLiteCommand timeout = " + command.CommandTimeout, typeof(SqlHelper), null);

                                SQLiteDataReader reader = command.ExecuteReader();
                                while (reader.Read())
                                {
                                    result += reader[0].ToString();
                                    break;
                                }
                                reader.Close();
                            }
                        }
                        break;
                    case DataBaseType.ODBC:
                        using (OdbcConnection connection = new OdbcConnection(connectionString))
                        {
                            connection.Open();
                            using (OdbcCommand command = new OdbcCommand(reqStr, connection))
                            {
                                command.CommandTimeout = GescomConfiguration.Instance.DatabaseQueryTimeout;
                                LogFileManager.Info("OdbcCommand timeout = " + command.CommandTimeout, typeof(SqlHelper), null);

                                OdbcDataReader reader = command.ExecuteReader();
                                while (reader.Read())
                                {
                                    result += reader[0].ToString();
                                    break;
                                }
                                reader.Close();
                            }
                        }
                        break;
                }

                return result;
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors de l'execution de la requete", typeof(SqlHelper), ex);
                // Null, unlike the empty string returned for no rows, tells callers that the
                // connection or query failed; the details are only in the log.
                return null;
            }
        }

        /// <summary>
        /// Execute la requete sur la base
        /// </summary>
        public static string ExecuteRequest(DataBaseConfiguration dataBase, string request, DataBaseType dataBaseType)
        {
            try
            {
                // Unlike the overload above, the request is sent exactly as given, with no
                // placeholder substitution or escaping.
                var connectionString = GetConnectionString(dataBase);

                LogFileManager.Info("Query = " + request, typeof(SqlHelper), null);

                var result = string.Empty;
                // As above, the driver comes from the argument and must agree with
                // dataBase.DataBaseType.
                switch (dataBaseType)
                {
                    case DataBaseType.MYSQL:
                        using (MySqlConnection connection = new MySqlConnection(connectionString))
                        {
                            connection.Open();
                            using (MySqlCommand command = new MySqlCommand(request, connection))
                            {
                                command.CommandTimeout = GescomConfiguration.Instance.DatabaseQueryTimeout;
                                LogFileManager.Info("MySqlCommand timeout = " + command.CommandTimeout, typeof(SqlHelper), null);

                                MySqlDataReader reader = command.ExecuteReader();
                                // A single Read takes column 0 of the first row, if there is one,
                                // which gives the same result as the loop-and-break form above.
                                if (reader.Read())
                                {
                                    result += reader[0].ToString();
                                }
                                reader.Close();
                            }
                        }
                        break;
                    case DataBaseType.SQLSERVER:
                        using (OleDbConnection connection = new OleDbConnection(connectionString))
                        {
                            connection.Open();
                            using (OleDbCommand command = new OleDbCommand(request, connection))
                            {
                                command.CommandTimeout = GescomConfiguration.Instance.DatabaseQueryTimeout;
                                LogFileManager.Info("OleDbCommand timeout = " + command.CommandTimeout, typeof(SqlHelper), null);

                                OleDbDataReader reader = command.ExecuteReader();
                                if (reader.Read())
                                {
                                    result += reader[0].ToString();
                                }
                                reader.Close();
                            }
                        }
                        break;
                    case DataBaseType.SQLite:
                        using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                        {
                            connection.Open();
                            using (SQLiteCommand command = new SQLiteCommand(request, connection))
                            {
                                command.CommandTimeout = GescomConfiguration.Instance.DatabaseQueryTimeout;
                                LogFileManager.Info("SQLiteCommand timeout = " + command.CommandTimeout, typeof(SqlHelper), null);

                                SQLiteDataReader reader = command.ExecuteReader();
                                if (reader.Read())
                                {
                                    result += reader[0].ToString();
                                }
                                reader.Close();
                            }
                        }
                        break;
                    case DataBaseType.ODBC:
                        using (OdbcConnection connection = new OdbcConnection(connectionString))
                        {
                            connection.Open();
                            using (OdbcCommand command = new OdbcCommand(request, connection))
                            {
                                command.CommandTimeout = GescomConfiguration.Instance.DatabaseQueryTimeout;
                                LogFileManager.Info("OdbcCommand timeout = " + command.CommandTimeout, typeof(SqlHelper), null);

                                OdbcDataReader reader = command.ExecuteReader();
                                if (reader.Read())
                                {
                                    result += reader[0].ToString();
                                }
                                reader.Close();
                            }
                        }
                        break;
                }

                return result;
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors de l'execution de la requete", typeof(SqlHelper), ex);
                // Null on any failure; an empty string means no rows.
                return null;
            }
        }

        /// <summary>
        /// Teste l'execution de la requete sur la base
        /// </summary>
        public static bool TestRequest(DataBaseConfiguration dataBase, string request, DataBaseType dataBaseType)
        {
            // Stays false when the type matches no case or when anything throws before
            // ExecuteReader returns.
            bool result = false;
            try
            {
                // Built with CreateConnectionString, so unlike ExecuteRequest the password is
                // taken as stored, without decryption.
                var connectionString = CreateConnectionString(dataBase);

                LogFileManager.Info("Query = " + request, typeof(SqlHelper), null);

                switch (dataBaseType)
                {
                    case DataBaseType.MYSQL:
                        using (MySqlConnection connection = new MySqlConnection(connectionString))
                        {
                            // Open failures, such as wrong credentials or an unreachable server,
                            // throw here and leave the result false.
                            connection.Open();
                            using (MySqlCommand command = new MySqlCommand(request, connection))
                            {
                                command.CommandTimeout = GescomConfiguration.Instance.DatabaseQueryTimeout;
                                LogFileManager.Info("MySqlCommand timeout = " + command.CommandTimeout, typeof(SqlHelper), null);

                                MySqlDataReader reader = command.ExecuteReader();
                                // Success means only that ExecuteReader returned. No row is read,
                                // so a query that yields nothing still passes, while errors such
                                // as bad syntax or a missing table throw and reach the catch.
                                if (reader != null)
                                {
                                    result = true;
                                }
                                // The reader is closed at once, and its contents are never read.
                                reader.Close();
                            }
                        }
                        break;
                    case DataBaseType.SQLSERVER:
                        using (OleDbConnection connection = new OleDbConnection(connectionString))
                        {
                            connection.Open();
                            using (OleDbCommand command = new OleDbCommand(request, connection))
                            {
                                command.CommandTimeout = GescomConfiguration.Instance.DatabaseQueryTimeout;
                                LogFileManager.Info("OleDbCommand timeout = " + command.CommandTimeout, typeof(SqlHelper), null);

                                OleDbDataReader reader = command.ExecuteReader();
                                if (reader != null)
                                {
                                    result = true;
                                }
                                reader.Close();
                            }
                        }
                        break;
                    case DataBaseType.SQLite:
                        using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                        {
                            connection.Open();
                            using (SQLiteCommand command = new SQLiteCommand(request, connection))
                            {
                                command.CommandTimeout = GescomConfiguration.Instance.DatabaseQueryTimeout;
                                LogFileManager.Info("SQLiteCommand timeout = " + command.CommandTimeout, typeof(SqlHelper), null);

                                SQLiteDataReader reader = command.ExecuteReader();
                                if (reader != null)
                                {
                                    result = true;
                                }
                                reader.Close();
                            }
                        }
                        break;
                    case DataBaseType.ODBC:
                        using (OdbcConnection connection = new OdbcConnection(connectionString))
                        {
                            connection.Open();
                            using (OdbcCommand command = new OdbcCommand(request, connection))
                            {
                                command.CommandTimeout = GescomConfiguration.Instance.DatabaseQueryTimeout;
                                LogFileManager.Info("OdbcCommand timeout = " + command.CommandTimeout, typeof(SqlHelper), null);

                                OdbcDataReader reader = command.ExecuteReader();
                                if (reader != null)
                                {
                                    result = true;
                                }
                                reader.Close();
                            }
                        }
                        break;
                }
                return result;
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors de l'execution de la requete", typeof(SqlHelper), ex);
                return result;
            }
        }

        /// <summary>
        /// Prepares a value for insertion between single quotes. Null becomes empty and spaces at
        /// both ends are trimmed. For MySQL each backslash is doubled first, and then every single
        /// quote is doubled for all types. Example for MySQL: " a\'b " becomes "a\\''b".
        /// </summary>
        private static string EscapeLiteral(string value, DataBaseType dataBaseType)
        {
            var escaped = (value ?? string.Empty).Trim();
            if (dataBaseType == DataBaseType.MYSQL)
                escaped = escaped.Replace("\\", "\\\\");
            return escaped.Replace("'", "''");
        }

        /// <summary>
        /// Returns the names inside each &lt;&lt;...&gt;&gt; pair in order of appearance,
        /// duplicates included, or an empty list when there are none. Example: "a=&lt;&lt;X&gt;&gt;
        /// and b=&lt;&lt;Y&gt;&gt;" gives ["X", "Y"].
        /// </summary>
        private static List<string> ExtractString(string text)
        {
            List<string> tokens = new List<string>();
            MatchCollection mc;
            // The lazy .*? stops at the first >>, so "<<X>> and <<Y>>" yields two names rather
            // than one match spanning "X>> and <<Y". Because . skips line breaks, a name split
            // over two lines is not matched.
            Regex regex = new Regex("<<(.*?)>>");
            mc = regex.Matches(text);
            foreach (Match m in mc)
                tokens.Add(m.Groups[1].Value);
            return tokens;
        }
    }
}
