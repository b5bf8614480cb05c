/*
 * Runs SQL text against the database named by the configured connection string and returns the
 * rows as a filled DataTable. Callers go through the shared instance, which is created on first
 * use. Each call opens its own connection, binds any parameters, fills a new table and disposes
 * the connection. Any SQL error or other failure is rethrown as a GESCOMException that carries a
 * message key.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using PeldaRa.Configuration;
using PeldaRa;

namespace GESCOMDAL
{
    public class DBHelper
    {
        private static DBHelper _dbhelper = null;

        // nouvelle instance 
        public static DBHelper Instance
        {
            get
            {
                if (_dbhelper == null)
                {
                    _dbhelper = new DBHelper();
                }
                return _dbhelper;
            }
        }

        private DBHelper()
        {
            try
            {
            }
            catch (Exception ex) { throw new GESCOMException("GESCOMDAL.Message.FailedConfig", ex); }
        }
               
        /// <summary>
        /// Get datatable from command text request
        /// </summary>
        /// <param name="commandText">string request</param>
        /// <returns>Datatable</returns>
        public DataTable GetDataTable(string commandText)
        {
            // An empty parameter array lets commands without placeholders use the same
            // parameterised path.
            return GetDataTable(commandText, new SqlParameter[0]);
        }

        /// <summary>
        /// Get datatable from command text request with parameters
        /// </summary>
        /// <param name="commandText">string request</param>
        /// <param name="parameters">request parameters</param>
        /// <returns>Datatable</returns>
        public DataTable GetDataTable(string commandText, params SqlParameter[] parameters)
        {
            try
            {
                DataTable dataTable;
                // The connection string is read from configuration on every call. The using block
                // disposes the connection even when Fill throws.
                using (var Sqlconnection = new SqlConnection(GescomConfiguration.Instance.DataBaseConnexion))
                {
                    var sqlCommand = Sqlconnection.CreateCommand();
                    sqlCommand.CommandText = commandText;
                    if (parameters != null)
                    {
                        // ADO.NET lets a SqlParameter belong to only one command, so callers must
                        // pass new instances on each call. Reusing one fails and comes back as the
                        // generic error.
                        sqlCommand.Parameters.AddRange(parameters);
                    }
                    Sqlconnection.Open();
                    using (var SqldataAdapter = new SqlDataAdapter() { SelectCommand = sqlCommand })
                    {
                        dataTable = new DataTable();
                        SqldataAdapter.Fill(dataTable);
                    }
                    Sqlconnection.Close();
                    return dataTable;
                }
            }
            catch (SqlException ex)
            {
                // SqlException is caught before the general case so database errors get their own
                // message key. The original exception is kept as the inner exception.
                throw new GESCOMException("GESCOMDAL.Message.SQLError", ex);
            }
            catch (Exception ex)
            {
                throw new GESCOMException("GESCOMDAL.Message.GenericError", ex);
            }
        }
    }
}
