/*
 * Window that shows the demo key from ActivationManager.ProductDemo in a focused text box,
 * together with a translated manual-activation message. The constructor builds the XAML
 * components, fills and focuses the box, then loads translations into the title and a message
 * field.
 */
using OPI;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ActivationAPI
{
    /// <summary>
    /// Interaction logic for MessageInfo.xaml
    /// </summary>
    public partial class MessageInfo : Window
    {
        #region Properties
        #endregion Properties

        #region Variables
        string messageInfoLicence1 = string.Empty;
        #endregion Variables

        #region Constructeurs
        public MessageInfo()
        {
            InitializeComponent();

            init();
            traduction();

            // Must come after traduction, because messageInfoLicence1 stays empty until traduction
            // fills it; adding it earlier would insert an empty run into P1.
            P1.Inlines.Add(messageInfoLicence1);
        }

        #endregion Constructeurs

        #region Méthodes
        void init()
        {
            try
            {
                txtDemoKey.Text = ActivationManager.ProductDemo;
                txtDemoKey.Focus();
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", this.GetType(), ex);
            }
        }

        public void traduction()
        {
            try
            {
                this.Title = OPI.I18n._("ActivationAPI.Manualactivation");
                messageInfoLicence1 = OPI.I18n._("ActivationAPI.ManualActivation.MessageInfo");
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", this.GetType(), ex);
            }
        }

        #endregion Méthodes
    }
}
