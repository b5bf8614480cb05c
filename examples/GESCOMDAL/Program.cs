using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using GESCOMBLL;
using GESCOMDAL;
using PeldaRa;
using PeldaRa.Configuration;
using PeldaRa.Input;
using static PeldaRa.GESCOMEnum;

namespace GESCOMDAL.Example
{
    /// <summary>
    /// Imports the ERP staff of the MariaDB table gescom_example.staff (filled by erp_staff.sql) into
    /// T_ERP_DATA, then checks the employee indexes of a payslip model against it for a known and an
    /// unknown employee. Argument: the MariaDB server (default localhost).
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            GESCOMUtility.CreateHistoricDatabase();
            var erp = new ErpDataConfiguration(
                new DataBaseConfiguration { DataBaseType = DataBaseType.MYSQL, Server = args.Length > 0 ? args[0] : "localhost", DataBase = "gescom_example", UserName = "gescom_example" },
                "SELECT employer, number, name, mail, accept FROM staff");
            bool imported = new DataBaseHelper().PopulateErpTable(Path.Combine(GESCOMConst.HISTORIC_FOLDER, "ErpData.csv"), erp, out string error);
            Console.WriteLine("Import from MariaDB: " + imported + " " + error);
            using (var connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
            {
                connection.Open();
                using (SQLiteDataReader reader = new SQLiteCommand("SELECT Id, Employer, SerialNumber, NameSurname, ElectronicAccept FROM T_ERP_DATA", connection).ExecuteReader())
                    while (reader.Read())
                        Console.WriteLine("  T_ERP_DATA " + reader[0] + ": " + reader[1] + " | " + reader[2] + " | " + reader[3] + " | " + reader[4]);
            }
            Console.WriteLine("Backup CSV " + GESCOMConst.ERP_CSV_DATA_FILE_BACKUP + " exists: " + File.Exists(GESCOMConst.ERP_CSV_DATA_FILE_BACKUP));

            // the model "Bulletin" reads the serial number, the name and the employer from three zones
            var matching = new MatchingModels();
            matching.MatchModels.Add(new MatchingModel("Bulletin", new List<MatchIndex> { new MatchIndex("Matricule", "SerialNumber"), new MatchIndex("Nom", "NameSurname"), new MatchIndex("Employeur", "Employer") }));
            matching.Save(GESCOMConst.MODELS_MATCHING_INDEX_FILE);
            bool? known = Check("M001", "Jean Dupont");
            bool? unknown = Check("M999", "Jean Inconnu");
            return imported && known == true && unknown == false ? 0 : 1;
        }

        private static bool? Check(string serialNumber, string name)
        {
            var model = new ZoneModel
            {
                Name = "Bulletin",
                Zones = new List<ZoneIndex>
                {
                    new ZoneIndex { Value = "Matricule", Sample = serialNumber },
                    new ZoneIndex { Value = "Nom", Sample = name },
                    new ZoneIndex { Value = "Employeur", Sample = "ACME" }
                }
            };
            bool? consistent = new CoherenceVerifier().Verify(model, "example", "bulletin.pdf", out ErrorMessage errorMessage, true);
            Console.WriteLine("Consistency of " + serialNumber + " " + name + ": " + consistent + " (" + errorMessage + ")");
            return consistent;
        }
    }
}
