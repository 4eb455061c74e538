/*
 * Renders a diagram into a bitmap of a requested size and resolution, scaling it uniformly and
 * centring it, and draws a watermark when the software is unlicensed and the caller has not asked
 * to skip it. Ribbon and custom controls reach the diagram's command table through a small adapter
 * and a weak event manager, and toggled flag values track special editing contexts and raise
 * change events. Message boxes and dialogs pass through a window manager that hides the floating
 * non-modal windows while one is open and restores them afterwards. One dialog overload wraps the
 * dialog in an undo transaction that is committed or rolled back depending on the dialog result
 * and optional callbacks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

using Northwoods.GoXam;
using Northwoods.GoXam.Model;
using Northwoods.GoXam.Tool;
using System.Threading;
using Ralbevio.LannoRex.Dna.Diagram;
using Drawing = System.Drawing;
using ActiproSoftware.Windows.Controls.Ribbon.UI;
using System.IO.Packaging;
using System.Windows.Media.Animation;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Printing;
using Microsoft.Win32;
using System.Windows.Xps.Serialization;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	/// <summary>
	/// Contains non-XAML structures and methods for the diagram user interface.
	/// </summary>
	internal partial class DiagramUI : NotifyPropertyChanged, IInterfaceScope, IWeakEventListener
	{
		#region Image Generation

		/// <summary>
		/// Matches the signature of GetDiagramImage so a call from a worker thread can be re-sent
		/// to the UI thread through Dispatcher.Invoke.
		/// </summary>
		private delegate BitmapSource GetDiagramImageCallback(DiagramInfo diagram, double width, double height, double dpi, bool skipUnlicensedGraphic);

		/// <summary>
		/// This function returns an image of the diagram.
		/// </summary>
		/// <param name="diagram">The diagram being converted to an image.</param>
		/// <param name="width">The width of the image to return in device independent units. If this is NaN, the natural width of the diagram is used.</param>
		/// <param name="height">The height of the image to return in device independent units. If this is NaN, the natural height of the diagram is used.</param>
		/// <param name="dpi">The resolution of the image being rendered in dots-per-inch. If this is NaN, 96 DPI is used.</param>
		/// <returns>A <see cref="BitmapSource"/> object containing an image of the diagram.</returns>
		internal static BitmapSource GetDiagramImage(DiagramInfo diagram, double width, double height, double dpi, bool skipUnlicensedGraphic)
		{
			if (diagram == null)
				throw new ArgumentNullException("diagram");

			// If we're not on the main UI thread, we must let that one render the image.
			if (ImageLibrary.Dispatcher.Thread != Thread.CurrentThread)
				return (BitmapSource)ImageLibrary.Dispatcher.Invoke(new GetDiagramImageCallback(GetDiagramImage), diagram, width, height, dpi, skipUnlicensedGraphic);

			double x0, y0, x1, y1;
			getDiagramExtentWithMargins(diagram, out x0, out y0, out x1, out y1);
			if (double.IsNaN(dpi))
				dpi = DefaultDpi;

			// Rounds the extent up to whole units, so an extent 399.2 wide gives a diagramWidth of
			// 400.
			double diagramWidth = (int)Math.Ceiling(x1 - x0);
			double diagramHeight = (int)Math.Ceiling(y1 - y0);
			double scale, offset;
			double scaleX, scaleY;
			
			// Calculate the scale and origin of the diagram image to be rendered.
			if (double.IsNaN(width))
			{
				scaleX = 1;
				width = diagramWidth;
			}
			else
			{
				scaleX = width / diagramWidth;
			}
			
			if (double.IsNaN(height))
			{
				scaleY = 1;
				height = diagramHeight;
			}
			else
			{
				scaleY = height / diagramHeight;
			}

			// With unequal scales the smaller one wins so the whole diagram fits, and the extent
			// on the other axis is widened evenly on both sides to fill the requested box.
			// Example: a 400 by 200 diagram asked for at 800 by 800 gives scaleX 2 and scaleY 4,
			// so scale is 2 and offset is (800 - 200 * 2) / 2 / 2 = 100; y0 moves up 100, y1 down
			// 100, and diagramHeight becomes 400.
			if (scaleX == scaleY)
			{
				scale = scaleX;
			}
			else if (scaleX < scaleY)
			{
				scale = scaleX;
				// The gap left over in the output is divided by scale to convert it back into
				// diagram units before being split between top and bottom.
				offset = (height - diagramHeight * scale) / scale / 2;
				y0 -= offset;
				y1 += offset;
				diagramHeight = y1 - y0;
			}
			else
			{
				scale = scaleY;
				offset = (width - diagramWidth * scale) / scale / 2;
				x0 -= offset;
				x1 += offset;
				diagramWidth = x1 - x0;
			}

			// Set up the control that will be rendered into the image.
			DiagramControl control = new DiagramControl();
			control.DiagramInfo = diagram;
			control.IsExporting = true;
			ImageLibrary.FinishImageLoading();
			// Lays out the control at an arbitrary small size so that its Panel is created;
			// without a Panel nothing can be drawn and an empty BitmapImage is returned instead.
			control.Measure(new Size(100, 100));
			control.Arrange(new Rect(0, 0, 100, 100));
			control.UpdateLayout();
			control.GridPattern = new GridPattern();
			if (control.Panel == null)
				return new BitmapImage();

			// Render the diagram onto its background.
			Size size = new Size((int)Math.Ceiling(diagramWidth * scale * dpi / DefaultDpi),
				(int)Math.Ceiling(diagramHeight * scale * dpi / DefaultDpi));
			// The panel draws the region starting at the adjusted origin (x0, y0) at the chosen
			// scale, with the already dpi-scaled pixel size.
			BitmapSource bitmap = control.Panel.MakeBitmap(size, DefaultDpi, new Point(x0, y0), scale);
			RenderTargetBitmap target = new RenderTargetBitmap((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height), dpi, dpi, PixelFormats.Pbgra32);
			Rectangle rectangle = new Rectangle();
			// The background colour is painted first as a filled rectangle so that areas the
			// diagram bitmap leaves transparent show the diagram's background.
			rectangle.Fill = new SolidColorBrush(diagram.BackgroundColor);
			rectangle.Measure(size);
			rectangle.Arrange(new Rect(0, 0, size.Width, size.Height));
			rectangle.UpdateLayout();
			target.Render(rectangle);
			Image image = new Image();
			image.Source = bitmap;
			image.Measure(size);
			image.Arrange(new Rect(0, 0, size.Width, size.Height));
			image.UpdateLayout();
			target.Render(image);

			// Draw a watermark if not licensed.
			if (!skipUnlicensedGraphic && !LicenseUtility.IsLicensed)
			{
				// The margin value is used as the em size of the watermark text.
				FormattedText watermark = new FormattedText("Unlicensed Software\r\nEvaluation Use Only",
					CultureInfo.CurrentCulture,
					FlowDirection.LeftToRight,
					new Typeface("Verdana"),
					DiagramImageMargin,
					Brushes.Red);
				watermark.SetFontWeight(System.Windows.FontWeights.Bold);
				
				// Converting the text to geometry lets it be rotated and filled with a
				// half-transparent grey brush instead of being drawn as red text.
				Geometry geometry = watermark.BuildGeometry(new Point(0, 0));
				geometry.Transform = new RotateTransform(-45);
				
				image = new Image();
				image.Source = new DrawingImage(new GeometryDrawing(new SolidColorBrush(Color.FromArgb(128, 128, 128, 128)), null, geometry));
				image.Stretch = Stretch.Uniform;
				// Dividing by dpi / DefaultDpi turns the pixel size back into device independent
				// units, so the stretched watermark spans the whole target bitmap at any
				// resolution.
				image.Measure(new Size(size.Width * DefaultDpi / dpi, size.Height * DefaultDpi / dpi));
				image.Arrange(new Rect(0, 0, size.Width * DefaultDpi / dpi, size.Height * DefaultDpi / dpi));
				image.UpdateLayout();
				target.Render(image);
			}

			// Clean up the diagram control so it can be garbage collected.
			control.DiagramInfo = null;
			return target;
		}

		#endregion

		#region Command Manager and Table

		/// <summary>
		/// Pairs a control with the command it triggers and routes both the enabled check and the
		/// execution through a command table.
		/// </summary>
		private class CustomCommandControlInfo
		{
			FrameworkElement mControl;
			ICommand mCommand;

			public CustomCommandControlInfo(FrameworkElement control, ICommand command)
			{
				mControl = control;
				mCommand = command;
			}

			/// <summary>
			/// The control may rewrite the parameter before the table sees it and apply the outcome
			/// afterwards; the enabled state is then set from the table's answer.
			/// </summary>
			public void ProcessCanExecute(CommandTable commandTable)
			{
				object commandParameter = RibbonControlService.GetCommandParameter(mControl);
				IUseCommandParameter useCommandParameterControl = mControl as IUseCommandParameter;
				if (useCommandParameterControl != null)
					useCommandParameterControl.UpdateCommandParameter(commandParameter);

				bool canExecute = commandTable.CanExecuteCommand(mCommand, commandParameter);

				if (useCommandParameterControl != null)
					useCommandParameterControl.ApplyCommandParameter(commandParameter);

				mControl.IsEnabled = canExecute;
			}

			/// <summary>
			/// Follows the same update, call, apply order as ProcessCanExecute, but executes the
			/// command instead of querying it.
			/// </summary>
			public void ProcessExecute(CommandTable commandTable)
			{
				object commandParameter = RibbonControlService.GetCommandParameter(mControl);
				IUseCommandParameter useCommandParameterControl = mControl as IUseCommandParameter;
				if (useCommandParameterControl != null)
					useCommandParameterControl.UpdateCommandParameter(commandParameter);

				commandTable.ExecuteCommand(mCommand, commandParameter);

				if (useCommandParameterControl != null)
					useCommandParameterControl.ApplyCommandParameter(commandParameter);
			}
		}

		/// <summary>
		/// Weak event manager for the Executed event of ICustomCommandControl, so subscribing a
		/// listener does not keep it alive through the control's event.
		/// </summary>
		private class ExecutedEventManager : WeakEventManager
		{
			/// <summary>
			/// Created on first use and registered per manager type, so all listeners share one
			/// instance.
			/// </summary>
			private static ExecutedEventManager CurrentManager
			{
				get
				{
					Type managerType = typeof(ExecutedEventManager);
					ExecutedEventManager manager = GetCurrentManager(managerType) as ExecutedEventManager;
					if (manager == null)
					{
						manager = new ExecutedEventManager();
						SetCurrentManager(managerType, manager);
					}
					return manager;
				}
			}

			public static void AddListener(ICustomCommandControl source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedAddListener(source, listener);
			}

			public static void RemoveListener(ICustomCommandControl source, IWeakEventListener listener)
			{
				CurrentManager.ProtectedRemoveListener(source, listener);
			}

			/// <summary>
			/// WeakEventManager calls this when a source gets its first listener, and StopListening
			/// once it has none left.
			/// </summary>
			protected override void StartListening(object source)
			{
				((ICustomCommandControl)source).Executed += this.OnExecuted;
			}

			protected override void StopListening(object source)
			{
				((ICustomCommandControl)source).Executed -= this.OnExecuted;
			}

			/// <summary>
			/// Passes the event on to every listener registered for the sender through its
			/// IWeakEventListener.ReceiveWeakEvent.
			/// </summary>
			private void OnExecuted(object sender, CustomCommandEventArgs e)
			{
				this.DeliverEvent(sender, e);
			}
		}

		#endregion

		#region Panel Layout

		/// <summary>
		/// A structure used to look up cached accurate font heights.
		/// </summary>
		private struct FontHeightKey : IEquatable<FontHeightKey>
		{
			private string mFamily;
			private double mSize;

			public FontHeightKey(string family, double size)
			{
				mFamily = (family ?? string.Empty).ToLowerInvariant();
				mSize = size;
			}

			public override bool Equals(object obj)
			{
				if (obj is FontHeightKey)
					return Equals((FontHeightKey)obj);
				// Any object that is not a FontHeightKey falls back to the base value-type
				// comparison.
				return base.Equals(obj);
			}

			public override int GetHashCode()
			{
				// Shifts the size hash left 16 bits before combining, so a key's size and family
				// hashes do not cancel each other out when they are similar.
				return (mSize.GetHashCode() << 16) ^ mFamily.GetHashCode();
			}

			#region IEquatable<FontHeightKey> Members

			public bool Equals(FontHeightKey other)
			{
				return mSize == other.mSize && mFamily == other.mFamily;
			}

			#endregion

			public static bool operator ==(FontHeightKey x, FontHeightKey y)
			{
				return x.Equals(y);
			}

			public static bool operator !=(FontHeightKey x, FontHeightKey y)
			{
				return !x.Equals(y);
			}
		}

		#endregion

		#region Palette Drag and Drop

		/// <summary>
		/// Exposes the dragging tool's protected snapping to callers outside a drag by passing null
		/// for every SnapTo argument except the point.
		/// </summary>
		private class PaletteSnapDraggingTool : DraggingTool
		{
			public new Point SnapPoint(Point point)
			{
				return SnapTo(null, point, null, null);
			}
		}

		#endregion

		#region Reorder

		private delegate Nullable<int> OrderIndexCallback(int oldIndex, int partCount);

		#endregion

		#region IInterfaceScope Members

		/// <summary>
		/// Both command members forward straight to the diagram's command table.
		/// </summary>
		public bool CanExecuteCommand(ICommand command, object parameter)
		{
			return mCommandTable.CanExecuteCommand(command, parameter);
		}

		public bool ExecuteCommand(ICommand command, object parameter)
		{
			return mCommandTable.ExecuteCommand(command, parameter);
		}

		/// <summary>
		/// Always false.
		/// </summary>
		public bool IsFinalInterfaceScope(ICommand command)
		{
			return false;
		}

		#endregion

		#region Special Contexts

		public DiagramSpecialContexts SpecialContexts
		{
			get { return mSpecialContexts; }
		}

		/// <summary>
		/// Always returns null, whatever contexts are passed.
		/// </summary>
		public object GetSpecialContextId(DiagramSpecialContexts contexts)
		{
			return null;
		}

		/// <summary>
		/// Sets or clears the given flags and raises SpecialContextsChanged only when the combined
		/// value really changes. Example: with A set, setting B gives A|B and one event; setting B
		/// again raises nothing.
		/// </summary>
		private void SetSpecialContext(DiagramSpecialContexts contexts, bool value)
		{
			DiagramSpecialContexts newContexts = mSpecialContexts;
			if (value)
				newContexts |= contexts;
			else
				newContexts &= ~contexts;

			if (newContexts != mSpecialContexts)
			{
				mSpecialContexts = newContexts;
				OnSpecialContextsChanged(EventArgs.Empty);
			}
		}

		private void OnSpecialContextsChanged(EventArgs e)
		{
			EventHandler handler = mSpecialContextsChanged;
			if (handler != null)
				handler(this, e);
		}

		private void OnSpecialContextIdChanged(EventArgs e)
		{
			EventHandler handler = mSpecialContextIdChanged;
			if (handler != null)
				handler(this, e);
		}

		private EventHandler mSpecialContextsChanged;
		private EventHandler mSpecialContextIdChanged;

		public event EventHandler SpecialContextsChanged
		{
			add { mSpecialContextsChanged += value; }
			remove { mSpecialContextsChanged -= value; }
		}

		public event EventHandler SpecialContextIdChanged
		{
			add { mSpecialContextIdChanged += value; }
			remove { mSpecialContextIdChanged -= value; }
		}

		#endregion

		#region Dialogs and Windows

		/// <summary>
		/// Each MessageBox overload fills in one default and calls the next, ending at the
		/// six-argument overload that goes through the window manager.
		/// </summary>
		public MessageBoxResult MessageBox(string messageBoxText)
		{
			return MessageBox(messageBoxText, Properties.Resources.DialogTitle);
		}

		public MessageBoxResult MessageBox(string messageBoxText, string caption)
		{
			return MessageBox(messageBoxText, caption, MessageBoxButton.OK);
		}

		public MessageBoxResult MessageBox(string messageBoxText, string caption, MessageBoxButton button)
		{
			return MessageBox(messageBoxText, caption, button, MessageBoxImage.None);
		}

		public MessageBoxResult MessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
		{
			return MessageBox(messageBoxText, caption, button, icon, MessageBoxResult.None);
		}

		public MessageBoxResult MessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
		{
			return MessageBox(messageBoxText, caption, button, icon, defaultResult, MessageBoxOptions.None);
		}

		public MessageBoxResult MessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
		{
			return mWindowManager.MessageBox(messageBoxText, caption, button, icon, defaultResult, options);
		}

		public bool? ShowDialog(Window window)
		{
			return mWindowManager.ShowDialog(window);
		}

		/// <summary>
		/// Passes no callbacks, so commit or rollback depends only on the dialog result and whether
		/// actions were recorded.
		/// </summary>
		public bool? ShowDialog(Window window, string transactionName)
		{
			return ShowDialog(window, transactionName, null, null);
		}

		public bool? ShowDialog(Window window, string transactionName, Func<bool> beforeShowCallback, Func<bool, bool> afterShowCallback)
		{
			return mWindowManager.ShowDialog(window, transactionName, beforeShowCallback, afterShowCallback);
		}

		public bool? ShowDialog(CommonDialog dialog)
		{
			return mWindowManager.ShowDialog(dialog);
		}

		public void Show(Func<Window, bool> searchCallback, Func<Window> createCallback)
		{
			mWindowManager.Show(searchCallback, createCallback);
		}

		public Window FindOpenWindow(Func<Window, bool> searchCallback)
		{
			return mWindowManager.FindOpenWindow(searchCallback);
		}

		#endregion

		#region Diagram State

		/// <summary>
		/// Every model change, whatever its kind, is reported as a change of diagram state.
		/// </summary>
		private void mDiagramControl_Model_Changed(object sender, ModelChangedEventArgs e)
		{
			OnDiagramStateChanged(EventArgs.Empty);
		}

		private void OnDiagramStateChanged(EventArgs e)
		{
			EventHandler handler = mDiagramStateChanged;
			if (handler != null)
				handler(this, e);
		}

		private EventHandler mDiagramStateChanged;

		public event EventHandler DiagramStateChanged
		{
			add { mDiagramStateChanged += value; }
			remove { mDiagramStateChanged -= value; }
		}

		#endregion

		#region Window Manager

		/// <summary>
		/// A class that manages windows (mostly some form input via a dialog) and handles active diagrams appropriately.
		/// </summary>
		/// <remarks>
		/// Since <see cref="DiagramControl"/>s are allowed to be used in dialog windows or elsewhere, there can be
		/// a more complex set of rules for which <see cref="DiagramUI"/>'s commands should be in the interface scope.
		/// This class assists in determining active windows and handling them appropriately as opposed to simple
		/// calls to <see cref="Window.ShowDialog"/>.
		/// </remarks>
		private class WindowManager
		{
			/// <summary>
			/// Floating windows in order of activation; the last entry is the most recently shown
			/// one.
			/// </summary>
			List<Window> mNonModalWindows;
			/// <summary>
			/// While set, showNonModalWindowIfPossible does nothing, so floating windows stay
			/// hidden for the whole modal session.
			/// </summary>
			bool mIsDialogShowing;
			DiagramUI mUI;
			UndoManager mUndoManager;

			public WindowManager(UndoManager undoManager, DiagramUI ui)
			{
				mUndoManager = undoManager;
				mUI = ui;
				mNonModalWindows = new List<Window>();
			}

			/// <summary>
			/// Forwards the command to MessageBox passing in the diagram's main window as the owner (if available).
			/// </summary>
			/// <returns>The result from MessageBox.</returns>
			public MessageBoxResult MessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
			{
				// The flag is cleared in finally before the floating windows are shown again,
				// because showNonModalWindowIfPossible would skip them while it is set;
				// OnDialogClosed runs even if the message box throws.
				try
				{
					mUI.OnDialogShowing(null);
					mIsDialogShowing = true;
					hideNonModalWindows();
					return System.Windows.MessageBox.Show(mUI.mDialogOwner, messageBoxText, caption, button, icon, defaultResult, options);
				}
				finally
				{
					mIsDialogShowing = false;
					showNonModalWindowIfPossible();
					mUI.OnDialogClosed(null);
				}
			}

			public bool? ShowDialog(Window window)
			{
				try
				{
					mUI.OnDialogShowing(window);
					mIsDialogShowing = true;
					hideNonModalWindows();
					// The owner is cleared again in finally, and a window that implements
					// IDisposable is disposed there, so a window passed in must not be shown
					// again.
					window.Owner = mUI.mDialogOwner;
					return window.ShowDialog();
				}
				finally
				{
					window.Owner = null;
					mIsDialogShowing = false;
					showNonModalWindowIfPossible();
					mUI.OnDialogClosed(window);
					if (window is IDisposable)
						(window as IDisposable).Dispose();
				}
			}

			public bool? ShowDialog(Window window, string transactionName, Func<bool> beforeShowCallback, Func<bool, bool> afterShowCallback)
			{
				try
				{
					mUI.OnDialogShowing(window);
					mIsDialogShowing = true;
					hideNonModalWindows();
					window.Owner = mUI.mDialogOwner;
					// Returning null from beforeShowCallback, or any exception, leaves
					// isUndoScopeCommitted false, so the inner finally rolls the transaction back.
					MergableTransactionAction action = new MergableTransactionAction(transactionName);
					bool isUndoScopeCommitted = false;
					bool? dialogResult;
					try
					{
						mUndoManager.StartTransaction(transactionName);
						if (beforeShowCallback != null && !beforeShowCallback())
							return null;
						dialogResult = window.ShowDialog();
						bool transactionSuccessful;
						// Without an afterShowCallback an accepted dialog commits only when the
						// action reports recorded actions, and a cancelled or closed dialog always
						// rolls back; with a callback, its answer decides in both cases.
						if (dialogResult == true)
						{
							if (afterShowCallback != null)
								transactionSuccessful = afterShowCallback(true);
							else
								transactionSuccessful = action.HasActions;
						}
						else
						{
							if (afterShowCallback != null)
								transactionSuccessful = afterShowCallback(false);
							else
								transactionSuccessful = false;
						}
						if (transactionSuccessful)
						{
							// The action is sealed before the commit, and only a commit stops the
							// rollback in the inner finally.
							action.Seal();
							mUndoManager.CommitTransaction(transactionName);
							isUndoScopeCommitted = true;
						}
					}
					finally
					{
						if (!isUndoScopeCommitted)
							mUndoManager.RollbackTransaction();
					}
					return dialogResult;
				}
				finally
				{
					window.Owner = null;
					mIsDialogShowing = false;
					showNonModalWindowIfPossible();
					mUI.OnDialogClosed(window);
					if (window is IDisposable)
						(window as IDisposable).Dispose();
				}
			}

			public bool? ShowDialog(CommonDialog dialog)
			{
				try
				{
					mUI.OnDialogShowing(null);
					mIsDialogShowing = true;
					hideNonModalWindows();
					// The owner window is passed to the common dialog so that it opens modal to
					// the diagram's window.
					return dialog.ShowDialog(mUI.mDialogOwner);
				}
				finally
				{
					mIsDialogShowing = false;
					showNonModalWindowIfPossible();
					mUI.OnDialogClosed(null);
				}
			}

			/// <summary>
			/// Hides every floating window, then either brings an existing match to the end of the
			/// list and shows it, or creates, tracks and shows a new one; the others stay hidden
			/// until one closes.
			/// </summary>
			public void Show(Func<Window, bool> searchCallback, Func<Window> createCallback)
			{
				if (searchCallback == null)
					throw new ArgumentNullException("searchCallback");
				if (createCallback == null)
					throw new ArgumentNullException("createCallback");

				hideNonModalWindows();
				Window window = null;
				foreach (Window nextWindow in mNonModalWindows)
				{
					if (searchCallback(nextWindow))
					{
						window = nextWindow;
						break;
					}
				}

				if (window != null)
				{
					mNonModalWindows.Remove(window);
					mNonModalWindows.Add(window);
					window.Show();
				}
				else
				{
					window = createCallback();
					// The Closed handler is attached before Show so the window leaves the list
					// however it ends.
					window.Closed += window_Closed;
					mNonModalWindows.Add(window);
					window.Owner = mUI.mDialogOwner;
					try
					{
						window.Show();
					}
					catch (InvalidOperationException)
					{
						// If Show fails, the window is cleaned up as though it had closed: removed
						// from the list, its owner cleared and disposed if possible.
						window_Closed(window, EventArgs.Empty);
					}
				}
			}

			/// <summary>
			/// Returns the first match in list order, oldest first, or null when none matches.
			/// </summary>
			public Window FindOpenWindow(Func<Window, bool> searchCallback)
			{
				foreach (Window nextWindow in mNonModalWindows)
				{
					if (searchCallback(nextWindow))
						return nextWindow;
				}
				return null;
			}

			/// <summary>
			/// Order matters: the window leaves the list before the rest are shown, so it is not
			/// shown again while it is closing.
			/// </summary>
			private void window_Closed(object sender, EventArgs e)
			{
				Window window = (Window)sender;
				window.Closed -= window_Closed;

				// Remove the window.
				int index = mNonModalWindows.IndexOf(window);
				mNonModalWindows.RemoveAt(index);

				// Display any remaining windows.
				showNonModalWindowIfPossible();

				window.Owner = null;
				// Dispose of the window if it is IDisposable.
				if (window is IDisposable)
					(window as IDisposable).Dispose();
			}

			/// <summary>
			/// Walks from the newest window backwards, showing hidden ones, and stops at the first
			/// visible one. Example: with A, B and C all hidden, C, B and A are shown in turn; if C
			/// is already visible, nothing changes.
			/// </summary>
			private void showNonModalWindowIfPossible()
			{
				if (!mIsDialogShowing)
				{
					for (int i = mNonModalWindows.Count - 1; i >= 0; i--)
					{
						Window window = mNonModalWindows[i];
						if (window.Visibility != Visibility.Visible)
							window.Show();
						else
							break;
					}
				}
			}

			private void hideNonModalWindows()
			{
				foreach (Window window in mNonModalWindows)
					window.Hide();
			}
		}

		#endregion
	}
}
