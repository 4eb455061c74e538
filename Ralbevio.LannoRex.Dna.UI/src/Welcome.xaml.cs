/*
 * The Welcome dialog opened by UICommands.OpenWelcomeDialog (at start-up while the
 * ShowWelcomeOnStartup setting is on, and from the ribbon). It shows one of the WelcomeTip
 * resources, starting at a random one, and lets the user step to the next. "Open the Example
 * Project" closes the dialog with OpenExampleAfterClose set; GlobalInterfaceScope then opens the
 * Example_Project resource. The start-up choice is written back to the settings on close.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI {
	internal partial class Welcome : Window {
		/// <summary>
		/// The tips are the resources WelcomeTip2 to WelcomeTip19.
		/// </summary>
		private const int FirstTip = 2;
		private const int LastTip = 19;

		private int mTipIndex;
		private bool mOpenExampleAfterClose;

		public Welcome() {
			WindowUtility.HideIcon(this);
			InitializeComponent();

			txtTipTitle.Text = Properties.Resources.Welcome_TipTitle;
			chkShowOnStartup.IsChecked = Settings.Default.ShowWelcomeOnStartup;
			mTipIndex = new Random().Next(FirstTip, LastTip + 1);
			showTip();
		}

		/// <summary>
		/// True when the user chose to open the example project.
		/// </summary>
		public bool OpenExampleAfterClose {
			get { return mOpenExampleAfterClose; }
		}

		private void showTip() {
			txtTip.Text = Properties.Resources.ResourceManager.GetString("WelcomeTip" + mTipIndex.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentUICulture);
		}

		private void lnkNextTip_Click(object sender, RoutedEventArgs e) {
			mTipIndex = (mTipIndex < LastTip) ? mTipIndex + 1 : FirstTip;
			showTip();
		}

		private void btnOpenExample_Click(object sender, RoutedEventArgs e) {
			mOpenExampleAfterClose = true;
			DialogResult = true;
		}

		protected override void OnClosing(CancelEventArgs e) {
			base.OnClosing(e);
			if (!e.Cancel && chkShowOnStartup.IsChecked != Settings.Default.ShowWelcomeOnStartup) {
				Settings.Default.ShowWelcomeOnStartup = chkShowOnStartup.IsChecked == true;
				Settings.Default.Save();
			}
		}
	}
}
