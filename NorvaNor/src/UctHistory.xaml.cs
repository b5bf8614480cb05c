/*
 * Shows a history grid whose rows come from a HistoryViewModel, which is created in the
 * constructor and set as the DataContext. Column headers are translated once at startup. Clicking
 * a column header skips the grid's own sorting: the view model records the column and direction,
 * reloads the rows, and an arrow template marks the sorted header. Horizontal scrolling of the
 * grid is copied to the filter area.
 */
using OPI;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace NorvaNor
{
    /// <summary>
    /// Logique d'interaction pour UctHistory.xaml
    /// </summary>
    public partial class UctHistory : UserControl
    {
        public UctHistory()
        {
            InitializeComponent();
            // The sorting handler casts DataContext back to HistoryViewModel, so it must stay that
            // type.
            DataContext = new HistoryViewModel(this);
            Traduction();
        }

        private void Traduction()
        {
            // A failed lookup is logged rather than thrown, so headers set before it stay
            // translated and the rest keep their XAML text.
            try
            {
                colEtat.Header = I18n._("GESCOMUIL.NorvaNor.Controls.ColEtat");
                colTitle.Header = I18n._("GESCOMUIL.NorvaNor.Controls.ColTitle");
                colDate.Header = I18n._("GESCOMUIL.NorvaNor.Controls.ColDate");
                colNbPages.Header = I18n._("GESCOMUIL.NorvaNor.Controls.ColNbPages");
                colOuput.Header = I18n._("GESCOMUIL.NorvaNor.Controls.ColOuput");
                colProcessing.Header = I18n._("GESCOMUIL.NorvaNor.Controls.ColProcessing");
                colAction.Header = I18n._("GESCOMUIL.NorvaNor.Controls.ColAction");
                colModel.Header = I18n._("GESCOMUIL.NorvaNor.Controls.ColModel");
            }
            catch (System.Exception exception)
            {
                LogFileManager.Error(string.Empty, this.GetType(), exception);
            }
        }

        private void HistoryDataGridSorting(object sender, DataGridSortingEventArgs e)
        {
            // Marking the event handled stops the DataGrid's built-in sort, and the view model's
            // reload supplies the ordered rows instead.
            e.Handled = true;

            HistoryViewModel viewModel = (HistoryViewModel)this.DataContext;
            DataGrid dGrid = (DataGrid)sender;
            viewModel.HistoryDataGrid = dGrid;

            var newSortColumn = e.Column.SortMemberPath;

            if (newSortColumn != viewModel.CurrentSortColumn)
            {
                ListSortDirection? sortDirection = e.Column.SortDirection;
                // For a newly clicked column, a SortDirection of null or Descending gives
                // ascending, and Ascending gives descending.
                viewModel.AscendingSort = (sortDirection == ListSortDirection.Ascending) ? false : true;

                if (!string.IsNullOrEmpty(viewModel.CurrentSortColumn))
                {
                    var col = dGrid.Columns[dGrid.Columns.IndexOf(dGrid.Columns.Where(c => c.SortMemberPath == viewModel.CurrentSortColumn).FirstOrDefault())];
                    if (col != null)
                        col.HeaderTemplate = this.Resources["DefaultHeaderTemplate"] as DataTemplate;
                }
            }
            else
                viewModel.AscendingSort = !viewModel.AscendingSort;

            // The column is stored only after the comparison, so a second click on the same column
            // flips the direction.
            viewModel.CurrentSortColumn = newSortColumn;

            viewModel.FillDataGridHistory(viewModel.CurrentParentFileId, viewModel.Filter);

            if (viewModel.AscendingSort)
                e.Column.HeaderTemplate = this.Resources["HeaderTemplateArrowUp"] as DataTemplate;
            else
                e.Column.HeaderTemplate = this.Resources["HeaderTemplateArrowDown"] as DataTemplate;
        }

        private void GridHistory_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Keeps the filter area horizontally aligned with the grid columns.
            FilterScroll.ScrollToHorizontalOffset(e.HorizontalOffset);
        }
    }
}
