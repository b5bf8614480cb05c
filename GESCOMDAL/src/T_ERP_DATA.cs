/*
 * Plain data class for rows of the T_ERP_DATA set in ErpManagerEntities. Its three dates are
 * nullable, so a missing date is null rather than DateTime.MinValue.
 */
using System;

namespace GESCOMDAL
{
    public class T_ERP_DATA
    {
        public long Id { get; set; }
        public string Employer { get; set; }
        public string SerialNumber { get; set; }
        public string NameSurname { get; set; }
        public Nullable<System.DateTime> StartDate { get; set; }
        public Nullable<System.DateTime> EndDate { get; set; }
        public Nullable<System.DateTime> PayementDate { get; set; }
        public string Email { get; set; }
        public string ElectronicAccept { get; set; }
    }
}
