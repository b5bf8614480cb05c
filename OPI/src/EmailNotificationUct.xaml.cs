/*
 * Settings panel for email notifications that reads and writes the stored settings through
 * EmailNotificationManager and keeps no state of its own beyond its controls. On load it copies
 * the stored values into the controls and then sets which inputs are enabled. The Verify button
 * saves every field, validates, sends a test mail and reports the result in a message box. The
 * use-email checkbox writes its flag at once, and the hour and minute controls each write their
 * own value when left.
 */
using System;












using System.Windows;



using System.Windows.Controls;









using System.Windows.Input;






using System.Windows.Media.Imaging;







using CommonControls;







namespace OPI

{
    /// <summary>

    /// Interaction logic for EmailNotificationUct.xaml

    /// </summary>

    public partial class EmailNotificationUct : UserControl

    {

        #region events



        private void Button_MouseEnter(object sender, MouseEventArgs e)

        {

            Image img = new Image();

            img.Source = this.FindResource("btnImageHover") as System.Windows.Media.Imaging.BitmapSource;

        }



        private void Button_MouseLeave(object sender, MouseEventArgs e)

        {

            Image img = new Image();

            img.Source = this.FindResource("btnImageOff") as System.Windows.Media.Imaging.BitmapSource;

        }

        #endregion



        #region Properties



        /// <summary>
        /// The text box getters trim surrounding whitespace, so stored values are trimmed;
        /// emailSender below returns the text untrimmed.
        /// </summary>
        private string smtpServer { get { return txtSMTPServer.Text.Trim(); } set { txtSMTPServer.Text = value; } }

        private string smtpPort { get { return txtSMTPPort.Text.Trim(); } set { txtSMTPPort.Text = value; } }

        private string smtpUser { get { return txtSMTPUser.Text.Trim(); } set { txtSMTPUser.Text = value; } }

        private string smtpPassword { get { return txtSMTPPassword.Text.Trim(); } set { txtSMTPPassword.Text = value; } }

        private string destination { get { return txtDestination.Text.Trim(); } set { txtDestination.Text = value; } }


        /// <summary>
        /// Hour and minute are read from the Content of the Heure and Minute controls through
        /// ToString.
        /// </summary>
        private string notificationTimeHour { get { return this.Heure.Content.ToString().Trim(); } set { this.Heure.Content = value; } }

        private string notificationTimeMinute { get { return this.Minute.Content.ToString().Trim(); } set { this.Minute.Content = value; } }



        private string emailSender { get { return this.txtSourceEmail.Text; } set { txtSourceEmail.Text = value; } }



        /// <summary>
        /// Casting IsChecked, a bool?, to bool throws InvalidOperationException when it is null, as
        /// with an indeterminate three-state checkbox; the callers' catch blocks log it.
        /// </summary>
        private bool isUsedEmail { get { return (bool)cbxUseEmail.IsChecked; } set { cbxUseEmail.IsChecked = value; } }

        private bool isSMTPAuthentification { get { return (bool)cbxSMTPAuthentification.IsChecked; } set { cbxSMTPAuthentification.IsChecked = value; } }



        #endregion



        #region Standards functions





        public EmailNotificationUct()

        {

            // Traduction has to follow InitializeComponent, since the named controls it sets are
            // created there.
            InitializeComponent();

            Traduction();





        }



        #endregion



        /// <summary>
        /// One try covers every label, so if a lookup throws, the controls after it keep the text
        /// from the XAML.
        /// </summary>
        private void Traduction()

        {

            try

            {

                lblDestination.Content = I18n._("OPI.EmailNotification.lblDestination.Text");

                lblSourceEmail.Content = I18n._("OPI.EmailNotification.lblSender.Text");

                lblSMTPPort.Content = I18n._("OPI.EmailNotification.lblSMTPPort.Text");

                lblSMTPPwd.Content = I18n._("OPI.EmailNotification.lblSMTPPwd.Text");

                lblSMTPServer.Content = I18n._("OPI.EmailNotification.lblSMTPServer.Text");

                lblSMTPUser.Content = I18n._("OPI.EmailNotification.lblSMTPUser.Text");

                cbxUseEmail.Content = I18n._("OPI.EmailNotification.cbxUseEmail.Text");

                cbxSMTPAuthentification.Content = I18n._("OPI.EmailNotification.cbxSMTPAuthentification.Text");

                btnVerify.Content = I18n._("OPI.EmailNotification.btnVerify.Text");

                gbxMail.Header = I18n._("OPI.EmailNotification.gbxMail.Text");

            }

            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); }

        }



        private void btnVerify_Click(object sender, EventArgs e)

        {

            try

            {

                Cursor = Cursors.Wait;

                // Validate and SendTestMail read only the stored preferences, so saving first is
                // what makes them see the values currently in the form.
                this.SaveEmailNotificationSettings();



                string _Validity = OPI.EmailNotificationManager.Validate();



                if (string.IsNullOrEmpty(_Validity))

                {

                    // SendTestMail replaces error only when sending throws. A false return without
                    // an exception therefore shows this fresh exception's default message under
                    // the "erreur" caption.
                    Exception error = new Exception();

                    if (!OPI.EmailNotificationManager.SendTestMail(ref error))

                    {

                        // When the caught exception wraps another, the inner message is shown as
                        // the text and the outer message as the caption.
                        if (error.InnerException != null)

                        {

                            MessageBox.Show(error.InnerException.Message, error.Message, MessageBoxButton.OK, MessageBoxImage.Hand);

                        }

                        else

                            MessageBox.Show(error.Message, I18n._("erreur"), MessageBoxButton.OK, MessageBoxImage.Hand);

                    }

                    else

                        MessageBox.Show(String.Format(I18n._("OPI.EmailNotification.TestEmail.Success"), OPI.EmailNotificationManager.EMAIL_NOTIFICATION_TO), I18n._("OPI.EmailNotification.TSTMAIL.HEADER"), MessageBoxButton.OK, MessageBoxImage.Asterisk);

                }

                else

                    MessageBox.Show(_Validity, I18n._("OPI.EmailNotification.ErrorInput"), MessageBoxButton.OK, MessageBoxImage.Hand);

            }

            catch (Exception ex)

            {

                // Failures outside the send path show the full exception text, stack included, and
                // are logged.
                MessageBox.Show(ex.ToString(), ex.Message, MessageBoxButton.OK, MessageBoxImage.Hand);

                LogFileManager.Error("", this.GetType(), ex);

            }

            finally

            {

                // The cursor goes back to the arrow even when a step above threw.
                Cursor = Cursors.Arrow;

            }

        }



        /// <summary>
        /// bool.Parse accepts only "True" or "False" in any letter case. Anything else throws, and
        /// the remaining assignments are skipped and the error only logged. That skips the minute,
        /// the use-email checkbox and the enable-state update. init stores "False" for empty flags,
        /// so a fresh store parses.
        /// </summary>
        private void EmailNotificationUct_Load(object sender, EventArgs e)

        {

            try

            {

                this.smtpUser = EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_USER;

                this.emailSender = EmailNotificationManager.EMAIL_NOTIFICATION_FROM;

                

                // The manager getter returns the decrypted password, which is placed as plain text
                // in txtSMTPPassword.
                this.smtpPassword = EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_PWD;

                


                this.notificationTimeHour = EmailNotificationManager.EMAIL_NOTIFICATION_TIME_HOUR;





                this.destination = EmailNotificationManager.EMAIL_NOTIFICATION_TO;

                this.smtpServer = EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_SERVER;

                this.smtpPort = EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_PORT;

                this.isSMTPAuthentification = bool.Parse(EmailNotificationManager.EMAIL_NOTIFICATION_IS_SMTP_AUTH);

                this.notificationTimeMinute = EmailNotificationManager.EMAIL_NOTIFICATION_TIME_MIN;

                this.isUsedEmail = bool.Parse(EmailNotificationManager.EMAIL_NOTIFICATION_IS_USED_EMAIL);

                // Called with null arguments to set the enabled state of the inputs from the
                // loaded checkbox value; it also writes that same flag back to the store.
                cbxUseEmail_CheckedChanged(null, null);



            }

            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); }



        }



        /// <summary>
        /// Each assignment goes straight to the preference store through the manager setters, with
        /// the password encrypted by its setter. If one assignment throws, the settings after it
        /// are not written.
        /// </summary>
        private void SaveEmailNotificationSettings()

        {

            try

            {

                EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_USER = this.smtpUser;

                EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_PWD = this.smtpPassword;

                EmailNotificationManager.EMAIL_NOTIFICATION_FROM = this.emailSender;

                EmailNotificationManager.EMAIL_NOTIFICATION_TO = this.destination;

                EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_SERVER = this.smtpServer;

                EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_PORT = this.smtpPort;

                EmailNotificationManager.EMAIL_NOTIFICATION_IS_SMTP_AUTH = this.isSMTPAuthentification.ToString();

                EmailNotificationManager.EMAIL_NOTIFICATION_TIME_HOUR = this.notificationTimeHour;

                EmailNotificationManager.EMAIL_NOTIFICATION_TIME_MIN = this.notificationTimeMinute;

                EmailNotificationManager.EMAIL_NOTIFICATION_IS_USED_EMAIL = this.isUsedEmail.ToString();

            }

            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); }

        }



        /// <summary>
        /// Stores the use-email flag at once, without waiting for Verify, then enables or disables
        /// every input and the Verify button to match.
        /// </summary>
        private void cbxUseEmail_CheckedChanged(object sender, EventArgs e)

        {



            try

            {

                EmailNotificationManager.EMAIL_NOTIFICATION_IS_USED_EMAIL = isUsedEmail.ToString();



                // Both branches touch the same set of controls, so an input added to the panel
                // must be added to both.
                if (cbxUseEmail.IsChecked.Value)

                {

                    lblDestination.IsEnabled = true;

                    lblSourceEmail.IsEnabled = true;

                    lblSMTPPort.IsEnabled = true;

                    lblSMTPPwd.IsEnabled = true;

                    lblSMTPServer.IsEnabled = true;

                    lblSMTPUser.IsEnabled = true;

                    lblTime.IsEnabled = true;

                    Heure.IsEnabled = true;

                    Minute.IsEnabled = true;

                    cbxSMTPAuthentification.IsEnabled = true;

                    btnVerify.IsEnabled = true;

                    txtDestination.IsEnabled = true;

                    txtSMTPPassword.IsEnabled = true;

                    txtSMTPPort.IsEnabled = true;

                    txtSMTPServer.IsEnabled = true;

                    txtSMTPUser.IsEnabled = true;

                    txtSourceEmail.IsEnabled = true;

                }

                else

                {

                    lblDestination.IsEnabled = false;

                    lblSourceEmail.IsEnabled = false;

                    lblSMTPPort.IsEnabled = false;

                    lblSMTPPwd.IsEnabled = false;

                    lblSMTPServer.IsEnabled = false;

                    lblSMTPUser.IsEnabled = false;

                    lblTime.IsEnabled = false;

                    Heure.IsEnabled = false;

                    Minute.IsEnabled = false;

                    cbxSMTPAuthentification.IsEnabled = false;

                    btnVerify.IsEnabled = false;

                    txtDestination.IsEnabled = false;

                    txtSMTPPassword.IsEnabled = false;

                    txtSMTPPort.IsEnabled = false;

                    txtSMTPServer.IsEnabled = false;

                    txtSMTPUser.IsEnabled = false;

                    txtSourceEmail.IsEnabled = false;

                }

            }

            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); }



        }



        /// <summary>
        /// Leaving the hour or minute control stores its value at once, so the time is kept even if
        /// Verify is never pressed.
        /// </summary>
        private void Heure_Leave(object sender, EventArgs e)

        {

            try

            {

                EmailNotificationManager.EMAIL_NOTIFICATION_TIME_HOUR = this.notificationTimeHour;

            }

            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); }

        }



        private void Minute_Leave(object sender, EventArgs e)

        {

            try

            {

                EmailNotificationManager.EMAIL_NOTIFICATION_TIME_MIN = this.notificationTimeMinute;

            }

            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); }

        }



        private void btnVerify_MouseHover(object sender, EventArgs e)

        {

        }



        private void btnVerify_MouseLeave(object sender, EventArgs e)

        {

        }

    }

}
