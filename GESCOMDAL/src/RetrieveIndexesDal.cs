/*
 * Lists every document where DO_Domaine is 0, with its depot, collaborator, payer account and line
 * totals. The query runs through DBHelper without parameters.
 */
using PeldaRa;
using System.Data;

namespace GESCOMDAL
{
    public class RetrieveIndexesDal
    {
        private string _sqlRequest = null;

        public DataTable GetIndexes()
        {
            // Unlike the details query, these inner joins drop any document that lacks a depot,
            // collaborator, payer account or at least one line. Totals are grouped by DL_Taxe1,
            // giving one row per tax value.
            _sqlRequest = "SELECT DO_Domaine,DO_Type,DO_Date,DO_Tiers,E.CT_NumPayeur,CT_Telecopie,CT_Telephone,CT_Adresse,CT_Contact,CT_CodePostal,CT_Ville,CT_Pays,CT_Identifiant,DO_Statut,DO_Ref,E.CA_Num,AB_No,CO_Nom,CO_Prenom,R.*\r\n                FROM F_DOCENTETE E join F_DEPOT D on E.DE_No = D.DE_No\r\n                 join F_COLLABORATEUR Co on E.CO_No = Co.CO_No\r\n                 join F_COMPTET C on E.CT_NumPayeur = C.CT_Num \r\n                 join (select E.DO_Piece,sum(DL_MontantHT) DL_MontantHT,DL_Taxe1 \r\n\t\t                from F_DOCENTETE E join F_DOCLIGNE L on E.DO_Piece=L.DO_Piece  \r\n\t\t                group by E.DO_Piece,DL_Taxe1) R on E.DO_Piece = R.DO_Piece\r\n                WHERE E.DO_Domaine = 0";
                       
            return DBHelper.Instance.GetDataTable(_sqlRequest); 
        }
    }
}
