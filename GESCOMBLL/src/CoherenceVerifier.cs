using System;
using System.Linq;
using GESCOMDAL;
using OPI;
using PeldaRa.Input;
using static PeldaRa.GESCOMEnum;

namespace GESCOMBLL
{
    /// <summary>
    /// Checks the employee indexes of a document against the consistency data (T_CONSISTENCY_DATA)
    /// or, once ERP data has been imported, against the ERP data (T_ERP_DATA). The matching file of
    /// the model (MatchingModels: IdMatchIndex = zone Value, IdErpIndex = column) tells which zone
    /// holds SerialNumber, NameSurname, Employer and ElectronicAccept.
    /// </summary>
    public class CoherenceVerifier
    {
        /// <summary>
        /// true: consistent. false: not consistent, errorMessage is then CheckIndex. null: not
        /// decided (no matching for the model, a serial number met for the first time, or a
        /// database error). isProcessing is true during the automatic processing: a new employee
        /// is then recorded as not validated yet. It is false once a person has validated the
        /// document: the values are then recorded as validated (UpdateCoherence).
        /// </summary>
        public bool? Verify(ZoneModel model, string fileId, string path, out ErrorMessage errorMessage, bool isProcessing)
        {
            errorMessage = ErrorMessage.None;
            try
            {
                MatchingModel matching = MatchingModel.GetMatchingModelByModelName(model.Name, MatchingModels.GetMatchingModels);
                if (matching?.MatchingIndex == null || !matching.MatchingIndex.Any())
                    return null;
                Func<string, string> value = column =>
                {
                    MatchIndex match = matching.MatchingIndex.FirstOrDefault(m => m.IdErpIndex == column);
                    return match == null ? null : model.Zones.FirstOrDefault(z => z.Value == match.IdMatchIndex)?.Sample;
                };
                string matricule = value("SerialNumber"), name = value("NameSurname"), employer = value("Employer");
                DataBaseHelper dataBaseHelper = new DataBaseHelper();
                string accept = value("ElectronicAccept") ?? dataBaseHelper.GetErpAcceptation(matricule, name, employer);
                bool known = dataBaseHelper.IsMatriculeExist(matricule, employer);
                bool? consistent;
                if (dataBaseHelper.IsDoubleVerificationEnabled())
                    consistent = dataBaseHelper.IsEmployeeExistErp(matricule, name, employer);
                else if (known)
                    consistent = dataBaseHelper.GetMatriculeForName(name, employer).Contains(matricule);
                else
                    consistent = null;
                LogFileManager.Info("Cohérence du document " + fileId + " (" + path + ") : " + consistent, typeof (CoherenceVerifier));
                if (consistent == false)
                {
                    errorMessage = ErrorMessage.CheckIndex;
                    return false;
                }
                if (!isProcessing)
                    dataBaseHelper.UpdateCoherence(matricule, employer, name, accept);
                else if (!known)
                    dataBaseHelper.InsertCoherence(matricule, employer, name, accept, false);
                return consistent;
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Erreur lors de la vérification de la cohérence du document " + fileId, typeof (CoherenceVerifier), ex);
                return null;
            }
        }
    }
}
