/*
 * Wizard page that starts the operation found in SharedData["Operation"] when shown and binds to
 * it. When that operation finishes, the page goes back if it was canceled, shows its error if it
 * failed, or otherwise moves to the next page.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Interaction logic for ProgressPage.xaml
	/// </summary>
	partial class ProgressPage : WizardPage, IWeakEventListener
	{
		private OperationWithProgress mOperation;

		public ProgressPage()
		{
			InitializeComponent();
		}

		protected override void OnShowing(EventArgs e)
		{
			base.OnShowing(e);

			statusLabel.Visibility = Visibility.Visible;
			errorLabel.Visibility = Visibility.Collapsed;

			this.CanMoveToPreviousPage = false;
			this.CanCancel = false;

			var op = SharedData["Operation"] as OperationWithProgress;
			// Unsubscribes from a previously shown operation, so that operation finishing no
			// longer drives this page.
			if (mOperation != null)
			{
				PropertyChangedEventManager.RemoveListener(mOperation, this, "IsFinished");
			}

			mOperation = op;
			this.DataContext = mOperation;

			if (op != null)
			{
				PropertyChangedEventManager.AddListener(mOperation, this, "IsFinished");
				op.StartAsync();
			}
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			if (mOperation != null)
			{
				mOperation.Cancel();
			}
		}

		bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(PropertyChangedEventManager))
			{
				var eventArgs = e as PropertyChangedEventArgs;
				if (eventArgs != null
					&& eventArgs.PropertyName == "IsFinished"
					&& mOperation.IsFinished)
				{
					// The reaction is posted to the page's Dispatcher so that page and control
					// changes run on its thread.
					Dispatcher.BeginInvoke((Action)(() =>
					{
						if (mOperation.IsCanceled)
						{
							CanMoveToPreviousPage = true;

							MoveBack();
						}
						else if (mOperation.Error != null)
						{
							// After an error the user may go back or cancel, and the page stays
							// where it is showing the message.
							CanMoveToPreviousPage = true;
							CanCancel = true;

							errorLabel.Text = String.Format(CultureInfo.CurrentCulture, Properties.Resources.Progress_ErrorFormat, mOperation.Error.Message);
							statusLabel.Visibility = Visibility.Collapsed;
							errorLabel.Visibility = Visibility.Visible;
						}
						else
						{
							// Asks derived pages or handlers for the next page, then moves there.
							var nextPage = RaiseMovingToNextPage();
							MoveTo(nextPage, false);
						}
					}));
				}

				return true;
			}

			return false;
		}
	}
}
