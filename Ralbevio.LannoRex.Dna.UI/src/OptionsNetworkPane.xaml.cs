/*
 * Edits proxy settings on a private working copy rather than on the application settings directly.
 * The constructor fills a TempNetworkSettings copy from the stored settings, decrypting the
 * password. It binds the form to that copy and fills the password box by hand. applySettings
 * writes the copy back and encrypts the password; it runs either from Apply or from saveSettings,
 * which skips the write while the updater is busy and otherwise releases the copy. The copy also
 * watches the updater and raises a ControllerIsBusy change only when the busy state flips.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
   public partial class OptionsNetworkPane : UserControl, IApplicationOptionsPane
   {
      /// <summary>
      /// Working copy that the form binds to; saveSettings sets it to null after writing, and it
      /// stays null until loadSettings builds a new one.
      /// </summary>
      private TempNetworkSettings mTempNetworkSettings;

      /// <summary>
      /// Both decryptPassword and encryptPassword hand this same value to SymmetricEncryption, so a
      /// password is read back with the secret it was written with.
      /// </summary>
      private string mProxySecret = "PROXY_SECRET_PLACEHOLDER"; // used for encryption

      public OptionsNetworkPane()
      {
         InitializeComponent();

         // Must run before the password box is filled and the DataContext is set, since both read
         // mTempNetworkSettings.
         loadSettings();

         //SEC: Data binding can only have access to the password property, not the actual passowrd control, and accessing the password
         //property of the password box would defeat the purpose of having a password box in the first place.
         //So, we managed the binding of the password control ourselves as follows:
         txtPassword.Password = mTempNetworkSettings.ProxyPassword;

         // Bindings resolve against the working copy, so edits change only the copy until
         // applySettings copies them into Properties.Settings.Default.
         this.DataContext = mTempNetworkSettings;
      }

      public void loadSettings()
      {
         // A fresh copy each call; its constructor subscribes it to the updater's StatusChanged.
         mTempNetworkSettings = new TempNetworkSettings();
         // The ProxyAddress setter ignores text that Uri.TryCreate rejects, so an unparsable
         // stored address leaves the copy's address null.
         mTempNetworkSettings.ProxyAddress = Properties.Settings.Default.Proxy_Address;
         mTempNetworkSettings.ProxyAutoDetect = Properties.Settings.Default.Proxy_AutoDetect;
         mTempNetworkSettings.ProxyBypassLocal = Properties.Settings.Default.Proxy_BypassLocal;
         mTempNetworkSettings.ProxyDomain = Properties.Settings.Default.Proxy_Domain;
         // The stored setting holds only the encrypted form; the plain text lives in the copy and
         // the password box.
         mTempNetworkSettings.ProxyPassword = decryptPassword(Properties.Settings.Default.Proxy_Password);
         mTempNetworkSettings.ProxyUseDefaultCredentials = Properties.Settings.Default.Proxy_UseDefaultCredentials;
         mTempNetworkSettings.ProxyUserName = Properties.Settings.Default.Proxy_UserName;
      }

      public void saveSettings()
      {
         // only save the settings if the user is not performing an update right now
         Updater updater = Updater.GetUpdater();
         // While an update runs, nothing is written and the copy is kept. The Apply button calls
         // applySettings directly and does not make this check.
         if (!updater.IsBusy)
         {
            applySettings();

            // done!
            mTempNetworkSettings.Unload();
            mTempNetworkSettings = null;
         }
      }

      private void applySettings()
      {
         Properties.Settings.Default.Proxy_Address = mTempNetworkSettings.ProxyAddress;
         Properties.Settings.Default.Proxy_AutoDetect = mTempNetworkSettings.ProxyAutoDetect;
         Properties.Settings.Default.Proxy_BypassLocal = mTempNetworkSettings.ProxyBypassLocal;
         Properties.Settings.Default.Proxy_Domain = mTempNetworkSettings.ProxyDomain;
         // Encrypted again on every write, mirroring the decryption in loadSettings.
         Properties.Settings.Default.Proxy_Password = encryptPassword(mTempNetworkSettings.ProxyPassword);
         Properties.Settings.Default.Proxy_UseDefaultCredentials = mTempNetworkSettings.ProxyUseDefaultCredentials;
         Properties.Settings.Default.Proxy_UserName = mTempNetworkSettings.ProxyUserName;
      }

      // Decrypts the given string
      private string decryptPassword(string value)
      {
         SymmetricEncryption encryption = new SymmetricEncryption(mProxySecret);
         return encryption.Decrypt(value);
      }

      // Encrypts the given string
      private string encryptPassword(string value)
      {
         SymmetricEncryption encryption = new SymmetricEncryption(mProxySecret);
         return encryption.Encrypt(value);
      }

      /// <summary>
      /// The manual half of the password binding: each keystroke copies the box's password into the
      /// working copy so applySettings sees it.
      /// </summary>
      private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e)
      {
         //SEC: Data binding can only have access to the password property of the password box, and changing that property would defeat the
         //purpose of having a password box in the first place.
         //So, we had to manage the binding of the password control ourselves as follows:
         mTempNetworkSettings.ProxyPassword = txtPassword.Password;
      }

      /// <summary>
      /// Writes the copy without the busy check that saveSettings makes, and keeps the copy so
      /// further edits can be applied again.
      /// </summary>
      private void btnApply_Click(object sender, RoutedEventArgs e)
      {
         applySettings();
      }

      #region Inner Types

      // Helper class for encapsulating network configuration
      private class TempNetworkSettings : INotifyPropertyChanged
      {
         private string mProxyAddress;
         private bool mProxyAutoDetect;
         private bool mProxyBypassLocal;
         private bool mProxyUseDefaultCredentials;
         private string mProxyUserName;
         private string mProxyPassword;
         private string mProxyDomain;

         /// <summary>
         /// Kept so Unload detaches from the same updater the constructor subscribed to.
         /// </summary>
         private Updater mUpdater;
         /// <summary>
         /// Last busy state seen. StatusChanged notifies only on a flip, for example false to true,
         /// not on every status change.
         /// </summary>
         private bool mControllerIsBusy;

         public TempNetworkSettings()
         {
            mUpdater = Updater.GetUpdater();
            mUpdater.StatusChanged += new EventHandler(mUpdater_StatusChanged);
            mControllerIsBusy = mUpdater.IsBusy;
         }

         void mUpdater_StatusChanged(object sender, EventArgs e)
         {
            Updater updater = sender as Updater;
            bool isBusy = updater.IsBusy;

            if (mControllerIsBusy != isBusy)
            {
               // just record old change and notify it is changing
               mControllerIsBusy = isBusy;
               Notify("ControllerIsBusy");
            }
         }

         /// <summary>
         /// Reads the updater's live state; mControllerIsBusy serves only to decide when to raise
         /// the notification.
         /// </summary>
         public bool ControllerIsBusy { get { return Updater.GetUpdater().IsBusy; } }

         public string ProxyAddress
         {
            get { return mProxyAddress; }
            set
            {
               Uri uri;
               // On rejected input the previous value stays and no notification is raised.
               if (Uri.TryCreate(value, UriKind.RelativeOrAbsolute, out uri))
               {
                  mProxyAddress = value;
                  Notify("ProxyAddress");
               }
            }
         }

         public bool ProxyAutoDetect
         {
            get { return mProxyAutoDetect; }
            set
            {
               mProxyAutoDetect = value;
               Notify("ProxyAutoDetect");
            }
         }

         public bool ProxyBypassLocal
         {
            get { return mProxyBypassLocal; }
            set
            {
               mProxyBypassLocal = value;
               Notify("ProxyBypassLocal");
            }
         }

         public bool ProxyUseDefaultCredentials
         {
            get { return mProxyUseDefaultCredentials; }
            set
            {
               mProxyUseDefaultCredentials = value;
               Notify("ProxyUseDefaultCredentials");
            }
         }

         public string ProxyUserName
         {
            get { return mProxyUserName; }
            set
            {
               mProxyUserName = value;
               Notify("ProxyUserName");
            }
         }

         public string ProxyPassword
         {
            get { return mProxyPassword; }
            set
            {
               mProxyPassword = value;
               Notify("ProxyPassword");
            }
         }

         public string ProxyDomain
         {
            get { return mProxyDomain; }
            set
            {
               mProxyDomain = value;
               Notify("ProxyDomain");
            }
         }

         public event PropertyChangedEventHandler PropertyChanged;

         /// <summary>
         /// Property names passed here must match the property names exactly, or bound controls
         /// will not refresh.
         /// </summary>
         private void Notify(string propName)
         {
            if (PropertyChanged != null)
            {
               PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
         }

         public void Unload()
         {
            // Removing a new delegate instance works because delegates compare equal by target and
            // method.
            if (mUpdater != null)
               mUpdater.StatusChanged -= new EventHandler(mUpdater_StatusChanged);
         }
      }

      #endregion
   }
}
