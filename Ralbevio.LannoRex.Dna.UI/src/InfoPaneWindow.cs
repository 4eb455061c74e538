/*
 * A docking tool window whose IsShowing property opens or closes it, with changes queued and
 * applied one at a time on the dispatcher. A property change records only the latest requested
 * state and schedules processing at Background priority. Processing waits while an earlier open or
 * close is still finishing, and disables the window during opening. While closing, it swallows
 * keyboard input application-wide, then gives focus back to the element that had it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralbevio.LannoRex.Dna.UI {
	/// <summary>
	/// An implementation of <see cref="ToolWindow"/> for use in an <see cref="InfoPane"/> instance.
	/// </summary>
	internal class InfoPaneWindow : ActiproSoftware.Windows.Controls.Docking.ToolWindow {
		public static DependencyProperty IsShowingProperty = DependencyProperty.Register(
			"IsShowing",
			typeof(bool),
			typeof(InfoPaneWindow),
			new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsShowingChanged))
		);

		/// <summary>
		/// Latest requested state not yet applied; null when nothing is queued.
		/// </summary>
		private bool? mPendingShowingChange;
		/// <summary>
		/// True from the start of an open or close until its scheduled follow-up has run.
		/// </summary>
		private bool mIsProcessingShowingChange;
		private bool mIsClosing;

		/// <summary>
		/// Initializes a new instance of <see cref="InfoPaneWindow"/>.
		/// </summary>
		public InfoPaneWindow() {
			// ALL keyboard input is blocked while we are closing; the handler is attached only then
		}
		private void Current_PreProcessInput(object sender, PreProcessInputEventArgs e) {
			if (e.StagingItem != null) {
				if (e.StagingItem.Input != null) {
					// Every keyboard event in the application is marked handled while mIsClosing
					// is set, not only events aimed at this window.
					if ((e.StagingItem.Input.Device == Keyboard.PrimaryDevice) && (mIsClosing)) {
						e.StagingItem.Input.Handled = true;
					}
				}
			}
		}
		
		public bool IsShowing {
			get { return (bool)GetValue(IsShowingProperty); }
			set { SetValue(IsShowingProperty, value); }
		}
		
		/// <summary>
		/// Processes the next show/hide change.
		/// </summary>
		private void processNextShowingChange() {
			// Delay while a change is still being processed
			if (mIsProcessingShowingChange) {
				Dispatcher.BeginInvoke(
					new Action(this.processNextShowingChange),
					System.Windows.Threading.DispatcherPriority.Background
				);
				return;
			}

			if (mPendingShowingChange.HasValue) {
				bool newIsShowing = mPendingShowingChange.Value;
				mPendingShowingChange = null;
				mIsProcessingShowingChange = true;

				if (newIsShowing) {
					// Must disable until new window is loaded to correctly load visibility
					IsEnabled = false;
					Open();

					// Schedule re-enable of this
					Dispatcher.BeginInvoke(
						new Action(() => {
							IsEnabled = true;
							mIsProcessingShowingChange = false;
						}),
						System.Windows.Threading.DispatcherPriority.Background
					);
				}
				else {
					// Focus is captured before Close so it can be restored afterwards; the
					// keyboard blocking and the delayed follow-up happen only when something had
					// focus.
					IInputElement oldFocus = System.Windows.Input.Keyboard.FocusedElement;
					
					// Block keyboard input for the close process
					if (oldFocus != null) {
						mIsClosing = true;
						InputManager.Current.PreProcessInput += new PreProcessInputEventHandler(Current_PreProcessInput);
					}

					Close();

					if (oldFocus != null) {
						Dispatcher.BeginInvoke(
							new Action(() => {
								Keyboard.Focus(oldFocus);
								mIsClosing = false;
								InputManager.Current.PreProcessInput -= new PreProcessInputEventHandler(Current_PreProcessInput);
								mIsProcessingShowingChange = false;
							}),
							System.Windows.Threading.DispatcherPriority.Background
						);
					}
					else {
						mIsProcessingShowingChange = false;
					}
				}
			}
		}
		private static void OnIsShowingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			InfoPaneWindow ins = (InfoPaneWindow)d;
			bool isShowing = (bool)e.NewValue;

			// Changes can happen during initial load, so just wait
			if ((ins.mPendingShowingChange.HasValue) && (ins.mPendingShowingChange.Value == isShowing))
				return;
			// The latest value wins. For example, true then false before processing leaves false
			// pending, so the first queued run closes the window and the second finds nothing
			// pending.
			ins.mPendingShowingChange = isShowing;

			// Schedule update
			ins.Dispatcher.BeginInvoke(
				new Action(ins.processNextShowingChange),
				System.Windows.Threading.DispatcherPriority.Background
			);
		}
	}
}
