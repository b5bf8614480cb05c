using System;
using System.Collections.Generic;
using System.Data;
using GESCOMDAL;
using OPI;
using PeldaRa.Input;

namespace GESCOMBLL
{
    /// <summary>
    /// Indexes of one SAGE sales document, read by its reference (DO_Piece) through
    /// DocumentDetailsDal.
    /// </summary>
    public class DocumentDetailsBo
    {
        /// <summary>
        /// One index per column of the first row, in the column order of the query (DO_Domaine,
        /// DO_Type, DO_Date, ...): Name is the column name and Sample its value. An unknown
        /// reference gives an empty list, a database error gives null.
        /// </summary>
        public List<Index> GetIndexes(string reference)
        {
            try
            {
                DataTable details = new DocumentDetailsDal().GetDetails(reference);
                List<Index> indexes = new List<Index>();
                if (details.Rows.Count > 0)
                    foreach (DataColumn column in details.Columns)
                        indexes.Add(new Index(column.ColumnName, details.Rows[0][column].ToString(), column.ColumnName));
                return indexes;
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Erreur lors de la lecture du document " + reference, typeof (DocumentDetailsBo), ex);
                return null;
            }
        }
    }
}
