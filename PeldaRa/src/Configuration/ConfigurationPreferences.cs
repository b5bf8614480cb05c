/*
 * Holds the user's preferences as a mutable settings object. The parameterless constructor sets
 * the defaults, so a new instance, or one only partly filled from XML, starts with usable values.
 */
using System;
using System.Xml.Serialization;

namespace PeldaRa.Configuration
{
    public class ConfigurationPreferences
    {
        public int PurgeDay { get; set; }
        /// <summary>
        /// Written as an xs:date element, so only the date part is stored and the time of day taken
        /// from DateTime.Now is lost on a round trip.
        /// </summary>
        [XmlElement(DataType = "date", ElementName = "DateNextPurge")]
        public DateTime? DateNextPurge { get; set; }

        public UpdateMode UpdateMode { get; set; }

        public bool IsServiceModeActivated { get; set; }

        public string Langue { get; set; }

        public bool IsBpeActivated { get; set; }

        public bool IsNotificationActivated { get; set; }

        public int NotificationTimeLaps { get; set; }

        public string ImageResolution { get; set; }

        public string ReplaceCaracter { get; set; }

        public int INTERNAL_PROD { get; set; }

        /// <summary>
        /// NotificationTimeLaps, IsNotificationActivated and INTERNAL_PROD are not set here and
        /// keep the type defaults 0 and false.
        /// </summary>
        public ConfigurationPreferences()
        {
            PurgeDay = 0;
            UpdateMode = PeldaRa.Configuration.UpdateMode.Automatic;
            IsServiceModeActivated = false;
            IsBpeActivated = false;
            DateNextPurge = DateTime.Now;
            Langue = "FR-FR";
            ImageResolution = "96";
            ReplaceCaracter = "_";
        }

    }
}
