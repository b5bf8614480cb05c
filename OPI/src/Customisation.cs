/*
 * Holds display customisation settings read from the XML file named by OPIConst.CustomisationFile;
 * each property maps to the XML element named in its attribute.
 */
using System;





using System.Xml.Serialization;



namespace OPI

{
    public class Customisation

    {



        [XmlElement("PRODUCT_NAME")]

        public String ProductName { get; set; }



        [XmlElement("FOREGROUND_GroupBox")]

        public String ForegroundGroupBox { get; set; }



        [XmlElement("ACTIVATION_MESSAGE_VISIBLE")]

        public Boolean ActivationMessageVisible { get; set; }





        public static Customisation OPICustomization

        {

            get {

                // Every read of OPICustomization loads and deserialises the file again, with
                // nothing cached. If loading fails, the error is logged and a default instance is
                // returned, with null strings and ActivationMessageVisible false.
                try { return ObjectXMLSerializer<Customisation>.Load(OPIConst.CustomisationFile); }

                catch (Exception ex) { LogFileManager.Error("error loading file: " + OPIConst.CustomisationFile, typeof(Customisation), ex); return new Customisation(); }



            }

        }

    }

}
