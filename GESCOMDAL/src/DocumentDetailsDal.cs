/*
 * Loads one document by its piece reference through the shared DBHelper, keeping only rows where
 * DO_Domaine is 0. GetDetails returns the header with its depot, collaborator, payer account and
 * line totals. GetData returns only the type and the collaborator's name.
 */
using System.Data;
using System.Data.SqlClient;

namespace GESCOMDAL
{
    public class DocumentDetailsDal
    {
        private string _sqlRequest = null;

        public DataTable GetDetails(string reference)
        {
            // Left outer joins keep the header even when the depot, collaborator, account or lines
            // are missing, and those columns come back null. The subquery sums DL_MontantHT for
            // each DL_Taxe1, so a document whose lines carry two tax values returns two rows.
            _sqlRequest = "SELECT DO_Domaine,DO_Type,DO_Date,DO_Tiers,E.CT_NumPayeur,CT_Telecopie,CT_Telephone,CT_Adresse,CT_Contact,CT_CodePostal,CT_Ville,CT_Pays,CT_Identifiant,DO_Statut,DO_Ref,E.CA_Num,AB_No,CO_Nom,CO_Prenom,R.*\r\n                FROM F_DOCENTETE E LEFT OUTER join F_DEPOT D on E.DE_No = D.DE_No\r\n                LEFT OUTER join F_COLLABORATEUR Co on E.CO_No = Co.CO_No\r\n                LEFT OUTER join F_COMPTET C on E.CT_NumPayeur = C.CT_Num \r\n                LEFT OUTER join (select E.DO_Piece,sum(DL_MontantHT) DL_MontantHT,DL_Taxe1 \r\n\t\t                from F_DOCENTETE E LEFT OUTER join F_DOCLIGNE L on E.DO_Piece=L.DO_Piece  \r\n\t\t                group by E.DO_Piece,DL_Taxe1) R on E.DO_Piece = R.DO_Piece\r\n                WHERE E.DO_Domaine = 0 and E.DO_Piece = @reference";
                       

            // A null reference becomes an empty string, so the parameter always has a value.
            return DBHelper.Instance.GetDataTable(_sqlRequest, new SqlParameter("@reference", reference ?? string.Empty));
        }

        public DataTable GetData(string reference)
        {
            _sqlRequest = "SELECT DO_Type,CO_Nom,CO_Prenom\r\n                FROM F_DOCENTETE E LEFT OUTER join F_DEPOT D on E.DE_No = D.DE_No\r\n                LEFT OUTER join F_COLLABORATEUR Co on E.CO_No = Co.CO_No\r\n                WHERE E.DO_Domaine = 0 and E.DO_Piece = @reference";

            return DBHelper.Instance.GetDataTable(_sqlRequest, new SqlParameter("@reference", reference ?? string.Empty));
        }
    }
}
