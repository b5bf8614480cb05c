/*
 * Builds the control from its XAML and gives it a new NavigationViewModel of its own as its data
 * context.
 */
using System.Windows.Controls;

namespace PeldaRa
{
    /// <summary>
    /// Logique d'interaction pour NavigationUserControl.xaml
    /// </summary>
    public partial class NavigationUserControl : UserControl
    {
        public NavigationUserControl()
        {
            InitializeComponent();
            DataContext = new NavigationViewModel();
        }
    }
}
