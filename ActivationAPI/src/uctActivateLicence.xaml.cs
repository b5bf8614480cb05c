/*
 * WPF user control where the user enters a licence key, sees this machine's ID, and activates the
 * product online or by manual machine key. All state is shared through static managers:
 * ProductManager.MyProduct holds the keys and validation flags, ActivationManager holds the
 * product state, and ClientManager holds the customer. The constructor runs init, which fills the
 * fields from the stored product. Typing a key runs validateLicenseKey to pick a status icon, and
 * the activate button sends work to activateOffline or activateOnline. Both end in
 * activationSucess or activationFailure, which save the product, update ActivationManager and, on
 * success, raise ActivateProduct with a page name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using OPI;
using GESCOM_Common;
using System.Windows.Input;
namespace ActivationAPI
{
    public partial class uctActivateLicence : UserControl
    {
        public uctProductActivation UctProductActivation;
        /// <summary>
        /// The page string is one of "Wizard", "Configuration" or "Default", as passed by
        /// activationSucess.
        /// </summary>
        public delegate void OnActivateProductEventHandler(object sender, string page);
        /// <summary>
        /// Raised only from activationSucess, after a successful activation has been saved.
        /// </summary>
        public event OnActivateProductEventHandler ActivateProduct;
        public uctActivateLicence()
        {
            try
            {
                // The catch also resets the cursor, so a failed init does not leave the wait
                // cursor showing.
                Cursor = Cursors.Wait;
                InitializeComponent();

                // init must follow InitializeComponent because it writes to the named controls
                // that InitializeComponent creates.
                init();
                Cursor = Cursors.Arrow;
            }
            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); Cursor = Cursors.Arrow; }

        }
        
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The default style dictionary is merged after the base initialization, once for each
            // instance of the control.
            Resources.MergedDictionaries.Add(new OPI.Resources.DefaultStyleOB());
        }
        public void init()
        {
            try
            {

                Cursor = Cursors.Wait;
                // Captions are set before any field or status icon is filled.
                Traduction();
                txtMachineID.Text = ActivationManager.MachineID;                
                // The mail panel is hidden (it keeps its layout space) unless activation is
                // anonymous, in which case it is prefilled from the current client.
                if (!ActivationManager.isActivationAnonyme)
                {
                    panelMail.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.txtMail.Text = ClientManager.Client.Mail;
                }
                // With no stored product the key fields stay empty and no status icon is set.
                if (ProductManager.MyProduct != null)
                {
                    this.txtActivationKey.Text = ProductManager.MyProduct.ActivationKey;
                    this.txtMachineKey.Text = ProductManager.MyProduct.ComputerKey;

                    // The machine key box becomes read-only, as in online mode.
                    setActivationMode(true);

                    // An active or demo product gets the OK icon without revalidating. Otherwise a
                    // silent offline activation is tried with the stored keys: it shows no message
                    // box, but a failure still saves the product and marks it invalid.
                    if (ActivationManager.isProductActif || ActivationManager.isProductDemo)
                    {
                        keyPermanent();
                    }
                    else
                    {
                        activateOffline(false);
                    }
                }
                Cursor = Cursors.Arrow;
            }
            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); Cursor = Cursors.Arrow; }
        }

        private void radManual_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                Cursor = Cursors.Wait;
                // IsChecked is a nullable bool, so the indeterminate state changes nothing.
                if (radOnline.IsChecked != null)
                {
                    // Online mode locks the machine key box, because activateOnline fills it from
                    // the server reply. Manual mode unlocks it so the user can type the key.
                    setActivationMode((bool)radOnline.IsChecked);

                    if (radManual.IsChecked != null)
                        if ((bool)(radManual.IsChecked))
                        {
                            // The modal information dialog is shown each time manual mode is
                            // selected.
                            MessageInfo messageInfo = new MessageInfo();
                            messageInfo.ShowDialog();
                        }

                }
                Cursor = Cursors.Arrow;

            }
            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); Cursor = Cursors.Arrow; }
        }

        private void txtActivationKey_TextChanged(object sender, System.EventArgs e)
        {
            try
            {
                Cursor = Cursors.Wait;
                // A key that is blank or only whitespace clears the status icon instead of being
                // validated.
                if (!string.IsNullOrEmpty(txtActivationKey.Text.Trim()))
                {
                    validateLicenseKey();
                }
                else
                {
                    pictStatus.Source = null;
                }
                Cursor = Cursors.Arrow;
            }
            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); Cursor = Cursors.Arrow; }
        }

        private void btnActivate_Click(object sender, System.EventArgs e)
        {
            try
            {
               
                // When the last validation result has flag 4, offline activation runs whatever
                // radio button is chosen, and its failure message is shown.
                if (Validator.isTrue(ProductManager.MyProduct.ValidationRes, 4))
                {
                    activateOffline(true);
                }
                else
                {
                    if (radManual.IsChecked != null)
                        if ((bool)(radManual.IsChecked))
                        {
                            // Manual activation needs a valid client. Without one, a notice is
                            // shown and nothing is activated.
                            if (!ClientManager.isClientValid())
                            {
                                System.Windows.MessageBox.Show(I18n._("ActivationAPI.customer.invalid"), I18n._("ActivationAPI.Information"), (System.Windows.MessageBoxButton.OK), System.Windows.MessageBoxImage.Asterisk);
                                return;
                            }
                            activateOffline(true);
                          
                        }
                        else
                        {
                            // If radManual.IsChecked is null, neither branch runs, because this
                            // else pairs with the inner if.
                            activateOnline();
                        }
                 }
            }
            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex);  }
        }

        /// <summary>
        /// Each key* method swaps pictStatus to a named bitmap resource. If the lookup or the
        /// BitmapImage cast throws, the error is logged and the previous icon stays.
        /// </summary>
        private void keyInvalid()
        {
            try { pictStatus.Source = (BitmapImage)FindResource("CertificateErrorIcon"); }
            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); }
        }
       
        /// <summary>
        /// Also used by activationFailure, so a failed activation shows the same icon as an expired
        /// key.
        /// </summary>
        private void keyExpired()
        {
            try { pictStatus.Source = (BitmapImage)FindResource("CertificateBrokenIcon"); }
            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); }
        }
       
        private void keyStillValid()
        {
            try { pictStatus.Source = (BitmapImage)FindResource("CertificateWarningIcon"); }
            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); }
        }
      
        private void keyPermanent()
        {
            try { pictStatus.Source = (BitmapImage)FindResource("CertificateOkIcon"); }
            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); }
        }
        
        private void keyNeedsActivation()
        {
            try { pictStatus.Source = (BitmapImage)FindResource("CertificateRefreshIcon"); }
            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); }
        }

        /// <summary>
        /// Validation and activation messages reach the user through the activate button's tooltip.
        /// </summary>
        private void focusMe(string message)
        {
            try
            {
                // Only when the friendly name matches the single case is that name inside the
                // message replaced with OPIConst.ProductName. Any other name leaves the message
                // unchanged.
                switch (ActivationManager.ProductFriendlyName)
                {
                    case "SyviRio™ ERP Manager":
                        message = message.Replace("SyviRio™ ERP Manager", OPIConst.ProductName);
                        break;
                }
                System.Windows.Controls.ToolTipService.SetToolTip(btnActivate, message);
            }
            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); }
        }
       
        /// <summary>
        /// Passing true makes the machine key read-only; passing false makes it editable.
        /// </summary>
        private void setActivationMode(bool online)
        {
            try { txtMachineKey.IsReadOnly = online; }
            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); }
        }
        
        private void validateLicenseKey()
        {
            try
            {
                // The trimmed key is written to the shared product before validate, so validate
                // sees the new text. This runs on every keystroke.
                ProductManager.MyProduct.ActivationKey = txtActivationKey.Text.Trim();

                // validate returns a flag value, which Validator.isTrue tests flag by flag below.
                int resultat = ProductManager.MyProduct.validate();

                focusMe(ProductManager.MyProduct.ValidationMsg);

                // Order matters: the rejecting flags are checked first, so a result with both 8
                // and 2 shows the error icon. Examples: 68 (4 and 64) gives the expired icon; 4
                // alone gives the warning icon; 2 gives the OK icon; 512 gives the refresh icon. A
                // result with none of these flags leaves the icon unchanged.
                if (Validator.isTrue(resultat, 8) ||
                    Validator.isTrue(resultat, 16) ||
                    Validator.isTrue(resultat, 32) ||
                    Validator.isTrue(resultat, 256) ||
                    Validator.isTrue(resultat, 128))
                {
                    keyInvalid();
                }
                else if (Validator.isTrue(resultat, 4))
                {
                    if (Validator.isTrue(resultat, 64))
                    {
                        keyExpired();
                    }
                    else
                    {
                        keyStillValid();
                    }
                }
                else if (Validator.isTrue(resultat, 2))
                {
                    keyPermanent();
                }
                else if (Validator.isTrue(resultat, 512))
                {
                    keyNeedsActivation();
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", this.GetType(), ex);
            }
           
        }
      
        public void activateOnline()
        {
            try
            {
                this.Cursor = Cursors.Arrow;
                // On success the server's computer key is copied into the machine key box before
                // activationSucess, because saveProduct reads ComputerKey back from that box.
                if (ProductManager.MyProduct.activateOnLine())
                {
                    
                    this.txtMachineKey.Text = ProductManager.MyProduct.ActivationOnlineLicenseInfo.ComputerKey;
                    activationSucess(ProductManager.MyProduct.ActivationOnlineMsg);
                }
                else
                {
                    activationFailure(ProductManager.MyProduct.ActivationOnlineMsg);
                }
                this.Cursor = Cursors.Arrow;

            }
            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); this.Cursor = Cursors.Arrow; }
        }
       
        public void activateOffline(bool showMessage)
        {
            try
            {
                this.Cursor = Cursors.Wait;
                // Unlike validateLicenseKey, both texts are copied untrimmed before
                // activateOffLine reads them.
                ProductManager.MyProduct.ActivationKey = txtActivationKey.Text;
                ProductManager.MyProduct.ComputerKey = txtMachineKey.Text;
                
                if (ProductManager.MyProduct.activateOffLine()) 
                {
                    activationSucess(ProductManager.MyProduct.ActivationOfflineMsg);
                }
                else
                {
                    activationFailure(ProductManager.MyProduct.ActivationOfflineMsg);
                    // init passes false, so a failed startup activation shows only the tooltip and
                    // the icon.
                    if (showMessage)
                        System.Windows.MessageBox.Show(ProductManager.MyProduct.ActivationOfflineMsg, I18n._("ActivationAPI.Information"), (System.Windows.MessageBoxButton.OK), System.Windows.MessageBoxImage.Asterisk);
                }
              
                // After either outcome, the information dialog opens if the last validation result
                // has flag 512, the machine key is blank and an activation key has been entered.
                if (Validator.isTrue(ProductManager.MyProduct.ValidationRes, 512) && string.IsNullOrEmpty(txtMachineKey.Text.Trim()) && !string.IsNullOrEmpty(txtActivationKey.Text.Trim()))
                {
                    MessageInfo messageInfo = new MessageInfo();
                    messageInfo.ShowDialog();
                }
                this.Cursor = Cursors.Arrow;
            }
            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); this.Cursor = System.Windows.Input.Cursors.Arrow; }
        }

        private void activationFailure(string msg)
        {
            try
            {
                // An empty message falls back to the translated generic failure text.
                if (string.IsNullOrEmpty(msg))
                {
                    focusMe(I18n._("ActivationAPI.Res_ActivationFailed"));
                }
                else
                {
                    focusMe(msg);
                }
                keyExpired();
               
                // The product is saved even on failure, recording the current date and the current
                // field texts.
                saveProduct();

                // The invalid state is set only after the product has been saved.
                ActivationManager.productInvalid(); 

            }
            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); }
        }

        private void activationSucess(string msg)
        {
            try
            {
                if (string.IsNullOrEmpty(msg))
                {
                    focusMe(I18n._("ActivationAPI.Res_ActivationSuccess"));
                }
                else
                {
                    focusMe(msg);
                }
                keyPermanent();
                // The success icon and the save happen before the state update and before the
                // event.
                saveProduct();
                
                // The client record is saved with false, after the product.
                ClientManager.saveClientInXML(false);
                
                // An evaluation licence puts the product into demo state; any other licence marks
                // it valid.
                if (ActivationManager.MyLicense.IsEvaluation())
                {
                    ActivationManager.productDemo(); 
                }
                else
                {
                    ActivationManager.productValid(); 
                }

                // With the wizard flag set, the event fires with "Wizard" and no question is
                // asked. Otherwise a Yes/No prompt picks "Configuration" or "Default".
                if (DedicatedGescom100.SageWizard)
                {
                    ActivateProduct(this, "Wizard");

                }
                else
                {
                    if (System.Windows.MessageBox.Show(I18n._("ActivationAPI.msg.AskConfigureSAGELigne100"), OPIConst.ProductName, (System.Windows.MessageBoxButton.YesNo), System.Windows.MessageBoxImage.Question)== System.Windows.MessageBoxResult.Yes) 
                    { 
                        if (ActivateProduct != null)
                            ActivateProduct(this, "Configuration");
                    }
                    else  
                    {
                        if (ActivateProduct!=null)
                          ActivateProduct(this, "Default");
                    }
                }

            }
            catch (Exception ex)
            {
                LogFileManager.Error("", this.GetType(), ex);
            }
           
        }
      
        private void saveProduct()
        {
            try
            {
                // DateTime.ToString() uses the current culture, so the stored date format depends
                // on the machine's settings.
                ProductManager.MyProduct.ActivationDate = DateTime.Now.ToString();
                // The box texts replace whatever keys the product held, so they override any
                // earlier assignment.
                ProductManager.MyProduct.ActivationKey = txtActivationKey.Text;
                ProductManager.MyProduct.ComputerKey = txtMachineKey.Text;
                ProductManager.MyProduct.Name = ActivationManager.ProductName;
                // Writes the updated MyProduct to storage through ProductManager.
                ProductManager.saveProduct();
            }
            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); }
        }

        public void Traduction()
        {
            try
            { 
        

                lblLicenceKey.Content = I18n._("ActivationAPI.lblLicenceKey");
                
                btnActivate.Content = I18n._("ActivationAPI.Activer");
                
                groupBox.Header = I18n._("ActivationAPI.ActivationMethod");

                // ConvertFromString returns an object that is cast to Color. A string that is not
                // a valid colour throws, and the remaining captions are skipped.
                var foregroundColor = (Color)System.Windows.Media.ColorConverter.ConvertFromString(OPIConst.ForegroundGroupbox);
                groupBox.Foreground = new SolidColorBrush(foregroundColor);

                radOnline.Content = I18n._("ActivationAPI.Onlineactivation");
                radManual.Content = I18n._("ActivationAPI.Manualactivation");

                lblMachineID.Content = I18n._("ActivationAPI.MachineID");
                lblMachineKey.Content = I18n._("ActivationAPI.MachineKey");

                groupBox.Header = I18n._("ActivationAPI.groupBox");


            }
            catch (Exception ex) { LogFileManager.Error("", this.GetType(), ex); }

        }

        private void txtMail_TextChanged(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.Wait;

                // The client's mail is updated on every keystroke, even while it is invalid.
                // Validation only changes the box's look.
                ClientManager.Client.Mail = this.txtMail.Text.Trim();
                 
                // An invalid address gets a WhiteSmoke background and an explanatory tooltip. A
                // valid one restores White and clears the tooltip.
                if (!Validator.isMail(txtMail.Text.Trim()))
                {
                    txtMail.Background = System.Windows.Media.Brushes.WhiteSmoke;
                    System.Windows.Controls.ToolTipService.SetToolTip(txtMail, I18n._("ActivationAPI.email.invalide"));
                }
                else
                {
                    txtMail.Background = System.Windows.Media.Brushes.White;
                    System.Windows.Controls.ToolTipService.SetToolTip(txtMail, "");
                }

                Cursor = Cursors.Arrow;
            }

            catch (Exception ex) { LogFileManager.Fatal("", this.GetType(), ex); Cursor = System.Windows.Input.Cursors.Arrow; }

        }
    }
}
