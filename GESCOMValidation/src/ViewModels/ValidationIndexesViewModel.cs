/*
 * Runs a WPF window where a user checks and corrects the index values read from queued PDF
 * documents before they are filed. initialisesViewModel stores the queue of history items and the
 * window parts. LoadFileAndIndex then turns the head item's index string into rows in Indexes and
 * shows page 1. Pages are redrawn on the dispatcher, either on navigation messages or from a row's
 * view button, with rectangles over each row's zones on the canvas. Saving writes the edited
 * values back into the model zones and into every related history record, moves the PDF into the
 * validation folder, and drops the head item. It then loads the next item or closes the window.
 * Rendered pages are cached as PNG files in a temp folder named after the model, which is deleted
 * on save and on close.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using PeldaRa;
using PeldaRa.Configuration;
using PeldaRa.Input;
using GalaSoft.MvvmLight.Messaging;
using OPI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using org.apache.pdfbox.pdmodel;
using System.IO;
using org.apache.pdfbox.pdmodel.common;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using java.io;
using System.Windows.Input;
using java.util;
using System.Threading.Tasks;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Threading;

namespace GESCOMValidation.ViewModels
{
    /// <summary>
    /// Bindings get change notices through the PropertyChanged event declared in this class. Page
    /// display state is spread over _canvas, pdpage, Width, Height, _rotation and _fact, which
    /// DisplayPdf, DoDisplayWork and DrawZone set and read in that order.
    /// </summary>
    public class ValidationIndexesViewModel : ViewModelBase, INotifyPropertyChanged
    {

        private ValidationWindow _window;
        private string _firstText;
        private string _secondText;
        private string _thirdText;
        private string _fileName;
        private int _fileNbrPages;
        private bool _showDocumentPageNumber;
        private string CancelFullPath = GescomConfiguration.Instance.SharedFolder.Path + @"\" + GESCOMConst.CANCEL_FOLDER;
        /// <summary>
        /// Target folder for validated PDFs, built once at construction from the shared folder
        /// setting; MoveValidationDocument creates it when missing.
        /// </summary>
        private string validationFullPath = GescomConfiguration.Instance.SharedFolder.Path + @"\" + GESCOMConst.VALIDATION_FOLDER;
        private ObservableCollection<IndexValidationModel> _indexes = new ObservableCollection<IndexValidationModel>();
        private ZoneModel _model = new ZoneModel();
        private string _filePath = String.Empty;
        private string _modelName;
        /// <summary>
        /// Width and Height start at 595 by 842 and are reset to the same pair by
        /// DetectFormatDocument when no media box can be read.
        /// </summary>
        private int _width = 595;
        private int _height = 842;
        /// <summary>
        /// Rotation of the displayed page; any nonzero value makes SetContainerSize swap Width and
        /// Height.
        /// </summary>
        private int _rotation;
        private BitmapImage _imageBackground;
        private List<ZoneIndex> _modelIndexes;
        /// <summary>
        /// Scale factor applied to zone positions, recomputed on every DrawZone call.
        /// </summary>
        private double _fact;
        /// <summary>
        /// Temp folder path plus ModelName, holding one "&lt;page&gt;.png" per rendered page.
        /// </summary>
        private string _tempImgFolder;
        private NavigationViewModel _navigationViewModel;
        private Canvas _canvas;
        private Rectangle _selectedRectangle;
        /// <summary>
        /// Set only when the view button asks for another page, so that DoDisplayWork draws that
        /// row's highlight after the deferred redraw; cleared when a display succeeds and by
        /// DisplayPage.
        /// </summary>
        private bool _drawZonesFromViewButton;
        /// <summary>
        /// Clone of the row last chosen with the view button, drawn by DrawZonesForCurrentIndex.
        /// </summary>
        private IndexValidationModel _currIndexValidationModel;
        private Visibility _gridLoadingVisibility;
        private bool _isEnabledUctValidation;

        /// <summary>
        /// Registers for page-number messages and builds the commands. SaveCommand is enabled only
        /// through CanSaveCommand. Nothing can be displayed until initialisesViewModel has supplied
        /// the window and canvas.
        /// </summary>
        public ValidationIndexesViewModel()
        {
            // The token must match the TokenNavigation set on the navigation view model in
            // initialisesViewModel, so page changes made in the navigation control reach
            // DisplayPage.
            Messenger.Default.Register<int>(this, GESCOMEnum.TokenNavigation.Validation,
                              numPage =>
                              {
                                  DisplayPage(numPage);
                              });
            SaveCommand = new RelayCommand(DoSaveCommand, CanSaveCommand);
            AbortCommand = new RelayCommand(DoAbortCommand);
            FileOpen = new RelayCommand(OpenFile);
            Traduction();
            DisplayIndexCommand = new RelayCommand<IndexValidationModel>((IndexValidationModel indexValidationModel) => { DoDisplayIndexCommand(indexValidationModel); });

        }

        /// <summary>
        /// Must run before any command or message is handled, since _window, _canvas and
        /// _navigationViewModel stay null until then. HistoryItems[0] is read at once by
        /// LoadFileAndIndex, so an empty list only logs an error and shows nothing.
        /// </summary>
        public void initialisesViewModel(List<HistoryItem> historyItems, ValidationWindow window)
        {
            HistoryItems = historyItems;
            _window = window;
            _canvas = _window.validationIndexesUserControl.canvas;
            _navigationViewModel = _window.validationIndexesUserControl.NavigationUC.DataContext as NavigationViewModel;
            _navigationViewModel.TokenNavigation = GESCOMEnum.TokenNavigation.Validation;
            // Removing before adding keeps a single Closed handler if this is called twice for the
            // same window.
            _window.Closed -= WindowClosed;
            _window.Closed += WindowClosed;
            LoadFileAndIndex();
        }
        /// <summary>
        /// Bound to OpenFile, which hands FilePath to Process.Start so the PDF opens in the
        /// system's default application.
        /// </summary>
        public RelayCommand FileOpen
        {
            get;
            set;
        }

        public int FileNbrPages
        {
            get
            {
                return _fileNbrPages;
            }
            set
            {
                _fileNbrPages = value;
                OnPropertyChanged("FileNbrPages");
            }
        }

        /// <summary>
        /// Gets or sets the stat second text.
        /// </summary>
        /// <value>
        /// The stat second text.
        /// </value>
        public string SecondText
        {
            get
            {
                return _secondText;
            }
            set
            {
                _secondText = value;
                OnPropertyChanged("SecondText");
            }
        }

        /// <summary>
        /// Gets or sets the stat first text.
        /// </summary>
        /// <value>
        /// The stat first text.
        /// </value>
        public string FirstText
        {
            get
            {
                return _firstText;
            }
            set
            {
                _firstText = value;
                OnPropertyChanged("FirstText");
            }
        }

        /// <summary>
        /// Gets or sets the stat third text.
        /// </summary>
        /// <value>
        /// The stat third text.
        /// </value>
        public string ThirdText
        {
            get
            {
                return _thirdText;
            }
            set
            {
                _thirdText = value;
                OnPropertyChanged("ThirdText");
            }
        }

        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        public bool ShowDocumentPageNumber
        {
            get
            {
                return _showDocumentPageNumber;
            }
            set
            {
                _showDocumentPageNumber = value;
                OnPropertyChanged("ShowDocumentPageNumber");
            }
        }

        /// <summary>
        /// The setter raises no notification; the UI follows row changes through the
        /// ObservableCollection, which LoadFileAndIndex clears and refills in place.
        /// </summary>
        public ObservableCollection<IndexValidationModel> Indexes
        {
            get
            {
                return _indexes;
            }
            set
            {
                _indexes = value;
            }
        }
        /// <summary>
        /// Head of the queue, set by LoadFileAndIndex; its FileId names the moved PDF and selects
        /// the records rewritten on save.
        /// </summary>
        public HistoryItem HistoryItem { get; set; }

        /// <summary>
        /// Queue of documents to validate; DoSaveCommand removes index 0 after each save.
        /// </summary>
        public List<HistoryItem> HistoryItems { get; set; }

        public int Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
                OnPropertyChanged("Width");
            }
        }

        public int Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
                OnPropertyChanged("Height");
            }
        }

        public BitmapImage ImageBackground
        {
            get
            {
                return _imageBackground;
            }
            set
            {
                _imageBackground = value;
                OnPropertyChanged("ImageBackground");
            }
        }

        /// <summary>
        /// The equality guard skips notifications when DisplayDocument and DoDisplayWork set the
        /// value it already has.
        /// </summary>
        public Visibility GridLoadingVisibility
        {
            get
            {
                return _gridLoadingVisibility;
            }
            set
            {
                if (_gridLoadingVisibility == value)
                    return;
                _gridLoadingVisibility = value;
                OnPropertyChanged("GridLoadingVisibility");
            }
        }

        public bool IsEnabledUctValidation
        {
            get
            {
                return _isEnabledUctValidation;
            }
            set
            {
                if (_isEnabledUctValidation == value)
                    return;
                _isEnabledUctValidation = value;
                OnPropertyChanged("IsEnabledUctValidation");
            }
        }
        /// <summary>
        /// Taken from field 7 of the index string; DisplayPdf and DoDisplayWork load the PDF from
        /// here and OpenFile opens it.
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        public string ModelName
        {
            get { return _modelName; }
            set { _modelName = value; }
        }
        public List<ZoneIndex> ModelIndexes
        {
            get { return _modelIndexes; }
            set { _modelIndexes = value; }
        }
        private void OpenFile()
        {
            System.Diagnostics.Process.Start(FilePath);
        }

        public RelayCommand<IndexValidationModel> DisplayIndexCommand { get; set; }
        /// <summary>
        /// Rows whose page lies outside 1..FileNbrPages are only logged. With three pages, for
        /// example, a row on page 0 or 4 does nothing. Otherwise the chosen row's view button is
        /// disabled and every row with another name gets its button back. If the row is on a
        /// different page, the page is redrawn first and its highlight drawn afterwards; on the
        /// current page the highlight is drawn at once.
        /// </summary>
        public void DoDisplayIndexCommand(IndexValidationModel indexValidationModel)
        {
            try
            {
                Mouse.SetCursor(System.Windows.Input.Cursors.Wait);
                LogFileManager.Info("Nombre de pages du document: " + FileNbrPages, typeof(ValidationIndexesViewModel), null);
                LogFileManager.Info("Numero de la page de l'index: " + indexValidationModel.Page, typeof(ValidationIndexesViewModel), null);
                if (indexValidationModel.Page <= FileNbrPages && indexValidationModel.Page > 0)
                {
                    indexValidationModel.IsEnabledButtonView = false;
                    foreach (IndexValidationModel idx in Indexes)
                    {
                        if (idx.Name != indexValidationModel.Name)
                            idx.IsEnabledButtonView = true;
                    }
                    // DrawZonesForCurrentIndex compares this clone against the rows stored in
                    // rectangle tags through Equals.
                    _currIndexValidationModel = indexValidationModel.Clone() as IndexValidationModel;
                    if (indexValidationModel.Page != _navigationViewModel.NumCurrentPage)
                    {
                        // Set before DisplayDocument because the drawing runs later on the
                        // dispatcher, and DoDisplayWork reads this flag there.
                        _drawZonesFromViewButton = true;
                        DisplayDocument(indexValidationModel.Page);
                    }
                    else
                        DrawZonesForCurrentIndex(_currIndexValidationModel);
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
            finally
            {
                Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
            }
        }
        /// <summary>
        /// Removes the keyword, keyword-search and regex-search rectangles drawn for the previous
        /// row, then draws the given row's ones. Tagged index rectangles equal to the row get a
        /// dotted black outline, and every other tagged rectangle loses its outline. Errors are
        /// logged and drawing stops.
        /// </summary>
        private void DrawZonesForCurrentIndex(IndexValidationModel indexValidationModel)
        {
            try
            {
                _canvas.Children.Remove(KeyWordRectangle);
                _canvas.Children.Remove(KeyWordSearchRectangle);
                _canvas.Children.Remove(RegexSearchRectangle);
                if (!string.IsNullOrEmpty(indexValidationModel.KeyWordSearchZoneCoordinates))
                {
                    KeyWordSearchRectangle = DrawZone(indexValidationModel.KeyWordSearchZoneCoordinates, DesignColor.KeyWordSearchZoneColor);
                    if (KeyWordSearchRectangle != null)
                        _canvas.Children.Add(KeyWordSearchRectangle);
                }
                if (!string.IsNullOrEmpty(indexValidationModel.RegexSearchZoneCoordinates))
                {
                    RegexSearchRectangle = DrawZone(indexValidationModel.RegexSearchZoneCoordinates, DesignColor.RegexSearchZoneColor);
                    if (RegexSearchRectangle != null)
                        _canvas.Children.Add(RegexSearchRectangle);
                }
                // No empty check is needed here because DrawZone returns null for empty
                // coordinates.
                KeyWordRectangle = DrawZone(indexValidationModel.KeyWordCoordinates, DesignColor.KeyWordColor);
                if (KeyWordRectangle != null)

                    _canvas.Children.Add(KeyWordRectangle);
                // Only rectangles carrying a row in Tag, added by DoDisplayWork, are restyled. The
                // untagged keyword rectangles keep their fill-only look.
                foreach (var child in _canvas.Children)
                {
                    if (child.GetType() == typeof(Rectangle))
                    {
                        if (((Rectangle)child).Tag != null)
                        {
                            IndexValidationModel idxTag = ((Rectangle)child).Tag as IndexValidationModel;
                            if (idxTag != null)
                            {
                                if (idxTag.Equals(indexValidationModel))
                                {
                                    _selectedRectangle = (Rectangle)child;
                                    _selectedRectangle.Stroke = Brushes.Black;
                                    _selectedRectangle.StrokeDashArray = new DoubleCollection { 1, 1.5, 1 };
                                    _selectedRectangle.StrokeThickness = 1;
                                }
                                else
                                {
                                    ((Rectangle)child).StrokeThickness = 0;
                                    ((Rectangle)child).StrokeDashArray = new DoubleCollection();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }
        public RelayCommand SaveCommand { get; set; }

        /// <summary>
        /// Order matters here. UpdateIndexValues narrows _model.Zones and copies the row values
        /// before UpdateFileIndex serialises those zones. The head item is then dropped and its
        /// images deleted before the next one loads. With an empty queue the window closes, which
        /// runs WindowClosed. If either update step throws, the error is logged here and the queue
        /// stays as it was, so the same document remains loaded.
        /// </summary>
        public void DoSaveCommand()
        {
            try
            {
                Mouse.SetCursor(System.Windows.Input.Cursors.Wait);
                UpdateIndexValues();
                UpdateFileIndex();
                HistoryItems.RemoveAt(0);
                DeleteImageFile();
                if (HistoryItems != null && HistoryItems.Count > 0)
                {
                    LoadFileAndIndex();
                }
                else
                    _window.Close();
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Un erreur est survenu lors de l'exécution du boutton Classer", GetType(), ex);
            }
            finally
            {
                Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
            }
        }

        /// <summary>
        /// True when no row is invalid, which includes an empty Indexes.
        /// </summary>
        public bool CanSaveCommand()
        {
            return !Indexes.Where(x => !x.IsValid).Any();
        }

        public RelayCommand AbortCommand { get; set; }
        public string ZoneValueCoordinates { get; private set; }
        public string KeyWordCoordinates { get; private set; }
        /// <summary>
        /// These three properties hold the rectangles last added by DrawZonesForCurrentIndex, so
        /// the next call can remove them from the canvas.
        /// </summary>
        public Rectangle KeyWordRectangle { get; private set; }
        public Rectangle KeyWordSearchRectangle { get; private set; }
        public Rectangle RegexSearchRectangle { get; private set; }
        /// <summary>
        /// Page currently displayed, set in DoDisplayWork before any zone is drawn. DrawZone reads
        /// its art box, so before the first display DrawZone fails and returns null.
        /// </summary>
        public PDPage pdpage { get; private set; }
        /// <summary>
        /// Closes the window without saving; temp image cleanup happens in WindowClosed.
        /// </summary>
        public void DoAbortCommand()
        {
            try
            {
                if (_window != null)
                {
                    _window.Close();
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Un erreur est survenu lors de l'exécution du boutton Fermer", GetType(), ex);
            }
        }

        #region UpdateMethods
        /// <summary>
        /// Rewrites the index string of every history record sharing HistoryItem.FileId. Cancelled
        /// records are skipped unless all records are cancelled, in which case all are rewritten.
        /// In each record with more than nine fields, the folder name in field 7 is switched from
        /// the cancel folder to the validation folder, and field 9+i is rebuilt from zone i. The
        /// record is then saved. The PDF is moved once, using the path of the first processed
        /// record as it was before the switch.
        /// </summary>
        private void UpdateFileIndex()
        {
            try
            {
                // Fields in FileIndex are quoted strings separated by a quote, a space and a
                // quote. Splitting on that sequence leaves a leading quote on the first field and
                // a trailing quote on the last.
                string[] tabSeparator = { @""" """ };

                //Mettre à jour le fichier .index des documents en excluant les documents annulés
                List<HistoryItem> historyItems = DBHelperHistory.GetHistoryItemWithDataByFileId(HistoryItem.FileId);
                if (!historyItems.All(h => h.Status == GESCOMEnum.StatusDocument.Cancelled.ToString()))
                {
                    historyItems.RemoveAll(h => h.Status == GESCOMEnum.StatusDocument.Cancelled.ToString());
                }

                bool documentMoved = false;
                foreach (HistoryItem historyItem in historyItems)
                {
                    string[] indexString = historyItem.FileIndex.Split(tabSeparator, StringSplitOptions.None);
                    // Fields 0 to 8 form the header and zone entries start at field 9; shorter
                    // strings are left untouched.
                    if (indexString != null && indexString.Count() > 9)
                    {
                        // Captured before the folder name is replaced, so the move reads the file
                        // from where it lies now.
                        string oldFullPath = indexString[7];
                        //Changer le nom du point de sauvegarde dans le fichier index
                        indexString[7] = indexString[7].Replace(GESCOMConst.CANCEL_FOLDER, GESCOMConst.VALIDATION_FOLDER);

                        // _model.Zones has already been filtered by UpdateIndexValues, and zone i
                        // overwrites field 9+i. That field must exist, or the out-of-range
                        // exception is logged and rethrown to DoSaveCommand.
                        for (int i = 0; i < _model.Zones.Count; i++)
                        {
                            ZoneIndex zoneIndex = _model.Zones[i];
                            if (zoneIndex != null)
                            {
                                // DMS id and doc type id depend on the record's IdOutput, so
                                // records of the same file can get different values. Both are
                                // empty when the zone has no DMS index for that server.
                                DMSIndex dmsIndex = zoneIndex.ListDmsIndex.FirstOrDefault(x => x.IdServer == historyItem.IdOutput);
                                string dmsId = dmsIndex != null ? dmsIndex.ID : String.Empty;
                                string DocTypeId = dmsIndex != null ? dmsIndex.IdDocTypeDMS : String.Empty;
                                IndexValidationModel zoneIndexValidation = Indexes.FirstOrDefault(x => x.Name == zoneIndex.Value);
                                string zoneCoordinates = zoneIndexValidation != null ? zoneIndexValidation.ZoneValueCoordinates : GESCOMConst.EmptyZoneCoordinates;
                                // Writes nine '='-joined parts in the order LoadFileAndIndex reads
                                // them: name, value, metadata id, type, doc type id, page, value
                                // coordinates, keyword coordinates and regex search coordinates.
                                // For example "Total", "120", "7", a type, "3" and page 2 give
                                // "Total=120=7=<type>=3=2=" followed by the three coordinate
                                // strings. Value coordinates come from the matching row, or from
                                // the empty-zone constant when no row has that name.
                                indexString[9 + i] = String.Join("=", zoneIndex.Value, zoneIndex.Sample, dmsId, zoneIndex.ERPType, DocTypeId, zoneIndex.Page, zoneCoordinates, zoneIndex.KeyWordCoordinates, zoneIndex.RegexSearchZoneCoordinates);
                            }
                        }
                        // Rejoins with the same separator and appends a closing quote after the
                        // last field.
                        historyItem.FileIndex = String.Join(@""" """, indexString) + "\"";
                        DBHelperHistory.UpdateFileIndexHistoryItem(historyItem);

                        // All records share one file, so the move happens only once per save,
                        // right after the first record is written to the database.
                        if (!documentMoved)
                        {
                            MoveValidationDocument(oldFullPath);
                            documentMoved = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
                throw;
            }
        }

        /// <summary>
        /// Keeps only zones of type Index in _model.Zones. For each zone with a row of the same
        /// name, Sample becomes the row value with line breaks turned back into the multi-value
        /// separator, which undoes the expansion done in LoadFileAndIndex. ERP special characters
        /// are then removed, and the row's page is copied to the zone. Zones without a matching row
        /// keep their old Sample. Exceptions are logged and rethrown.
        /// </summary>
        private void UpdateIndexValues()
        {
            try
            {
                List<ZoneIndex> zonesWithIndexes = _model.Zones.Where(x => x.TypeZone == TypeZone.Index).ToList();
                foreach (ZoneIndex zoneIndex in zonesWithIndexes)
                {
                    IndexValidationModel validationModel = Indexes.FirstOrDefault(x => x.Name == zoneIndex.Value);
                    if (validationModel != null)
                    {
                        string valueToSave = validationModel.Value.Replace(Environment.NewLine, GESCOMConst.IdentiferMultiValuesSeparator);
                        zoneIndex.Sample = GESCOMUtility.RemoveSpecialErpCaracter(valueToSave);
                        zoneIndex.Page = validationModel.Page;
                    }
                }
                // The same list instance is cleared and refilled, so UpdateFileIndex sees the
                // filtered zones in this order. ModelIndexes was copied at load and is unaffected.
                _model.Zones.Clear();
                _model.Zones.AddRange(zonesWithIndexes);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
                throw;
            }
        }

        /// <summary>
        /// Copies the PDF into the validation folder under
        /// "&lt;name&gt;#&lt;FileId&gt;&lt;extension&gt;", for example "invoice.pdf" with FileId 42
        /// becoming "invoice#42.pdf", and then deletes the source. The copy happens only if the
        /// source exists. File.Copy does not overwrite, so an existing target throws. That
        /// exception is logged here, the source is kept, and the save carries on.
        /// </summary>
        private void MoveValidationDocument(string oldFullPath)
        {
            try
            {
                string newFileName = System.IO.Path.GetFileNameWithoutExtension(oldFullPath) + "#" + HistoryItem.FileId + System.IO.Path.GetExtension(oldFullPath);

                if (!Directory.Exists(validationFullPath))
                    Directory.CreateDirectory(validationFullPath);

                //Ecriture du fichier pdf
                if (System.IO.File.Exists(oldFullPath))
                    System.IO.File.Copy(oldFullPath, System.IO.Path.Combine(validationFullPath, newFileName));

                GESCOMUtility.TryDeleteFile(oldFullPath);
            }
            catch (Exception ex)
            {
                //handle errors
                LogFileManager.Error("Un erreur est survenu lors de l'exécution du boutton Classer", GetType(), ex);
            }
        }

        #endregion

        #region Events
        //Notify PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event on the calling thread; the property setters in this class are reached
        /// from the UI thread or from the dispatcher callback.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Private/Protected methodes

        /// <summary>
        /// Fills the four display texts from localisation keys. FileName receives a localised text
        /// rather than a file name, and nothing else in this class sets it.
        /// </summary>
        private void Traduction()
        {
            FirstText = I18n._("GESCOMValidation.ViewModels.ValidationIndexesViewModel.FirstText");
            FileName = I18n._("GESCOMUIL.Controls.Configuration.ERPWithoutConfig.textHere");
            SecondText = I18n._("GESCOMValidation.ViewModels.ValidationIndexesViewModel.SecondText");
            ThirdText = I18n._("GESCOMValidation.ViewModels.ValidationIndexesViewModel.ThirdText");
        }

        /// <summary>
        /// Loads the item at the head of the queue: it reads the model, rebuilds the rows from
        /// fields 9 onward, and shows page 1. Navigation stays hidden until the display of that
        /// page ends.
        /// </summary>
        private void LoadFileAndIndex()
        {
            try
            {
                // Kept hidden during loading; the finally block in DoDisplayWork shows it again
                // once the first page display ends.
                _navigationViewModel.NavigationVisibility = Visibility.Hidden;
                string[] tabSeparator = { @""" """ };
                // The format, decimal and grouping values are declared outside the loop. A value
                // set for one DATE or DECIMAL row therefore carries over to later rows of other
                // types, which keep "," and " " only until the first DECIMAL row.
                string zoneDateFormat = string.Empty;
                bool zoneIsControl = false;
                bool zoneIsMultiple = false;
                string zoneDecimalSymbol = ",";
                HistoryItem = HistoryItems[0];
                List<string> indexStringList = HistoryItem.FileIndex.Split(tabSeparator, StringSplitOptions.None).ToList();
                int numToBeginIndex = 9;
                string zoneDigitGroupingSymbol = " ";
                Indexes.Clear();
                // More than nine fields are needed, because field 5 holds the model name, field 7
                // the PDF path and fields 9 onward the index entries. Shorter strings leave
                // Indexes empty and display nothing.
                if (indexStringList != null && indexStringList.Count() > 9)
                {
                    ModelName = indexStringList[5];
                    //Dossier de sauvegarde des images temporaires
                    _tempImgFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), ModelName);
                    if (Directory.Exists(_tempImgFolder))
                    {
                        GESCOMUtility.DeleteFolder(_tempImgFolder, true);
                    }
                    FilePath = indexStringList[7];
                    _model = ZoneModel.GetModelByName(ModelName);
                    ModelIndexes = new List<ZoneIndex>(_model.Zones);
                    for (int i = numToBeginIndex; i < indexStringList.Count(); i++)
                    {
                        // Strips the trailing quote that the split leaves on the last field, so
                        // "Total=120\"" becomes "Total=120".
                        if (i == indexStringList.Count - 1)
                            indexStringList[i] = indexStringList[i].Substring(0, (indexStringList[i].Length - 1));
                        // Each entry needs at least five '='-parts, or an out-of-range exception
                        // stops loading with only part of the rows added. Page and coordinates are
                        // read only when there are eight or more parts. A page that fails
                        // int.TryParse becomes 0, so DoDisplayIndexCommand ignores that row and
                        // DoDisplayWork draws none of its zones.
                        string[] indexValues = indexStringList[i].Split('=');
                        string nameIndex = indexValues[0];
                        string valueIndex = indexValues[1];
                        string metadataIndex = indexValues[2];
                        string dmsTypeIndex = indexValues[3];
                        string idTypeDocument = indexValues[4];
                        string keyWordSearchZoneCoordinates = string.Empty;
                        string regexSearchZoneCoordinates = string.Empty;
                        int pageDocumentIndex = 1;
                        string zoneValueCoordinates = string.Empty;
                        string keyWordCoordinates = string.Empty;
                        if (indexValues.Length > 7)
                        {
                            int.TryParse(indexValues[5], out pageDocumentIndex);
                            zoneValueCoordinates = indexValues[6];
                            keyWordCoordinates = indexValues[7];
                        }
                        if (indexValues.Length > 8)
                        {
                            regexSearchZoneCoordinates = indexValues[8];
                        }

                        // Category stays Index when the model has no zone with this name.
                        DMSCategory dmsCategory = DMSCategory.Index;

                        if (_model != null)
                        {
                            if (dmsTypeIndex == DMSType.DATE.ToString())
                                zoneDateFormat = _model.Zones.FirstOrDefault(x => x.Value == nameIndex)?.DateFormat;
                            if (dmsTypeIndex == DMSType.DECIMAL.ToString())
                            {
                                zoneDecimalSymbol = _model.Zones.FirstOrDefault(x => x.Value == nameIndex)?.DecimalSymbol;
                                zoneDigitGroupingSymbol = _model.Zones.FirstOrDefault(x => x.Value == nameIndex)?.DigitGroupingSymbol;
                            }
                            ZoneIndex modelZoneIndex = _model.Zones.FirstOrDefault(x => x.Value == nameIndex);
                            // Keyword search coordinates come from the model, not from the index
                            // string, and the empty-zone constant is treated as none.
                            if (modelZoneIndex != null && !string.IsNullOrEmpty(modelZoneIndex.KeyWordSearchZoneCoordinates) && modelZoneIndex.KeyWordSearchZoneCoordinates != GESCOMConst.EmptyZoneCoordinates)
                            {
                                keyWordSearchZoneCoordinates = modelZoneIndex.KeyWordSearchZoneCoordinates;
                            }
                            dmsCategory = _model.Zones.FirstOrDefault(x => x.Value == nameIndex)?.ERPCategory ?? dmsCategory;
                            zoneIsMultiple = _model.Zones.FirstOrDefault(x => x.Value == nameIndex)?.IsMultiple ?? false;
                            zoneIsControl = _model.Zones.FirstOrDefault(x => x.Value == nameIndex)?.IsControl ?? false;
                        }

                        IndexValidationModel validationModel = new IndexValidationModel
                        {
                            Name = nameIndex,
                            Value = valueIndex,
                            Type = (DMSType)Enum.Parse(typeof(DMSType), dmsTypeIndex),
                            Category = dmsCategory,
                            IdMetadata = metadataIndex,
                            DateFormat = zoneDateFormat,
                            DecimalSeparator = zoneDecimalSymbol,
                            DecimalThousandSeparator = zoneDigitGroupingSymbol,
                            Page = pageDocumentIndex,
                            ZoneValueCoordinates = zoneValueCoordinates,
                            KeyWordCoordinates = keyWordCoordinates,
                            KeyWordSearchZoneCoordinates = keyWordSearchZoneCoordinates,
                            RegexSearchZoneCoordinates = regexSearchZoneCoordinates,
                            IsMultiple = zoneIsMultiple,
                            IsControl = zoneIsControl
                        };
                        // Multi-value rows are shown one value per line; UpdateIndexValues
                        // converts them back when saving.
                        if (validationModel.IsMultiple)
                        {
                            validationModel.Value = validationModel.Value.Replace(GESCOMConst.IdentiferMultiValuesSeparator, Environment.NewLine);
                        }
                        Indexes.Add(validationModel);
                    }
                    // int.Parse throws on a non-numeric page count, and then no page is displayed.
                    FileNbrPages = int.Parse(HistoryItem.NumberOfPages);
                    ShowDocumentPageNumber = FileNbrPages > 1;

                    DisplayDocument(1);

                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        /// <summary>
        /// Expects "left|top|width|height" once quotes are removed, each parsed with double.Parse
        /// under the current culture. Returns null for empty input, and also, after logging, for
        /// fewer than four parts, an unparsable number or a missing pdpage. Positions are
        /// multiplied by _fact. With an art box 595 wide and Width 595 the factor is 1.0, while
        /// with Width 842 after a rotation swap it is 595/842, about 0.707.
        /// </summary>
        private Rectangle DrawZone(string coordinates, SolidColorBrush color)
        {
            try
            {
                if (String.IsNullOrEmpty(coordinates))
                    return null;
                coordinates = coordinates.Replace("\"", String.Empty);
                string[] coordinateParts = coordinates.Split(new char[] { '|' });
                double left = double.Parse(coordinateParts[0]);
                double top = double.Parse(coordinateParts[1]);
                double width = double.Parse(coordinateParts[2]);
                double height = double.Parse(coordinateParts[3]);
                Rectangle rectangle = new Rectangle
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Height = height,
                    Width = width,
                    Fill = color
                };

                PDRectangle pdRect = pdpage.getArtBox();

                _fact = 1.0;
                // Only art boxes with a width from 590 up to, but not including, 600 are scaled;
                // every other page keeps a factor of 1.
                if (pdRect.getWidth() >= 590 && pdRect.getWidth() < 600)
                    _fact = pdRect.getWidth() / this.Width;

                Canvas.SetLeft(rectangle, left * _fact);
                Canvas.SetTop(rectangle, top * _fact);
                Canvas.SetRight(rectangle, left + width * _fact);
                Canvas.SetBottom(rectangle, top + height * _fact);
                return rectangle;
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
                return null;
            }
        }

        /// <summary>
        /// The validation panel and the navigation are disabled and the loading overlay is shown.
        /// DoDisplayWork restores them once the page is displayed or its display has failed.
        /// </summary>
        private void DisplayDocument(int numPage)
        {
            IsEnabledUctValidation = false;
            GridLoadingVisibility = Visibility.Visible;
            _navigationViewModel.IsEnabledNavigation = false;
            DoDisplayWork(numPage);
        }

        /// <summary>
        /// Queues an async delegate at Background priority on the UI dispatcher, so this returns
        /// before anything is drawn. The delegate clears the canvas, renders the page image with
        /// DisplayPdf, and reopens the PDF to pick the page. It then draws zones for the SIMPLE
        /// rows on that page, plus the chosen row's highlight when requested. DisplayPdf returns an
        /// already completed task, so the await resumes without waiting.
        /// </summary>
        private void DoDisplayWork(int numPage)
        {

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(async delegate
            {
                try
                {
                    _canvas.Children.Clear();
                    bool pdfDisplayed = await DisplayPdf(numPage);
                    if (pdfDisplayed)
                    {
                        java.io.File f = new java.io.File(FilePath);
                        using (PDDocument pdfDocument = PDDocument.load(f))
                        {
                            // PDFBox pages are zero-based, while numPage starts at 1. DrawZone
                            // reads the art box from pdpage, so pdpage must be set before any zone
                            // is drawn.
                            pdpage = pdfDocument.getPage(numPage - 1);
                            foreach (var index in Indexes.Where(z => z.Category == DMSCategory.SIMPLE && z.Page == numPage))
                            {
                                if (string.IsNullOrEmpty(index.ZoneValueCoordinates))
                                {
                                    // A row without stored coordinates takes them from the model
                                    // zone of the same name, joined with "|". If no zone matches,
                                    // the exception ends drawing for this page and is logged.
                                    ZoneIndex zoneIndex = _model.Zones.Where(indexFromModel => index.Name == indexFromModel.Value).FirstOrDefault();
                                    index.ZoneValueCoordinates = zoneIndex.GetCoordonnees("|");
                                }
                                // One row may have several rectangles separated by the multi-value
                                // separator; empty pieces are skipped.
                                List<string> listZoneCoordinates = index.ZoneValueCoordinates.Split(new string[] { GESCOMConst.IdentiferMultiValuesSeparator }, StringSplitOptions.RemoveEmptyEntries).ToList();
                                foreach (string zoneValueCoordinates in listZoneCoordinates)
                                {
                                    Rectangle rectangle = DrawZone(zoneValueCoordinates, DesignColor.IndexColor);
                                    if (rectangle == null)
                                        LogFileManager.Info("rectangle null", GetType(), null);
                                    else
                                    {
                                        _canvas.Children.Add(rectangle);
                                        // The Tag links the rectangle to its row, which
                                        // DrawZonesForCurrentIndex uses to choose the one to
                                        // outline.
                                        rectangle.Tag = index;
                                    }
                                }
                            }
                            if (_drawZonesFromViewButton)
                            {
                                DrawZonesForCurrentIndex(_currIndexValidationModel);
                            }
                            // Gives back the view button of the first row on another page whose
                            // button is still disabled, which is the row chosen before the user
                            // moved away from its page.
                            IndexValidationModel indexToUpdate = Indexes.Where(idx => idx.Page != numPage && !idx.IsEnabledButtonView).FirstOrDefault();
                            if (indexToUpdate != null)
                                indexToUpdate.IsEnabledButtonView = true;
                        }
                        // Reached only after a successful render. After a failure the flag stays
                        // set until DisplayPage clears it.
                        _drawZonesFromViewButton = false;
                    }
                }
                catch(Exception ex)
                {
                    LogFileManager.Info("DoDisplayWork ", GetType(), ex);
                }
                finally
                {
                    // Runs whether or not the display worked. It undoes what DisplayDocument
                    // disabled and shows the navigation hidden by LoadFileAndIndex.
                    IsEnabledUctValidation = true;
                    _navigationViewModel.IsEnabledNavigation = true;
                    if (_navigationViewModel.NavigationVisibility == Visibility.Hidden)
                        _navigationViewModel.NavigationVisibility = Visibility.Visible;
                    GridLoadingVisibility = Visibility.Collapsed;
                }

            }));
        }

        /// <summary>
        /// Sets Width and Height from the first page's media box, truncated to int, whatever page
        /// is being shown. It falls back to 595 by 842 when no box is found or reading fails.
        /// </summary>
        private void DetectFormatDocument(PDDocument doc)
        {
            try
            {
                var docCatalog = doc.getDocumentCatalog();
                var pages = docCatalog.getPages();
                PDPage page = pages.get(0);
                PDRectangle rectangle = page.getMediaBox();
                if (rectangle != null)
                {
                    Width = (int)rectangle.getWidth();
                    Height = (int)rectangle.getHeight();
                }
                else
                {
                    rectangle = page.getMediaBox();
                    if (rectangle != null)
                    {
                        Width = (int)rectangle.getWidth();
                        Height = (int)rectangle.getHeight();
                    }
                    else
                    {
                        Width = 595;
                        Height = 842;
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Info("", GetType(), ex);
                Width = 595;
                Height = 842;
            }
        }

        /// <summary>
        /// Does its work synchronously and wraps the outcome in a completed task. It loads the PDF,
        /// sizes the container, and updates the navigation page count and current page, the latter
        /// only when it differs. The page's PNG is then shown, and it is converted only when
        /// "&lt;temp&gt;\&lt;model&gt;\&lt;page&gt;.png" does not exist yet. A failed conversion
        /// still returns true and leaves the previous image. Any exception is logged and yields
        /// false, which makes DoDisplayWork skip the zones.
        /// </summary>
        private Task<bool> DisplayPdf(int numSelectedPage)
        {
            try
            {
                using (PDDocument doc = PDDocument.load(new java.io.File(FilePath)))
                {
                    DetectFormatDocument(doc);

                    _navigationViewModel.NbPages = FileNbrPages;
                    if (_navigationViewModel.NumCurrentPage != numSelectedPage)
                        _navigationViewModel.NumCurrentPage = numSelectedPage;

                    // S'assurer que le repertoire est crée
                    if (!Directory.Exists(_tempImgFolder))
                        Directory.CreateDirectory(_tempImgFolder);

                    if (!String.IsNullOrEmpty(_tempImgFolder))
                    {
                        // Page numbers start at 1 here but the rotation lookup takes a zero-based
                        // index.
                        _rotation = GESCOMUtility.GetRotation(doc, numSelectedPage - 1);

                        SetContainerSize(Width, Height);

                        //On commence par l'affichage de la page courrante
                        string imageNamePageToTreat = System.IO.Path.Combine(_tempImgFolder, String.Format("{0}.png", numSelectedPage));
                        bool created = true;
                        if (!GESCOMUtility.FileExists(imageNamePageToTreat))
                        {
                            created = GESCOMUtility.ConvertPdfToImage(FilePath, imageNamePageToTreat, _rotation, numSelectedPage);
                        }
                        if (created)
                            ImageBackground = GESCOMUtility.GetBitmapImage(imageNamePageToTreat);

                    }
                }
                _window.validationIndexesUserControl.zoomControl.ZoomToFill();
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Any nonzero rotation swaps the dimensions, so 595 by 842 with rotation 90 becomes Width
        /// 842 and Height 595. Rotation 180 swaps them as well.
        /// </summary>
        private void SetContainerSize(int width, int height)
        {
            if (_rotation != 0)
            {
                Width = height;
                Height = width;
            }
        }

        /// <summary>
        /// Handles navigation messages; clearing the flag stops a page change made from navigation
        /// from redrawing the chosen row's highlight.
        /// </summary>
        private void DisplayPage(int numPage)
        {
            _drawZonesFromViewButton = false;
            DisplayDocument(numPage);
        }

        /// <summary>
        /// Removes the current document's cached page images before the next item loads.
        /// </summary>
        private void DeleteImageFile()
        {
            GESCOMUtility.DeleteFolder(_tempImgFolder, true);
        }

        /// <summary>
        /// The bound background image is cleared before the temp folder holding the page images is
        /// deleted.
        /// </summary>
        private void WindowClosed(object sender, EventArgs e)
        {
            ImageBackground = null;
            GESCOMUtility.DeleteFolder(_tempImgFolder, true);
        }

        #endregion
    }
}
