using System.Windows;

using System.Windows.Controls;










namespace OPI

{
    /// <summary>

    /// Interaction logic for HeaderInformation.xaml

    /// this control is used to display a user control header ( name and a description of the control)

    /// </summary>

    public partial class HeaderInformation : UserControl

    {

        /// <summary>
        /// Layout lives in XAML: the image on the left, a bold title on top, and the description
        /// filling the rest.
        /// </summary>
        public HeaderInformation()

        {

            InitializeComponent();



        }



    }

}
