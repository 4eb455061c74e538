/*
 * Moves the activation panel between its info, progress, manual and complete states by switching
 * panel visibility. Clicking activate builds a ProductActivator with the saved proxy settings and
 * runs NetworkActivate on a BackgroundWorker. Its completion handler runs back on the UI thread
 * and either shows the result or, on a WebException, fills the manual panel with the key, machine
 * name and version. The manual path opens the activation page, lets the user copy those values,
 * then reads PurchaseDate and Signature from a chosen XML file and passes them to
 * ProductActivator.ManualActivate.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Xml;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
    /// <summary>
    /// Interaction logic for ProductActivation.xaml
    /// </summary>
    public partial class ProductActivation : UserControl
    {
        #region Private fields

        /// <summary>
        /// Key given to SymmetricEncryption in setProxyInfo to decrypt the proxy password stored in
        /// settings; the saved value can only be read back with the same key.
        /// </summary>
        private string mProxySecret = "PROXY_SECRET_PLACEHOLDER";

        #endregion

        #region Constructor

        /// <summary>
        /// Constructs a ProductActivation control
        /// </summary>
        public ProductActivation()
        {
            InitializeComponent();

            FocusHelper.SetInitialElement(this, btnActivate);

            // Fills the evaluation text with the grace days in the user's culture, so a value of
            // 30 shows as "30".
            lblEvaluationDays.Text = ProductActivator.GraceDays.ToString(CultureInfo.CurrentCulture);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Reset the control
        /// </summary>
        internal void Reset()
        {
            // Brings the panels in line with the stored activation state; the progress panel is
            // not touched here because the worker's completion handler collapses it.
            if (!ProductActivator.IsActivated)
            {
                lblEvaluationDays.Text = ProductActivator.GraceDays.ToString(CultureInfo.CurrentCulture);
                pnlComplete.Visibility = Visibility.Collapsed;
                pnlInfo.Visibility = Visibility.Visible;
                btnActivate.Visibility = Visibility.Visible;
                pnlManualActivation.Visibility = Visibility.Collapsed;
            }
            else
            {
                pnlComplete.Visibility = Visibility.Visible;
                pnlInfo.Visibility = Visibility.Collapsed;
                btnActivate.Visibility = Visibility.Collapsed;
                pnlManualActivation.Visibility = Visibility.Collapsed;
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            //Reset screen
            Reset();

            // Kept disabled until bgWorker_RunWorkerCompleted re-enables it, so a second click
            // cannot start another worker while one is still running.
            btnActivate.IsEnabled = false;

            //Contact server to activate
            ProductActivator activator = new ProductActivator();
            // Proxy settings are applied before the request starts, since NetworkActivate reads
            // them on the worker thread.
            setProxyInfo(activator);

            activator.Url = Ralbevio.LannoRex.Dna.UI.Properties.Settings.Default.RalbevioWeb_ActivationServer;

            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);
            // The activator goes in as the worker argument, which hands it to bgWorker_DoWork; the
            // worker is created on the UI thread, so its completion event comes back on that
            // thread.
            bgWorker.RunWorkerAsync(activator);

            pnlContactingServer.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Runs on the UI thread once NetworkActivate returns or throws; an exception thrown in
        /// DoWork arrives here as e.Error rather than being raised.
        /// </summary>
        private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            pnlContactingServer.Visibility = Visibility.Collapsed;

            if (e.Error != null)
            {
                // Only a WebException, meaning the server could not be reached, reveals the manual
                // panel; any other error just re-enables the activate button.
                if (e.Error is WebException)
                {
                    lblMachineName.Text = Environment.MachineName;
                    lblLicenseKey.Text = LicenseUtility.LicenseKey;
                    lblVersion.Text = Updater.GetUpdater().Version.ToString();

                    pnlManualActivation.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // Read only in the no-error branch, because reading e.Result when e.Error is set
                // throws.
                ActivationStatus result = (ActivationStatus)e.Result;

                // Statuses not listed here leave the screen as it is, apart from re-enabling the
                // activate button below.
                switch (result)
                {
                    case ActivationStatus.Success:
                        pnlInfo.Visibility = Visibility.Collapsed;
                        btnActivate.Visibility = Visibility.Collapsed;
                        pnlComplete.Visibility = Visibility.Visible;
                        break;

                    case ActivationStatus.InvalidLicense:
                        MessageBox.Show(Properties.Resources.Activation_InvalidLicenseKey,
                            Properties.Resources.Activation_LicenseErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    case ActivationStatus.InvalidVersion:
                        MessageBox.Show(Properties.Resources.Activation_UnusableLicenseKey,
                            Properties.Resources.Activation_LicenseErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        break;

                    case ActivationStatus.Error:
                        MessageBox.Show(Properties.Resources.Activation_LicenseError,
                            Properties.Resources.Activation_LicenseErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                }
            }

            btnActivate.IsEnabled = true;

            ((BackgroundWorker)sender).Dispose();
        }

        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ProductActivator activator = e.Argument as ProductActivator;
            // Runs on a pool thread, so it must not touch controls; whatever status comes back
            // becomes e.Result for the completion handler.
            e.Result = activator.NetworkActivate();

        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void btnManualActivate_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = Properties.Resources.Activation_FileFilter;

            string filename = "";
            // ShowDialog returns a nullable bool, so comparing with true treats both cancel and
            // null as no file; filename then stays empty and the method does nothing.
            if (dlg.ShowDialog() == true)
            {
                filename = dlg.FileName;
            }

            if (!String.IsNullOrEmpty(filename))
            {
                string purchaseDate = "";
                string signature = "";
                try
                {
                    using (XmlReader reader = XmlReader.Create(filename))
                    {
                        // ReadToFollowing only moves forward, so the file must hold PurchaseDate
                        // and then Signature, in that order, after an Activation start tag, as in
                        // Activation > PurchaseDate, Signature.
                        reader.ReadToFollowing("Activation");
                        reader.ReadToFollowing("PurchaseDate");
                        // If an element is missing the reader sits at the end of the document and
                        // this read throws; the catch below turns that into the invalid-file
                        // message.
                        purchaseDate = reader.ReadElementContentAsString();

                        reader.ReadToFollowing("Signature");
                        signature = reader.ReadElementContentAsString();
                    }
                }
                catch (Exception ex)
                {
                    // Severe runtime exceptions are rethrown; every other failure to open or parse
                    // the file ends in a message box and an early return.
                    if (ex is OutOfMemoryException || ex is StackOverflowException || ex is ThreadAbortException)
                    {
                        throw;
                    }
                    MessageBox.Show(Properties.Resources.Activation_InvalidFileError,
                        Properties.Resources.Activation_InvalidFileTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                ProductActivator activator = new ProductActivator();
                setProxyInfo(activator);

                try
                {
                    // Activation succeeds only when ManualActivate accepts the date and signature
                    // pair read from the file; false shows the failure message and leaves the
                    // manual panel open for another try.
                    if (ProductActivator.ManualActivate(purchaseDate, signature))
                    {
                        pnlManualActivation.Visibility = Visibility.Collapsed;
                        pnlComplete.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        MessageBox.Show(Properties.Resources.Activation_ActivationFailed,
                               Properties.Resources.Activation_LicenseErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (Exception ex)
                {
                    if (ex is OutOfMemoryException || ex is StackOverflowException || ex is ThreadAbortException)
                    {
                        throw;
                    }
                    MessageBox.Show(Properties.Resources.Activation_UnexpectedError,
                        Properties.Resources.Activation_LicenseErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
        }

        /// <summary>
        /// Sets proxy info on object.  Proxy info is in saved in the settings.
        /// </summary>
        /// <param name="activator"></param>
        private void setProxyInfo(ProductActivator activator)
        {
            //If auto detect is false, load saved proxy information
            activator.AutoDetectProxy = Properties.Settings.Default.Proxy_AutoDetect;
            // With auto-detect on, none of the saved address or credential settings are applied.
            if (!activator.AutoDetectProxy)
            {
                activator.ProxyAddress = Properties.Settings.Default.Proxy_Address;
                activator.BypassProxyOnLocal = Properties.Settings.Default.Proxy_BypassLocal;
                activator.UseDefaultCredentials = Properties.Settings.Default.Proxy_UseDefaultCredentials;

                // A user name, password and domain are applied only when the default Windows
                // credentials are not used.
                if (!activator.UseDefaultCredentials)
                {
                    activator.ProxyUserName = Properties.Settings.Default.Proxy_UserName;
                    SymmetricEncryption encryptor = new SymmetricEncryption(this.mProxySecret);
                    // The settings hold the password in encrypted form; it is decrypted here with
                    // mProxySecret just before it is handed to the activator.
                    activator.ProxyPassword = encryptor.Decrypt(Properties.Settings.Default.Proxy_Password);
                    activator.ProxyDomain = Properties.Settings.Default.Proxy_Domain;
                }
            }
        }

        private void lnkManualActivation_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button press opens the page, so right or middle clicks on the link are
            // ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                try
                {
                    // rundll32 with url.dll's FileProtocolHandler hands the address to the user's
                    // default browser.
                    System.Diagnostics.Process.Start("rundll32.exe", "url.dll, FileProtocolHandler \"http://www.activation.example/ProductActivation/Activate.aspx\"");
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    MessageBox.Show(Properties.Resources.Activation_FailedToLaunchBrowser,
                        Properties.Resources.Activation_LicenseErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (System.IO.FileNotFoundException)
                {
                    MessageBox.Show(Properties.Resources.Activation_FailedToLaunchBrowser,
                        Properties.Resources.Activation_LicenseErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }

        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            string text = "";
            // One handler serves all three copy buttons, keyed on the x:Name values from the XAML;
            // renaming a button there silently makes it copy an empty string.
            switch ((sender as Button).Name)
            {
                case "btnCopyLicenseKey":
                    text = lblLicenseKey.Text;
                    break;

                case "btnCopyMachineName":
                    text = lblMachineName.Text;
                    break;

                case "btnCopyVersion":
                    text = lblVersion.Text;
                    break;
            }

            Clipboard.SetText(text);
        }
        #endregion


    }
}
