// Example for NorvaNor: the history screen (UctHistory: rows of <bin>/Historic/ErpManager.db, filters,
// paging, resend, delete, validate through 013's ValidationWindow) hosted in a window, as the
// configuration program hosts it. Settings: <bin>/Configuration/GescomConfiguration.xml (SharedFolder/Path).
// WPF: builds everywhere, runs on Windows only (Mono has no PresentationFramework).
using System;
using System.Windows;
using NorvaNor;
using OPI;
using PeldaRa;
using PeldaRa.Configuration;

class Program
{
    [STAThread]
    static void Main()
    {
        I18n.Init(GescomConfiguration.Instance.Preferences.Langue, GESCOMConst.DefaultLang, GESCOMConst.I18N_FILE, GESCOMConst.PRODUCT_NAME);
        var application = new Application();
        application.Run(new Window { Title = GESCOMConst.PRODUCT_NAME, Width = 1200, Height = 700, Content = new UctHistory() });
    }
}
