/*
 * Pairs a database connection configuration with a query text and checks that both work.
 * VerifyErpDataConfiguration first tests the connection, then runs the query against the same
 * configuration and its DataBaseType. It stops at the first failure, returning false with a
 * localized message in error. The copy constructor builds a new DataBaseConfiguration, so the copy
 * does not hold the source's instance.
 */
using OPI;
using System;
using PeldaRa.Input;

namespace PeldaRa.Configuration
{
    public class ErpDataConfiguration
    {

        private string _dataRequest;

        private DataBaseConfiguration _dataBaseConfig;

        public DataBaseConfiguration DataBaseConfig
        {
            get { return _dataBaseConfig; }
            set { _dataBaseConfig = value; }
        }

        public string DataRequest
        {
            get { return _dataRequest; }
            set { _dataRequest = value; }
        }


        /// <summary>
        /// Keeps the references it is given, so later changes the caller makes to dataBase are
        /// visible through this object.
        /// </summary>
        public ErpDataConfiguration(DataBaseConfiguration dataBase, string dataRequest)
        {
            _dataBaseConfig = dataBase;
            _dataRequest = dataRequest;
        }

        public ErpDataConfiguration()
        {
            _dataBaseConfig = new DataBaseConfiguration();
            // An empty query always fails verification with the request error.
            _dataRequest = string.Empty;
        }

        public ErpDataConfiguration(ErpDataConfiguration erpDataConfiguration)
        {
            _dataBaseConfig = new DataBaseConfiguration(erpDataConfiguration.DataBaseConfig);
            _dataRequest = erpDataConfiguration.DataRequest;
        }

        public bool VerifyErpDataConfiguration(out string error)
        {
            error = string.Empty;
            bool result = false;

            try
            {
                if (!SqlHelper.TestConnection(_dataBaseConfig))
                {
                    error = I18n._("GESCOMUIL.Controls.Indexation.SqlRequestConfiguration.ConnectionStringError");
                    return result;
                }
                // A null or empty query is rejected before TestRequest is called.
                if (string.IsNullOrEmpty(_dataRequest) || !SqlHelper.TestRequest(_dataBaseConfig, _dataRequest, _dataBaseConfig.DataBaseType))
                {
                    error = I18n._("GESCOMUIL.Controls.Indexation.SqlRequestConfiguration.RequestError");
                    return result;
                }
                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                // Exceptions from any step are reported with the connection-error message, even if
                // the query test was the step that threw, and are then logged.
                error = I18n._("GESCOMUIL.Controls.Indexation.SqlRequestConfiguration.ConnectionStringError");
                OPI.LogFileManager.Error("Une erreur est survenue lors de la validation des paramètres de la base de données", GetType(), ex);
            }
            return result;
        }


    }
}
