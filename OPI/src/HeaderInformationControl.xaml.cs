/*
 * Fills a header area made of a group box caption, a title label, a text label and an image, each
 * exposed as a property that reads or writes the control directly.
 */
using System.Windows;

using System.Windows.Controls;




using System.Windows.Media;







namespace OPI

{
    public partial class HeaderInformationControl : UserControl

    {

        public HeaderInformationControl()

        {

            InitializeComponent();

        }



        public string TitleGrpupBox

        {

            // These getters call ToString on the control's content, so reading one before it is
            // set throws NullReferenceException when that content is null.
            get { return this.groupBoxTitle.Header.ToString(); }

            set { this.groupBoxTitle.Header = value; }

        }



        public string Title

        {

            get { return this.lblTitle.Content.ToString(); }

            set { this.lblTitle.Content = value; }

        }



        public string Text

        {

            get { return this.lblText.Content.ToString(); }

            set { this.lblText.Content = value; }

        }



        public ImageSource ImageSrc

        {

            get { return this.img.Source; }

            set { this.img.Source = value; }

        }

    }

}
