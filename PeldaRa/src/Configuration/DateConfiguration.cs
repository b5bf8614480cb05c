/*
 * Supplies the choice lists for date settings, each packed into one string with '|' between
 * options: six date formats, five culture names and two day choices.
 */
namespace PeldaRa.Configuration
{
    public class DateConfiguration
    {
        public string DateFormat { get; set; }
        public string Culture { get; set; }

        public string DayChoice { get; set; }

        public DateConfiguration()
        {
            DateFormat =
                "dd/MM/yyyy|dd-MM-yyyy|dd.MM.yyyy|yyyy/MM/dd|yyyy-MM-dd|yyyy.MM.dd";
            Culture = "FR-FR|EN-GB|IT-IT|DE-DE|PT-PT";
            DayChoice = "Select a day|Last Day";
        }
    }
}
