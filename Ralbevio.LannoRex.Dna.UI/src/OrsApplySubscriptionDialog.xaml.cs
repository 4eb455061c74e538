/*
 * Collects a subscription key and hands it to an author-work dialog that applies it. Submit is
 * enabled only while the key passes the length and character test in validateLicenseKey, and this
 * dialog closes with a true result only when the follow-up dialog returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Provides the user interface to subscribe an existing WORK file.
	/// </summary>
	internal partial class OrsApplySubscriptionDialog : Window
	{
		#region Private Data Members
		
		private Ralbevio.LannoRex.Dna.Ors.OrsService mService;
		
		#endregion
				
		#region Constructors
		
		/// <summary>
		/// Initializes a new instance of the <see cref="OrsApplySubscriptionDialog"/> class.
		/// </summary>
		/// <param name="service">A reference to the <see cref="OrsService"/> object that the application currently cooperates.</param>
		public OrsApplySubscriptionDialog(Ralbevio.LannoRex.Dna.Ors.OrsService service)
		{
			this.InitializeComponent();
			
			this.mService = service;
		}
		
		#endregion

		#region Event Handling 
		
		private void btnSubmit_Click(object sender, RoutedEventArgs e)
		{
			// The follow-up dialog is owned by this dialog's window, so it shows on top of it, and
			// it receives the key before ShowDialog; if it is cancelled, this dialog stays open
			// for another try.
			var owner = new OrsAuthorWorkDialog(this.mService);
			owner.Owner = Window.GetWindow(this);
			owner.ApplySubscription(this.txtSubscriptionKey.Text);
			if (owner.ShowDialog() == true)
			{
				this.DialogResult = true;
				this.Close();
			}
		}

		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			var navTo = (sender as Hyperlink).NavigateUri.ToString();
			// Only links starting with a fixed site prefix are opened in the default handler;
			// setting e.Handled stops WPF from navigating in either case.
			if (navTo.StartsWith("https://www.storyware.example"))
			{
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(navTo));
			}
			e.Handled = true;
		}
		
		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
		
		/// <summary>
		/// Returns true when the key is rejected: null, longer than 40 characters, or holding any
		/// character other than hex digits and hyphens. Example: "A1-FF" gives false and "A1-FG"
		/// gives true.
		/// </summary>
		static private bool validateLicenseKey(string licenseKey)
		{
			return (licenseKey == null ||
					licenseKey.Length > 40 ||
					System.Text.RegularExpressions.Regex.IsMatch(licenseKey,
						@"[^0-9a-fA-F\-]"));
		}
		
		private void txtSubscriptionKey_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Submit is enabled exactly when validateLicenseKey returns false.
			this.btnSubmit.IsEnabled = !validateLicenseKey((sender as TextBox).Text);
		}
		
		#endregion
	}
}
