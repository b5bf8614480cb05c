/*
 * Keeps SMTP notification settings as preference attributes through PreferencesManager and sends
 * notification mail with them. The properties cache nothing: each get reads the store and each set
 * writes it, and the password is encrypted on write and decrypted on read. A static field
 * initializer runs init on first use of the class, so every setting exists before any send.
 * SendMail and SendTestMail re-read the settings on every call and build a UTF-8 HTML message.
 * They send it with SmtpClient and attach credentials and TLS only when authentication is on.
 * Validate checks the stored sender, recipient, port and server before a test send.
 */
using System;









using System.Text;










using System.Net;

using System.Net.Mail;




namespace OPI

{
    /// <summary>

    /// Default email notification manager class.

    /// </summary>

    public static class EmailNotificationManager

    {

        #region Properties



        /// <summary>

        /// Property getter / setter

        /// </summary>

        public static string EMAIL_NOTIFICATION_SMTP_USER { get { return PreferencesManager.GetValueOfAttribute(PREF_EMAIL_NOTIFICATION_SMTP_USER); } set { PreferencesManager.SetAttributeValue(PREF_EMAIL_NOTIFICATION_SMTP_USER, value); } }



        /// <summary>

        /// Property getter / setter

        /// </summary>

        public static string EMAIL_NOTIFICATION_SMTP_PWD { get { return EncryptionDecryption.DecryptString(PreferencesManager.GetValueOfAttribute(PREF_EMAIL_NOTIFICATION_SMTP_PWD)); } set { PreferencesManager.SetAttributeValue(PREF_EMAIL_NOTIFICATION_SMTP_PWD, EncryptionDecryption.EncryptString(value)); } }



        /// <summary>

        /// Property getter / setter

        /// </summary>

        public static string EMAIL_NOTIFICATION_SMTP_SERVER { get { return PreferencesManager.GetValueOfAttribute(PREF_EMAIL_NOTIFICATION_SMTP_SERVER); } set { PreferencesManager.SetAttributeValue(PREF_EMAIL_NOTIFICATION_SMTP_SERVER, value); } }



        /// <summary>

        /// Property getter / setter

        /// </summary>

        public static string EMAIL_NOTIFICATION_SMTP_PORT { get { return PreferencesManager.GetValueOfAttribute(PREF_EMAIL_NOTIFICATION_SMTP_PORT); } set { PreferencesManager.SetAttributeValue(PREF_EMAIL_NOTIFICATION_SMTP_PORT, value); } }



        /// <summary>

        /// Property getter / setter

        /// </summary>

        public static string EMAIL_NOTIFICATION_FROM { get { return PreferencesManager.GetValueOfAttribute(PREF_EMAIL_NOTIFICATION_FROM); } set { PreferencesManager.SetAttributeValue(PREF_EMAIL_NOTIFICATION_FROM, value); } }



        /// <summary>

        /// Property getter / setter

        /// </summary>

        public static string EMAIL_NOTIFICATION_TO { get { return PreferencesManager.GetValueOfAttribute(PREF_EMAIL_NOTIFICATION_TO); } set { PreferencesManager.SetAttributeValue(PREF_EMAIL_NOTIFICATION_TO, value); } }



        /// <summary>

        /// Property getter / setter

        /// </summary>

        public static string EMAIL_NOTIFICATION_IS_SMTP_AUTH { get { return PreferencesManager.GetValueOfAttribute(PREF_EMAIL_NOTIFICATION_IS_SMTP_AUTH); } set { PreferencesManager.SetAttributeValue(PREF_EMAIL_NOTIFICATION_IS_SMTP_AUTH, value); } }



        /// <summary>

        /// Property getter / setter

        /// </summary>

        public static string EMAIL_NOTIFICATION_TIME_HOUR { get { return PreferencesManager.GetValueOfAttribute(PREF_EMAIL_NOTIFICATION_TIME_HOUR); } set { PreferencesManager.SetAttributeValue(PREF_EMAIL_NOTIFICATION_TIME_HOUR, value); } }



        /// <summary>

        /// Property getter / setter

        /// </summary>

        public static string EMAIL_NOTIFICATION_TIME_MIN { get { return PreferencesManager.GetValueOfAttribute(PREF_EMAIL_NOTIFICATION_TIME_MIN); } set { PreferencesManager.SetAttributeValue(PREF_EMAIL_NOTIFICATION_TIME_MIN, value); } }



        /// <summary>

        /// Property getter / setter

        /// </summary>

        public static string EMAIL_NOTIFICATION_IS_USED_EMAIL { get { return PreferencesManager.GetValueOfAttribute(PREF_EMAIL_NOTIFICATION_IS_USED_EMAIL); } set { PreferencesManager.SetAttributeValue(PREF_EMAIL_NOTIFICATION_IS_USED_EMAIL, value); } }



        #endregion



        #region Preferences



        /// <summary>
        /// Preference attribute names, one per setting; renaming one makes values saved under the
        /// old name unreachable through these properties.
        /// </summary>
        private static string PREF_EMAIL_NOTIFICATION_SMTP_USER = "EMAIL_NOTIFICATION_SMTP_USER";

        private static string PREF_EMAIL_NOTIFICATION_SMTP_PWD = "EMAIL_NOTIFICATION_SMTP_PWD";

        private static string PREF_EMAIL_NOTIFICATION_SMTP_SERVER = "EMAIL_NOTIFICATION_SMTP_SERVER";

        private static string PREF_EMAIL_NOTIFICATION_SMTP_PORT = "EMAIL_NOTIFICATION_SMTP_PORT";

        private static string PREF_EMAIL_NOTIFICATION_FROM = "EMAIL_NOTIFICATION_FROM";

        private static string PREF_EMAIL_NOTIFICATION_TO = "EMAIL_NOTIFICATION_TO";

        private static string PREF_EMAIL_NOTIFICATION_IS_SMTP_AUTH =     "EMAIL_NOTIFICATION_IS_SMTP_AUTH";

        private static string PREF_EMAIL_NOTIFICATION_TIME_HOUR =     "EMAIL_NOTIFICATION_TIME_HOUR";

        private static string PREF_EMAIL_NOTIFICATION_TIME_MIN =     "EMAIL_NOTIFICATION_TIME_MIN";

        private static string PREF_EMAIL_NOTIFICATION_IS_USED_EMAIL =     "EMAIL_NOTIFICATION_IS_USED_EMAIL";



        #endregion





        /// <summary>
        /// Fills in defaults: the two flags become "False" when null or empty, while every other
        /// setting becomes "" only when null, so an existing empty value is left alone. Returns 1
        /// on success, or 0 after logging an exception; the number only lets the method run from a
        /// field initializer.
        /// </summary>
        private static int init()

        {

            try

            {

                // Storing "False" lets bool.Parse in the settings control succeed on a new store,
                // and bool.TryParse in the send methods reads it as off.
                if (string.IsNullOrEmpty(EMAIL_NOTIFICATION_IS_USED_EMAIL)) EMAIL_NOTIFICATION_IS_USED_EMAIL = false.ToString();

                if (string.IsNullOrEmpty(EMAIL_NOTIFICATION_IS_SMTP_AUTH)) EMAIL_NOTIFICATION_IS_SMTP_AUTH = false.ToString();

                if (EMAIL_NOTIFICATION_SMTP_USER == null) EMAIL_NOTIFICATION_SMTP_USER = "";

                // This goes through the password setter, so what is stored is the encrypted form
                // of "", not an empty attribute.
                if (EMAIL_NOTIFICATION_SMTP_PWD == null) EMAIL_NOTIFICATION_SMTP_PWD = "";

                if (EMAIL_NOTIFICATION_SMTP_SERVER == null) EMAIL_NOTIFICATION_SMTP_SERVER = "";

                if (EMAIL_NOTIFICATION_SMTP_PORT == null) EMAIL_NOTIFICATION_SMTP_PORT = "";

                if (EMAIL_NOTIFICATION_FROM == null) EMAIL_NOTIFICATION_FROM = "";

                if (EMAIL_NOTIFICATION_TO == null) EMAIL_NOTIFICATION_TO = "";

                if (EMAIL_NOTIFICATION_TIME_HOUR == null) EMAIL_NOTIFICATION_TIME_HOUR = "";

                if (EMAIL_NOTIFICATION_TIME_MIN == null) EMAIL_NOTIFICATION_TIME_MIN = "";



                return 1;

            }

            catch (Exception ex)

            {

                LogFileManager.Error("", typeof(ProxyManager), ex);

                return 0;

            }

        }



        /// <summary>
        /// Static field initializers run in textual order, so init runs after the PREF_ keys above
        /// are assigned; placing this field above them would make init read and write with null
        /// keys.
        /// </summary>
        static int juste4Init = init();



        /// <summary>
        /// Returns true only after client.Send completes. It returns false when notifications are
        /// off, or when any step throws, with the exception logged. No subject is set on this
        /// message.
        /// </summary>
        public static bool SendMail(string _MailBody)

        {



            try

            {

                bool isMailOK = false;

                // TryParse accepts "True" or "False" in any letter case; a missing or unreadable
                // value leaves isMailOK false, so no mail is sent.
                bool.TryParse(EMAIL_NOTIFICATION_IS_USED_EMAIL, out isMailOK);



                if (!isMailOK) return false;



                using MailMessage message = new MailMessage(EMAIL_NOTIFICATION_FROM, EMAIL_NOTIFICATION_TO);

                message.BodyEncoding = Encoding.UTF8;

                // The body is sent as HTML, so _MailBody is taken as markup by the receiving
                // client.
                message.IsBodyHtml = true;

                message.Body = _MailBody;



                using SmtpClient client = new SmtpClient(EMAIL_NOTIFICATION_SMTP_SERVER, Int32.Parse(EMAIL_NOTIFICATION_SMTP_PORT));

                // The port above is read with Int32.Parse. An empty port, which init stores when
                // none is set, or any non-numeric port, throws a FormatException that ends in the
                // catch and returns false.
                NetworkCredential basicAuthenticationInfo = new NetworkCredential(EMAIL_NOTIFICATION_SMTP_USER, EMAIL_NOTIFICATION_SMTP_PWD);

                client.UseDefaultCredentials = false;

                bool isMailAuth = false;

                bool.TryParse(EMAIL_NOTIFICATION_IS_SMTP_AUTH, out isMailAuth);

                // The stored user and password go to the server only with authentication on, and
                // then over TLS (STARTTLS).
                if (isMailAuth)

                {

                    client.Credentials = basicAuthenticationInfo;

                    client.EnableSsl = true;

                }

                // Send blocks until the server answers. The using declarations dispose the message
                // and the client when the method exits, whether Send succeeds or throws.
                client.Send(message);

                return true;

            }

            catch (Exception ex)

            {

                // The log is the only record of why sending failed; the caller gets just false.
                LogFileManager.Error("", typeof(EmailNotificationManager), ex);

                return false;

            }

        }



        /// <summary>
        /// Sends the localized test message. error is replaced only when an exception is caught.
        /// When notifications are off, the method returns false and leaves the caller's value as it
        /// was.
        /// </summary>
        public static bool SendTestMail(ref Exception error)

        {



            try

            {

                bool isMailOK = false;

                bool.TryParse(EMAIL_NOTIFICATION_IS_USED_EMAIL, out isMailOK);



                if (!isMailOK) return false;



                using MailMessage message = new MailMessage(EMAIL_NOTIFICATION_FROM, EMAIL_NOTIFICATION_TO);

                // Subject and body both come from localisation keys, so the test mail has the same
                // content whatever the settings.
                message.Subject = I18n._("OPI.EmailNotification.TSTMAIL.HEADER");

                message.BodyEncoding = Encoding.UTF8;

                message.IsBodyHtml = true;

                message.Body = I18n._("OPI.EmailNotification.TSTMAIL.BODY");



                using SmtpClient client = new SmtpClient(EMAIL_NOTIFICATION_SMTP_SERVER, Int32.Parse(EMAIL_NOTIFICATION_SMTP_PORT));

                NetworkCredential basicAuthenticationInfo = new NetworkCredential(EMAIL_NOTIFICATION_SMTP_USER, EMAIL_NOTIFICATION_SMTP_PWD);

                client.UseDefaultCredentials = false;

                bool isMailAuth = false;

                bool.TryParse(EMAIL_NOTIFICATION_IS_SMTP_AUTH, out isMailAuth);

                // The stored user and password go to the server only with authentication on, and
                // then over TLS (STARTTLS).
                if (isMailAuth)

                {

                    client.Credentials = basicAuthenticationInfo;

                    client.EnableSsl = true;

                }

                client.Send(message);

                return true;



            }

            catch (Exception ex)

            {

                LogFileManager.Error("", typeof(EmailNotificationManager), ex);

                error = ex;

                return false;

            }

        }



        /// <summary>
        /// Returns string.Empty when notifications are off or all checks pass. Otherwise it returns
        /// the localised message of the first failing check, in the order sender, recipient, port,
        /// server. It returns the literal "UNKNOWN ERROR" if a check throws.
        /// </summary>
        public static string Validate()

        {



            try

            {

                bool isMailOK = false;

                bool.TryParse(EMAIL_NOTIFICATION_IS_USED_EMAIL, out isMailOK);



                // With notifications off nothing is checked, so any field values are accepted.
                if (isMailOK)

                {

                    if (!Validator.isMail(EMAIL_NOTIFICATION_FROM))

                    {

                        return I18n._("OPI.EmailNotification.ERRORSENDER");

                    }

                    if (!Validator.isMail(EMAIL_NOTIFICATION_TO))

                    {

                        return I18n._("OPI.EmailNotification.ERRORRECIPIENT");

                    }

                    int port=0;

                    // TryParse sets port to 0 for empty, non-numeric or out-of-range text. So "",
                    // "abc", "99999999999" and "0" all give the port error, while "25" passes.
                    Int32.TryParse(EMAIL_NOTIFICATION_SMTP_PORT,out port);

                    if (port == 0)

                    {

                        return I18n._("OPI.EmailNotification.ERRORPORT");

                    }



                    // The server is rejected only when it is neither a valid IPv4 or IPv6 address
                    // nor a valid machine name.
                    if (!Validator.IsValidateIPAddressV4AndV6(EMAIL_NOTIFICATION_SMTP_SERVER) && !Validator.IsValidateMachineName(EMAIL_NOTIFICATION_SMTP_SERVER))

                    {

                        return I18n._("OPI.EmailNotification.ERRORSMTPSERVER");

                    }



                }



                return string.Empty;

            }

            catch (Exception ex)

            {

                LogFileManager.Error("", typeof(EmailNotificationManager), ex);

                return "UNKNOWN ERROR";

            }

        }

    }

}
