/*
 * User control code-behind that only loads its XAML; all of its behaviour comes from the markup
 * and the DataContext it is given.
 */
using PeldaRa;
using GESCOMValidation.ViewModels;
using OPI;
using System.Windows;
using System.Windows.Controls;
using WPFExtensions.Controls;
using System.Windows.Threading;
using WPFExtensions.Controls.BoxTypeProviders;

namespace GESCOMValidation.Views
{
    public partial class UctValidationIndexes : UserControl
    {
       public UctValidationIndexes()
        {
            this.InitializeComponent();
        }
    }
}
