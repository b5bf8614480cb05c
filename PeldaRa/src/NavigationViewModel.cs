/*
 * Holds paging state for a navigation control: a page count and a 1-based current page that is
 * kept between 1 and that count. Four commands move the page (first, last, previous, next) and a
 * fifth confirms a typed page number. Each of them then calls LoadPage, which broadcasts the
 * current page number through the MVVM Light default messenger under the TokenNavigation token.
 * Code that sets NbPages and registers for that token does the actual loading. The move commands
 * are enabled only when there is more than one page and room to move in that direction.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using PeldaRa;
using OPI;
using System;
using System.Windows;

namespace PeldaRa
{
    public class NavigationViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts at one page, so every move command is disabled until a larger count is set.
        /// </summary>
        private int _nbPages = 1;

        public int NbPages
        {
            get
            {
                return _nbPages;
            }
            set
            {
                if (_nbPages != value)
                {
                    _nbPages = value;
                    // Shrinking the count pulls the current page down: on page 5, setting NbPages
                    // to 3 gives page 3. The field is written directly, and a count below 1 leaves
                    // the page as it was.
                    if (_numCurrentPage > _nbPages && _nbPages >= 1)
                        _numCurrentPage = _nbPages;
                    RaisePropertyChanged(() => NbPages);
                    // IsEnabledNumCurrentPage is derived from the count, so its binding has to be
                    // told here.
                    RaisePropertyChanged(() => IsEnabledNumCurrentPage);
                    RaisePropertyChanged(() => NumCurrentPage);
                }
            }
        }

        private int _numCurrentPage = 1;
        public int NumCurrentPage
        {
            get
            {
                return _numCurrentPage;
            }
            set
            {
                if (_numCurrentPage != value)
                {
                    // An out-of-range value is replaced by the current one. With 4 pages and page
                    // 3 shown, setting 7 or 0 keeps 3, yet the notification below still fires, so
                    // bindings reread the kept page.
                    if (value > NbPages || value < 1)
                        value = _numCurrentPage;

                    _numCurrentPage = value;
                    RaisePropertyChanged(() => NumCurrentPage);
                }
            }
        }


        private bool _isEnabledNumCurrentPage = false;
        public bool IsEnabledNumCurrentPage
        {
            // Recomputed from NbPages on each read and true only above one page, so a value given
            // to the setter lasts only until the next read.
            get { return _isEnabledNumCurrentPage = NbPages > 1 ? true : false; }
            set { if (_isEnabledNumCurrentPage != value) { _isEnabledNumCurrentPage = value; RaisePropertyChanged(() => IsEnabledNumCurrentPage); } }
        }

        private bool _isEnabledNavigation = true;
        public bool IsEnabledNavigation
        {
            get { return _isEnabledNavigation; }
            set { if (_isEnabledNavigation != value) { _isEnabledNavigation = value; RaisePropertyChanged(() => IsEnabledNavigation); } }
        }

        private Visibility _navigationVisibility;
        public Visibility NavigationVisibility
        {
            get { return _navigationVisibility; }
            set { if (_navigationVisibility != value) { _navigationVisibility = value; RaisePropertyChanged(() => NavigationVisibility); } }
        }

        /// <summary>
        /// Messenger token used by LoadPage; only recipients registered with the same token receive
        /// the page number. Setting it raises no change notification.
        /// </summary>
        private GESCOMEnum.TokenNavigation _tokenNavigation;
        public GESCOMEnum.TokenNavigation TokenNavigation
        {
            get
            {
                return _tokenNavigation;
            }

            set
            {
                _tokenNavigation = value;
            }
        }

        #region Instantiation

        public NavigationViewModel()
        {
            FirstPageCommand = new RelayCommand(GoFirstPageCommand, CanGoFirstPageCommand);
            LastPageCommand = new RelayCommand(GoLastPageCommand, CanGoLastPageCommand);
            NextPageCommand = new RelayCommand(GoNextPageCommand, CanGoNextPageCommand);
            PreviousPageCommand = new RelayCommand(GoPreviousPageCommand, CanGoPreviousPageCommand);
            KeyEnterNumPageCommand = new RelayCommand(DoKeyEnterNumPageCommand);
        }
        #endregion

        #region FirstPageCommand

        public RelayCommand FirstPageCommand { get; set; }

        public void GoFirstPageCommand()
        {
            NumCurrentPage = 1;
            LoadPage();
        }

        public bool CanGoFirstPageCommand()
        {
            return NbPages > 1 && NumCurrentPage > 1;
        }

        #endregion

        #region LastPageCommand

        public RelayCommand LastPageCommand { get; set; }

        public void GoLastPageCommand()
        {
            NumCurrentPage = NbPages;
            LoadPage();
        }

        public bool CanGoLastPageCommand()
        {
            return NbPages > 1 && NumCurrentPage < NbPages;
        }
        #endregion

        #region PreviousPageCommand

        public RelayCommand PreviousPageCommand { get; set; }

        public void GoPreviousPageCommand()
        {
            // Goes through the range-checked setter, so at page 1 the page stays 1 and LoadPage
            // sends 1 again.
            NumCurrentPage--;
            LoadPage();
        }

        public bool CanGoPreviousPageCommand()
        {
            return NbPages > 1 && NumCurrentPage > 1;
        }

        #endregion
        #region NextPageCommand

        public RelayCommand NextPageCommand { get; set; }

        public void GoNextPageCommand()
        {
            NumCurrentPage++;
            LoadPage();
        }

        public bool CanGoNextPageCommand()
        {
            return NbPages > 1 && NumCurrentPage < NbPages;
        }

        #endregion

        #region KeyEnterNumPageCommand

        public RelayCommand KeyEnterNumPageCommand { get; set; }

        /// <summary>
        /// Sends whatever NumCurrentPage holds, which its setter has already range-checked.
        /// </summary>
        public void DoKeyEnterNumPageCommand()
        {
            LoadPage();
        }

        #endregion


        private void LoadPage()
        {
            try
            {
                Messenger.Default.Send(NumCurrentPage, TokenNavigation);
            }
            catch(Exception ex)
            {
                // Failures during the send are logged and not rethrown, and the page number stays
                // as set.
                LogFileManager.Error("", this.GetType(), ex);
            }
        }
    }
}
