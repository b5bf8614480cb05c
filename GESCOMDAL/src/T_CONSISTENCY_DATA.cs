/*
 * Plain data class for rows of the T_CONSISTENCY_DATA set in ErpManagerEntities; the nullable
 * properties allow a missing validation flag and date.
 */
using System;

namespace GESCOMDAL
{
    public class T_CONSISTENCY_DATA
    {
        public long Id { get; set; }
        public string SerialNumber { get; set; }
        public string NameSurname { get; set; }
        public string ElectronicAccept { get; set; }
        public Nullable<bool> InitialValidation { get; set; }
        public Nullable<System.DateTime> ValidationDate { get; set; }
        public string Employer { get; set; }
    }
}
