// Example for OPI: stores the e-mail notification settings (as the settings screen does), checks them
// with Validate() and sends the test mail to the SMTP server at 127.0.0.1:PORT (default 2525).
// Usage: OPI.Example.exe [port] [sender]   (an empty sender shows the localised validation error)
using System;
using System.IO;
using OPI;

class Program
{
    static int Main(string[] args)
    {
        string port = args.Length > 0 ? args[0] : "2525";
        string sender = args.Length > 1 ? args[1] : "gescom@example.org";
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        PreferencesManager.PreferencesFile = Path.Combine(dir, "Preferences.example.xml");
        I18n.Init("FR-FR", "FR-FR", Path.Combine(dir, "Configuration", "I18n.xml"), "GESCOM");

        EmailNotificationManager.EMAIL_NOTIFICATION_IS_USED_EMAIL = "True";
        EmailNotificationManager.EMAIL_NOTIFICATION_FROM = sender;
        EmailNotificationManager.EMAIL_NOTIFICATION_TO = "admin@example.org";
        EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_SERVER = "127.0.0.1";
        EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_PORT = port;
        EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_USER = "";
        EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_PWD = "";
        Console.WriteLine("stored password (encrypted): " + PreferencesManager.GetValueOfAttribute("EMAIL_NOTIFICATION_SMTP_PWD"));

        string error = EmailNotificationManager.Validate();
        if (!string.IsNullOrEmpty(error))
        {
            Console.WriteLine(I18n._("OPI.EmailNotification.ErrorInput") + ": " + error);
            return 1;
        }
        Exception sendError = null;
        if (EmailNotificationManager.SendTestMail(ref sendError))
        {
            Console.WriteLine(string.Format(I18n._("OPI.EmailNotification.TestEmail.Success"), EmailNotificationManager.EMAIL_NOTIFICATION_TO));
            return 0;
        }
        Console.WriteLine(I18n._("erreur") + ": " + sendError?.Message);
        return 2;
    }
}
