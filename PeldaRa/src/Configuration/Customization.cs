/*
 * Describes product branding and interface options read from an XML file. The element names are
 * fixed by the XmlElement attributes, so properties can be renamed in code without touching the
 * file, but the file's tags cannot change. Callers get an instance through the static
 * ProductCustomization property, which calls ObjectXMLSerializer.Load on the file each time it is
 * read. If loading throws, the error is logged and a default instance is returned, with null
 * strings and false flags.
 */
using OPI;
using System;
using System.Xml.Serialization;

namespace PeldaRa.Configuration
{
    /// <summary>
    /// The file's root element must be named Customization for the load to match this type.
    /// </summary>
    [XmlRoot("Customization")]
    public class Customization
    {
        [XmlElement("PRODUCT_NAME")]
        public string ProductName { get; set; }

        [XmlElement("SERVICE_NAME")]
        public string ServiceName { get; set; }

        [XmlElement("WATCHER_SERVICE_NAME")]
        public string WatcherServiceName { get; set; }

        [XmlElement("WATCHER_SERVICE_VALIDATION_NAME")]
        public string WatcherServiceValidationName { get; set; }

        [XmlElement("ISVISIBLE_LEFT_MENU_ICON")]
        public bool IsVisibleLeftMenuIcon { get; set; }

        [XmlElement("ISVISIBLE_HEADER_ICON")]
        public bool IsVisibleHeaderIcon { get; set; }

        [XmlElement("ISVISIBLE_TITLE_ICON")]
        public bool IsVisibleTitleIcon { get; set; }

        [XmlElement("ISVISIBLE_SUPPORT_MENU")]
        public bool isVisibleSupportMenu { get; set; }

        [XmlElement("URL_HELP")]
        public string urlHelp { get; set; }

        [XmlElement("SDPHelp")]
        public bool isSDPHelp { get; set; }

        [XmlElement("Culture")]
        public string culture { get; set; }

        [XmlElement("SHARED_FOLDER")]
        public string sharedFolder { get; set; }

        [XmlElement("DEFAULT_IPADDRESS")]
        public string DefaultIpAddress { get; set; }

        [XmlElement("FOREGROUND_HEADER_TITLE")]
        public string foregroundHeaderTitle { get; set; }

        [XmlElement("BACKGROUND_COLOR")]
        public string backgroundColor { get; set; }

        [XmlElement("FOREGROUND_SUB_MENU_LABEL")]
        public string foregroundSubMenuLabel { get; set; }

        [XmlElement("PRESSED_FOREGROUND_SUB_MENU_LABEL")]
        public string pressedForegroundSubMenuLabel { get; set; }

        [XmlElement("FOREGROUND_BUTTON_LABEL")]
        public string foregroundButtonLabel { get; set; }

        [XmlElement("FOREGROUND_TEXT")]
        public string foregroundText { get; set; }

        [XmlElement("DMS_ROOT_NODE")]
        public string dmsRootNode { get; set; }

        /// <summary>
        /// XML element names are case-sensitive, so the file must use this exact spelling,
        /// including the lowercase l.
        /// </summary>
        [XmlElement("ABOUT_TEXT_VISIBIlITY")]
        public bool aboutTextVisibility { get; set; }

        [XmlElement("SPLASH_VERSION_FOREGROUND")]
        public string splashVersionForeground { get; set; }

        [XmlElement("ISVISIBLE_WIZARD_SUB_MENU")]
        public bool isVisibleWizardSubMenu { get; set; }

        [XmlElement("ISVISIBLE_CLASSEMENT_SUB_MENU")]
        public bool isVisibleClassementSubMenu { get; set; }

        [XmlElement("ISVISIBLE_ERPSAGE")]
        public bool isVisibleERPSage { get; set; }

        [XmlElement("LICENCE_PRODUCT_DEMO")]
        public string LicenceProductDemo { get; set; }

        [XmlElement("ISHTTPS_DEFAULT")]
        public bool isHttpsDefault { get; set; }

        [XmlElement("ISVISIBLE_LANGAGE_ICON")]
        public bool IsVisibleLangageIcon { get; set; }

        [XmlElement("Has_Licence_Activation")]
        public bool HasLicenceActivation { get; set; }


        /// <summary>
        /// There is no backing field, so every read goes back to the file. Repeated reads cost file
        /// I/O each time and can return different values if the file changes in between.
        /// </summary>
        public static Customization ProductCustomization
        {
            get
            {
                try
                {
                    return ObjectXMLSerializer<Customization>.Load(GESCOMConst.CustomisationFile);
                }
                catch (Exception ex)
                {
                    // Any exception from loading is caught here. The caller cannot tell this
                    // fallback instance from one that was loaded.
                    OPI.LogFileManager.Error("error loading file: " + GESCOMConst.CustomisationFile, typeof(Customization), ex);
                    return new Customization();
                }
            }
        }
    }
}
