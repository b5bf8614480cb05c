/*
 * Describes one output destination, a Windows or network folder, and copies a generated document
 * into it. Send reads the folder id, zone model name, source path and index entries from a
 * positional argument array. It then loads the folder definition from the zone model and checks
 * its first sending condition against the indexes. Next it runs the renaming step and passes the
 * result to AddDocumentToFolder, which signs in to a remote share when needed before SendDocument
 * creates the target directory and copies the file. Every outcome, success or failure, comes back
 * as a SendStatus rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PeldaRa.Configuration;
using PeldaRa.Input;
using OPI;

namespace PeldaRa.Output
{
    public class OutputWindowsFolder : INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// Backing fields exist so the two setters below can raise PropertyChanged for data
        /// binding.
        /// </summary>
        private string _rootFolder;
        private string _rootFolderLabel;

        #region Properties

        public string IdWindowsFolder { get; set; }

        public string RootFolder
        {
            get { return _rootFolder; }
            set
            {
                // The notification below sits outside this test, so PropertyChanged fires on every
                // assignment, including when the value is unchanged.
                if(_rootFolder != value)
                    _rootFolder = value;

                OnPropertyChanged("RootFolder");
            }
        }
        /// <summary>
        /// Excluded from XML serialization, so after loading a configuration the label stays at
        /// whatever the constructor or later code assigns.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string RootFolderLabel
        {
            get { return _rootFolderLabel; }
            set
            {
                if(_rootFolderLabel != value)
                    _rootFolderLabel = value;

                OnPropertyChanged("RootFolderLabel");
            }
        }

        public bool UseRemoteFolder { get; set; }
        public RemoteFolderParams RemoteFolderParameters { get; set; }
        public string FolderNaming { get; set; }
        public string DocumentNaming { get; set; }
        public Conditions ListConditions { get; set; }

        #endregion

        /// <summary>
        /// Every string starts as empty rather than null, and both reference properties get fresh
        /// objects, so Equals and the naming checks compare real values on a new instance.
        /// </summary>
        public OutputWindowsFolder()
        {
            IdWindowsFolder = String.Empty;
            RootFolder = String.Empty;
            RootFolderLabel = String.Empty;
            FolderNaming = String.Empty;
            DocumentNaming = String.Empty;
            UseRemoteFolder = false;
            RemoteFolderParameters = new RemoteFolderParams();
            ListConditions = new Conditions();
        }

        /// <summary>
        /// Same defaults as the parameterless constructor, with the caller's id kept as
        /// IdWindowsFolder.
        /// </summary>
        public OutputWindowsFolder(string id)
        {
            IdWindowsFolder = id;
            RootFolder = String.Empty;
            RootFolderLabel = String.Empty;
            FolderNaming = String.Empty;
            DocumentNaming = String.Empty;
            UseRemoteFolder = false;
            RemoteFolderParameters = new RemoteFolderParams();
            ListConditions = new Conditions();
        }

        /// <summary>
        /// Implémente l'Event "PropertyChanged"
        /// Pour .NET 4.0 && 4.5
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if(handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// MemberwiseClone is shallow: the copy shares the same RemoteFolderParams and Conditions
        /// objects with the original, so changing those through one instance shows in the other.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Compares only the id, root folder, both naming patterns and the remote flag; the label,
        /// remote parameters and conditions are ignored. A null argument throws on the first
        /// comparison, which the catch logs and turns into false.
        /// </summary>
        public bool Equals(OutputWindowsFolder outputWindowsFolder)
        {
            try
            {
                if(IdWindowsFolder != outputWindowsFolder.IdWindowsFolder)
                    return false;
                if(RootFolder != outputWindowsFolder.RootFolder)
                    return false;
                if(FolderNaming != outputWindowsFolder.FolderNaming)
                    return false;
                if(DocumentNaming != outputWindowsFolder.DocumentNaming)
                    return false;
                if(UseRemoteFolder != outputWindowsFolder.UseRemoteFolder)
                    return false;
            }
            catch(Exception ex)
            {
                LogFileManager.Error("", this.GetType(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Envoi du document sur l'emplacement associé à cet élément.
        /// </summary>
        /// <param name="args">Argument décrivant le document</param>
        /// <param name="startIndexForArgs">Indice du premier élément de l'argument qui correspond
        /// "aux valeurs"</param>
        public SendStatus Send(string[] args, int startIndexForArgs)
        {
            // Stays null only until one of the branches below assigns it; every path through the
            // method sets it before returning.
            SendStatus sendStatus = null;

            // On prépare les variables suivantes pour générer un message d'erreur correct 
            // si exception.
            string idFolder = null;
            // Declared outside the try so the outer catch can still put the root folder into the
            // error status once the definition has been found.
            OutputWindowsFolder outputWindowsFolder = null;

            try
            {
                LogFileManager.Debug("Début de l'envoi sur le dossier windows", this.GetType());

                // Positions are relative to startIndexForArgs: the folder id is 7 slots before it,
                // the zone model name 3 before, and the source file path 1 before.
                idFolder = args[startIndexForArgs - 7];
                var zoneModel = ZoneModel.GetModelByName(args[startIndexForArgs - 3]);
                outputWindowsFolder = zoneModel.GetWindowsFolder(idFolder);

                // A null result means the zone model no longer has a folder with this id; the
                // status then carries no paths and the final flag is false.
                if(outputWindowsFolder == null)
                    sendStatus = new SendStatus(false, "PeldaRa.Output.FolderDeletedFromConfiguration", String.Empty, null, null, null, false);
                else
                {
                    // Variables
                    var physicalPath = args[startIndexForArgs - 1];

                    // Construction de la liste des indices
                    var indexes = new List<Index>();
                    // Index entries start one slot after startIndexForArgs, so the element at that
                    // position is skipped. Each entry is split on '=', and fields 0, 1 and 3
                    // become name, sample value and description. For example,
                    // "Client=ACME=x=Customer" gives name Client, value ACME and description
                    // Customer. An entry with fewer than four fields throws, and the outer catch
                    // reports it as a generic folder error.
                    for(var i = startIndexForArgs + 1; i < args.Length; i++)
                    {
                        // On a le nom de l'indexe XXX=YYYY => XXX est l'indexe
                        var indexName = args[i].Split(new[] { '=' })[0];
                        // On a la valeur associée YYYY
                        var indexValue = args[i].Split(new[] { '=' })[1].Replace(GESCOMConst.IdentiferMultiValuesSeparator, ";");
                        // Get Description
                        var description = args[i].Split(new[] { '=' })[3];
                        indexes.Add(new Index { Name = indexName, Description = description, Sample = indexValue });
                    }

                    // Stays false unless VerifyCondition returns true, so a failed parse that
                    // yields a null value or reference also counts as an unmet condition.
                    bool conditionValidated = false;
                    var sb = new StringBuilder();
                    // Vérification des conditions
                    if(outputWindowsFolder.ListConditions != null && outputWindowsFolder.ListConditions.Condition != null && outputWindowsFolder.ListConditions.Condition.Any())
                    {
                        // Only the first condition in the list is evaluated; any further entries
                        // have no effect on sending.
                        var sendingCondition = outputWindowsFolder.ListConditions.Condition[0];
                        // Null when no index carries the condition's name; any exception that
                        // causes later in this block is handled by the catch below.
                        Index index = indexes.FirstOrDefault(x => x.Name == sendingCondition.IndexName);
                        {
                            try
                            {
                                // Statically bound: under Mono a dynamic call into GESCOMUtility
                                // fails, as its WPF-typed members do not load there.
                                object value;
                                object valueToVerify;
                                // Parsing des valeurs de l'index et de la condition
                                GESCOMUtility.ParseIndexAndConditionValues(index, sendingCondition.Value, out value, out valueToVerify);

                                //Verification de la condition
                                if(value != null && valueToVerify != null)
                                    conditionValidated = GESCOMUtility.VerifyCondition(value, valueToVerify, sendingCondition.Operator);
                                // Builds the text for the tooltip message, for example
                                // "AmountGT100 , Amount=250". If anything here or above throws,
                                // the catch uses whatever text was gathered so far.
                                sb.Append(sendingCondition.IndexName).Append(sendingCondition.Operator).Append(sendingCondition.Value).Append(" , ").Append(index.Name).Append("=").Append(value);
                            }
                            catch(Exception ex)
                            {
                                // A condition that cannot be evaluated ends the send at once: the
                                // renaming and copy steps below are skipped, and the final flag is
                                // true, as for an unmet condition.
                                sendStatus = new SendStatus(false,
                               sb.Length > 0
                                ? String.Format(OPI.I18n._("NorvaNor.ItemOutputModel.OutputToolTipMessage"), outputWindowsFolder.RootFolder, sb.ToString())
                                : "PeldaRa.Output.UnverifiedCondition",
                               String.Empty, idFolder, String.Empty, outputWindowsFolder.RootFolder, true);
                                LogFileManager.Error("Problème de verification de la condition d'envoi windows Folder", typeof(OutputWindowsFolder), ex);
                                return sendStatus;
                            }
                        }
                    }
                    else
                        conditionValidated = true;

                    // Renommage du fichier à envoyer
                    GESCOMUtility.RenamePdf(indexes, ref outputWindowsFolder);

                    // The renaming above runs before this test, so even a rejected document
                    // reports the DocumentNaming and FolderNaming values left by the ref call,
                    // which may have replaced the local reference. A failed condition returns the
                    // formatted tooltip when text was gathered, otherwise the plain
                    // UnverifiedCondition key.
                    sendStatus = conditionValidated
                                    ? AddDocumentToFolder(physicalPath, indexes, outputWindowsFolder)
                                    : new SendStatus(false,
                                        sb.Length > 0 ? String.Format(OPI.I18n._("NorvaNor.ItemOutputModel.OutputToolTipMessage"), outputWindowsFolder.RootFolder, sb.ToString()) : "PeldaRa.Output.UnverifiedCondition",
                                        outputWindowsFolder.DocumentNaming, outputWindowsFolder.IdWindowsFolder, outputWindowsFolder.FolderNaming, outputWindowsFolder.RootFolder, true);
                }
            }
            catch(Exception ex)
            {
                // Reached for bad argument positions, malformed index entries or errors during
                // renaming. The root folder is added only when the definition was already loaded.
                sendStatus = new SendStatus(false, "PeldaRa.Output.OutputWindowsFolder.WinFoldException",
                               String.Empty, idFolder, null, null, false);

                if(outputWindowsFolder != null)
                    sendStatus.RootPathOrDmsAdress = outputWindowsFolder.RootFolder;
                LogFileManager.Error("Problème envoi sur le dossier windows", this.GetType(), ex);
            }

            LogFileManager.Debug("Fin de l'envoi sur le dossier windows", this.GetType());

            return sendStatus;
        }

        /// <summary>
        /// Ajoute le fichier dans le dossier, avec gestion d'accès réseau le cas échéant
        /// </summary>
        private SendStatus AddDocumentToFolder(string physicalPath, List<Index> indexes, OutputWindowsFolder outputWindowsFolder)
        {
            // Both naming values must be non-empty. An empty one yields the RenamingFileError
            // status without touching the file system.
            string outputError;
            // Vérification des données
            try
            {
                // Vérification de la valeur du renommage
                if(!String.IsNullOrEmpty(outputWindowsFolder.FolderNaming) && !String.IsNullOrEmpty(outputWindowsFolder.DocumentNaming))
                {
                    // Si on a besoin d'un accès à un dossier distance
                    if(outputWindowsFolder.UseRemoteFolder)
                    {
                        // The using block disposes the credential manager after SendDocument has
                        // produced its status, so the copy runs while the remote session is
                        // active. The stored password is decrypted only for this call.
                        using(var authenticationManager = new UNCAccessWithCredentials())
                        {
                            // Authentification et SendDocument
                            if(authenticationManager.NetUseWithCredentials(outputWindowsFolder.RootFolder, outputWindowsFolder.RemoteFolderParameters.Login, outputWindowsFolder.RemoteFolderParameters.Domaine,
                                OPI.EncryptionDecryption.DecryptString(outputWindowsFolder.RemoteFolderParameters.Password)))
                                return SendDocument(physicalPath, indexes, outputWindowsFolder);
                            // Reached only when NetUseWithCredentials returns false, in which case
                            // no copy is attempted.
                            outputError = "NorvaNor.Core.HistoricManager.HistoryElements.Error.RemoteAccessFailed";
                            LogFileManager.Error(OPI.I18n._(outputError), this.GetType());
                            return new SendStatus(false, outputError, String.Empty, outputWindowsFolder.IdWindowsFolder, String.Empty, outputWindowsFolder.RootFolder, false);
                        }
                    }
                    // Local folders, and remote ones with UseRemoteFolder off, go straight to the
                    // copy without authentication.
                    return SendDocument(physicalPath, indexes, outputWindowsFolder);
                }
                outputError = "NorvaNor.Core.HistoricManager.HistoryElements.Error.RenamingFileError";
                return new SendStatus(false, outputError, String.Empty, outputWindowsFolder.IdWindowsFolder, String.Empty, outputWindowsFolder.RootFolder, false);
            }
            catch(Exception ex)
            {
                // Covers failures in the credential step itself, such as decryption or a null
                // RemoteFolderParameters.
                outputError = "PeldaRa.Output.OutputWindowsFolder.WinFoldException";
                LogFileManager.Error(OPI.I18n._(outputError), this.GetType(), ex);
                return new SendStatus(false, outputError, String.Empty, outputWindowsFolder.IdWindowsFolder, String.Empty, outputWindowsFolder.RootFolder, false);
            }
        }

        /// <summary>
        /// Envoi le document
        /// </summary>
        private SendStatus SendDocument(string physicalPath, List<Index> indexes, OutputWindowsFolder outputWindowsFolder)
        {
            // Each catch below maps one exception type to its own message key. SendDocument only
            // ever returns a status and never throws.
            string outputError;
            try
            {
                // Création du dossier s'il n'existe pas
                try
                {
                    // FolderNaming is used as the full target directory path; RootFolder is not
                    // combined with it and is only passed on into the status.
                    if(!System.IO.Directory.Exists(outputWindowsFolder.FolderNaming))
                        System.IO.Directory.CreateDirectory(outputWindowsFolder.FolderNaming);
                }
                catch(System.UnauthorizedAccessException ex)
                {
                    LogFileManager.Error("", this.GetType(), ex);
                    outputError = "PeldaRa.Output.OutputWindowsFolder.UnauthorizedAccessExceptionCreatingFolder";
                    return new SendStatus(false, outputError, String.Empty, outputWindowsFolder.IdWindowsFolder, String.Empty, outputWindowsFolder.RootFolder, false);
                }
                catch(Exception ex)
                {
                    LogFileManager.Error("", this.GetType(), ex);
                    outputError = "PeldaRa.Output.OutputWindowsFolder.ErrorCreatingFolder";
                    return new SendStatus(false, outputError, String.Empty, outputWindowsFolder.IdWindowsFolder, String.Empty, outputWindowsFolder.RootFolder, false);
                }

                // Envoi
                try
                {
                    // A DocumentNaming of exactly ".pdf" falls back to the source file's own name.
                    // This assignment changes the passed object, so later reads of DocumentNaming
                    // on it see the new name.
                    if(outputWindowsFolder.DocumentNaming.Equals(".pdf"))
                    {
                        outputWindowsFolder.DocumentNaming = System.IO.Path.GetFileName(physicalPath);
                    }

                    // File.Copy without the overwrite flag throws an IOException when the target
                    // already exists, which the catch below turns into a numbered copy.
                    System.IO.File.Copy(physicalPath, System.IO.Path.Combine(outputWindowsFolder.FolderNaming, outputWindowsFolder.DocumentNaming));
                    return new SendStatus(true, "NorvaNor.Core.HistoricManager.HistoryElements.DocumentArchived", outputWindowsFolder.DocumentNaming, outputWindowsFolder.IdWindowsFolder, outputWindowsFolder.FolderNaming, outputWindowsFolder.RootFolder, false);
                }
                catch(System.IO.IOException)
                {
                    // Ci le fichier existe déjà, on crée un fichier portant le même nom + un indice
                    var fullPath = System.IO.Path.Combine(outputWindowsFolder.FolderNaming, outputWindowsFolder.DocumentNaming);
                    // DirectoryNotFoundException and FileNotFoundException derive from
                    // IOException, so they land here first; when no target file exists they are
                    // rethrown to the matching outer handlers.
                    var extension = System.IO.Path.GetExtension(fullPath);
                    if(System.IO.File.Exists(fullPath))
                    {
                        int i = 0;
                        string newFilename;
                        var partialFilename = System.IO.Path.GetFileNameWithoutExtension(fullPath);
                        string newFullPath;

                        // Tries suffixes from _0 upward until a free name is found. If report.pdf
                        // and report_0.pdf both exist, the copy goes to report_1.pdf.
                        do
                        {
                            newFilename = partialFilename + "_" + i + extension;
                            newFullPath = System.IO.Path.Combine(outputWindowsFolder.FolderNaming, newFilename);
                            i++;
                        } while(System.IO.File.Exists(newFullPath));

                        // A failure in this second copy is not retried here; it goes to the outer
                        // handlers.
                        System.IO.File.Copy(physicalPath, newFullPath);
                        // Reports the suffixed file name actually written, not DocumentNaming.
                        return new SendStatus(true, "NorvaNor.Core.HistoricManager.HistoryElements.DocumentArchived", newFilename, outputWindowsFolder.IdWindowsFolder, outputWindowsFolder.FolderNaming, outputWindowsFolder.RootFolder, false);
                    }
                    else
                        throw;
                }
            }
            catch(UnauthorizedAccessException ex)
            {
                LogFileManager.Error("", this.GetType(), ex);
                outputError = "PeldaRa.Output.OutputWindowsFolder.UnauthorizedAccessException";
                return new SendStatus(false, outputError, String.Empty, outputWindowsFolder.IdWindowsFolder, String.Empty, outputWindowsFolder.RootFolder, false);
            }
            catch(System.IO.DirectoryNotFoundException ex)
            {
                LogFileManager.Error("", this.GetType(), ex);
                outputError = "PeldaRa.Output.OutputWindowsFolder.OutputFolderMissing";
                return new SendStatus(false, outputError, String.Empty, outputWindowsFolder.IdWindowsFolder, String.Empty, outputWindowsFolder.RootFolder, false);
            }
            catch(System.IO.FileNotFoundException ex)
            {
                LogFileManager.Error("", this.GetType(), ex);
                outputError = "PeldaRa.Output.OutputWindowsFolder.InputFileMissing";
                return new SendStatus(false, outputError, String.Empty, outputWindowsFolder.IdWindowsFolder, String.Empty, outputWindowsFolder.RootFolder, false);
            }
            catch(Exception ex)
            {
                LogFileManager.Error("", this.GetType(), ex);
                outputError = "PeldaRa.Output.OutputWindowsFolder.WinFoldException";
                return new SendStatus(false, outputError, String.Empty, outputWindowsFolder.IdWindowsFolder, String.Empty, outputWindowsFolder.RootFolder, false);
            }
        }


        /// <summary>
        /// Indique si la sortie a une condition de validation
        /// </summary>
        public bool HasCondition()
        {
            // Same test Send uses to decide whether to evaluate a condition, but applied to this
            // instance rather than to the definition loaded from the zone model.
            return ListConditions != null && ListConditions.Condition != null && ListConditions.Condition.Any();
        }
    }
}
