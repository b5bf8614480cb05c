/*
 * Holds one output destination of a history entry as a bindable object for a WPF view, where each
 * string property stores a value and announces changes by name through the inherited
 * OnPropertyChanged. The HistoryItem constructor copies a history record into these properties.
 * The icon, hover icon, visibility and tooltip are then worked out on read from OutputType,
 * OutputStatus, OutputMessage and RootPathOrDmsAdress. Reading OutputImage is what refreshes the
 * hover path, so OutputImageHover is current only after OutputImage has been read.
 */
using PeldaRa;
using System.Windows;
using static PeldaRa.GESCOMEnum;
using OPI;

namespace NorvaNor
{
    public class ItemOutputModel : PropertyChangedClass
    {
        /// <summary>
        /// Each field backs the property of the same name. The setters compare with string !=,
        /// which tests value equality, so assigning an equal string raises no notification.
        /// Notifications pass the property name as a literal, so renaming a property means updating
        /// its string too.
        /// </summary>
        private string _originalFileName;
        private string _idOutput;
        private string _rootPathOrDmsAdress;
        private string _outputType;
        private string _outputPath;
        private string _outputImage;
        private string _outputImageHover;
        private string _parentImage;
        private string _outputStatus;
        private string _outputMessage;
        private string _fileIndexes;
        private string _idDocOrName;
        private string _outputModel;

        public string OriginalFileName
        {
            get { return _originalFileName; }
            set
            {
                if (_originalFileName != value)
                {
                    _originalFileName = value;
                    OnPropertyChanged("OriginalFileName");
                }
            }
        }

        public string IdOutput
        {
            get { return _idOutput; }
            set
            {
                if (_idOutput != value)
                {
                    _idOutput = value;
                    OnPropertyChanged("IdOutput");
                }
            }
        }
        /// <summary>
        /// RootPathOrDmsAdress is also the fallback tooltip: OutputToolTipMessage returns it
        /// whenever the message is not the deleted-folder text and the status is not Ignored.
        /// </summary>
        public string RootPathOrDmsAdress
        {
            get { return _rootPathOrDmsAdress; }
            set
            {
                if (_rootPathOrDmsAdress != value)
                {
                    _rootPathOrDmsAdress = value;
                    OnPropertyChanged("RootPathOrDmsAdress");
                }
            }
        }

        /// <summary>
        /// OutputType is matched against GESCOMEnum.OutputType names in the OutputImage getter, and
        /// only "Portal" and "WindowsFolder" select icons. Setting it raises only "OutputType", not
        /// "OutputImage".
        /// </summary>
        public string OutputType
        {
            get { return _outputType; }
            set
            {
                if (_outputType != value)
                {
                    _outputType = value;
                    OnPropertyChanged("OutputType");
                }
            }
        }

        public string OutputPath
        {
            get { return _outputPath; }
            set
            {
                if (_outputPath != value)
                {
                    _outputPath = value;
                    OnPropertyChanged("OutputPath");
                }
            }
        }

        public string OutputImage
        {
            get
            {
                // The getter recomputes both image fields on every read and raises no change
                // notification, so the view sees a new icon only after something raises
                // "OutputImage". A type other than Portal or WindowsFolder leaves the last stored or
                // assigned path untouched.
                if (OutputType == GESCOMEnum.OutputType.Portal.ToString())
                {
                    // Status is matched against the enum names as strings (GESCOMOutPut writes
                    // Error or InputArchived); any other status, including null, falls
                    // through to the info icon.
                    if (OutputStatus == StatusDocument.Error.ToString())
                    {
                        _outputImage = "..\\Resources\\Images\\outputPortal_ko.png";
                        _outputImageHover = "..\\Resources\\Images\\outputPortal_ko-hover.png";
                    }
                    else if (OutputStatus == StatusDocument.InputArchived.ToString())
                    {
                        _outputImage = "..\\Resources\\Images\\outputPortal_ok.png";
                        _outputImageHover = "..\\Resources\\Images\\outputPortal_ok-hover.png";
                    }
                    else
                    {
                        _outputImage = "..\\Resources\\Images\\outputPortal_info.png";
                        _outputImageHover = "..\\Resources\\Images\\outputPortal_info-hover.png";
                    }
                }
                else if (OutputType == GESCOMEnum.OutputType.WindowsFolder.ToString())
                {
                    if (OutputStatus == StatusDocument.Error.ToString())
                    {
                        _outputImage = "..\\Resources\\Images\\outputWin_ko.png";
                        _outputImageHover = "..\\Resources\\Images\\outputWin_ko-hover.png";
                    }
                    else if (OutputStatus == StatusDocument.InputArchived.ToString())
                    {
                        _outputImage = "..\\Resources\\Images\\outputWin_ok.png";
                        _outputImageHover = "..\\Resources\\Images\\outputWin_ok-hover.png";
                    }
                    else
                    {
                        _outputImage = "..\\Resources\\Images\\outputWin_info.png";
                        _outputImageHover = "..\\Resources\\Images\\outputWin_info-hover.png";
                    }
                }
                // For example, OutputType "WindowsFolder" with OutputStatus "InputArchived"
                // returns outputWin_ok.png and leaves outputWin_ok-hover.png in the hover field.
                // With type "Portal" and a null status it returns outputPortal_info.png.
                return _outputImage;
            }
            // The setter stores the path, but the next read recomputes it for Portal or
            // WindowsFolder types, so an assigned path lasts only for other types. Both names are
            // raised because the hover icon comes from the same recomputation.
            set
            {
                if (_outputImage != value)
                {
                    _outputImage = value;
                    OnPropertyChanged("OutputImage");
                    OnPropertyChanged("OutputImageHover");
                }
            }
        }

        /// <summary>
        /// Returns whatever the last OutputImage read or a direct assignment left here. Before
        /// either has happened it is null.
        /// </summary>
        public string OutputImageHover
        {
            get { return _outputImageHover; }
            set
            {
                if (_outputImageHover == value) return;
                _outputImageHover = value;
                OnPropertyChanged("OutputImageHover");
            }
        }

        public string ParentImage
        {
            get { return _parentImage; }
            set
            {
                if (_parentImage != value)
                {
                    _parentImage = value;
                    OnPropertyChanged("ParentImage");
                }
            }
        }

        /// <summary>
        /// OutputImage compares the status with the StatusDocument names Error and InputArchived,
        /// and OutputToolTipMessage compares it with Ignored. Raising "OutputStatus" alone does not
        /// refresh those derived properties.
        /// </summary>
        public string OutputStatus
        {
            get { return _outputStatus; }
            set
            {
                if (_outputStatus != value)
                {
                    _outputStatus = value;
                    OnPropertyChanged("OutputStatus");
                }
            }
        }
        /// <summary>
        /// Besides the deleted-folder check, OutputToolTipMessage returns this message as the
        /// tooltip for Ignored entries.
        /// </summary>
        public string OutputMessage
        {
            get { return _outputMessage; }
            set
            {
                if (_outputMessage != value)
                {
                    _outputMessage = value;
                    OnPropertyChanged("OutputMessage");
                }
            }
        }


        public string FileIndexes
        {
            get { return _fileIndexes; }
            set
            {
                if (_fileIndexes != value)
                {
                    _fileIndexes = value;
                    OnPropertyChanged("FileIndexes");
                }
            }
        }

        public string IdDocOrName
        {
            get { return _idDocOrName; }
            set
            {
                if (_idDocOrName != value)
                {
                    _idDocOrName = value;
                    OnPropertyChanged("IdDocOrName");
                }
            }
        }

        public string OutputModel
        {
            get { return _outputModel; }
            set { if (_outputModel != value) _outputModel = value;
                OnPropertyChanged("OutputModel");
            }
        }

        private Visibility _outputImageVisibility;
        public Visibility OutputImageVisibility
        {
            // Visibility is computed on read from OutputImage, so reading it also refreshes both
            // icon paths. A null or empty path collapses the icon, as happens for a type other
            // than Portal or WindowsFolder with no assigned image.
            get { return string.IsNullOrEmpty(OutputImage) ? Visibility.Collapsed : Visibility.Visible; }
            set { if (_outputImageVisibility != value) _outputImageVisibility = value;
                OnPropertyChanged("OutputImageVisibility"); }
        }
        private string _outputToolTipMessage;
        public string OutputToolTipMessage {
            get
            {
                // A folder removed from the configuration gets its own tooltip text, checked
                // before the status, so it wins even for an Ignored status. Both sides go through
                // I18n, so the stored message must have been produced with the same localized text
                // to match.
                if (OutputMessage == I18n._("PeldaRa.Output.FolderDeletedFromConfiguration"))
                {
                    return I18n._("PeldaRa.Output.OutputConfigurationDeleted");
                }
                else if (OutputStatus == StatusDocument.Ignored.ToString())
                {
                    // For Ignored entries (send condition not met) the message itself explains
                    // the outcome, so it takes the place of the destination address.
                    return OutputMessage;
                }

                // For example, status "InputArchived" with an ordinary message gives the root path
                // or DMS address as the tooltip.
                return RootPathOrDmsAdress;
            }
            set
            {
                if (_outputToolTipMessage != value)
                {
                    _outputToolTipMessage = value;
                    OnPropertyChanged("OutputToolTipMessage");
                }
            }
        }

        /// <summary>
        /// Leaves every property null. OutputType then matches neither icon type, so OutputImage
        /// stays null and OutputImageVisibility reads as Collapsed until an image, or a type and
        /// status, are set.
        /// </summary>
        public ItemOutputModel()
        {
            
            
        }

        /// <summary>
        /// Copies each HistoryItem field through the property setters, so each assignment raises
        /// its own change notification. The history item's Image goes to ParentImage, while the
        /// output icon is not copied but derived later from OutputType and OutputStatus. A null
        /// historyItem throws NullReferenceException at the first access.
        /// </summary>
        public ItemOutputModel(HistoryItem historyItem)
        {
            IdOutput = historyItem.IdOutput;
            RootPathOrDmsAdress = historyItem.RootPathOrDmsAdress;
            OutputType = historyItem.OutputType;
            OutputPath = historyItem.OutputPath;
            ParentImage = historyItem.Image;
            OutputStatus = historyItem.Status;
            OutputMessage = historyItem.InfoMessage;
            IdDocOrName = historyItem.FileNameOrId;
            OriginalFileName = historyItem.Title;
            FileIndexes = historyItem.FileIndex;
            OutputModel = historyItem.Model;
        }
    }
}
