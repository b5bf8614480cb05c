/*
 * Models an update manifest stored as XML: a list of application files with size and digest, and a
 * list of dependencies, each with a name, destination folder and file type. UpdateInformation
 * saves and reloads those two lists through ObjectXMLSerializer at the path given to its
 * two-argument constructor. The path and the list of available versions are marked XmlIgnore and
 * are never written.
 */
using PeldaRa;
using OPI;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PeldaRa.Update
{
    /// <summary>
    /// XmlInclude lets the serializer accept both derived classes wherever UpdateFileInfo is
    /// declared.
    /// </summary>
    [XmlInclude(typeof(ApplicationFile))]
    [XmlInclude(typeof(Dependency))]
    public class UpdateFileInfo
    {
        public string DestinationPath { get; set; }
        public GESCOMEnum.FileType FileType { get; set; }
        public string FileName { get; set; }
    }

    public class ApplicationFile : UpdateFileInfo
    {
        public string FileSize { get; set; }
        public string DigestValue { get; set; }
        /// <summary>
        /// Not serialized, so a reloaded entry has an empty download path until it is set again.
        /// </summary>
        [XmlIgnore]
        public string DownloadPath { get; set; }

        public ApplicationFile()
        {
            FileName = string.Empty;
            FileSize = "0";
            DigestValue = string.Empty;
            DownloadPath = string.Empty;
            // Defaults are size "0", the base folder as destination and type Exe; values read from
            // the XML replace them on load.
            DestinationPath = GESCOMConst.BASE_FOLDER;
            FileType = GESCOMEnum.FileType.Exe;
        }
    }

    public class Dependency : UpdateFileInfo
    {
        public Dependency()
        {
            FileName = string.Empty;
            DestinationPath = string.Empty;
            FileType = GESCOMEnum.FileType.Exe;
        }
    }


    public class UpdateInformation
    {
        [XmlArrayItem("ApplicationFile")]
        public List<ApplicationFile> ApplicationFiles { get; set; }

        [XmlArrayItem("Dependency")]
        public List<Dependency> Dependencies { get; set; }

        [XmlIgnore]
        public List<ApplicationVersion> AvailableVersions { get; set; }

        [XmlIgnore]
        public string InformationFilePath { get; private set; }

        public void Save()
        {
            try
            {
                ObjectXMLSerializer<UpdateInformation>.Save(this, InformationFilePath);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("unable to save information", GetType(), ex);
            }
        }

        public void Load()
        {
            try
            {
                // Replaces both lists with those read from the file. A failure is only logged.
                ApplicationFiles = ObjectXMLSerializer<UpdateInformation>.Load(InformationFilePath).ApplicationFiles;
                Dependencies = ObjectXMLSerializer<UpdateInformation>.Load(InformationFilePath).Dependencies;
            }
            catch (Exception ex)
            {
                LogFileManager.Error("unable to load information", GetType(), ex);
            }
        }

        /// <summary>
        /// Parameterless constructor for the serializer. It sets no path, so Save and Load need an
        /// instance built with the other constructor.
        /// </summary>
        public UpdateInformation()
        {
            ApplicationFiles = new List<ApplicationFile>();
            Dependencies = new List<Dependency>();
        }

        public UpdateInformation(string path, List<ApplicationVersion> versions)
        {
            ApplicationFiles = new List<ApplicationFile>();
            Dependencies = new List<Dependency>();
            AvailableVersions = versions;
            InformationFilePath = path;
        }
    }
}
