using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using PeldaRa;
using PeldaRa.Configuration;
using static PeldaRa.GESCOMEnum;

namespace NorvaNor
{
    /// <summary>
    /// One row of the history grid: a file with its outputs (ItemOutputs, one per history row), or
    /// the parent of a split document with its parts (HistoryItemsChildrens, shown as rows below it).
    /// </summary>
    public class HistoryItemModel : PropertyChangedClass
    {
        /// <summary>Status shown for a file whose outputs differ: the first of these found, else the first row's.</summary>
        private static readonly string[] StatusOrder =
        {
            StatusDocument.InProgress.ToString(), StatusDocument.Pending.ToString(), StatusDocument.InsertionSgbd.ToString(),
            StatusDocument.WaitingValidation.ToString(), StatusDocument.Error.ToString(),
            StatusDocument.Rejeté.ToString(), StatusDocument.Cancelled.ToString(), StatusDocument.Warning.ToString(), StatusDocument.Ignored.ToString()
        };

        private bool? _isItemChecked = false;

        public HistoryItemModel(HistoryItemsByParentId historyItemsByParentId)
        {
            HistoryItem parent = historyItemsByParentId.Parent;
            if (parent == null && historyItemsByParentId.Children.Count == 1)
            {
                HistoryItemsByFileId file = historyItemsByParentId.Children[0];
                FileId = file.FileId;
                DocName = file.Title;
                ModelName = file.Model;
                DocNbPages = ParsePages(file.NbPages);
                ItemOutputs = new ObservableCollection<ItemOutputModel>(file.HistoryItems.Select(h => new ItemOutputModel(h)));
                var statuses = file.HistoryItems.Select(h => h.Status).ToList();
                Status = StatusOrder.FirstOrDefault(statuses.Contains) ?? statuses.FirstOrDefault();
                ParentFileId = file.HistoryItems.Select(h => h.ParentFileId).FirstOrDefault(p => !string.IsNullOrEmpty(p));
                InfoMessage = file.HistoryItems.Select(h => h.InfoMessage).FirstOrDefault(m => !string.IsNullOrEmpty(m));
                DateEndProcess = file.HistoryItems.Select(h => ParseDate(h.EndProcessing)).Max();
                HistoryItemsChildrens = new ObservableCollection<HistoryItemModel>();
            }
            else
            {
                IsParentItem = true;
                if (parent != null)
                {
                    FileId = parent.FileId;
                    DocName = parent.Title;
                    ModelName = parent.Model;
                    DocNbPages = ParsePages(parent.NumberOfPages);
                    Status = parent.Status;
                    InfoMessage = parent.InfoMessage;
                    DateEndProcess = ParseDate(parent.EndProcessing);
                }
                ItemOutputs = new ObservableCollection<ItemOutputModel>();
                HistoryItemsChildrens = new ObservableCollection<HistoryItemModel>(historyItemsByParentId.Children.Select(
                    c => new HistoryItemModel(new HistoryItemsByParentId(null, new System.Collections.Generic.List<HistoryItemsByFileId> { c }))));
            }

            // A running document cannot be acted on (Pending is an end state of processing: not
            // identified, or a split parent); the document link opens the copy kept in the
            // CANCEL folder of the shared folder, so it shows only while that copy exists.
            IsCheckBoxDocVisible = Status != StatusDocument.InProgress.ToString() && Status != StatusDocument.InsertionSgbd.ToString();
            DocLinkVisibility = !string.IsNullOrEmpty(DocName) && File.Exists(Path.Combine(GescomConfiguration.Instance.SharedFolder.Path ?? string.Empty, GESCOMConst.CANCEL_FOLDER, DocName))
                ? Visibility.Visible : Visibility.Collapsed;
        }

        public string FileId { get; private set; }
        public string ParentFileId { get; private set; }
        public string DocName { get; private set; }
        public string ModelName { get; private set; }
        public int DocNbPages { get; private set; }
        public string Status { get; private set; }
        public string InfoMessage { get; private set; }
        public DateTime? DateEndProcess { get; private set; }
        public bool IsParentItem { get; private set; }
        public bool IsCheckBoxDocVisible { get; private set; }
        public Visibility DocLinkVisibility { get; private set; }
        public ObservableCollection<ItemOutputModel> ItemOutputs { get; private set; }
        public ObservableCollection<HistoryItemModel> HistoryItemsChildrens { get; private set; }

        /// <summary>Null: the row cannot be checked (its document is no longer there to validate).</summary>
        public bool? IsItemChecked
        {
            get { return _isItemChecked; }
            set
            {
                if (_isItemChecked == value) return;
                _isItemChecked = value;
                OnPropertyChanged("IsItemChecked");
            }
        }

        private static int ParsePages(string pages)
        {
            int value;
            return int.TryParse(pages, out value) ? value : 0;
        }

        private static DateTime? ParseDate(string date)
        {
            DateTime value;
            return DateTime.TryParse(date, out value) ? value : (DateTime?)null;
        }
    }
}
