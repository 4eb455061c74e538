/*
 * Manages the review-service account in the options dialog. It restores a remembered password from
 * settings, checks access once the pane is loaded, and shows the panel that matches the resulting
 * account status. mService holds the service from the latest access check and backs account edits
 * and the active-review actions. Password change and reset run their own service dialogs, and a
 * successful reset repeats the access check. saveSettings writes the password back, encrypted,
 * only while Remember password is checked.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Ralbevio.LannoRex.Dna;
using Ralbevio.LannoRex.Dna.Ors;
using Ralbevio.LannoRex.Dna.UI.Ors;

namespace Ralbevio.LannoRex.Dna.UI {
	internal partial class OptionsOrsPane : IApplicationOptionsPane {
		#region Fields

		#region ORS Pane Variables

		/// <summary>
		/// Decrypted remembered password as last read by loadSettings.
		/// </summary>
		string mOrsPassword;
		/// <summary>
		/// Service from the most recent OrsAccessCheckDialog; each new access check replaces it.
		/// </summary>
		OrsService mService;
		
		#endregion // ORS Pane Variables

		#endregion // Fields

		#region Constructor
		/// <summary>
		/// Password fields are filled at construction, but the access check waits for Loaded so its
		/// dialog can be owned by the window that contains the pane.
		/// </summary>
		public OptionsOrsPane() {
			InitializeComponent();
			loadSettings();

			this.Loaded += new RoutedEventHandler(OptionsOrsPane_Loaded);
		}

		#endregion // Constructor

		#region Event Handling

		private void OptionsOrsPane_Loaded(object sender, RoutedEventArgs e) {
			// Unsubscribes at once, so the access check runs only on the first load.
			this.Loaded -= new RoutedEventHandler(OptionsOrsPane_Loaded);
			// Without a license key, the no-license panel is shown without contacting the service.
			if(String.IsNullOrEmpty(LicenseUtility.LicenseKey)) {
				pnlNoLicense.Visibility = Visibility.Visible;
			}
			else {
				var verify = new OrsAccessCheckDialog(false);
				verify.Owner = Window.GetWindow(this);
				mService = verify.Service;
				verify.ShowDialog();

				var dialogResult = verify.DialogResult;
				// True only when the dialog returned true; false or null take the failure branch.
				if(dialogResult.GetValueOrDefault() && dialogResult.HasValue) {
					// reload settings if new user or login attempt suceeded
					loadSettings();
					// A New account shows the create-account panel; any other status enables the
					// account panel and binds it to the service's AccountInfo.
					switch(verify.Status) {
						case OrsAccountStatus.New:
							pnlCreateAccount.Visibility = Visibility.Visible;
							break;
						default:
							pnlAccountInfo.IsEnabled = true;
							DataContext = mService.AccountInfo;
							
							pnlCurrentAccount.Visibility = Visibility.Visible;
							break;
					}
				}
				else {
					// Administrative or billing statuses show the no-access panel with its reset
					// button, MustChangePassword shows the validation panel, and any other status
					// falls back to the no-license panel.
					switch(verify.Status) {
						case OrsAccountStatus.AdministrativeOnly:
						case OrsAccountStatus.AdministrativeSuspension:
						case OrsAccountStatus.BillingError:
							pnlNoAccess.Visibility = Visibility.Visible;
							break;
						case OrsAccountStatus.MustChangePassword:
							pnlPasswordValidation.Visibility = Visibility.Visible;
							break;
						default:
							pnlNoLicense.Visibility = Visibility.Visible;
							break;
					}
				}
			}
		}

		private void btnLogon_Click(object sender, RoutedEventArgs e) {
		}

		#endregion // Event Handling

		#region Methods & Event Handling

		public void loadSettings() {
			mOrsPassword = new SymmetricEncryption("ENCRYPTION_KEY_PLACEHOLDER").Decrypt(Properties.Settings.Default.OrsPassword);
			// An empty decrypted password leaves the password box and checkbox as they are.
			if(!String.IsNullOrEmpty(mOrsPassword)) {
				txtPassword.Password = mOrsPassword;
				chkRememberPassword.IsChecked = true;
			}
		}

		/// <summary>
		/// When Remember password is unchecked, the stored value is cleared instead of being
		/// encrypted.
		/// </summary>
		public void saveSettings() {
			if(chkRememberPassword.IsChecked.GetValueOrDefault()) {
				Properties.Settings.Default.OrsPassword = new SymmetricEncryption("ENCRYPTION_KEY_PLACEHOLDER").Encrypt(txtPassword.Password);
			}
			else {
				Properties.Settings.Default.OrsPassword = String.Empty;
			}
		}

		private void btnSubmitChanges_Click(object sender, RoutedEventArgs e) {
			var updateAccount = new OrsAuthorWorkDialog(mService);

			updateAccount.Owner = Window.GetWindow(this);
			updateAccount.UpdateAccountInfo(mService.AccountInfo);
			updateAccount.ShowDialog();
		}


		#region Active Reviews
		/// <summary>
		/// Acts only on a selected OrsActiveReview, and refreshes the list after the dialog closes,
		/// whatever its result.
		/// </summary>
		private void btnExtendReview_Click(object sender, RoutedEventArgs e) {
			var updateReview = new OrsAuthorWorkDialog(mService);
			updateReview.Owner = Window.GetWindow(this);


			var review = lstActiveReviews.SelectedItem as OrsActiveReview;
			if(review != null) {
				updateReview.ExtendReview(review.ReviewNumber, review.Duration);
				updateReview.ShowDialog();
				lstActiveReviews.Items.Refresh();
			}
		}

		/// <summary>
		/// Same flow as extending: a selected OrsActiveReview is required, and the list refreshes
		/// after the dialog.
		/// </summary>
		private void btnCloseReview_Click(object sender, RoutedEventArgs e) {
			var updateReview = new OrsAuthorWorkDialog(mService);
			updateReview.Owner = Window.GetWindow(this);


			var review = lstActiveReviews.SelectedItem as OrsActiveReview;
			if(review != null) {
				updateReview.CloseReview(review.ReviewNumber);
				updateReview.ShowDialog();
				lstActiveReviews.Items.Refresh();
			}
		}
		#endregion // Active Reviews

		/// <summary>
		/// Two steps: the password dialog collects the current and new passwords, then a service
		/// dialog applies them. The password box and OrsServiceHelper.Password change only when
		/// both dialogs succeed.
		/// </summary>
		private void btnChangePassword_Click(object sender, RoutedEventArgs e) {
			var changePassword = new OrsChangePasswordDialog();
			changePassword.Owner = Window.GetWindow(this);

			OrsAuthorWorkDialog orsService;
			if(changePassword.ShowDialog().GetValueOrDefault()) {
				orsService = new OrsAuthorWorkDialog(OrsServiceHelper.GetService());
				orsService.Owner = Window.GetWindow(this);

				orsService.ChangePassword(changePassword.NewPassword, changePassword.CurrentPassword);

				if(orsService.ShowDialog().GetValueOrDefault()) {
					txtPassword.Password = changePassword.NewPassword;
					OrsServiceHelper.Password = txtPassword.Password;
				}
			}
		}

		/// <summary>
		/// Requests a reset for the license key, then repeats the access check. An Active, Trial or
		/// Reinstated status hides the no-access panel and shows the account panel bound to the new
		/// service's AccountInfo.
		/// </summary>
		private void btnResetPassword_Click(object sender, RoutedEventArgs e) {
			if(String.IsNullOrEmpty(LicenseUtility.LicenseKey)) {
				MessageBox.Show(Window.GetWindow(this),
					"No license key is present.", "Online Review Service",
					MessageBoxButton.OK, MessageBoxImage.Warning);
			}

			var resetPassword = new OrsAuthorWorkDialog(OrsServiceHelper.GetService());
			resetPassword.Owner = Window.GetWindow(this);
			resetPassword.ResetPassword(LicenseUtility.LicenseKey);

			OrsAccessCheckDialog verify;
			if(resetPassword.ShowDialog().GetValueOrDefault()) {
				MessageBox.Show(Window.GetWindow(this), "Password has been reset. You will receive an email with a temporary password.",
					"Online Review Service", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				verify = new OrsAccessCheckDialog(false);
				verify.Owner = Window.GetWindow(this);
				mService = verify.Service;

				if(verify.ShowDialog().GetValueOrDefault()) {
					switch(verify.Status) {
						case OrsAccountStatus.Active:
						case OrsAccountStatus.Trial:
						case OrsAccountStatus.Reinstated:
							pnlNoAccess.Visibility = Visibility.Hidden;
							pnlAccountInfo.IsEnabled = true;
							DataContext = mService.AccountInfo;

							pnlCurrentAccount.Visibility = Visibility.Visible;
							break;
					}
				}
			}
		}
		#endregion // Methods & Event Handling

	}
}
