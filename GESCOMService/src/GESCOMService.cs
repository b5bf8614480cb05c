/*
 * Hosts the Windows service. On start it sets up logging, settings, translations and licence
 * activation. If the licence check passes, it purges history and builds a MainService, which
 * either starts the folder-watching workers or is stopped at once, depending on the service-mode
 * preference. Stop and shutdown both hand over to MainService.Stop. Init must run before the
 * licence check, because activation is set up from the settings that Init loads first.
 */
using System;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Messaging;
using System.ServiceProcess;
using ActivationAPI;
using PeldaRa;
using PeldaRa.Configuration;
using PeldaRa.Input;
using GESCOMProcessing.Core;
using OPI;
using static PeldaRa.GESCOMEnum;

namespace GESCOMService
{
    public class GESCOMService : ServiceBase
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Stays null when the licence check fails or an earlier step throws, which is why OnStop
        /// tests it before use.
        /// </summary>
        MainService _mainService;

        #region Initialisation

        public GESCOMService()
        {
            InitializeComponent();
            // This replaces the "RalvoNor" name set by InitializeComponent. The name the service
            // runs under must be the one the installer registered.
            ServiceName = GESCOMConst.SERVICE_NAME;
        }

        #endregion

        #region Methodes heritées

        protected override void OnStart(string[] args)
        {
            try
            {
                Init();


                // Startup goes on if the product is activated, or if HasLicenceActivation is
                // false. Otherwise OnStart returns normally, so the service reports as started but
                // runs no workers and only logs a fatal line.
                if (ActivationAPI.Security.IsProductActivated() || !GESCOMConst.HasLicenceActivation)
                {
                    // History is purged before any worker exists that could add new items to it.
                    DBHelperHistory.PurgeHistoric(false);

                    _mainService = new MainService();
                    // With service mode off, Init is never called, so no folder is watched even
                    // though the service stays in the running state.
                    if (GescomConfiguration.Instance.Preferences.IsServiceModeActivated)
                        _mainService.Init(1, 1);
                    else _mainService.Stop();
                    LogFileManager.Info("End Init Service", typeof(GESCOMService));
                }
                else
                {
                    LogFileManager.Fatal("Problème licence: veuillez vérifier votre licence (expiré,invalide...)", typeof(GESCOMService));
                }

            }
            catch (Exception ex)
            {
                LogFileManager.Error("OnStart", typeof(GESCOMService), ex);
                // Rethrowing makes the service control manager report the start as failed; the
                // original exception's details are only in the log.
                throw new Exception("problème démarrage service");
            }
        }



        protected override void OnStop()
        {
            // MainService.Stop only clears the run flag, so OnStop returns without waiting for
            // worker threads to leave their loops.
            base.OnStop();
            if (_mainService != null)
                _mainService.Stop();
        }

        protected override void OnShutdown()
        {
            // A system shutdown takes the same path as a normal stop.
            OnStop();
        }

        /// <summary>
        /// CanPauseAndContinue is set, so pause and continue are accepted, but both leave the
        /// workers running.
        /// </summary>
        protected override void OnPause()
        {

        }

        protected override void OnContinue()
        {

        }

        #endregion

        #region Initialisation

        /// <summary>
        /// Order matters here: log4net comes first so later failures can be logged, and both I18n
        /// and InitActivationAPI read values from the settings loaded just before them. Any
        /// exception is logged and swallowed, so OnStart goes on to the licence check regardless.
        /// </summary>
        private void Init()
        {


            try
            {
                GESCOMUtility.InitLog4net(GESCOMConst.BIN_FOLDER, GESCOMConst.BIN_FOLDER + "\\GESCOMService.exe.config");

                // charger la configuration du client config de GESCOMUIL.exe   
                OPISettings.loadConfigByFileName(GESCOMConst.BIN_FOLDER + "\\GESCOMUIL.exe");

                I18n.Init(GescomConfiguration.Instance.Preferences.Langue,
                    GESCOMConst.DefaultLang,
                    GESCOMConst.I18N_FILE,
                    OPISettings.get("ProductName"));

                InitActivationAPI();
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(GESCOMService), ex);
            }
        }

        /// <summary>
        /// A missing numeric setting converts to 0, because Convert.ToInt16 of a null string
        /// returns 0. Text that is not a number, or lies outside -32768..32767, throws; that
        /// exception is only logged, and ActivationManager is then not initialised.
        /// </summary>
        private static void InitActivationAPI()
        {
            try
            {
                var productId = Convert.ToInt16(OPISettings.get("ProductID"));
                var productName = OPISettings.get("ProductName");
                var productFriendlyName = OPISettings.get("ProductFriendlyName");
                var productMajorVersion = Convert.ToInt16(OPISettings.get("ProductMajorVersion"));
                var productMinorVersion = Convert.ToInt16(OPISettings.get("ProductMinorVersion"));
                var productEncryptionKey = OPISettings.get("ProductEncryptionKey");
                var productPersistenceKey = OPISettings.get("ProductPersistenceKey");
                var productDemo = OPISettings.get("ProductDemo");

                ActivationManager.init((int)productId, productName, productFriendlyName, productMajorVersion, productMinorVersion,
                    productEncryptionKey, productPersistenceKey, productDemo,
                    GESCOMConst.BIN_FOLDER, GESCOMConst.CONFIGURATION_FOLDER, GESCOMConst.CONFIGURATION_FOLDER, true);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(GESCOMService), ex);
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Sets the pause and shutdown capabilities; the name set here is replaced in the
        /// constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.CanPauseAndContinue = true;
            this.CanShutdown = true;
            this.ServiceName = "RalvoNor";
        }

        #endregion
    }
}
