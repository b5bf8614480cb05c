/*
 * Drives a WPF history grid: one page of history rows is read through DBHelperHistory, grouped
 * into parent and child models, sorted, and shown with filter lists, page text and status counts.
 * Commands act on the checked rows to resend, validate, open or delete them. Resending runs on a
 * static BackgroundWorker that drains the _filesToSend queue while the UI thread may still add to
 * it, and ReportProgress turns the remaining count into progress text. Reloads go through
 * RefreshHistory, whose worker hands the work back to the dispatcher. Opening a parent's children
 * saves page and sort so the return button can restore them.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using PeldaRa;
using PeldaRa.Configuration;
using PeldaRa.History.Core;
using PeldaRa.Input;
using PeldaRa.Portal;
using GESCOMValidation;
using GESCOMValidation.ViewModels;
using OPI;
using static OPI.I18n;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Messaging;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace NorvaNor
{
    public class HistoryViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region PrivateMember
        /// <summary>
        /// Created on the first RefreshHistory call and reused after that. A refresh asked for
        /// while it is busy is dropped, not queued.
        /// </summary>
        private BackgroundWorker _backgroundWorkerRefresh = null;

        /// <summary>
        /// The control whose resources supply the header templates that show or clear the sort
        /// arrow on a column.
        /// </summary>
        private UserControl _uctHistory;
        /// <summary>
        /// Matched against DataGridColumn.SortMemberPath and against the cases in
        /// SortHistoryItemModels. An empty value means the default order. It is passed with
        /// AscendingSort to the page query on every reload.
        /// </summary>
        public string CurrentSortColumn;
        /// <summary>
        /// The sort column, direction and sorted header of the top-level view, saved when a
        /// parent's children are opened and put back by DoButtonReturnCommand.
        /// </summary>
        private string _parentCurrentSortColumn;
        public bool AscendingSort;
        private bool _parentAscendingSort;
        private DataGridColumn _parentLastHeaderClicked;
        public DataGrid HistoryDataGrid;
        private BackgroundWorker _bwRefreshAfterDelete;
        /// <summary>
        /// Position in the split FileIndex of the first name=value pair read by IndexVerification.
        /// Earlier pieces hold other fields, and the model name sits at position 5.
        /// </summary>
        private int _startIndexForArgs = 9;
        #endregion

        #region Properties

        private CustomObject _selectedFilterStatus;
        private string _selectedFilterTitle;
        private CustomObject _selectedFilterModel;
        private DateTime? _selectedFilterDateFrom;
        private DateTime? _selectedFilterDateTo;
        private int? _selectedFilterPageNumberFrom;
        private int? _selectedFilterPageNumberTo;
        private ObservableCollection<HistoryItemModel> _historyItemModels = new ObservableCollection<HistoryItemModel>();
        private string _docNameFilter;
        private string _minDateProcessFilter;
        private string _maxDateProcessFilter;
        private string _minNbPagesFilter;
        private string _maxNbPagesFilter;
        private ObservableCollection<CustomObject> _outputs = new ObservableCollection<CustomObject>();
        private ObservableCollection<CustomObject> _model = new ObservableCollection<CustomObject>();
        private CustomObject _selectedFilterOutput;

        private ObservableCollection<CustomObject> _infoMessages = new ObservableCollection<CustomObject>();
        private CustomObject _selectedFilterInfoMessage;


        /// <summary>
        /// Page sizes offered to the user, kept as text like the selected size and the page
        /// numbers.
        /// </summary>
        private ObservableCollection<string> _listNbItemsPerPage = new ObservableCollection<string> { "10", "25", "50", "100" };
        private string _nbItemsPerPage = "25";
        private string _nbItemsProcessed;
        private string _nbItemsInProgress;
        private string _nbItemsInError;
        private string _nbItemsArchived;
        private string _nbItemsWaitingValidation;
        /// <summary>
        /// The page fields are strings that the paging commands parse with Int32.Parse. Pagination
        /// shows "1/0" until the first load sets TotalNbPages.
        /// </summary>
        private string _totalNbPages = "0";
        private string _numSelectedPage = "1";
        private string _pagination = "";
        private Visibility _paginationVisibility;
        /// <summary>
        /// Null while the top-level view is shown. It holds a parent FileId while that parent's
        /// children are listed, and every reload passes it to the page query.
        /// </summary>
        public string CurrentParentFileId = null;
        private string _parentNumSelectedPage = "1";
        private bool _headerChecked;
        private Visibility _displayButtonReturnVisibility = Visibility.Collapsed;
        private string _childrenViewParentFileName;
        /// <summary>
        /// The criteria last applied by Search, Clear or Delete. Null means no filtering, and
        /// GetFilterObject also returns null when nothing is selected.
        /// </summary>
        private FilterObject _filter = null;
        private Visibility _gridProgressSendFilesVisibility = Visibility.Collapsed;
        private string _messageProgressSendFiles;
        /// <summary>
        /// Denominator of the progress bar: the file count of the current send run, raised by one
        /// for each file added while the run is busy.
        /// </summary>
        private int _numberFilesToSend;
        /// <summary>
        /// Filled on the UI thread and drained by the send worker; both lock it while a run is busy.
        /// </summary>
        private Queue<HistoryItemModel> _filesToSend = new Queue<HistoryItemModel>();
        private string _nbCurrentDocSending;
        private Visibility _buttonCancelSendFilesVisibility;
        private double _progressSendFilesValue;
        /// <summary>
        /// Name of the file being sent. The send worker writes it before each progress report, and
        /// it appears in the progress message.
        /// </summary>
        private string _currentFile;
        /// <summary>
        /// Static, so one send run is shared by every instance of this view model. Handlers are
        /// attached per run in DoFileCommand and removed when the run completes.
        /// </summary>
        public static BackgroundWorker BackgroundWorkerFileHistoryItems;
        /// <summary>
        /// Files whose send failed during the current run, reported in RunWorkerCompleted. The
        /// worker adds each file at most once.
        /// </summary>
        private List<HistoryItemModel> _listUsedFiles = new List<HistoryItemModel>();

        private Visibility _gridRefreshVisibility = Visibility.Collapsed;
        public ObservableCollection<CustomObject> StatusList { get; set; }
        /// <summary>
        /// Only the assignment sits under the if, so this setter and the other filter setters here
        /// raise the change notice on every set.
        /// </summary>
        public CustomObject SelectedFilterStatus { get { return _selectedFilterStatus; } set { if (_selectedFilterStatus != value) _selectedFilterStatus = value; OnPropertyChanged("SelectedFilterStatus"); } }
        public string SelectedFilterTitle { get { return _selectedFilterTitle; } set { if (_selectedFilterTitle != value) _selectedFilterTitle = value; OnPropertyChanged("SelectedFilterTitle"); } }
        public CustomObject SelectedFilterModel { get { return _selectedFilterModel; } set { if (_selectedFilterModel != value) _selectedFilterModel = value; OnPropertyChanged("SelectedFilterModel"); } }
        public DateTime? SelectedFilterDateFrom { get { return _selectedFilterDateFrom; } set { if (_selectedFilterDateFrom != value) _selectedFilterDateFrom = value; OnPropertyChanged("SelectedFilterDateFrom"); } }
        public DateTime? SelectedFilterDateTo { get { return _selectedFilterDateTo; } set { if (_selectedFilterDateTo != value) _selectedFilterDateTo = value; OnPropertyChanged("SelectedFilterDateTo"); } }
        public int? SelectedFilterPageNumberFrom { get { return _selectedFilterPageNumberFrom; } set { if (_selectedFilterPageNumberFrom != value) _selectedFilterPageNumberFrom = value; OnPropertyChanged("SelectedFilterPageNumberFrom"); } }
        public int? SelectedFilterPageNumberTo { get { return _selectedFilterPageNumberTo; } set { if (_selectedFilterPageNumberTo != value) _selectedFilterPageNumberTo = value; OnPropertyChanged("SelectedFilterPageNumberTo"); } }
        public string DocNameFilter { get { return _docNameFilter; } set { if (_docNameFilter != value) _docNameFilter = value; OnPropertyChanged("DocNameFilter"); } }
        public string MinDateProcessFilter { get { return _minDateProcessFilter; } set { if (_minDateProcessFilter != value) _minDateProcessFilter = value; OnPropertyChanged("MinDateProcessFilter"); } }
        public string MaxDateProcessFilter { get { return _maxDateProcessFilter; } set { if (_maxDateProcessFilter != value) _maxDateProcessFilter = value; OnPropertyChanged("MaxDateProcessFilter"); } }
        public string MinNbPagesFilter { get { return _minNbPagesFilter; } set { if (_minNbPagesFilter != value) _minNbPagesFilter = value; OnPropertyChanged("MinNbPagesFilter"); } }
        public string MaxNbPagesFilter { get { return _maxNbPagesFilter; } set { if (_maxNbPagesFilter != value) _maxNbPagesFilter = value; OnPropertyChanged("MaxNbPagesFilter"); } }
        public ObservableCollection<CustomObject> Outputs { get { return _outputs; } set { _outputs = value; } }
        public ObservableCollection<CustomObject> Model { get { return _model; } set { _model = value; } }
        public CustomObject SelectedFilterOutput { get { return _selectedFilterOutput; } set { if (_selectedFilterOutput != value) _selectedFilterOutput = value; OnPropertyChanged("SelectedFilterOutput"); } }

        public ObservableCollection<CustomObject> InfoMessages { get { return _infoMessages; } set { _infoMessages = value; } }
        public CustomObject SelectedFilterInfoMessage { get { return _selectedFilterInfoMessage; } set { if (_selectedFilterInfoMessage != value) _selectedFilterInfoMessage = value; OnPropertyChanged("SelectedFilterInfoMessage"); } }

        public ObservableCollection<HistoryItemModel> HistoryItemModels { get { return _historyItemModels; } }
        public ObservableCollection<string> ListNbItemsPerPage { get { return _listNbItemsPerPage; } }
        /// <summary>
        /// Changing the page size resets the page to 1 and reloads the grid with the current parent
        /// and Filter before notifying, so the query always uses the new size.
        /// </summary>
        public string NbItemsPerPage { get { return _nbItemsPerPage; } set { if (_nbItemsPerPage != value) _nbItemsPerPage = value; NumSelectedPage = "1"; FillDataGridHistory(CurrentParentFileId, Filter); OnPropertyChanged("NbItemsPerPage"); } }
        public string NbItemsProcessed { get { return _nbItemsProcessed; } set { if (_nbItemsProcessed != value) _nbItemsProcessed = value; OnPropertyChanged("NbItemsProcessed"); } }
        public string NbItemsInProgress { get { return _nbItemsInProgress; } set { if (_nbItemsInProgress != value) _nbItemsInProgress = value; OnPropertyChanged("NbItemsInProgress"); } }
        public string NbItemsInError { get { return _nbItemsInError; } set { if (_nbItemsInError != value) _nbItemsInError = value; OnPropertyChanged("NbItemsInError"); } }
        public string NbItemsArchived { get { return _nbItemsArchived; } set { if (_nbItemsArchived != value) _nbItemsArchived = value; OnPropertyChanged("NbItemsArchived"); } }
        public string NbItemsWaitingValidation { get { return _nbItemsWaitingValidation; } set { if (_nbItemsWaitingValidation != value) _nbItemsWaitingValidation = value; OnPropertyChanged("NbItemsWaitingValidation"); } }
        /// <summary>
        /// Also notifies Pagination, whose getter rebuilds its text from both page fields.
        /// </summary>
        public string TotalNbPages { get { return _totalNbPages; } set { if (_totalNbPages != value) _totalNbPages = value; OnPropertyChanged("TotalNbPages"); OnPropertyChanged("Pagination"); } }
        public string NumSelectedPage { get { return _numSelectedPage; } set { if (_numSelectedPage != value) _numSelectedPage = value; OnPropertyChanged("NumSelectedPage"); OnPropertyChanged("Pagination"); } }
        /// <summary>
        /// Rebuilt on each read as selected page over total, e.g. page 2 of 5 gives "2/5". A value
        /// set here therefore lasts only until the next read.
        /// </summary>
        public string Pagination { get { _pagination = _numSelectedPage + "/" + _totalNbPages; return _pagination; } set { if (_pagination != value) _pagination = value; OnPropertyChanged("Pagination"); } }
        public Visibility PaginationVisibility { get { return _paginationVisibility; } set { if (_paginationVisibility != value) _paginationVisibility = value; OnPropertyChanged("PaginationVisibility"); } }
        public bool HeaderChecked { get { return _headerChecked; } set { if (_headerChecked != value) _headerChecked = value; OnPropertyChanged("HeaderChecked"); } }

        public Visibility DisplayButtonReturnVisibility { get { return _displayButtonReturnVisibility; } set { if (_displayButtonReturnVisibility != value) _displayButtonReturnVisibility = value; OnPropertyChanged("DisplayButtonReturnVisibility"); } }
        public string ChildrenViewParentFileName { get { return _childrenViewParentFileName; } set { if (_childrenViewParentFileName != value) _childrenViewParentFileName = value; OnPropertyChanged("ChildrenViewParentFileName"); } }
        /// <summary>
        /// Raises no change notice. The filter is only read when the grid is reloaded.
        /// </summary>
        public FilterObject Filter { get { return _filter; } set { if (_filter != value) _filter = value; } }

        public Visibility GridProgressSendFilesVisibility
        {
            get { return _gridProgressSendFilesVisibility; }
            set
            {
                if (_gridProgressSendFilesVisibility == value) return;
                _gridProgressSendFilesVisibility = value;
                OnPropertyChanged("GridProgressSendFilesVisibility");
            }
        }

        public string MessageProgressSendFiles
        {
            get { return _messageProgressSendFiles; }

            set
            {
                if (_messageProgressSendFiles == value) return;
                _messageProgressSendFiles = value;
                OnPropertyChanged("MessageProgressSendFiles");
            }
        }

        public string NbCurrentDocSending
        {
            get { return _nbCurrentDocSending; }
            set
            {
                if (_nbCurrentDocSending == value) return;
                _nbCurrentDocSending = value;
                OnPropertyChanged("NbCurrentDocSending");
            }
        }

        public Visibility ButtonCancelSendFilesVisibility
        {
            get { return _buttonCancelSendFilesVisibility; }
            set
            {
                if (_buttonCancelSendFilesVisibility == value) return;
                _buttonCancelSendFilesVisibility = value;
                OnPropertyChanged("ButtonCancelSendFilesVisibility");
            }
        }

        public double ProgressSendFilesValue
        {
            get { return _progressSendFilesValue; }
            set
            {
                if (_progressSendFilesValue == value) return;
                _progressSendFilesValue = value;
                OnPropertyChanged("ProgressSendFilesValue");
            }
        }

        public Visibility GridRefreshVisibility
        {
            get { return _gridRefreshVisibility; }
            set
            {
                if (_gridRefreshVisibility == value) return;
                _gridRefreshVisibility = value;
                OnPropertyChanged("GridRefreshVisibility");
            }
        }


        #endregion

        /// <summary>
        /// Builds every command, loads the first page with no parent and no filter, then fills the
        /// filter lists. InitializeFilters must come after FillStatus, FillOutputs,
        /// FillInfoMessages and FillModels, because it picks the first entry of each list. Any
        /// exception during setup is logged and leaves the view model partly built.
        /// </summary>
        public HistoryViewModel(UserControl uctHistory)
        {
            try
            {
                _uctHistory = uctHistory;

                FileCommand = new RelayCommand(DoFileCommand, CanFileCommand);
                DeleteCommand = new RelayCommand(DoDeleteCommand, CanDeleteCommand);
                RefreshCommand = new RelayCommand(DoRefreshCommand);
                ClearFiltersCommand = new RelayCommand(DoClearFiltersCommand);
                SearchCommand = new RelayCommand(DoSearchCommand, CanSearchCommand);
                GoToFirstPageCommand = new RelayCommand(DoGoToFirstPageCommand, CanGoToFirstPageCommand);
                GoToNextPageCommand = new RelayCommand(DoGoToNextPageCommand, CanGoToNextPageCommand);
                GoToPreviousPageCommand = new RelayCommand(DoGoToPreviousPageCommand, CanGoToPreviousPageCommand);
                GoToLastPageCommand = new RelayCommand(DoGoToLastPageCommand, CanGoToLastPageCommand);
                HeaderCheckCommand = new RelayCommand<object>(DoHeaderCheckCommand, CanHeaderCheckCommand);
                ParentCheckCommand = new RelayCommand<object>(DoParentCheckCommand, CanParentCheckCommand);
                ParentUnCheckCommand = new RelayCommand<object>(DoParentUnCheckCommand, CanParentUnCheckCommand);
                HeaderUnCheckCommand = new RelayCommand(DoHeaderUnCheckCommand, CanHeaderUnCheckCommand);
                DisplayFileByNameCommand = new RelayCommand<object>(DoDisplayFileByNameCommand);
                DisplayDocumentCommand = new RelayCommand<object>(DoDisplayDocumentCommand, CanDisplayDocumentCommand);
                ValidateFileCommand = new RelayCommand<string>(DoValidateFileCommand, CanValidateFileCommand);
                CancelFileCommand = new RelayCommand(DoCancelFileCommand);
                DisplayChildrenDetailsCommand = new RelayCommand<object>(DoDisplayChildrenDetailsCommand);
                ButtonReturnCommand = new RelayCommand(DoButtonReturnCommand);
                ValidateAllFilesCommand = new RelayCommand(DoValidateAllFilesCommand, CanValidateAllFilesCommand);
                // Created once and shared by every validation window this view model opens.
                if (ValidationIndexesViewModel == null) ValidationIndexesViewModel = new ValidationIndexesViewModel();

                FillDataGridHistory(CurrentParentFileId);
                StatusList = FillStatus();
                FillOutputs();
                FillInfoMessages();
                FillModels();
                InitializeFilters();

                // The send worker is static and may have been created by an earlier instance.
                if (BackgroundWorkerFileHistoryItems != null)
                {
                    BackgroundWorkerFileHistoryItems.DoWork -= BackgroundWorkerFileHistoryItems_DoWork;
                    BackgroundWorkerFileHistoryItems.RunWorkerCompleted -= BackgroundWorkerFileHistoryItems_RunWorkerCompleted;
                }

                if (_backgroundWorkerRefresh != null)
                {
                    _backgroundWorkerRefresh.DoWork -= _backgroundWorkerRefresh_DoWork;
                    _backgroundWorkerRefresh.RunWorkerCompleted -= _backgroundWorkerRefresh_RunWorkerCompleted;
                }
                if (_bwRefreshAfterDelete != null)
                    _bwRefreshAfterDelete.DoWork -= _bwRefreshAfterDelete_DoWork;
                // Each "RefreshHistory" notification starts its own worker, which sleeps ten
                // seconds off the UI thread and then asks for a refresh.
                Messenger.Default.Register<NotificationMessage>(this, (message =>
                {
                    switch (message.Notification)
                    {
                        case "RefreshHistory":
                            _bwRefreshAfterDelete = new BackgroundWorker();
                            _bwRefreshAfterDelete.DoWork += _bwRefreshAfterDelete_DoWork;
                            _bwRefreshAfterDelete.RunWorkerAsync();
                            break;
                    }
                }));
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        #region DoAction


        public RelayCommand FileCommand { get; set; }

        /// <summary>
        /// Resends the checked non-parent rows. A first call starts a run on the shared worker. A
        /// call made while a run is busy only appends to the queue under its lock, and the running
        /// worker picks up the new files before it stops.
        /// </summary>
        public void DoFileCommand()
        {
            try
            {

                // Sending needs the main service to be running. Otherwise the user is told to
                // restart it and nothing is queued.
                if (GESCOMUtility.GetServiceStatus() != ServiceControllerStatus.Running)
                {
                    System.Windows.MessageBox.Show(_("NorvaNor.Core.CancelledFileManager.msg.RestartService"), _("TORRENEX100.ServiceOFF"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }

                // Cleared when no run is busy, so the completion messages refer to the files of
                // the run; a busy run's worker still adds to them.
                if (BackgroundWorkerFileHistoryItems == null || !BackgroundWorkerFileHistoryItems.IsBusy)
                {
                    // Both lists collect results for the end-of-run messages, so they are emptied
                    // only when a new run begins.
                    _listUsedFiles.Clear();
                    HelperHistory.FilesToValidate.Clear();
                }

                // The query is deferred, so it reads the checked state when the rows are enqueued
                // below, not here.
                var listFilesToBeSent = _historyItemModels.Where(i => i.IsItemChecked == true && !i.IsParentItem);
                var erpManagerQueue = new MessageQueue(".\\Private$\\OBErpManagerQueue");
                // When the ERP manager queue exists and the watcher is running, the watcher is
                // stopped, and the call blocks with no timeout until it reports Stopped.
                // ReportProgress starts it again once the run ends.
                if (MessageQueue.Exists(erpManagerQueue.Path))
                {
                    if (GESCOMUtility.GetWatcherStatus() == ServiceControllerStatus.Running)
                    {
                        var serviceController = GESCOMUtility.IsServiceInstalled(GESCOMConst.WATCHER_SERVICE_NAME);
                        serviceController.Stop();
                        serviceController.WaitForStatus(ServiceControllerStatus.Stopped);

                    }
                }
                if (BackgroundWorkerFileHistoryItems == null)
                    BackgroundWorkerFileHistoryItems = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };


                // Handlers are attached for this run and detached again in RunWorkerCompleted;
                // removing first keeps them attached once when a run is already busy.
                BackgroundWorkerFileHistoryItems.DoWork -= BackgroundWorkerFileHistoryItems_DoWork;
                BackgroundWorkerFileHistoryItems.DoWork += BackgroundWorkerFileHistoryItems_DoWork;
                BackgroundWorkerFileHistoryItems.RunWorkerCompleted -= BackgroundWorkerFileHistoryItems_RunWorkerCompleted;
                BackgroundWorkerFileHistoryItems.RunWorkerCompleted += BackgroundWorkerFileHistoryItems_RunWorkerCompleted;

                // A new run resets the progress panel and the queue, then sets _numberFilesToSend
                // to the queue length before the worker starts, since ReportProgress divides by
                // it.
                if (!BackgroundWorkerFileHistoryItems.IsBusy)
                {
                    ButtonCancelSendFilesVisibility = Visibility.Visible;
                    _filesToSend.Clear();
                    MessageProgressSendFiles = string.Empty;
                    NbCurrentDocSending = string.Empty;
                    GridProgressSendFilesVisibility = Visibility.Visible;

                    foreach (var item in listFilesToBeSent)
                        _filesToSend.Enqueue(item);

                    _numberFilesToSend = _filesToSend.Count;
                    BackgroundWorkerFileHistoryItems.RunWorkerAsync(this);
                }
                else
                {
                    LogFileManager.Info("test passage par ce code", GetType());
                    // The worker dequeues under the same lock, so the queue and the total grow
                    // together while a file is being sent.
                    lock (_filesToSend)
                        foreach (var item in listFilesToBeSent)
                        {
                            _numberFilesToSend++;
                            _filesToSend.Enqueue(item);
                        }
                    if (HeaderChecked)
                        HeaderChecked = false;

                }

            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        /// <summary>
        /// Enabled only when at least one checked row has Error status.
        /// </summary>
        public bool CanFileCommand()
        {
            return _historyItemModels.Any(i => i.IsItemChecked == true && i.Status == GESCOMEnum.StatusDocument.Error.ToString());
        }

        public RelayCommand CancelFileCommand { get; set; }

        /// <summary>
        /// Asks for confirmation and then stops a running send before its next file; see
        /// CancelSendFiles.
        /// </summary>
        public void DoCancelFileCommand()
        {
            CancelSendFiles();
        }

        public RelayCommand<object> DisplayChildrenDetailsCommand { get; set; }
        /// <summary>
        /// Switches the grid to the children of the given parent. The current page, sort column,
        /// direction and sorted header are saved before the sort is reset, so DoButtonReturnCommand
        /// can put the top-level view back as it was. The children then load from page 1 with the
        /// current Filter.
        /// </summary>
        public void DoDisplayChildrenDetailsCommand(object historyItemModel)
        {
            var item = historyItemModel as HistoryItemModel;
            if (item != null)
            {
                CurrentParentFileId = item.FileId;

                _parentNumSelectedPage = NumSelectedPage;
                NumSelectedPage = "1";

                _parentAscendingSort = AscendingSort;
                _parentCurrentSortColumn = CurrentSortColumn;
                if (!string.IsNullOrEmpty(_parentCurrentSortColumn))
                {
                    // HistoryDataGrid must be set whenever a sort column is active, since the
                    // saved header is looked up by its SortMemberPath.
                    _parentLastHeaderClicked = HistoryDataGrid.Columns[HistoryDataGrid.Columns.IndexOf(HistoryDataGrid.Columns.FirstOrDefault(c => c.SortMemberPath == CurrentSortColumn))];
                }
                ResetHistoryItemModelsOrder();

                ChildrenViewParentFileName = item.DocName;
                DisplayButtonReturnVisibility = Visibility.Visible;
                FillDataGridHistory(CurrentParentFileId, Filter);
            }
        }

        /// <summary>
        /// Returns the grid to its default order: the sorted column's header gets the plain
        /// template and CurrentSortColumn is emptied. With no HistoryDataGrid nothing changes, not
        /// even the sort column.
        /// </summary>
        private void ResetHistoryItemModelsOrder()
        {
            if (HistoryDataGrid != null)
            {
                if (!string.IsNullOrEmpty(CurrentSortColumn))
                {
                    DataGridColumn lastHeaderClicked = HistoryDataGrid.Columns[HistoryDataGrid.Columns.IndexOf(HistoryDataGrid.Columns.FirstOrDefault(c => c.SortMemberPath == CurrentSortColumn))];
                    if (lastHeaderClicked != null)
                    {
                        lastHeaderClicked.HeaderTemplate = _uctHistory.FindResource("DefaultHeaderTemplate") as DataTemplate;
                    }
                }
                CurrentSortColumn = string.Empty;
            }
        }

        /// <summary>
        /// Puts the up or down arrow back on the saved top-level header according to
        /// _parentAscendingSort. Only the header template changes here; the sort fields are
        /// restored by the caller.
        /// </summary>
        private void ResetParentHistoryItemModelsOrder()
        {
            if (HistoryDataGrid != null)
            {
                if (!string.IsNullOrEmpty(_parentCurrentSortColumn))
                {
                    if (_parentLastHeaderClicked != null)
                    {
                        if (_parentAscendingSort)
                        {
                            _parentLastHeaderClicked.HeaderTemplate = _uctHistory.FindResource("HeaderTemplateArrowUp") as DataTemplate;
                        }
                        else
                        {
                            _parentLastHeaderClicked.HeaderTemplate = _uctHistory.FindResource("HeaderTemplateArrowDown") as DataTemplate;
                        }
                    }
                }
            }
        }

        public RelayCommand ButtonReturnCommand { get; set; }

        /// <summary>
        /// Leaves the children view. The child view's sort is cleared first because
        /// ResetHistoryItemModelsOrder empties CurrentSortColumn. Only then are the saved column
        /// and direction restored, so the top-level reload uses them.
        /// </summary>
        public void DoButtonReturnCommand()
        {
            NumSelectedPage = _parentNumSelectedPage;
            DisplayButtonReturnVisibility = Visibility.Collapsed;
            CurrentParentFileId = null;
            ResetHistoryItemModelsOrder();

            AscendingSort = _parentAscendingSort;
            CurrentSortColumn = _parentCurrentSortColumn;
            ResetParentHistoryItemModelsOrder();

            FillDataGridHistory(CurrentParentFileId, Filter);
        }

        public RelayCommand DeleteCommand { get; set; }

        /// <summary>
        /// Deletes the checked rows after confirmation. Ordering by IsParentItem puts children and
        /// plain rows (false) before parents (true). Only a confirmed delete rebuilds Filter and
        /// refreshes. Documents whose file deletion failed are then reported, by name when there is
        /// just one.
        /// </summary>
        public void DoDeleteCommand()
        {
            try
            {
                _listUsedFiles.Clear();
                var listFilesToDelete = _historyItemModels.Where(i => i.IsItemChecked == true).OrderBy(i => i.IsParentItem).ToList();
                bool refreshAction;
                var listUndeletedFiles = DeleteFiles(listFilesToDelete, out refreshAction);
                if (refreshAction)
                {
                    Filter = GetFilterObject();
                    RefreshHistory();
                }

                if (listUndeletedFiles.Count > 1)
                {
                    MessageBox.Show(_("NorvaNor.Controls.HistoryManagerUserControl.msg.CantDeleteFiles"), _("TORRENEX100.Information"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                if (listUndeletedFiles.Count == 1)
                {
                    MessageBox.Show(string.Format(_("NorvaNor.Controls.HistoryManagerUserControl.msg.CantDeleteFile"), listUndeletedFiles[0]), _("TORRENEX100.Information"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }


            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        /// <summary>
        /// Enabled as soon as any row is checked, parent rows included.
        /// </summary>
        public bool CanDeleteCommand()
        {
            return _historyItemModels.Any(i => i.IsItemChecked == true);
        }

        public RelayCommand RefreshCommand { get; set; }

        public void DoRefreshCommand()
        {
            RefreshHistory();
        }

        public RelayCommand ClearFiltersCommand { get; set; }

        /// <summary>
        /// Resets every filter choice and the sort, then reloads with no filter. Filter is rebuilt
        /// from the reset choices so later paging uses them. The page number is kept, and
        /// FillDataGridHistory lowers it if it now passes the total.
        /// </summary>
        public void DoClearFiltersCommand()
        {
            try
            {
                InitializeFilters();
                Filter = GetFilterObject();
                ResetHistoryItemModelsOrder();
                InitializeFilters();
                FillDataGridHistory(CurrentParentFileId, null);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        public RelayCommand SearchCommand { get; set; }

        /// <summary>
        /// Applies the current choices. The page number is kept, and FillDataGridHistory lowers it
        /// to the last page when the filtered result has fewer pages.
        /// </summary>
        public void DoSearchCommand()
        {
            try
            {
                Filter = GetFilterObject();
                FillDataGridHistory(CurrentParentFileId, Filter);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        public bool CanSearchCommand()
        {
            return true;
        }

        public RelayCommand GoToFirstPageCommand { get; set; }

        public void DoGoToFirstPageCommand()
        {
            try
            {
                NumSelectedPage = "1";
                FillDataGridHistory(CurrentParentFileId, Filter);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        public bool CanGoToFirstPageCommand()
        {
            // Page numbers are kept as text and parsed on every check.
            return Int32.Parse(NumSelectedPage) > 1;
        }

        public RelayCommand GoToNextPageCommand { get; set; }


        public void DoGoToNextPageCommand()
        {
            try
            {
                NumSelectedPage = (Int32.Parse(NumSelectedPage) + 1).ToString();
                FillDataGridHistory(CurrentParentFileId, Filter);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        public bool CanGoToNextPageCommand()
        {
            // Compares the page texts directly, so on page 3 of 3 both next and last are disabled.
            // With no pages at all they stay disabled too.
            return Int32.Parse(TotalNbPages) > 0 && NumSelectedPage != TotalNbPages;
        }


        public RelayCommand GoToPreviousPageCommand { get; set; }

        public void DoGoToPreviousPageCommand()
        {
            try
            {
                NumSelectedPage = (Int32.Parse(NumSelectedPage) - 1).ToString();
                FillDataGridHistory(CurrentParentFileId, Filter);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        public bool CanGoToPreviousPageCommand()
        {
            return Int32.Parse(NumSelectedPage) > 1;
        }


        public RelayCommand GoToLastPageCommand { get; set; }

        public void DoGoToLastPageCommand()
        {
            try
            {
                NumSelectedPage = TotalNbPages;
                FillDataGridHistory(CurrentParentFileId, Filter);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        public bool CanGoToLastPageCommand()
        {
            return Int32.Parse(TotalNbPages) > 0 && NumSelectedPage != TotalNbPages;
        }

        public RelayCommand<object> HeaderCheckCommand { get; set; }

        /// <summary>
        /// Sets every row that has a visible checkbox to the header's state. Rows whose
        /// IsItemChecked is null are skipped; CanValidateFileCommand sets null on rows whose
        /// document is missing from the cancel folder. Each row's handler is detached while it
        /// changes, so HistoryItemModel_PropertyChanged does not recompute the header once per row.
        /// </summary>
        public void DoHeaderCheckCommand(object parameter)
        {
            try
            {
                var isChecked = (bool)parameter;

                foreach (var h in HistoryItemModels)
                {
                    if (h.IsCheckBoxDocVisible)
                    {
                        h.PropertyChanged -= HistoryItemModel_PropertyChanged;
                        if (h.IsItemChecked != null)
                            h.IsItemChecked = isChecked;
                        h.PropertyChanged += HistoryItemModel_PropertyChanged;
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        /// <summary>
        /// With a parameter, the command is disabled when the page is empty, no row shows a
        /// checkbox, or every row is null. A null parameter always enables it.
        /// </summary>
        public bool CanHeaderCheckCommand(object parameter)
        {
            if (parameter != null)
            {
                if (HistoryItemModels.Count == 0 || HistoryItemModels.All(i => !i.IsCheckBoxDocVisible) || HistoryItemModels.All(i => i.IsItemChecked == null))
                    return false;
            }
            return true;
        }

        public RelayCommand HeaderUnCheckCommand { get; set; }

        /// <summary>
        /// Unlike DoHeaderCheckCommand, the handlers stay attached here. Each changed row therefore
        /// runs HistoryItemModel_PropertyChanged, which clears HeaderChecked.
        /// </summary>
        public void DoHeaderUnCheckCommand()
        {
            try
            {
                foreach (var h in HistoryItemModels)
                {
                    if (h.IsCheckBoxDocVisible && h.IsItemChecked != null)
                    {
                        h.IsItemChecked = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        public bool CanHeaderUnCheckCommand()
        {
            return true;
        }

        public RelayCommand<Object> ParentCheckCommand { get; set; }

        /// <summary>
        /// The parameter is a parent FileId. Its children on this page that have a visible,
        /// non-null checkbox get checked. Handlers are detached meanwhile, so these changes do not
        /// recompute the header.
        /// </summary>
        public void DoParentCheckCommand(Object parameter)
        {
            try
            {
                var parentId = (string)parameter;
                if (parentId == null) return;
                foreach (var h in HistoryItemModels)
                {
                    if (h.ParentFileId == parentId)
                    {
                        h.PropertyChanged -= HistoryItemModel_PropertyChanged;
                        if (h.IsCheckBoxDocVisible && h.IsItemChecked != null)
                        {

                            h.IsItemChecked = true;
                        }
                        h.PropertyChanged += HistoryItemModel_PropertyChanged;
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        public bool CanParentCheckCommand(Object parameter)
        {
            return true;
        }

        public RelayCommand<Object> ParentUnCheckCommand { get; set; }

        /// <summary>
        /// Mirror of DoParentCheckCommand: unchecks the parent's selectable children on this page
        /// without recomputing the header.
        /// </summary>
        public void DoParentUnCheckCommand(Object parameter)
        {
            try
            {
                var parentId = (string)parameter;
                if (parentId == null) return;
                foreach (var h in HistoryItemModels)
                {
                    if (h.ParentFileId == parentId)
                    {
                        h.PropertyChanged -= HistoryItemModel_PropertyChanged;
                        if (h.IsCheckBoxDocVisible && h.IsItemChecked != null)
                        {
                            h.IsItemChecked = false;
                        }
                        h.PropertyChanged += HistoryItemModel_PropertyChanged;
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        public bool CanParentUnCheckCommand(object parameter)
        {
            return true;
        }

        public RelayCommand<object> DisplayFileByNameCommand { get; set; }

        /// <summary>
        /// Opens the row's document by its status and name. Parameters other than a
        /// HistoryItemModel are ignored.
        /// </summary>
        public void DoDisplayFileByNameCommand(object historyItemModel)
        {
            try
            {
                if (historyItemModel != null)
                {
                    var item = historyItemModel as HistoryItemModel;
                    if (item != null)
                    {
                        GESCOMUtility.DisplayDocOnWindows(item.Status, item.DocName, string.Empty, string.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        public RelayCommand<object> DisplayDocumentCommand { get; set; }

        /// <summary>
        /// Opens one output of a row. The parameter must be an ItemOutputModel; anything else is
        /// ignored.
        /// </summary>
        public void DoDisplayDocumentCommand(object itemOutputModel)
        {
            try
            {
                if (itemOutputModel != null)
                {
                    var item = itemOutputModel as ItemOutputModel;
                    if (item != null)
                    {
                        // DMS outputs archived there (InputArchived) open in the DMS. Other DMS statuses, and Folder
                        // outputs, open locally from the output path. Any other output type is
                        // only logged.
                        if (item.OutputType == GESCOMEnum.OutputType.Portal.ToString())
                        {
                            if (item.OutputStatus != null && item.OutputStatus == GESCOMEnum.StatusDocument.InputArchived.ToString()) GESCOMUtility.ViewDocumentOnDMS(item.IdOutput, item.IdDocOrName, item.OutputPath);
                            else GESCOMUtility.DisplayDocOnWindows(item.OutputStatus, item.OriginalFileName, string.Empty, item.OutputPath);
                        }
                        else if (item.OutputType == GESCOMEnum.OutputType.WindowsFolder.ToString())
                        {
                            GESCOMUtility.DisplayDocOnWindows(item.OutputStatus, item.OriginalFileName, item.IdDocOrName, item.OutputPath);
                        }
                        else
                        {
                            LogFileManager.Info("La sortie n'est pas valide.", GetType());
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        /// <summary>
        /// Enabled only for an ItemOutputModel whose output status is set and is not Cancelled.
        /// </summary>
        public bool CanDisplayDocumentCommand(object itemOutputModel)
        {
            if (itemOutputModel != null)
            {
                var item = itemOutputModel as ItemOutputModel;
                if (item != null && item.OutputStatus != null && item.OutputStatus != GESCOMEnum.StatusDocument.Cancelled.ToString())
                    return true;
                return false;
            }
            return false;
        }

        public RelayCommand<string> ValidateFileCommand { get; set; }

        /// <summary>
        /// Picks the row to validate: the first row when every stored row of the file is Cancelled,
        /// otherwise the first row in Error or WaitingValidation. A valid index opens the
        /// validation window for that row. Otherwise the user may resend the file: its grid row is
        /// checked, its index is rewritten through UpdateFileIndexToRevalidateHistoryItem, and
        /// DoFileCommand runs. The finally block restores the cursor, including after the early
        /// return.
        /// </summary>
        public void DoValidateFileCommand(string fileId)
        {
            try
            {
                try
                {
                    Mouse.SetCursor(Cursors.Wait);

                    HistoryItem historyItem = null;
                    var histItems = DBHelperHistory.GetHistoryItemWithDataByFileId(fileId);
                    if (histItems.All(item => item.Status == GESCOMEnum.StatusDocument.Cancelled.ToString()))
                    {
                        historyItem = histItems.FirstOrDefault();
                    }
                    else
                    {
                        historyItem = histItems.Where(item => item.Status == GESCOMEnum.StatusDocument.Error.ToString() || item.Status == GESCOMEnum.StatusDocument.WaitingValidation.ToString()).ToList().FirstOrDefault();
                    }

                    if (historyItem != null)
                    {
                        bool isIndexItemValid = IndexVerification(historyItem);

                        if (!isIndexItemValid)
                        {
                            MessageBoxResult dialogResult = MessageBox.Show(_("GESCOMUIL.NorvaNor.Controls.HistoryManagerUserControl.AskValidate"), _("GESCOMUIL.Controls.Configuration.SelectDirectoryUserControl.Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning);
                            if (dialogResult == MessageBoxResult.Yes)
                            {
                                if (GESCOMUtility.GetServiceStatus() != ServiceControllerStatus.Running)
                                {
                                    System.Windows.MessageBox.Show(_("NorvaNor.Core.CancelledFileManager.msg.RestartService"), _("TORRENEX100.ServiceOFF"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    return;
                                }
                                // First() expects the file's row to be on the current page. If it
                                // is not, the exception is logged by the inner catch.
                                _historyItemModels.Where(h => h.FileId == fileId).First().IsItemChecked = true;
                                DBHelperHistory.UpdateFileIndexToRevalidateHistoryItem(historyItem);
                                DoFileCommand();
                            }
                        }
                        else
                        {
                            var listHistoryItems = new List<HistoryItem> { historyItem };
                            ShowValidationWindow(listHistoryItems);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogFileManager.Error("", GetType(), ex);
                }
            }
            finally
            {
                Mouse.SetCursor(Cursors.Arrow);
            }
        }

        /// <summary>
        /// Enabled only when the document's file exists in the cancel folder under the shared
        /// folder. Otherwise it also sets the row's IsItemChecked to null, which the header and
        /// parent check commands then skip. WPF runs this again each time it requeries commands.
        /// </summary>
        private bool CanValidateFileCommand(string fileId)
        {
            try
            {
                var historyItem = _historyItemModels.Where(h => h.FileId == fileId).FirstOrDefault();
                if (historyItem != null)
                {
                    if (File.Exists(Path.Combine(GescomConfiguration.Instance.SharedFolder.Path, GESCOMConst.CANCEL_FOLDER, historyItem.DocName)))
                    {
                        return true;
                    }
                    else
                    {
                        historyItem.IsItemChecked = null;
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
            return false;
        }

        /// <summary>
        /// Checks that a stored index still matches its model. FileIndex is split on the three
        /// characters quote, space, quote. Piece 5 names the model, and the pieces from
        /// _startIndexForArgs on are name=value pairs whose names are compared with the model's
        /// Index zones. Fewer than six pieces make tempArgs[5] throw, which the callers catch and
        /// log.
        /// </summary>
        public bool IndexVerification(HistoryItem item)
        {
            var indexsToValidate = item.FileIndex.Split(new[] { "\" \"" }, StringSplitOptions.None);
            var tempArgs = indexsToValidate.ToList();
            string modelName = tempArgs[5];
            List<string> currentIndex = new List<string>();
            List<string> availableVariable = new List<string>();

            ZoneModel currentZoneModel = ZoneModel.GetModelByName(modelName);

            if (currentZoneModel != null)
            {
                availableVariable = currentZoneModel.Zones.Where(z => z.TypeZone == PeldaRa.TypeZone.Index).Select(z => z.Value).ToList();
            }

            var orderVariableInArray = tempArgs.Skip(this._startIndexForArgs).ToList();
            foreach (var orderVariable in orderVariableInArray)
            {
                // Only the text before the first '=' counts, e.g. "Total=12" gives "Total". A
                // piece without '=' counts whole.
                currentIndex.Add(orderVariable.Split(new char[] { '=' })[0]);
            }

            // The index is valid only when its set of names equals the set of index zone values
            // of the model, checked in both directions. Names A and B against zones A and B give
            // true; against A, B and C, or against A alone, they give false. Duplicates and order
            // do not matter because Except works on sets. An unknown model leaves the zone list
            // empty, so only an index with no pairs passes.
            return currentIndex.Except(availableVariable).Count() <= 0 && !(availableVariable.Except(currentIndex).Count() > 0);
        }


        public RelayCommand ValidateAllFilesCommand { get; set; }

        public ValidationIndexesViewModel ValidationIndexesViewModel { get; private set; }

        /// <summary>
        /// Sorts the checked rows into three groups. Rows with a visible doc link are looked up as
        /// in DoValidateFileCommand and split by IndexVerification: valid ones share one validation
        /// window, and invalid ones are offered for resending in one prompt. Checked Error rows
        /// whose link is collapsed are only listed as files that can't be treated. The finally
        /// block refreshes the grid only when a window opened or a resend started.
        /// </summary>
        public void DoValidateAllFilesCommand()
        {
            var valid = false;
            try
            {
                try
                {
                    Mouse.SetCursor(Cursors.Wait);
                    var checkedItems = HistoryItemModels.Where(h => h.IsItemChecked == true && h.DocLinkVisibility == Visibility.Visible).ToList();

                    var invalidFiles = HistoryItemModels.Where(h => h.IsItemChecked == true && h.Status == GESCOMEnum.StatusDocument.Error.ToString() && h.DocLinkVisibility == Visibility.Collapsed).Select(h => h.DocName).ToList();
                    var histItemsValid = new List<HistoryItem>();
                    var histItemsNotValid = new List<HistoryItem>();

                    foreach (var item in checkedItems)
                    {
                        HistoryItem historyItem = null;
                        var histItems = DBHelperHistory.GetHistoryItemWithDataByFileId(item.FileId);
                        if (histItems.All(i => i.Status == GESCOMEnum.StatusDocument.Cancelled.ToString()))
                        {
                            historyItem = histItems.FirstOrDefault();
                        }
                        else
                        {
                            historyItem = histItems.Where(i => i.Status == GESCOMEnum.StatusDocument.Error.ToString() || i.Status == GESCOMEnum.StatusDocument.WaitingValidation.ToString()).ToList().FirstOrDefault();
                        }

                        if (historyItem != null)
                        {
                            bool isIndexItemValid = IndexVerification(historyItem);

                            if (isIndexItemValid)
                                histItemsValid.Add(historyItem);
                            else
                                histItemsNotValid.Add(historyItem);
                        }
                    }

                    if (histItemsValid.Any())
                    {
                        ShowValidationWindow(histItemsValid);
                        valid = true;
                    }

                    if (histItemsNotValid.Count > 0)
                    {
                        var showRefresh = ValidateFilesForModifiedModel(histItemsNotValid);
                        if (!valid) valid = showRefresh;
                    }

                    if (invalidFiles.Any())
                    {
                        var message = _("NorvaNor.Controls.HistoryManagerUserControl.msg.FilesCantBeTreated") + Environment.NewLine;
                        message = invalidFiles.Aggregate(message, (current, fileName) => current + (" - " + fileName + Environment.NewLine));
                        MessageBox.Show(message, _("TORRENEX100.Information"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                catch (Exception ex)
                {
                    LogFileManager.Error("", GetType(), ex);
                }
            }
            finally
            {
                if (valid)
                    RefreshHistory();

                Mouse.SetCursor(Cursors.Arrow);
            }
        }

        /// <summary>
        /// Enabled when a checked row is waiting for validation, or is in Error with its doc link
        /// visible.
        /// </summary>
        public bool CanValidateAllFilesCommand()
        {
            return HistoryItemModels.Any(h => h.IsItemChecked == true && (h.Status == GESCOMEnum.StatusDocument.WaitingValidation.ToString() || (h.Status == GESCOMEnum.StatusDocument.Error.ToString() && h.DocLinkVisibility == Visibility.Visible)));
        }

        #endregion
        #region Event

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises this class's PropertyChanged event for the named property. The setters above pass
        /// the name as a string, so renaming a property means changing its string too.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Puts each filter back on the first entry of its list, which is the "All" entry the Fill
        /// methods add first, or clears it. The lists must already be filled.
        /// </summary>
        private void InitializeFilters()
        {
            this.SelectedFilterStatus = this.StatusList.FirstOrDefault();
            this.SelectedFilterTitle = string.Empty;
            this.SelectedFilterModel = null;
            this.SelectedFilterDateFrom = null;
            this.SelectedFilterDateTo = null;
            this.SelectedFilterPageNumberFrom = null;
            this.SelectedFilterPageNumberTo = null;
            this.SelectedFilterOutput = this.Outputs.FirstOrDefault();
            this.SelectedFilterInfoMessage = this.InfoMessages.FirstOrDefault();
            this.SelectedFilterModel = this.Model.FirstOrDefault();
        }

        /// <summary>
        /// Rebuilds the visible page: it counts pages, limits the selected page, loads the page's
        /// rows, turns them into parent and child models, sorts them and refreshes the status
        /// counts. Filter and parent id come from the arguments; sort and page size come from the
        /// fields. Exceptions are logged and leave whatever was added up to that point.
        /// </summary>
        public void FillDataGridHistory(string parentFileId = null, FilterObject filter = null)
        {
            try
            {
                HistoryItemModels.Clear();
                TotalNbPages = DBHelperHistory.GetNumberOfPages(NbItemsPerPage, parentFileId, filter);
                // Lowers a page number that is past the end, e.g. page 5 with 3 pages becomes 3.
                // With 0 pages the number is kept.
                if (Int32.Parse(TotalNbPages) > 0 && Int32.Parse(TotalNbPages) < Int32.Parse(NumSelectedPage))
                    NumSelectedPage = TotalNbPages;
                var requestList = DBHelperHistory.GetHistoryItemsRequest(parentFileId, NumSelectedPage, NbItemsPerPage, CurrentSortColumn, AscendingSort, filter);
                var pageHistItems = DBHelperHistory.GetHistoryItems(requestList);
                List<HistoryItemsByFileId> histItemsChild;

                //Gestion des items filles
                var uniqueParentIds = pageHistItems.Where(h => !string.IsNullOrEmpty(h.ParentFileId)).Select(h => h.ParentFileId).Distinct().ToList();
                // Split rows count as parents too: their FileId joins the ParentFileId values of
                // child rows, and Distinct removes repeats.
                uniqueParentIds.AddRange(pageHistItems.Where(h => h.IsFileSplitted).Select(h => h.FileId).ToList());
                uniqueParentIds = uniqueParentIds.Distinct().ToList();

                foreach (var idParent in uniqueParentIds)
                {
                    var histItemsOfParent = pageHistItems.Where(hist => hist.ParentFileId == idParent).ToList();

                    // Rows sharing FileId, Title, NumberOfPages and Model collapse into one
                    // HistoryItemsByFileId that keeps all of them, so a file stored as three rows
                    // shows once.
                    var result = from hist in histItemsOfParent
                                 group hist by new { hist.FileId, hist.Title, hist.NumberOfPages, hist.Model }
                                     into y
                                     select new HistoryItemsByFileId { FileId = y.Key.FileId, Title = y.Key.Title, NbPages = y.Key.NumberOfPages, Model = y.Key.Model, HistoryItems = y.ToList() };
                    histItemsChild = result.ToList();
                    bool historyItemCanAlreadyExist = false;
                    var historyItem = pageHistItems.Where(h => h.FileId == idParent).FirstOrDefault();
                    // When the parent row is not on this page, it is read from the database only
                    // to build the model. The parent itself is then not added; only its children
                    // are.
                    if (historyItem == null)
                    {
                        historyItem = DBHelperHistory.GetHistoryItem(idParent);
                        historyItemCanAlreadyExist = true;
                    }
                    var histItemsByParentId = new HistoryItemsByParentId(historyItem, histItemsChild);
                    var historyItemModel = new HistoryItemModel(histItemsByParentId);
                    // Detaching before attaching keeps exactly one handler on the collection
                    // however many parents there are, so row check changes reach
                    // HistoryItemModel_PropertyChanged once.
                    HistoryItemModels.CollectionChanged -= HistoryItemModelsOnCollectionChanged;
                    HistoryItemModels.CollectionChanged += HistoryItemModelsOnCollectionChanged;
                    if (!historyItemCanAlreadyExist)
                        HistoryItemModels.Add(historyItemModel);

                    foreach (var child in historyItemModel.HistoryItemsChildrens)
                    {
                        HistoryItemModels.Add(child);
                    }
                }
                // The remaining top-level rows are those with no parent that are not parents
                // themselves. Each grouped file gets its own model with a null parent.
                var histItems = pageHistItems.Where(h => string.IsNullOrEmpty(h.ParentFileId) && !uniqueParentIds.Contains(h.FileId)).Distinct().ToList();
                var result2 = from hist in histItems
                              group hist by new { hist.FileId, hist.Title, hist.NumberOfPages, hist.Model }
                                  into y
                                  select new HistoryItemsByFileId { FileId = y.Key.FileId, Title = y.Key.Title, NbPages = y.Key.NumberOfPages, Model = y.Key.Model, HistoryItems = y.ToList() };
                histItemsChild = result2.ToList();

                foreach (var histItemByFileId in histItemsChild)
                {
                    var listChild = new List<HistoryItemsByFileId> { histItemByFileId };

                    var histItemsByParentId = new HistoryItemsByParentId(null, listChild);

                    var historyItemModel = new HistoryItemModel(histItemsByParentId);
                    HistoryItemModels.Add(historyItemModel);
                }

                // Rows were added group by group, so they are put in the chosen order here.
                SortHistoryItemModels();

                //Afficher le nombre d'occurence par type de status
                NbItemsProcessed = string.Format(_("GESCOMUIL.NorvaNor.Controls.HistoryManagerUserControl.NbFiles"),
                   DBHelperHistory.GetNumberOfHistoryItems(string.Empty, string.Empty));
                // The counts are queried by status with an empty second argument, independent of
                // the current filter, parent and page.
                NbItemsInProgress = string.Format(_("GESCOMUIL.NorvaNor.Controls.HistoryManagerUserControl.NbInProcessFiles"),
                   DBHelperHistory.GetNumberOfHistoryItems(GESCOMEnum.StatusDocument.InProgress.ToString(), string.Empty));
                NbItemsArchived = string.Format(_("GESCOMUIL.NorvaNor.Controls.HistoryManagerUserControl.NbSuccessFiles"),
                   DBHelperHistory.GetNumberOfHistoryItems(GESCOMEnum.StatusDocument.Success.ToString(), string.Empty));
                NbItemsWaitingValidation = string.Format(_("GESCOMUIL.NorvaNor.Controls.HistoryManagerUserControl.NbFilesWaitingValidation"),
                   DBHelperHistory.GetNumberOfHistoryItems(GESCOMEnum.StatusDocument.WaitingValidation.ToString(), string.Empty));
                NbItemsInError = string.Format(_("GESCOMUIL.NorvaNor.Controls.HistoryManagerUserControl.NbErronedFiles"),
                    DBHelperHistory.GetNumberOfHistoryItems(GESCOMEnum.StatusDocument.Error.ToString(), string.Empty));

                // Paging controls show only when there is more than one page.
                PaginationVisibility = Int32.Parse(TotalNbPages) > 1 ? Visibility.Visible : Visibility.Collapsed;

                if (HeaderChecked)
                    HeaderChecked = false;
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }

        }

        /// <summary>
        /// Reorders the collection in place by clearing it and adding the rows back. With no sort
        /// column, InProgress rows come first, then rows by end date, newest first; an empty end
        /// date counts as now, so those rows lead their group. Otherwise the column name picks the
        /// key and AscendingSort picks the direction.
        /// </summary>
        private void SortHistoryItemModels()
        {
            try
            {
                var sortedItems = new List<HistoryItemModel>();
                if (string.IsNullOrEmpty(CurrentSortColumn))
                {
                    sortedItems = HistoryItemModels
                        .OrderByDescending(h => h.Status == GESCOMEnum.StatusDocument.InProgress.ToString() ? 1 : 0)
                            .ThenByDescending(h => string.IsNullOrEmpty(h.DateEndProcess.ToString()) ? DateTime.Now : h.DateEndProcess).ToList();
                }
                else
                {
                    if (AscendingSort)
                    {
                        switch (CurrentSortColumn)
                        {
                            case "Title":
                                sortedItems = HistoryItemModels.OrderBy(h => h.DocName).ToList();
                                break;

                            case "EndProcessing":
                                sortedItems = HistoryItemModels.OrderBy(h => h.DateEndProcess).ToList();
                                break;

                            case "NumberOfPages":
                                sortedItems = HistoryItemModels.OrderBy(h => h.DocNbPages).ToList();
                                break;

                            case "Status":
                                sortedItems = HistoryItemModels.OrderBy(h => h.Status).ToList();
                                break;

                            case "Model":
                                sortedItems = HistoryItemModels.OrderBy(h => h.ModelName).ToList();
                                break;
                        }
                    }
                    else
                    {
                        switch (CurrentSortColumn)
                        {
                            case "Title":
                                sortedItems = HistoryItemModels.OrderByDescending(h => h.DocName).ToList();
                                break;

                            case "EndProcessing":
                                sortedItems = HistoryItemModels.OrderByDescending(h => h.DateEndProcess).ToList();
                                break;

                            case "NumberOfPages":
                                sortedItems = HistoryItemModels.OrderByDescending(h => h.DocNbPages).ToList();
                                break;

                            case "Status":
                                sortedItems = HistoryItemModels.OrderByDescending(h => h.Status).ToList();
                                break;

                            case "Model":
                                sortedItems = HistoryItemModels.OrderByDescending(h => h.ModelName).ToList();
                                break;
                        }
                    }
                }
                HistoryItemModels.Clear();
                foreach (var st in sortedItems)
                {
                    HistoryItemModels.Add(st);
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors du trie de la collection HistoryItemModels", GetType(), ex);
            }
        }

        /// <summary>
        /// Builds the status choices: an "All" entry first, then every StatusDocument name except
        /// Warning, each labelled through its "StatusDoc." translation key.
        /// </summary>
        private ObservableCollection<CustomObject> FillStatus()
        {
            var statusArray = new ObservableCollection<string>(Enum.GetNames(typeof(GESCOMEnum.StatusDocument)));
            var status = new ObservableCollection<CustomObject>();
            status.Add(new CustomObject("StatusDoc.All", _("StatusDoc.All")));
            foreach (var s in statusArray)
            {
                if (s == "Warning")
                    continue;
                status.Add(new CustomObject(s, _("StatusDoc." + s)));
            }
            return status;
        }

        /// <summary>
        /// Récupère la liste des filtres
        /// </summary>
        private FilterObject GetFilterObject()
        {
            FilterObject filter = null;
            try
            {
                filter = new FilterObject();

                filter.Status = SelectedFilterStatus != null ? SelectedFilterStatus.ID : null;
                filter.Title = this.SelectedFilterTitle;
                filter.EndProcessingFrom = null;
                filter.EndProcessingTo = null;

                // The nullable selections go through text. A null date or number gives an empty
                // string, TryParse fails, and the criterion stays null. Dates are read back with
                // the current culture.
                DateTime tempDateTime;
                if (DateTime.TryParse(this.SelectedFilterDateFrom.ToString(), out tempDateTime)) filter.EndProcessingFrom = tempDateTime;
                if (DateTime.TryParse(this.SelectedFilterDateTo.ToString(), out tempDateTime)) filter.EndProcessingTo = tempDateTime;

                filter.NumberOfPagesFrom = null;
                filter.NumberOfPagesTo = null;

                int tempInt;
                if (Int32.TryParse(this.SelectedFilterPageNumberFrom.ToString(), out tempInt)) filter.NumberOfPagesFrom = tempInt;
                if (Int32.TryParse(this.SelectedFilterPageNumberTo.ToString(), out tempInt)) filter.NumberOfPagesTo = tempInt;
                filter.Output = SelectedFilterOutput != null ? SelectedFilterOutput.ID : null;

                filter.InfoMessage = SelectedFilterInfoMessage != null ? SelectedFilterInfoMessage.ID : null;

                filter.Model = SelectedFilterModel != null ? SelectedFilterModel.ID : null;
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
                filter = null;
            }

            // A filter with no criterion set, as judged by isNullFilterObject, becomes null so
            // queries run unfiltered. Any exception while building also gives null.
            if (filter != null && filter.isNullFilterObject())
                filter = null;

            return filter;
        }

        /// <summary>
        /// Rebuilds the output choices: "All", then outputs recorded in history, DMS addresses from
        /// the configuration and Windows folders from the zone models, adding each Value once. The
        /// previous choice is kept when an entry with the same Value still exists; otherwise the
        /// first entry is selected.
        /// </summary>
        private void FillOutputs()
        {
            try
            {
                var outputs = new ObservableCollection<CustomObject>();
                outputs.Add(new CustomObject("StatusDoc.All", _("StatusDoc.All")));
                var requestOutputs = DBHelperHistory.GetOutputs();
                foreach (var outp in requestOutputs.Distinct())
                {
                    if (!outputs.Any(o => o.Value == outp))
                        outputs.Add(new CustomObject(outp, outp));
                }

                foreach (var dms in GescomConfiguration.Instance.ListSyvirioDms.Distinct())
                {
                    if (!outputs.Any(o => o.Value == dms.IPAddress))
                        outputs.Add(new CustomObject(dms.IPAddress, dms.IPAddress));
                }
                foreach (var output in ZoneModel.GetAllWindowsFolder().Distinct())
                {
                    if (!outputs.Any(o => o.Value == output))
                        outputs.Add(new CustomObject(output, output));
                }

                // The old selection is read before the list is cleared, then matched by Value
                // against the refilled list.
                var oldSelectedOutput = this.SelectedFilterOutput;
                Outputs.Clear();
                foreach (var o in outputs)
                {
                    Outputs.Add(o);
                }

                if (oldSelectedOutput != null)
                {
                    var replaceSelectedOutput = Outputs.FirstOrDefault(o => o.Value == oldSelectedOutput.Value);
                    if (replaceSelectedOutput != null)
                        SelectedFilterOutput = replaceSelectedOutput;
                    else
                        SelectedFilterOutput = Outputs.FirstOrDefault();
                }
                else
                    SelectedFilterOutput = Outputs.FirstOrDefault();
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        /// <summary>
        /// Builds the message choices after "All". Empty entries and ErrorMessage.None are skipped,
        /// and each label is the translation of the message key, or the key itself when the
        /// translation is empty. The selection is restored by Value as in FillOutputs.
        /// </summary>
        private void FillInfoMessages()
        {
            try
            {
                var infoMessages = new ObservableCollection<CustomObject>();
                infoMessages.Add(new CustomObject("StatusDoc.All", _("StatusDoc.All")));
                var requestInfos = DBHelperHistory.GetInfoMessages();
                foreach (var infoMessage in requestInfos)
                {
                    if (!string.IsNullOrEmpty(infoMessage) && infoMessage != GESCOMEnum.ErrorMessage.None.ToString())
                        infoMessages.Add(new CustomObject(infoMessage, (!string.IsNullOrEmpty(_(infoMessage)) ? _(infoMessage) : infoMessage)));
                }
                var oldSelectedFilterInfoMessage = this.SelectedFilterInfoMessage;
                InfoMessages.Clear();
                foreach (var o in infoMessages.Distinct())
                {
                    InfoMessages.Add(o);
                }

                if (oldSelectedFilterInfoMessage != null)
                {
                    var replaceSelectedInfoMessage = InfoMessages.FirstOrDefault(i => i.Value == oldSelectedFilterInfoMessage.Value);
                    if (replaceSelectedInfoMessage != null)
                        SelectedFilterInfoMessage = replaceSelectedInfoMessage;
                    else
                        SelectedFilterInfoMessage = InfoMessages.FirstOrDefault();
                }
                else
                    SelectedFilterInfoMessage = InfoMessages.FirstOrDefault();
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        /// <summary>
        /// Same pattern for models: "All", then each non-empty model name from history, labelled by
        /// its translation or the raw name. The previous choice is kept by Value when it is still
        /// present.
        /// </summary>
        private void FillModels()
        {
            try
            {
                var model = new ObservableCollection<CustomObject>();
                model.Add(new CustomObject("StatusDoc.All", _("StatusDoc.All")));
                var requestModel = DBHelperHistory.GetModels();

                foreach (var m in requestModel)
                {
                    if (!string.IsNullOrEmpty(m))
                        model.Add(new CustomObject(m, !string.IsNullOrEmpty(_(m)) ? _(m) : m));
                }
                var oldSelectedFilterModel = this.SelectedFilterModel;
                Model.Clear();
                foreach (var o in model.Distinct())
                {
                    Model.Add(o);
                }

                // Si il y a déja un model selectionné alors on le replace, sinon on selectionne le premier par defaut
                if (oldSelectedFilterModel != null)
                {
                    var replaceSelectedModel = Model.FirstOrDefault(m => m.Value == oldSelectedFilterModel.Value);
                    if (replaceSelectedModel != null)
                        SelectedFilterModel = replaceSelectedModel;
                    else
                        SelectedFilterModel = Model.FirstOrDefault();
                }
                else
                    SelectedFilterModel = Model.FirstOrDefault();
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        /// <summary>
        /// Keeps row handlers in step with the collection: added rows are hooked and removed rows
        /// unhooked.
        /// </summary>
        private void HistoryItemModelsOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (HistoryItemModel newHistoryItemModel in e.NewItems)
                    newHistoryItemModel.PropertyChanged += this.HistoryItemModel_PropertyChanged;
            }

            if (e.OldItems != null)
            {
                foreach (HistoryItemModel oldHistoryItemModel in e.OldItems)
                    oldHistoryItemModel.PropertyChanged -= this.HistoryItemModel_PropertyChanged;
            }
        }

        /// <summary>
        /// Recomputes HeaderChecked after a row's check changes. Any selectable row left unchecked
        /// clears it; all selectable rows checked sets it. A null row matches neither test, so two
        /// checked rows and one null row leave the header as it was. The notice is raised even when
        /// nothing changed.
        /// </summary>
        private void HistoryItemModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == "IsItemChecked")
                {
                    if (HistoryItemModels.Any(i => i.IsCheckBoxDocVisible && i.IsItemChecked == false))
                        HeaderChecked = false;

                    if (HistoryItemModels.Where(i => i.IsCheckBoxDocVisible).ToList().Count > 0)
                        if (HistoryItemModels.Where(i => i.IsCheckBoxDocVisible).All(j => j.IsItemChecked == true))
                            HeaderChecked = true;

                    OnPropertyChanged("HeaderChecked");
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        /// <summary>
        /// Requests a full reload on the refresh worker; a request arriving while it is busy is
        /// ignored. Handlers are removed before they are added, so each stays attached once over
        /// repeated calls.
        /// </summary>
        private void RefreshHistory()
        {
            try
            {
                if (_backgroundWorkerRefresh == null)
                {
                    _backgroundWorkerRefresh = new BackgroundWorker();

                    _backgroundWorkerRefresh.WorkerReportsProgress = false;
                    _backgroundWorkerRefresh.WorkerSupportsCancellation = true;
                }

                if (!_backgroundWorkerRefresh.IsBusy)
                {
                    _backgroundWorkerRefresh.DoWork -= _backgroundWorkerRefresh_DoWork;
                    _backgroundWorkerRefresh.DoWork += _backgroundWorkerRefresh_DoWork;

                    _backgroundWorkerRefresh.RunWorkerCompleted -= _backgroundWorkerRefresh_RunWorkerCompleted;
                    _backgroundWorkerRefresh.RunWorkerCompleted += _backgroundWorkerRefresh_RunWorkerCompleted;

                    _backgroundWorkerRefresh.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }

            LogFileManager.Debug("RefreshHistory", GetType());
        }

        /// <summary>
        /// Sends queued files one at a time until the queue is empty. Cancellation is checked
        /// before each file, so the file being sent always finishes. Files whose outputs are all
        /// Cancelled are looked up by that status, others with no status filter. A file with no
        /// stored rows is skipped without a progress report.
        /// </summary>
        private void BackgroundWorkerFileHistoryItems_DoWork(object sender, DoWorkEventArgs e)
        {
            while (_filesToSend.Count > 0)
            {
                if (BackgroundWorkerFileHistoryItems.CancellationPending)
                {
                    // Reporting one more than the total makes the percentage negative, e.g. 5 of 4
                    // gives 100 - 125 = -25, which ReportProgress shows as the cancel message.
                    ReportProgress(_numberFilesToSend + 1);
                    return;
                }

                HistoryItemModel itemToSend;
                lock (_filesToSend)
                    itemToSend = _filesToSend.Dequeue();
                List<HistoryItem> histItems;
                if (itemToSend.ItemOutputs.All(i => i.OutputStatus == GESCOMEnum.StatusDocument.Cancelled.ToString()))
                {
                    histItems = DBHelperHistory.GetHistoryItemsByFileId(itemToSend.FileId, GESCOMEnum.StatusDocument.Cancelled.ToString());
                }
                else
                    histItems = DBHelperHistory.GetHistoryItemsByFileId(itemToSend.FileId, string.Empty);

                if (histItems.Any())
                {
                    _currentFile = itemToSend.DocName;
                    // The count includes the file just taken. With 4 files the first report is 4
                    // of 4, which means 0 percent and document 1 of 4.
                    ReportProgress(_filesToSend.Count + 1);
                    if (!HelperHistory.SendFile(histItems))
                    {
                        // A failed send is remembered for the message shown at the end of the run.
                        if (!_listUsedFiles.Contains(itemToSend)) _listUsedFiles.Add(itemToSend);
                    }

                    if (!string.IsNullOrEmpty(itemToSend.ParentFileId))
                    {
                        // Sending a child changes its parent's status and end time, so the parent
                        // is updated after each child.
                        HelperHistory.UpdateParentItemStatusAndEndProcessing(itemToSend.ParentFileId, false, true);
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the worker ends, whether normally or by cancellation. ReportProgress(0)
        /// closes the progress panel and restarts the watcher. Failed sends and files needing
        /// validation are then reported, the grid is refreshed, and the run's handlers are detached
        /// so the next DoFileCommand attaches them again.
        /// </summary>
        private void BackgroundWorkerFileHistoryItems_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ReportProgress(0);
            //on affiche un message si y a des fichiers utiliser
            if (_listUsedFiles.Count > 1)
            {
                MessageBox.Show(_("NorvaNor.Controls.HistoryManagerUserControl.msg.CantSendFiles"), _("TORRENEX100.Information"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            if (_listUsedFiles.Count == 1)
            {
                MessageBox.Show(string.Format(_("NorvaNor.Controls.HistoryManagerUserControl.msg.CantSendFile"), _listUsedFiles[0].DocName), _("TORRENEX100.Information"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            if (HelperHistory.FilesToValidate.Any())
            {
                var messages = _("NorvaNor.Controls.HistoryManagerUserControl.msg.CantSendFileNeedsValidation") + Environment.NewLine;
                messages = HelperHistory.FilesToValidate.Aggregate(messages, (current, fileName) => current + (" - " + fileName + Environment.NewLine));
                MessageBox.Show(messages, _("TORRENEX100.Information"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            RefreshHistory();

            BackgroundWorkerFileHistoryItems.DoWork -= BackgroundWorkerFileHistoryItems_DoWork;
            BackgroundWorkerFileHistoryItems.RunWorkerCompleted -= BackgroundWorkerFileHistoryItems_RunWorkerCompleted;
        }

        /// <summary>
        /// Turns the remaining count into progress: the result is 100 minus the remaining share in
        /// percent. With 4 files, 4 left gives 0, 3 gives 25 and 1 gives 75; 0 gives 100, which
        /// ends the run, and a negative result means the run was cancelled. While sending, the
        /// document number shown is total minus remaining plus one.
        /// </summary>
        private void ReportProgress(int nbRestant)
        {
            try
            {
                double percentProgress = (double)nbRestant / _numberFilesToSend;

                var result = 100 - (int)(percentProgress * 100);

                if (result < 0)
                {
                    MessageProgressSendFiles = _("GESCOMUIL.NorvaNor.Controls.HistoryManagerUserControl.CancelSend");
                }
                else if (result == 100)
                {
                    // At 100 the queue still holds files only when the run was cancelled, which
                    // selects the cancel-done message over the sent message.
                    MessageProgressSendFiles = _filesToSend.Count > 0 ? _("GESCOMUIL.NorvaNor.Controls.HistoryManagerUserControl.CancelDone") : _("GESCOMUIL.NorvaNor.Controls.HistoryManagerUserControl.SendDone");
                    GridProgressSendFilesVisibility = Visibility.Collapsed;

                    try
                    {
                        var serviceController = GESCOMUtility.IsServiceInstalled(GESCOMConst.WATCHER_SERVICE_NAME);

                        // Only a watcher in the Stopped state is started, matching the stop in
                        // DoFileCommand. Start errors are logged without changing the messages.
                        if (serviceController != null && serviceController.Status == ServiceControllerStatus.Stopped)
                            serviceController.Start();
                    }
                    catch (Exception ex)
                    {
                        LogFileManager.Error("Exception start service", GetType(), ex);
                    }
                }
                else
                {
                    ProgressSendFilesValue = result;
                    MessageProgressSendFiles = string.Format(_("GESCOMUIL.NorvaNor.Controls.HistoryManagerUserControl.labelCurrentFile"), _currentFile);
                    LogFileManager.Info("CurrentFileName : " + _currentFile, GetType());
                    NbCurrentDocSending = string.Format(_("GESCOMUIL.NorvaNor.Controls.HistoryManagerUserControl.labelNbCurrentDoc"), _numberFilesToSend - nbRestant + 1, _numberFilesToSend);
                }

            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        /// <summary>
        /// The whole reload runs on the UI thread through Dispatcher.Invoke at Background priority,
        /// because it changes bound collections; the worker thread only waits for it. The overlay
        /// shown first is hidden in RunWorkerCompleted.
        /// </summary>
        private void _backgroundWorkerRefresh_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                {
                    GridRefreshVisibility = Visibility.Visible;

                    FillDataGridHistory(CurrentParentFileId, Filter);
                    FillOutputs();
                    FillInfoMessages();
                    FillModels();
                }));
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        /// <summary>
        /// Hides the refresh overlay on the UI thread. A reload error is only logged.
        /// </summary>
        private void _backgroundWorkerRefresh_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null) LogFileManager.Error(e.Error.Message, GetType(), null);
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                GridRefreshVisibility = Visibility.Collapsed;
            }));
        }

        /// <summary>
        /// The validation watcher is started first, which can block for up to 30 seconds. The
        /// window then opens modally over the given rows with the shared
        /// ValidationIndexesViewModel.
        /// </summary>
        private void ShowValidationWindow(List<HistoryItem> historyItems)
        {
            try
            {
                StartWatcherService();
                var validationWindow = new ValidationWindow(ValidationIndexesViewModel, historyItems);
                validationWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(HelperHistory), ex);
            }
        }

        /// <summary>
        /// Asks for confirmation. On Yes it deletes children grouped by parent, then plain rows,
        /// and sets refreshAction. It returns the names of documents whose file could not be
        /// removed; a No gives an empty list and no refresh.
        /// </summary>
        private List<string> DeleteFiles(List<HistoryItemModel> listFilesToDelete, out bool refreshAction)
        {
            refreshAction = false;
            //notDeletedFiles
            var listUndeletedFiles = new List<string>();
            try
            {
                var messageBoxResult = MessageBox.Show(_("NorvaNor.Core.CancelledFileManager.msg.ConfirmDeleteFiles"), _("Information"), MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    DeleteHistoryItemModelHavingParent(listFilesToDelete, ref listUndeletedFiles);
                    DeleteHistoryItemModelWithoutChildren(listFilesToDelete, ref listUndeletedFiles);
                    refreshAction = true;
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }

            return listUndeletedFiles;
        }

        /// <summary>
        /// Children are grouped by parent so each parent is updated once, after all its checked
        /// children. If any child's rows fail to delete, the parent is left unchanged.
        /// </summary>
        private void DeleteHistoryItemModelHavingParent(List<HistoryItemModel> listFilesToDelete, ref List<string> listUndeletedFiles)
        {
            //groupement des sous entrée par parentId pour qu'on sache si il y a encore des sous entrée sans sorties qu'il faut garder
            var groupByParentId = listFilesToDelete.Where(i => !string.IsNullOrEmpty(i.ParentFileId)).GroupBy(i => i.ParentFileId);
            foreach (var groupByParentIdItem in groupByParentId)
            {
                var parentId = groupByParentIdItem.Key;
                var subItems = groupByParentIdItem.ToList();
                var updateParentStatus = true;

                foreach (var sub in subItems)
                {
                    DeleteOutputsForItem(sub, parentId, ref updateParentStatus, ref listUndeletedFiles);
                }

                if (updateParentStatus)
                    UpdateHistoryItemParentStatus(parentId);
            }

        }

        /// <summary>
        /// Once a parent has no child left, its own row is deleted and DoButtonReturnCommand
        /// switches back to the top-level view. Otherwise the parent's status and end time are
        /// recomputed from the remaining children.
        /// </summary>
        private void UpdateHistoryItemParentStatus(string parentFileId)
        {
            var parentHistory = DBHelperHistory.GetHistoryItem(parentFileId);
            var nbSubOutputs = DBHelperHistory.GetNumberOfChildren(parentFileId);
            if (nbSubOutputs == 0)
            {
                DBHelperHistory.DeleteHistoryItems(parentHistory.FileId, parentHistory.Status);
                DoButtonReturnCommand();
            }
            else
            {
                HelperHistory.UpdateParentItemStatusAndEndProcessing(parentFileId, false, true);
            }
        }

        /// <summary>
        /// Deletes an item's history rows and, when allowed, its document in the cancel folder.
        /// When every output is Cancelled, only the Cancelled rows are deleted; otherwise the rows
        /// with the item's status are deleted. The document is kept when cancelled and error
        /// outputs together make up all outputs and at least one is cancelled. So Cancelled with
        /// Error keeps it, while Error with Success, or Cancelled with Success, removes it.
        /// </summary>
        private void DeleteOutputsForItem(HistoryItemModel item, string parentFileId, ref bool updateParentStatus, ref List<string> listUndeletedFiles)
        {
            var isDelete = false;

            var listOutputsAnnulees = item.ItemOutputs.Where(o => o.OutputStatus == GESCOMEnum.StatusDocument.Cancelled.ToString()).ToList();
            var listOutputsEnErreur = item.ItemOutputs.Where(o => o.OutputStatus == GESCOMEnum.StatusDocument.Error.ToString()).ToList();

            if (item.ItemOutputs.Count == listOutputsAnnulees.Count)
            {
                //si il ne reste plus d'outputs ok, sinon on met à jour Status
                if (!DBHelperHistory.DeleteHistoryItems(item.FileId, GESCOMEnum.StatusDocument.Cancelled.ToString(), parentFileId))
                {
                    updateParentStatus = false;
                }
                else
                {
                    isDelete = true;
                }
            }
            else
            {
                if (!DBHelperHistory.DeleteHistoryItems(item.FileId, item.Status, parentFileId))
                {
                    updateParentStatus = false;
                }
                else
                {
                    isDelete = listOutputsAnnulees.Count <= 0 || (listOutputsAnnulees.Count + listOutputsEnErreur.Count != item.ItemOutputs.Count);
                }
            }

            if (isDelete)
            {
                // A document whose file can't be deleted is reported back by name.
                if (!GESCOMUtility.DeleteFile(Path.Combine(GescomConfiguration.Instance.SharedFolder.Path, GESCOMConst.CANCEL_FOLDER, item.DocName)))
                    listUndeletedFiles.Add(item.DocName);
            }
        }

        /// <summary>
        /// Handles checked top-level rows with no children. Parent rows that have children match
        /// neither this filter nor the child grouping; they go away only through
        /// UpdateHistoryItemParentStatus when their last child is deleted. The parent flag is not
        /// used here.
        /// </summary>
        private void DeleteHistoryItemModelWithoutChildren(List<HistoryItemModel> listFilesToDelete, ref List<string> listUndeletedFiles)
        {
            var itemsWithoutParent = listFilesToDelete.Where(i => string.IsNullOrEmpty(i.ParentFileId) && i.HistoryItemsChildrens.Count == 0).ToList();
            foreach (var itemWithoutParent in itemsWithoutParent)
            {
                var updateParentStatus = false;
                DeleteOutputsForItem(itemWithoutParent, null, ref updateParentStatus, ref listUndeletedFiles);
            }
        }

        /// <summary>
        /// With no run busy, this only hides the progress panel. Otherwise, after a confirmation
        /// that defaults to Yes, it asks the worker to stop, and the worker notices before its next
        /// file. The cancel button is hidden so the request is not repeated.
        /// </summary>
        private void CancelSendFiles()
        {
            try
            {
                if (!BackgroundWorkerFileHistoryItems.IsBusy)
                {
                    GridProgressSendFilesVisibility = Visibility.Collapsed;
                    return;
                }
                var messageBoxResult = MessageBox.Show(_("GESCOMUIL.NorvaNor.Controls.HistoryManagerUserControl.msg.confirmCancel"), _("Information"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
                if (messageBoxResult != MessageBoxResult.Yes) return;
                BackgroundWorkerFileHistoryItems.CancelAsync();
                MessageProgressSendFiles = _("GESCOMUIL.NorvaNor.Controls.HistoryManagerUserControl.CancelSend");
                ButtonCancelSendFilesVisibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }

        /// <summary>
        /// Lists the titles, e.g. " - A\n - B", and asks once whether to resend them all. On Yes,
        /// with the service running, each row is checked in the grid and its index rewritten, then
        /// one DoFileCommand queues them all. Returns true only when that resend was started.
        /// </summary>
        private bool ValidateFilesForModifiedModel(List<HistoryItem> histItemsNotValid)
        {
            try
            {
                var titles = " - " + string.Join("\n - ", histItemsNotValid.Select(s => s.Title));
                MessageBoxResult dialogResult = MessageBox.Show(string.Format(_("GESCOMUIL.NorvaNor.Controls.HistoryManagerUserControl.AskValidateAll"), titles), _("GESCOMUIL.Controls.Configuration.SelectDirectoryUserControl.Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (dialogResult == MessageBoxResult.Yes)
                {
                    if (GESCOMUtility.GetServiceStatus() != ServiceControllerStatus.Running)
                    {
                        System.Windows.MessageBox.Show(_("NorvaNor.Core.CancelledFileManager.msg.RestartService"), _("TORRENEX100.ServiceOFF"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return false;
                    }
                    foreach (var notValid in histItemsNotValid)
                    {
                        _historyItemModels.Where(h => h.FileId == notValid.FileId).First().IsItemChecked = true;
                        DBHelperHistory.UpdateFileIndexToRevalidateHistoryItem(notValid);
                    }
                    DoFileCommand();
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
            return false;
        }

        /// <summary>
        /// Runs on its own worker, so the ten second wait does not block the UI. RefreshHistory
        /// then uses its own worker and the dispatcher to reload.
        /// </summary>
        private void _bwRefreshAfterDelete_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.Sleep(10000);
            RefreshHistory();
        }

        private void StartWatcherService()
        {
            try
            {
                // Only a Stopped service is started; any other state is left alone. WaitForStatus
                // blocks the caller until the service reports Running, 30 s at most.
                var serviceController = GESCOMUtility.IsServiceInstalled(GESCOMConst.WATCHER_SERVICE_Validation_NAME);
                if (serviceController != null && serviceController.Status == ServiceControllerStatus.Stopped)
                {
                    serviceController.Start();
                    serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }
    }
}
