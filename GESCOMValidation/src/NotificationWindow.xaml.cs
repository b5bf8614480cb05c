/*
 * Simple notice window whose title is set after InitializeComponent to the product name constant,
 * replacing any title from XAML; its OK button closes it.
 */
using OPI;
using System.Windows;
using System.Windows.Controls;

namespace GESCOMValidation
{
    /// <summary>
    /// Logique d'interaction pour NotificationWindow.xaml
    /// </summary>
    public partial class NotificationWindow : Window
    {
        public NotificationWindow()
        {
            InitializeComponent();

            Title = PeldaRa.GESCOMConst.PRODUCT_NAME;
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
