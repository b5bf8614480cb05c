/*
 * Imports ERP employee data into a local SQLite store and keeps a consistency table of employees
 * in that store, through an Entity Framework context (_model) plus one raw SQLite connection for
 * purging. An import runs PopulateErpTable, then ExecuteErpDataRequest with the configured query
 * on one of four providers, then a provider-specific Fill method that maps 5- or 8-column rows.
 * CreateCsvFromErpData then writes a semicolon CSV, and InsertDataFromCsv re-reads it, purges
 * T_ERP_DATA, inserts each row and moves the file to the backup path. The lookup and update
 * methods match consistency or ERP rows by serial number and/or name, where a given employer also
 * matches rows with a null employer. Ids are assigned as current maximum plus one, and most
 * failures are logged and turned into a default result rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.SqlServerCe;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using PeldaRa;
using PeldaRa.Configuration;
using MySql.Data.MySqlClient;
using OPI;

namespace GESCOMDAL
{
    /// <summary>
    /// One instance holds one context for its whole lifetime; every instance method except
    /// PurgeErpData reads and saves through that shared _model, so changes from earlier calls stay
    /// tracked by it.
    /// </summary>
    public class DataBaseHelper
    {
        /// <summary>
        /// Stays null when the constructor's context creation throws; methods without their own
        /// try/catch (GetCoherences, the Get/Is lookups, UpdateCoherence) then throw a
        /// NullReferenceException to their caller.
        /// </summary>
        private ErpManagerEntities _model;

        /// <summary>
        /// Entity Framework connection string: the metadata part names the model's conceptual,
        /// storage and mapping resources, the provider is SQLite EF6, and the data source is
        /// HISTORIC_FOLDER with "ErpManager.db" appended with no separator added, so the folder
        /// value is used as a prefix exactly as it stands. It is rebuilt on every access.
        /// </summary>
        private static string DataBaseConnectionString => string.Format("metadata=res://*/ErpManagerModel.csdl|res://*/ErpManagerModel.ssdl|res://*/ErpManagerModel.msl;provider=System.Data.SQLite.EF6;provider connection string=\"data source={0}ErpManager.db\"", GESCOMConst.HISTORIC_FOLDER);

        public DataBaseHelper()
        {
            try
            {
                // A failure here is only logged, so a constructed helper can still have no usable
                // context.
                this._model = new ErpManagerEntities(DataBaseHelper.DataBaseConnectionString);
            }
            catch (Exception ex)
            {
                OPI.LogFileManager.Error("DataBaseHelper ctor", this.GetType(), ex);
            }
        }

        /// <summary>
        /// Loads every consistency row into memory in one query; there is no catch, so database
        /// errors reach the caller.
        /// </summary>
        public List<T_CONSISTENCY_DATA> GetCoherences() => this._model.T_CONSISTENCY_DATA.ToList<T_CONSISTENCY_DATA>();

        /// <summary>
        /// Deletes all rows of T_ERP_DATA through a separate SQLite connection built from
        /// GESCOMConst.SQLITE_CONNECTION_STRING rather than through _model, so ERP entities the
        /// context has already loaded are not marked deleted in it.
        /// </summary>
        public void PurgeErpData()
        {
            using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
            {
                try
                {
                    using (SQLiteCommand sqLiteCommand = new SQLiteCommand())
                    {
                        sqLiteCommand.CommandText = string.Format("DELETE FROM T_ERP_DATA");
                        sqLiteCommand.CommandType = CommandType.Text;
                        sqLiteCommand.Connection = connection;
                        // The connection is opened only after the command is bound to it; the
                        // outer using closes and disposes it whether or not the delete succeeds.
                        connection.Open();
                        sqLiteCommand.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    // A failed purge is only logged. The CSV load goes on to insert, so new
                    // rows can end up beside the old ones.
                    OPI.LogFileManager.Error("An error occured while purging T_ERP_DATA", this.GetType(), ex);
                }
            }
        }

        /// <summary>
        /// Full import: run the configured query, write the rows to csvFile, then replace the rows of
        /// T_ERP_DATA with that file's. Returns true only when every stage succeeds;
        /// errorMessage then becomes empty, otherwise it holds a localized message for the stage
        /// that stopped the run.
        /// </summary>
        public bool PopulateErpTable(string csvFile, ErpDataConfiguration erpDataConfiguration, out string errorMessage)
        {
            // Preset to the generic import error so that every path that does not overwrite it,
            // meaning an exception, a CSV write failure or a CSV insert failure, still returns a
            // message.
            errorMessage = OPI.I18n._("GESCOMUIL.Controls.Indexation.SqlRequestConfiguration.ImportError");
            bool imported = false;
            try
            {
                LogFileManager.Info(nameof (ExecuteErpDataRequest), typeof (DataBaseHelper));
                List<T_ERP_DATA> erpData = DataBaseHelper.ExecuteErpDataRequest(erpDataConfiguration);
                // Null comes only from ExecuteErpDataRequest's catch, so it means the query stage
                // failed. An empty list means the query ran but yielded nothing usable, which also
                // covers a result with a column count other than 5 or 8, since the Fill methods
                // then add no rows.
                if (erpData != null)
                {
                    if (erpData.Any())
                    {
                        LogFileManager.Info("CreateCsvFromErpData", typeof (DataBaseHelper));
                        // The && short-circuits, so the CSV is read back only when it was written;
                        // on success InsertDataFromCsv has moved csvFile to the backup path, so it
                        // no longer exists at its original location.
                        if (DataBaseHelper.CreateCsvFromErpData(erpData, csvFile) && this.InsertDataFromCsv(csvFile))
                        {
                            errorMessage = string.Empty;
                            imported = true;
                        }
                    }
                    else
                    {
                        errorMessage = OPI.I18n._("GESCOMUIL.Controls.Indexation.SqlRequestConfiguration.EmptyERPDataError");
                        LogFileManager.Error("La requête ne retoune pas des données ERP à importer.", typeof (DataBaseHelper));
                    }
                }
                else
                {
                    LogFileManager.Info("NULL ERP data", typeof (DataBaseHelper));
                    errorMessage = OPI.I18n._("GESCOMUIL.Controls.Indexation.SqlRequestConfiguration.RequestError");
                }
            }
            catch (Exception ex)
            {
                // Reached only for exceptions escaping the stages above, which themselves catch
                // most failures; errorMessage keeps the generic import error.
                LogFileManager.Error("Une erreur est survenue lors de la population de la table de l'ERP", typeof (DataBaseHelper), ex);
            }
            return imported;
        }

        /// <summary>
        /// Copies the data fields into a new entity whose Id is the current maximum plus one and
        /// saves it at once. Because each row is saved before the next call reads the maximum,
        /// consecutive calls get consecutive ids: with a highest Id of 41 the next rows get 42, 43,
        /// and an empty table starts at 1. Each call costs a max query plus a save.
        /// </summary>
        public void InsertErpData(T_ERP_DATA erpData)
        {
            try
            {
                T_ERP_DATA entity = new T_ERP_DATA()
                {
                    Id = this.GetMaxErpDataId() + 1L,
                    Employer = erpData.Employer,
                    SerialNumber = erpData.SerialNumber,
                    NameSurname = erpData.NameSurname,
                    StartDate = erpData.StartDate,
                    EndDate = erpData.EndDate,
                    PayementDate = erpData.PayementDate,
                    Email = erpData.Email,
                    ElectronicAccept = erpData.ElectronicAccept
                };
                this._model.T_ERP_DATA.Add(entity);
                this._model.SaveChanges();
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors de l'insertion d'une données de l'ERP", typeof (DataBaseHelper), ex);
            }
        }

        /// <summary>
        /// Adds one consistency row with Id = max + 1 and saves it. InitialValidation stores the
        /// verification flag; ValidationDate is set to the current local time only when
        /// verification is true and stays null otherwise. The saved values are then written to the
        /// info log field by field.
        /// </summary>
        public void InsertCoherence(string matricule, string employer, string name, string electronicAccept, bool verification)
        {
            try
            {
                T_CONSISTENCY_DATA entity = new T_CONSISTENCY_DATA()
                {
                    Id = this.GetMaxCoherenceId() + 1L,
                    SerialNumber = matricule,
                    Employer = employer,
                    NameSurname = name,
                    ElectronicAccept = electronicAccept,
                    InitialValidation = new bool?(verification),
                    ValidationDate = !verification ? new DateTime?() : new DateTime?(DateTime.Now)
                };
                this._model.T_CONSISTENCY_DATA.Add(entity);
                this._model.SaveChanges();
                LogFileManager.Info("Insertion d'un nouveau employé dans la table de cohérence: ", typeof(DataBaseHelper));
                LogFileManager.Info("Id: " + entity.Id, typeof (DataBaseHelper));
                LogFileManager.Info("SerialNumber: " + entity.SerialNumber, typeof (DataBaseHelper));
                LogFileManager.Info("NameSurname: " + entity.NameSurname, typeof (DataBaseHelper));
                LogFileManager.Info("ElectronicAccept: " + entity.ElectronicAccept, typeof (DataBaseHelper));
                LogFileManager.Info("Employer: " + entity.Employer, typeof (DataBaseHelper));
                LogFileManager.Info("InitialValidation: " + entity.InitialValidation, typeof (DataBaseHelper));
                LogFileManager.Info("ValidationDate: " + entity.ValidationDate, typeof (DataBaseHelper));
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors de l'insertion d'une données de coherence", typeof (DataBaseHelper), ex);
            }
        }

        /// <summary>
        /// Returns the highest Id of the consistency table, or 0 when it is empty, so the first
        /// inserted row gets Id 1.
        /// </summary>
        public long GetMaxCoherenceId()
        {
            T_CONSISTENCY_DATA consistencyData = this._model.T_CONSISTENCY_DATA.OrderByDescending(c => c.Id).FirstOrDefault();
            return consistencyData != null ? consistencyData.Id : 0L;
        }

        /// <summary>
        /// Same rule for T_ERP_DATA: highest Id, or 0 for an empty table.
        /// </summary>
        public long GetMaxErpDataId()
        {
            T_ERP_DATA tErpData = this._model.T_ERP_DATA.OrderByDescending(c => c.Id).FirstOrDefault();
            return tErpData != null ? tErpData.Id : 0L;
        }

        /// <summary>
        /// Serial numbers of consistency rows whose name matches exactly; with a non-empty employer
        /// only rows of that employer or with a null employer qualify. Matching entities are
        /// materialized before the projection, and several rows with the same name yield several
        /// serial numbers in no set order.
        /// </summary>
        public List<string> GetMatriculeForName(string name, string employer)
        {
            return (string.IsNullOrEmpty(employer) ? this._model.T_CONSISTENCY_DATA.Where(c => c.NameSurname == name).ToList() : this._model.T_CONSISTENCY_DATA.Where(c => c.NameSurname == name && (c.Employer == employer || c.Employer == null)).ToList()).Select(consistencyData => consistencyData.SerialNumber).ToList();
        }

        /// <summary>
        /// True when a consistency row has this serial number; a non-empty employer restricts the
        /// match to that employer or a null employer, while a null or empty employer ignores the
        /// employer column.
        /// </summary>
        public bool IsMatriculeExist(string matricule, string employer)
        {
            return string.IsNullOrEmpty(employer) ? this._model.T_CONSISTENCY_DATA.Any(c => c.SerialNumber == matricule) : this._model.T_CONSISTENCY_DATA.Any(c => c.SerialNumber == matricule && (c.Employer == employer || c.Employer == null));
        }

        /// <summary>
        /// Same matching rule as IsMatriculeExist, applied to the exact name instead of the serial
        /// number.
        /// </summary>
        public bool IsNameExist(string name, string employer)
        {
            return string.IsNullOrEmpty(employer) ? this._model.T_CONSISTENCY_DATA.Any(c => c.NameSurname == name) : this._model.T_CONSISTENCY_DATA.Any(c => c.NameSurname == name && (c.Employer == employer || c.Employer == null));
        }

        /// <summary>
        /// With no employer, the first row with the serial number is taken whatever its employer.
        /// With an employer, a row of that exact employer is preferred, and a null-employer row
        /// with the same serial number is the fallback. When no row is found, a new one is inserted
        /// as already verified, so its ValidationDate is set to now.
        /// </summary>
        public void UpdateCoherence(string matricule, string employer, string name, string accept)
        {
            T_CONSISTENCY_DATA tConsistencyData;
            if (string.IsNullOrEmpty(employer))
            {
                tConsistencyData = this._model.T_CONSISTENCY_DATA.Where(c => c.SerialNumber == matricule).FirstOrDefault();
            }
            else
            {
                tConsistencyData = this._model.T_CONSISTENCY_DATA.FirstOrDefault(c => c.SerialNumber == matricule && c.Employer == employer) ?? this._model.T_CONSISTENCY_DATA.FirstOrDefault(c => c.SerialNumber == matricule && c.Employer == null);
            }
            if (tConsistencyData != null)
            {
                LogFileManager.Info("Mise à jour de la table de cohérence", typeof (DataBaseHelper));
                LogFileManager.Info("Données avant mise à jour: ", typeof (DataBaseHelper));
                LogFileManager.Info("Id: " + tConsistencyData.Id, typeof (DataBaseHelper));
                LogFileManager.Info("SerialNumber: " + tConsistencyData.SerialNumber, typeof (DataBaseHelper));
                LogFileManager.Info("NameSurname: " + tConsistencyData.NameSurname, typeof (DataBaseHelper));
                LogFileManager.Info("ElectronicAccept: " + tConsistencyData.ElectronicAccept, typeof (DataBaseHelper));
                LogFileManager.Info("Employer: " + tConsistencyData.Employer, typeof (DataBaseHelper));
                LogFileManager.Info("InitialValidation: " + tConsistencyData.InitialValidation, typeof (DataBaseHelper));
                LogFileManager.Info("ValidationDate: " + tConsistencyData.ValidationDate, typeof (DataBaseHelper));
                // The validation date moves to now only when the acceptance value actually
                // changes, compared case-sensitively and ordinally: "1" to "0" stamps the current
                // time, "1" to "1" keeps the old date, and two nulls count as equal.
                tConsistencyData.ValidationDate = !string.Equals(tConsistencyData.ElectronicAccept, accept) ? new DateTime?(DateTime.Now) : tConsistencyData.ValidationDate;
                tConsistencyData.ElectronicAccept = accept;
                tConsistencyData.NameSurname = name;
                // The employer is overwritten with the argument, so a null-employer row found by
                // the fallback becomes tied to that employer, and a call with a null or empty
                // employer writes that value into the row.
                tConsistencyData.Employer = employer;
                this._model.SaveChanges();
                LogFileManager.Info("Données apres mise à jour: ", typeof (DataBaseHelper));
                LogFileManager.Info("Id: " + tConsistencyData.Id, typeof (DataBaseHelper));
                LogFileManager.Info("SerialNumber: " + tConsistencyData.SerialNumber, typeof (DataBaseHelper));
                // The after-update log prints the arguments, which are the values just assigned to
                // the entity.
                LogFileManager.Info("NameSurname: " + name, typeof (DataBaseHelper));
                LogFileManager.Info("ElectronicAccept: " + accept, typeof (DataBaseHelper));
                LogFileManager.Info("Employer: " + employer, typeof (DataBaseHelper));
                LogFileManager.Info("InitialValidation: " + tConsistencyData.InitialValidation, typeof (DataBaseHelper));
                LogFileManager.Info("ValidationDate: " + tConsistencyData.ValidationDate, typeof (DataBaseHelper));
            }
            else
                this.InsertCoherence(matricule, employer, name, accept, true);
        }

        /// <summary>
        /// Names of the public instance properties declared directly on T_CONSISTENCY_DATA, in the
        /// order reflection returns them, leaving out the Id and the two validation fields that
        /// this class manages itself.
        /// </summary>
        public List<string> GetCoherenceColumns()
        {
            return typeof (T_CONSISTENCY_DATA).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly).Where(t => t.Name != "Id" && t.Name != "InitialValidation" && t.Name != "ValidationDate").Select(p => p.Name).ToList();
        }

        /// <summary>
        /// Builds the connection string with SqlHelper from the configured database settings and
        /// runs DataRequest as given on the matching provider; SQLSERVER goes through OLE DB. A
        /// DataBaseType with no case returns an empty list. Only exceptions raised while connecting
        /// or executing reach the catch and produce null; the Fill methods catch their own errors,
        /// so a failure while reading rows returns the rows read so far.
        /// </summary>
        public static List<T_ERP_DATA> ExecuteErpDataRequest(ErpDataConfiguration erpDataConfiguration)
        {
            try
            {
                List<T_ERP_DATA> erpData = new List<T_ERP_DATA>();
                string connectionString = SqlHelper.CreateConnectionString(erpDataConfiguration.DataBaseConfig);
                switch (erpDataConfiguration.DataBaseConfig.DataBaseType)
                {
                    case DataBaseType.SQLSERVER:
                        using (OleDbConnection oleDbConnection = new OleDbConnection(connectionString))
                        {
                            oleDbConnection.Open();
                            // Each case's using disposes its connection when break leaves the
                            // block; the command and reader are not in a using of their own.
                            OleDbDataReader reader = new OleDbCommand(erpDataConfiguration.DataRequest, oleDbConnection).ExecuteReader();
                            DataBaseHelper.FillErpDataEntitySQLServer(ref erpData, reader);
                            break;
                        }
                    case DataBaseType.SQLite:
                        using (SQLiteConnection sqLiteConnection = new SQLiteConnection(connectionString))
                        {
                            sqLiteConnection.Open();
                            SQLiteDataReader reader = new SQLiteCommand(erpDataConfiguration.DataRequest, sqLiteConnection).ExecuteReader();
                            DataBaseHelper.FillErpDataEntitySQLite(ref erpData, reader);
                            break;
                        }
                    case DataBaseType.MYSQL:
                        using (MySql.Data.MySqlClient.MySqlConnection mySqlConnection = new MySql.Data.MySqlClient.MySqlConnection(connectionString))
                        {
                            mySqlConnection.Open();
                            MySql.Data.MySqlClient.MySqlDataReader mySqlDataReader = new MySqlCommand(erpDataConfiguration.DataRequest, mySqlConnection).ExecuteReader();
                            DataBaseHelper.FillErpDataEntityMySQL(ref erpData, mySqlDataReader);
                            break;
                        }
                    case DataBaseType.ODBC:
                        using (OdbcConnection odbcConnection = new OdbcConnection(connectionString))
                        {
                            odbcConnection.Open();
                            OdbcDataReader reader = new OdbcCommand(erpDataConfiguration.DataRequest, odbcConnection).ExecuteReader();
                            DataBaseHelper.FillErpDataEntityODBC(ref erpData, reader);
                            break;
                        }
                }
                return erpData;
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors de l'execution de la requete", typeof (DataBaseHelper), ex);
                return null;
            }
        }

        /// <summary>
        /// Maps rows by column position, not by name. With 5 columns the order is employer, serial
        /// number, name, email, acceptance; with 8 it is employer, serial number, name, start date,
        /// end date, payment date, email, acceptance. Any other count returns without adding rows.
        /// Database NULLs become null fields. A conversion error inside the loop is logged, and the
        /// rows added before it stay in the list.
        /// </summary>
        private static void FillErpDataEntitySQLite(ref List<T_ERP_DATA> erpData, SQLiteDataReader reader)
        {
            try
            {
                int fieldCount = reader.FieldCount;
                if (fieldCount == 5)
                {
                    while (reader.Read())
                    {
                        T_ERP_DATA tErpData = new T_ERP_DATA()
                        {
                            Employer = !reader.IsDBNull(0) ? reader.GetString(0) : null,
                            SerialNumber = !reader.IsDBNull(1) ? reader.GetString(1) : null,
                            NameSurname = !reader.IsDBNull(2) ? reader.GetString(2) : null,
                            Email = !reader.IsDBNull(3) ? reader.GetString(3) : null,
                            ElectronicAccept = !reader.IsDBNull(4) ? reader.GetString(4) : null
                        };
                        erpData.Add(tErpData);
                    }
                    reader.Close();
                }
                else
                {
                    if (fieldCount != 8)
                        return;
                    while (reader.Read())
                    {
                        T_ERP_DATA tErpData = new T_ERP_DATA()
                        {
                            Employer = !reader.IsDBNull(0) ? reader.GetString(0) : null,
                            SerialNumber = !reader.IsDBNull(1) ? reader.GetString(1) : null,
                            NameSurname = !reader.IsDBNull(2) ? reader.GetString(2) : null,
                            StartDate = !reader.IsDBNull(3) ? new DateTime?(reader.GetDateTime(3)) : null,
                            EndDate = !reader.IsDBNull(4) ? new DateTime?(reader.GetDateTime(4)) : null,
                            PayementDate = !reader.IsDBNull(5) ? new DateTime?(reader.GetDateTime(5)) : null,
                            Email = !reader.IsDBNull(6) ? reader.GetString(6) : null,
                            ElectronicAccept = !reader.IsDBNull(7) ? reader.GetString(7) : null
                        };
                        erpData.Add(tErpData);
                    }
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors du remplissage de l'entité t_erp_data", typeof (DataBaseHelper), ex);
            }
        }

        /// <summary>
        /// Same positional 5- or 8-column mapping and error handling as FillErpDataEntitySQLite,
        /// for an ODBC reader.
        /// </summary>
        private static void FillErpDataEntityODBC(ref List<T_ERP_DATA> erpData, OdbcDataReader reader)
        {
            try
            {
                int fieldCount = reader.FieldCount;
                if (fieldCount == 5)
                {
                    while (reader.Read())
                    {
                        T_ERP_DATA tErpData = new T_ERP_DATA()
                        {
                            Employer = !reader.IsDBNull(0) ? reader.GetString(0) : null,
                            SerialNumber = !reader.IsDBNull(1) ? reader.GetString(1) : null,
                            NameSurname = !reader.IsDBNull(2) ? reader.GetString(2) : null,
                            Email = !reader.IsDBNull(3) ? reader.GetString(3) : null,
                            ElectronicAccept = !reader.IsDBNull(4) ? reader.GetString(4) : null
                        };
                        erpData.Add(tErpData);
                    }
                    reader.Close();
                }
                else
                {
                    if (fieldCount != 8)
                        return;
                    while (reader.Read())
                    {
                        T_ERP_DATA tErpData = new T_ERP_DATA()
                        {
                            Employer = !reader.IsDBNull(0) ? reader.GetString(0) : null,
                            SerialNumber = !reader.IsDBNull(1) ? reader.GetString(1) : null,
                            NameSurname = !reader.IsDBNull(2) ? reader.GetString(2) : null,
                            StartDate = !reader.IsDBNull(3) ? new DateTime?(reader.GetDateTime(3)) : null,
                            EndDate = !reader.IsDBNull(4) ? new DateTime?(reader.GetDateTime(4)) : null,
                            PayementDate = !reader.IsDBNull(5) ? new DateTime?(reader.GetDateTime(5)) : null,
                            Email = !reader.IsDBNull(6) ? reader.GetString(6) : null,
                            ElectronicAccept = !reader.IsDBNull(7) ? reader.GetString(7) : null
                        };
                        erpData.Add(tErpData);
                    }
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors du remplissage de l'entité t_erp_data", typeof (DataBaseHelper), ex);
            }
        }

        /// <summary>
        /// Same positional 5- or 8-column mapping and error handling as FillErpDataEntitySQLite,
        /// for a SQL Server Compact reader.
        /// </summary>
        private static void FillErpDataEntitySQLCompact(ref List<T_ERP_DATA> erpData, SqlCeDataReader reader)
        {
            try
            {
                int fieldCount = reader.FieldCount;
                if (fieldCount == 5)
                {
                    while (reader.Read())
                    {
                        T_ERP_DATA tErpData = new T_ERP_DATA()
                        {
                            Employer = !reader.IsDBNull(0) ? reader.GetString(0) : null,
                            SerialNumber = !reader.IsDBNull(1) ? reader.GetString(1) : null,
                            NameSurname = !reader.IsDBNull(2) ? reader.GetString(2) : null,
                            Email = !reader.IsDBNull(3) ? reader.GetString(3) : null,
                            ElectronicAccept = !reader.IsDBNull(4) ? reader.GetString(4) : null
                        };
                        erpData.Add(tErpData);
                    }
                    reader.Close();
                }
                else
                {
                    if (fieldCount != 8)
                        return;
                    while (reader.Read())
                    {
                        T_ERP_DATA tErpData = new T_ERP_DATA()
                        {
                            Employer = !reader.IsDBNull(0) ? reader.GetString(0) : null,
                            SerialNumber = !reader.IsDBNull(1) ? reader.GetString(1) : null,
                            NameSurname = !reader.IsDBNull(2) ? reader.GetString(2) : null,
                            StartDate = !reader.IsDBNull(3) ? new DateTime?(reader.GetDateTime(3)) : null,
                            EndDate = !reader.IsDBNull(4) ? new DateTime?(reader.GetDateTime(4)) : null,
                            PayementDate = !reader.IsDBNull(5) ? new DateTime?(reader.GetDateTime(5)) : null,
                            Email = !reader.IsDBNull(6) ? reader.GetString(6) : null,
                            ElectronicAccept = !reader.IsDBNull(7) ? reader.GetString(7) : null
                        };
                        erpData.Add(tErpData);
                    }
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors du remplissage de l'entité t_erp_data", typeof (DataBaseHelper), ex);
            }
        }

        /// <summary>
        /// Same positional 5- or 8-column mapping and error handling as FillErpDataEntitySQLite,
        /// for a MySQL reader.
        /// </summary>
        private static void FillErpDataEntityMySQL(ref List<T_ERP_DATA> erpData, MySql.Data.MySqlClient.MySqlDataReader reader)
        {
            try
            {
                int fieldCount = reader.FieldCount;
                if (fieldCount == 5)
                {
                    while (reader.Read())
                    {
                        T_ERP_DATA tErpData = new T_ERP_DATA()
                        {
                            Employer = !reader.IsDBNull(0) ? reader.GetString(0) : null,
                            SerialNumber = !reader.IsDBNull(1) ? reader.GetString(1) : null,
                            NameSurname = !reader.IsDBNull(2) ? reader.GetString(2) : null,
                            Email = !reader.IsDBNull(3) ? reader.GetString(3) : null,
                            ElectronicAccept = !reader.IsDBNull(4) ? reader.GetString(4) : null
                        };
                        erpData.Add(tErpData);
                    }
                    reader.Close();
                }
                else
                {
                    if (fieldCount != 8)
                        return;
                    while (reader.Read())
                    {
                        T_ERP_DATA tErpData = new T_ERP_DATA()
                        {
                            Employer = !reader.IsDBNull(0) ? reader.GetString(0) : null,
                            SerialNumber = !reader.IsDBNull(1) ? reader.GetString(1) : null,
                            NameSurname = !reader.IsDBNull(2) ? reader.GetString(2) : null,
                            StartDate = !reader.IsDBNull(3) ? new DateTime?(reader.GetDateTime(3)) : null,
                            EndDate = !reader.IsDBNull(4) ? new DateTime?(reader.GetDateTime(4)) : null,
                            PayementDate = !reader.IsDBNull(5) ? new DateTime?(reader.GetDateTime(5)) : null,
                            Email = !reader.IsDBNull(6) ? reader.GetString(6) : null,
                            ElectronicAccept = !reader.IsDBNull(7) ? reader.GetString(7) : null
                        };
                        erpData.Add(tErpData);
                    }
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors du remplissage de l'entité t_erp_data", typeof (DataBaseHelper), ex);
            }
        }

        /// <summary>
        /// Same positional 5- or 8-column mapping and error handling as FillErpDataEntitySQLite,
        /// for the OLE DB reader used for SQL Server.
        /// </summary>
        private static void FillErpDataEntitySQLServer(ref List<T_ERP_DATA> erpData, OleDbDataReader reader)
        {
            try
            {
                int fieldCount = reader.FieldCount;
                if (fieldCount == 5)
                {
                    while (reader.Read())
                    {
                        T_ERP_DATA tErpData = new T_ERP_DATA()
                        {
                            Employer = !reader.IsDBNull(0) ? reader.GetString(0) : null,
                            SerialNumber = !reader.IsDBNull(1) ? reader.GetString(1) : null,
                            NameSurname = !reader.IsDBNull(2) ? reader.GetString(2) : null,
                            Email = !reader.IsDBNull(3) ? reader.GetString(3) : null,
                            ElectronicAccept = !reader.IsDBNull(4) ? reader.GetString(4) : null
                        };
                        erpData.Add(tErpData);
                    }
                    reader.Close();
                }
                else
                {
                    if (fieldCount != 8)
                        return;
                    while (reader.Read())
                    {
                        T_ERP_DATA tErpData = new T_ERP_DATA()
                        {
                            Employer = !reader.IsDBNull(0) ? reader.GetString(0) : null,
                            SerialNumber = !reader.IsDBNull(1) ? reader.GetString(1) : null,
                            NameSurname = !reader.IsDBNull(2) ? reader.GetString(2) : null,
                            StartDate = !reader.IsDBNull(3) ? new DateTime?(reader.GetDateTime(3)) : null,
                            EndDate = !reader.IsDBNull(4) ? new DateTime?(reader.GetDateTime(4)) : null,
                            PayementDate = !reader.IsDBNull(5) ? new DateTime?(reader.GetDateTime(5)) : null,
                            Email = !reader.IsDBNull(6) ? reader.GetString(6) : null,
                            ElectronicAccept = !reader.IsDBNull(7) ? reader.GetString(7) : null
                        };
                        erpData.Add(tErpData);
                    }
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors du remplissage de l'entité t_erp_data", typeof (DataBaseHelper), ex);
            }
        }

        /// <summary>
        /// Writes a Windows-1252 CSV, overwriting any existing file. The header is the declared
        /// property names of T_ERP_DATA without Id, followed by one line per row with the values
        /// joined by ';'. Null values come out as empty fields, and dates use their default
        /// ToString form under the current culture, which InsertDataFromFullCsv later reads back
        /// with DateTime.TryParse. No quoting is applied, so a value containing ';' adds a field on
        /// its line.
        /// </summary>
        private static bool CreateCsvFromErpData(List<T_ERP_DATA> erpData, string filePath)
        {
            try
            {
                LogFileManager.Info("CSV Path: " + filePath, typeof (DataBaseHelper));
                if (!Directory.Exists(Path.GetDirectoryName(filePath)))
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                // With a null or empty list the directory is still created but no file is written,
                // and the result is still true; PopulateErpTable only calls this with a non-empty
                // list.
                if (erpData != null && erpData.Any<T_ERP_DATA>())
                {
                    PropertyInfo[] properties = typeof (T_ERP_DATA).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                    using (StreamWriter streamWriter = new StreamWriter(filePath, false, Encoding.GetEncoding(1252)))
                    {
                        // The column count written depends only on T_ERP_DATA's declared
                        // properties, not on the query. If those are the eight data fields copied
                        // in InsertErpData, every line has 8 fields, and even a 5-column query is
                        // read back by the full parser with empty dates.
                        string str = string.Join(";", properties.Where(p => p.Name != "Id").Select(p => p.Name));
                        streamWriter.WriteLine(str);
                        foreach (T_ERP_DATA item in erpData)
                        {
                            string line = string.Join(";", properties.Where(p => p.Name != "Id").Select(p => p.GetValue(item, null)));
                            streamWriter.WriteLine(line);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors de la creation du fichier csv", typeof (DataBaseHelper), ex);
                return false;
            }
        }

        /// <summary>
        /// Chooses the parser from the field count of the first data row. The result is false when
        /// that count is neither 5 nor 8, when the file cannot be read, or when the chosen parser
        /// fails (its failure is logged there).
        /// </summary>
        public bool InsertDataFromCsv(string filePath)
        {
            try
            {
                LogFileManager.Info(nameof (InsertDataFromCsv), typeof (DataBaseHelper));
                int fieldCount = File.ReadLines(filePath).Skip(1).Take(1).First().Split(';').Count();
                switch (fieldCount)
                {
                    case 5:
                        return this.InsertDataFromLightCsv(filePath);
                    case 8:
                        return this.InsertDataFromFullCsv(filePath);
                    default:
                        LogFileManager.Error("Nombre de colonnes des données ERP importées ne correspondent pas à notre table T_ERP_DATA ", typeof (DataBaseHelper));
                        return false;
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors de l'extraction des données de l'ERP du fichier csv", typeof (DataBaseHelper), ex);
                return false;
            }
        }

        /// <summary>
        /// Parses the 8-field layout, converting the three date fields and mapping an empty
        /// employer to null; unlike the light parser it does not skip empty lines.
        /// </summary>
        private bool InsertDataFromFullCsv(string filePath)
        {
            try
            {
                DateTime tmpDate;
                List<T_ERP_DATA> tErpDataList = new List<T_ERP_DATA>();
                // Every line after the header must split into at least 8 fields, or parts[7]
                // throws and the whole file is abandoned before anything is inserted. The CSV
                // writes a null date as an empty field, which does not parse and is read back as
                // null.
                foreach (T_ERP_DATA current in File.ReadAllLines(filePath, Encoding.GetEncoding(1252)).Skip(1).Select(line => line.Split(';')).Select(parts => new T_ERP_DATA()
                {
                    Employer = parts[0] == "" ? null : parts[0], // the CSV writes a null employer as an empty field
                    SerialNumber = parts[1],
                    NameSurname = parts[2],
                    StartDate = DateTime.TryParse(parts[3], out tmpDate) ? new DateTime?(tmpDate) : new DateTime?(),
                    EndDate = DateTime.TryParse(parts[4], out tmpDate) ? new DateTime?(tmpDate) : new DateTime?(),
                    PayementDate = DateTime.TryParse(parts[5], out tmpDate) ? new DateTime?(tmpDate) : new DateTime?(),
                    Email = parts[6],
                    ElectronicAccept = parts[7]
                }))
                {
                    tErpDataList.Add(current);
                }
                // The previous import is purged and the rows inserted only after the whole file
                // has parsed, so a malformed line leaves T_ERP_DATA as it was. Each InsertErpData
                // call saves on its own and logs its own failure, so one bad row does not stop the
                // remaining rows.
                LogFileManager.Info(nameof (PurgeErpData), typeof (DataBaseHelper));
                this.PurgeErpData();
                foreach (T_ERP_DATA tErpData in tErpDataList)
                    this.InsertErpData(tErpData);
                // The imported file replaces any earlier backup at ERP_CSV_DATA_FILE_BACKUP; after
                // a successful move it is gone from filePath. If the move throws, the result is
                // false even though the rows are already inserted.
                if (!Directory.Exists(Path.GetDirectoryName(GESCOMConst.ERP_CSV_DATA_FILE_BACKUP)))
                    Directory.CreateDirectory(Path.GetDirectoryName(GESCOMConst.ERP_CSV_DATA_FILE_BACKUP));
                if (File.Exists(GESCOMConst.ERP_CSV_DATA_FILE_BACKUP))
                    File.Delete(GESCOMConst.ERP_CSV_DATA_FILE_BACKUP);
                File.Move(filePath, GESCOMConst.ERP_CSV_DATA_FILE_BACKUP);
                return true;
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors de l'extraction des données de l'ERP du fichier csv", typeof (DataBaseHelper), ex);
                return false;
            }
        }

        /// <summary>
        /// Parses the 5-field layout: no dates are set, and an empty employer field stays an empty
        /// string rather than becoming null.
        /// </summary>
        private bool InsertDataFromLightCsv(string filePath)
        {
            int parsedRows = 0;
            try
            {
                LogFileManager.Info(nameof(InsertDataFromLightCsv), typeof(DataBaseHelper));
                List<T_ERP_DATA> tErpDataList = new List<T_ERP_DATA>();
                // Blank lines are dropped before splitting, so a trailing empty line does not stop
                // the parse; a non-blank line with fewer than 5 fields throws on indexing, which
                // abandons the file before the purge.
                foreach (T_ERP_DATA erpData in File.ReadAllLines(filePath, Encoding.GetEncoding(1252)).Skip(1).Where(line => !string.IsNullOrEmpty(line)).Select(line => line.Split(';')).Select(parts => new T_ERP_DATA()
                {
                    Employer = parts[0],
                    SerialNumber = parts[1],
                    NameSurname = parts[2],
                    Email = parts[3],
                    ElectronicAccept = parts[4]
                }))
                {
                    tErpDataList.Add(erpData);
                    // parsedRows counts rows parsed so far, which is used to point the error log at the
                    // failing line.
                    ++parsedRows;
                }
                LogFileManager.Info(nameof (PurgeErpData), typeof (DataBaseHelper));
                this.PurgeErpData();
                foreach (T_ERP_DATA erpData in tErpDataList)
                    this.InsertErpData(erpData);
                // Same backup step as the full parser: any earlier backup is replaced, and the
                // source file is moved away on success.
                if (!Directory.Exists(Path.GetDirectoryName(GESCOMConst.ERP_CSV_DATA_FILE_BACKUP)))
                    Directory.CreateDirectory(Path.GetDirectoryName(GESCOMConst.ERP_CSV_DATA_FILE_BACKUP));
                if (File.Exists(GESCOMConst.ERP_CSV_DATA_FILE_BACKUP))
                    File.Delete(GESCOMConst.ERP_CSV_DATA_FILE_BACKUP);
                File.Move(filePath, GESCOMConst.ERP_CSV_DATA_FILE_BACKUP);
                return true;
            }
            catch (Exception ex)
            {
                // parsedRows + 2 turns the count into a 1-based file line that includes the header. For
                // example, if the third data row fails, parsedRows is 2 and the log names line 4.
                LogFileManager.Error($"Une erreur est survenue lors de l'extraction des données de l'ERP du fichier csv, erreur au niveau de la ligne = {parsedRows + 2}", typeof (DataBaseHelper), ex);
                return false;
            }
        }

        /// <summary>
        /// Case-insensitive check against "1", "true", "yes" and "oui"; any other text gives false,
        /// and a null value throws on ToLower.
        /// </summary>
        private static bool ConvertToBool(string value)
        {
            return value.ToLower() == "1" || value.ToLower() == "true" || (value.ToLower() == "yes" || value.ToLower() == "oui");
        }

        /// <summary>
        /// True as soon as T_ERP_DATA holds at least one row, so a successful import turns this on
        /// and a purge with no new rows turns it off; a database error is logged and gives false.
        /// </summary>
        public bool IsDoubleVerificationEnabled()
        {
            try
            {
                return this._model.T_ERP_DATA != null && this._model.T_ERP_DATA.Any<T_ERP_DATA>();
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors de la double verification", typeof (DataBaseHelper), ex);
                return false;
            }
        }

        /// <summary>
        /// Requires an exact match on both serial number and name. With an employer, a row of that
        /// employer or one with a null employer satisfies it; with no employer, the employer column
        /// is ignored. Any error is logged and gives false.
        /// </summary>
        public bool IsEmployeeExistErp(string matricule, string name, string employer)
        {
            try
            {
                return string.IsNullOrEmpty(employer) ? this._model.T_ERP_DATA.Any(c => c.SerialNumber == matricule && c.NameSurname == name) : this._model.T_ERP_DATA.Any(c => c.SerialNumber == matricule && c.NameSurname == name && c.Employer == employer) || this._model.T_ERP_DATA.Any(c => c.SerialNumber == matricule && c.NameSurname == name && c.Employer == null);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof (DataBaseHelper), ex);
                return false;
            }
        }

        /// <summary>
        /// Matches like IsEmployeeExistErp but returns the acceptance value, preferring a row of
        /// the exact employer over a null-employer row. The result is null when nothing matches,
        /// when the matched row's acceptance is itself null, or when a query fails, and the caller
        /// cannot tell these cases apart.
        /// </summary>
        public string GetErpAcceptation(string matricule, string name, string employer)
        {
            try
            {
                T_ERP_DATA erpDataAccepted = string.IsNullOrEmpty(employer) ? this._model.T_ERP_DATA.FirstOrDefault(c => c.SerialNumber == matricule && c.NameSurname == name) : (this._model.T_ERP_DATA.Any(c => c.SerialNumber == matricule && c.NameSurname == name && c.Employer == employer) ? this._model.T_ERP_DATA.FirstOrDefault(c => c.SerialNumber == matricule && c.NameSurname == name && c.Employer == employer) : this._model.T_ERP_DATA.FirstOrDefault(c => c.SerialNumber == matricule && c.NameSurname == name && c.Employer == null));
                if (erpDataAccepted != null)
                    return erpDataAccepted.ElectronicAccept;
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof (DataBaseHelper), ex);
            }
            return null;
        }
    }
}
