/*
 * Code-behind of the validation window. The parameterless constructor only loads the XAML. The
 * other shows a wait cursor and checks the first history item's index string; only when that
 * string splits into more than nine fields does it set the title, give the view model to the inner
 * control and call initialisesViewModel.
 */
using PeldaRa;
using GESCOMValidation.ViewModels;
using OPI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Documents;

namespace GESCOMValidation
{
    /// <summary>
    /// Logique d'interaction pour ValidationWindow.xaml
    /// </summary>
    public partial class ValidationWindow : Window
    {

        public ValidationWindow() // Fenêtre de validation
        {
            this.InitializeComponent();
        }
        public ValidationWindow(ValidationIndexesViewModel validationIndexesViewModel, List<HistoryItem> historyItems)
        {
            Mouse.SetCursor(Cursors.Wait);
            this.InitializeComponent();


            // The separator is the three-character sequence quote-space-quote, so the string
            // splits between quoted parts; an empty historyItems list makes the index access below
            // throw.
            string[] tabSeparator = { "\" \"" };
            List<string> indexStringList = historyItems[0].FileIndex.Split(tabSeparator, StringSplitOptions.None).ToList();


            // With nine or fewer fields, the title stays as set in XAML and no DataContext is
            // assigned.
            if (indexStringList != null && indexStringList.Count() > 9)
            {
                this.Title = I18n._("GESCOMValidation.WindowValidation.Title");
                this.Dispatcher.Invoke(DispatcherPriority.SystemIdle, (Action)(() =>
                {
                    this.validationIndexesUserControl.DataContext = validationIndexesViewModel;
                    validationIndexesViewModel.initialisesViewModel(historyItems, this);
                }));
            }
            Mouse.SetCursor(Cursors.Arrow);
        }
    }
}
