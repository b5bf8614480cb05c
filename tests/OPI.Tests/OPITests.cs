/*
 * Exercises the OPI helpers one by one: translation with a default-language fallback, settings
 * read from the config beside a given path, and an XML round trip of the shipped customisation. It
 * also covers string encryption, the order in which mail settings are validated, and a test mail
 * sent to a minimal SMTP server on a loopback TCP port. The mail tests set the static settings
 * through UseMailSettings, then run ReceiveOneMail on a background task while SendTestMail talks
 * to it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using OPI;
using Xunit;

// I18n, OPISettings and the preferences are process-wide statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class OPITests
{
    static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
    /// <summary>
    /// I18n.xml must sit in a Configuration folder under the test binaries.
    /// </summary>
    static readonly string I18nFile = Path.Combine(Bin, "Configuration", "I18n.xml");

    [Fact]
    public void TranslationFallsBackToDefaultLanguageAndUnknownKeyIsNull()
    {
        // The current language is EN-US and the default is FR-FR. ErrorInput exists in English;
        // btnVerify.Text resolves only through the French fallback.
        I18n.Init("EN-US", "FR-FR", I18nFile, "GESCOM");
        Assert.Equal("Input error", I18n._("OPI.EmailNotification.ErrorInput"));
        Assert.Equal("Vérifier", "OPI.EmailNotification.btnVerify.Text"._());
        // An unknown key gives null, not the key itself.
        Assert.Null(I18n._("No.Such.Key"));
    }

    [Fact]
    public void SettingsAreReadFromTheConfigOfTheNamedFile()
    {
        // Only dll + ".config" is written; the .dll itself never exists, so loading needs only the
        // config file next to that path.
        string dll = Path.Combine(Path.GetTempPath(), "opitest-" + Guid.NewGuid() + ".dll");
        File.WriteAllText(dll + ".config", "<configuration><appSettings><add key=\"ProductName\" value=\"GESCOM\" /></appSettings></configuration>");
        OPISettings.loadConfigByFileName(dll);
        Assert.Equal("GESCOM", OPISettings.get("ProductName"));
        Assert.Null(OPISettings.get("Missing"));
    }

    [Fact]
    public void ShippedCustomisationFileIsReadAndSurvivesRoundTrip()
    {
        Customisation shipped = Customisation.OPICustomization;
        Assert.Equal("GESCOM", shipped.ProductName);
        string path = Path.GetTempFileName();
        ObjectXMLSerializer<Customisation>.Save(shipped, path);
        // Saved to a file, then read back from its text, so both serialisation directions are
        // covered.
        Customisation back = ObjectXMLSerializer<Customisation>.XmlToObject(File.ReadAllText(path));
        Assert.Equal(shipped.ForegroundGroupBox, back.ForegroundGroupBox);
        Assert.True(back.ActivationMessageVisible);
    }

    [Fact]
    public void EncryptionIsReversible()
    {
        // The non-ASCII ä checks that encryption and decryption keep characters beyond ASCII.
        string secret = EncryptionDecryption.EncryptString("pässword");
        Assert.NotEqual("pässword", secret);
        Assert.Equal("pässword", EncryptionDecryption.DecryptString(secret));
    }

    static void UseMailSettings(string from, string to, string port, string auth, string server)
    {
        // GetTempFileName creates the file, and deleting it leaves a unique path with no file
        // behind it.
        PreferencesManager.PreferencesFile = Path.GetTempFileName();
        File.Delete(PreferencesManager.PreferencesFile);
        EmailNotificationManager.EMAIL_NOTIFICATION_IS_USED_EMAIL = "True";
        EmailNotificationManager.EMAIL_NOTIFICATION_FROM = from;
        EmailNotificationManager.EMAIL_NOTIFICATION_TO = to;
        EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_PORT = port;
        EmailNotificationManager.EMAIL_NOTIFICATION_IS_SMTP_AUTH = auth;
        EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_SERVER = server;
        // The user and password are reset so credentials set by an earlier test do not carry over.
        EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_USER = "";
        EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_PWD = "";
    }

    [Fact]
    public void ValidateReturnsTheLocalisedErrorOfTheFirstBadSetting()
    {
        // French lets the first check compare with literal text; the later checks compare with
        // lookups.
        I18n.Init("FR-FR", "FR-FR", I18nFile, "GESCOM");
        UseMailSettings("", "to@example.org", "25", "True", "smtp.example.org");
        // Validate reports only the first bad setting, in this order: sender, recipient, port,
        // server. Each fix then exposes the next error, until an empty string means all settings
        // pass.
        Assert.Equal("L'adresse de l'expéditeur n'est pas valide.", EmailNotificationManager.Validate());
        EmailNotificationManager.EMAIL_NOTIFICATION_FROM = "from@example.org";
        EmailNotificationManager.EMAIL_NOTIFICATION_TO = "nobody";
        Assert.Equal(I18n._("OPI.EmailNotification.ERRORRECIPIENT"), EmailNotificationManager.Validate());
        EmailNotificationManager.EMAIL_NOTIFICATION_TO = "to@example.org";
        EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_PORT = "x";
        Assert.Equal(I18n._("OPI.EmailNotification.ERRORPORT"), EmailNotificationManager.Validate());
        EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_PORT = "25";
        EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_SERVER = "bad server";
        Assert.Equal(I18n._("OPI.EmailNotification.ERRORSMTPSERVER"), EmailNotificationManager.Validate());
        EmailNotificationManager.EMAIL_NOTIFICATION_IS_SMTP_AUTH = "False";
        // With authentication off, the bad server is still reported, so the server check does not
        // depend on it.
        Assert.Equal(I18n._("OPI.EmailNotification.ERRORSMTPSERVER"), EmailNotificationManager.Validate());
        EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_SERVER = "smtp.example.org";
        Assert.Equal("", EmailNotificationManager.Validate());
    }

    [Fact]
    public async Task TestMailIsReceivedBySmtpListener()
    {
        I18n.Init("FR-FR", "FR-FR", I18nFile, "GESCOM");
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // The listener starts before the mail is sent, and accepts on a background task because
        // SendTestMail waits for the whole dialogue.
        var received = Task.Run(() => ReceiveOneMail(listener));
        UseMailSettings("from@example.org", "to@example.org", ((IPEndPoint)listener.LocalEndpoint).Port.ToString(), "False", "127.0.0.1");
        Exception error = null;
        Assert.True(EmailNotificationManager.SendTestMail(ref error), error?.ToString());
        // The 10-second delay bounds the wait, so a stuck dialogue fails the test instead of
        // hanging it.
        Assert.Same(received, await Task.WhenAny(received, Task.Delay(10000)));
        listener.Stop();
        string mail = await received;
        Assert.Contains("RCPT TO:<to@example.org>", mail);
        // The French subject depends on the FR-FR init above.
        Assert.Contains("Subject: E-mail de test", mail);
    }

    [Fact]
    public async Task StoredPasswordGoesOnlyOverStartTls()
    {
        I18n.Init("FR-FR", "FR-FR", I18nFile, "GESCOM");
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // EHLO advertises both AUTH and STARTTLS, and STARTTLS is then refused.
        var received = Task.Run(() => ReceiveOneMail(listener, "250-localhost\r\n250-AUTH PLAIN LOGIN\r\n250 STARTTLS"));
        UseMailSettings("from@example.org", "to@example.org", ((IPEndPoint)listener.LocalEndpoint).Port.ToString(), "True", "127.0.0.1");
        EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_USER = "gescom";
        EmailNotificationManager.EMAIL_NOTIFICATION_SMTP_PWD = "secret";
        Exception error = null;
        // The result is not checked: the point is only what the client sent.
        EmailNotificationManager.SendTestMail(ref error);
        Assert.Same(received, await Task.WhenAny(received, Task.Delay(10000)));
        listener.Stop();
        string dialogue = await received;
        Assert.Contains("STARTTLS", dialogue);
        // Only client lines are logged, so the AUTH in the server's own EHLO reply does not count.
        // With TLS refused, the client must never try to log in.
        Assert.DoesNotContain("AUTH", dialogue);
    }

    // A bare SMTP server: answers every command (EHLO with the given lines, STARTTLS with a refusal),
    // keeps the dialogue and the message text.
    static string ReceiveOneMail(TcpListener listener, string ehlo = "250 ok")
    {
        // Collects only what the client sends; the server's replies are written out but not
        // logged.
        var log = new StringBuilder();
        using (var client = listener.AcceptTcpClient())
        using (var stream = client.GetStream())
        using (var reader = new StreamReader(stream, Encoding.ASCII))
        using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
        {
            // The client speaks only after this 220 greeting.
            writer.WriteLine("220 localhost SMTP");
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                log.AppendLine(line);
                // After DATA, the message lines are logged up to the lone dot that ends them, then
                // 250 accepts the message.
                if (line.StartsWith("DATA", StringComparison.OrdinalIgnoreCase))
                {
                    writer.WriteLine("354 go on");
                    while ((line = reader.ReadLine()) != null && line != ".") log.AppendLine(line);
                    writer.WriteLine("250 queued");
                }
                else if (line.StartsWith("QUIT", StringComparison.OrdinalIgnoreCase)) { writer.WriteLine("221 bye"); break; }
                else if (line.StartsWith("EHLO", StringComparison.OrdinalIgnoreCase)) writer.WriteLine(ehlo);
                else if (line.StartsWith("STARTTLS", StringComparison.OrdinalIgnoreCase)) writer.WriteLine("454 TLS not available");
                else writer.WriteLine("250 ok");
            }
        }
        return log.ToString();
    }
}
