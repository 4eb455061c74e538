/*
 * Shows a modal window bound to an OperationWithProgress and refuses every close until the
 * operation reports IsFinished. It hears about IsFinished through a weak PropertyChanged
 * subscription, so the operation does not keep the window alive. When finished, it closes itself
 * on the dialog's own thread. If the operation is already finished before the window can close,
 * the close is deferred until activation. Without a visible cancel button, the system menu is
 * removed so the title bar offers no close.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Ralbevio.LannoRex.Dna.UI
{
   /// <summary>
   /// Modal dialog which displays the progress and status of a OperationWithProgress
   /// AND WHICH DOES NOT EXIT until the operation is completed!
   /// </summary>
   /// <remarks>
   /// IMPORTANT:  THE PROGRESS DIALOG DOES NOT EXIT UNTIL THE OPERATION COMPLETES, 
   /// EVEN IF THE DIALOG HAS BEEN CLOSED BY THE USER OR OWNER WINDOW!!!     
   /// </remarks>
   internal partial class ProgressDialog : Window, IWeakEventListener
   {      
      private OperationWithProgress mOperation;
      /// <summary>
      /// Set when IsFinished is true before the window is loaded; OnActivated then closes it.
      /// </summary>
      private bool mPendingClose = false;

      public ProgressDialog(OperationWithProgress operation, string title)
      {
         if (operation == null)
            throw new ArgumentNullException("operation");

         WindowUtility.HideIcon(this); // remove icon

         InitializeComponent();

         this.Loaded += new RoutedEventHandler(this_Loaded);
         
         this.Title = title;
         mOperation = operation;
         // Bindings in the markup read progress and status from the operation.
         this.DataContext = mOperation;

         // Weak subscription filtered to the "IsFinished" property, received through
         // ReceiveWeakEvent.
         PropertyChangedEventManager.AddListener(mOperation, this, "IsFinished");
         
         // in case the operation has already completed when this thing is opened
         if (mOperation.IsFinished)
            mPendingClose = true;         

      }

      /// <summary>
      /// Runs on Loaded because the native window handle exists by then.
      /// </summary>
      void this_Loaded(object sender, RoutedEventArgs e)
      {
         // Hide the system menu and title bar buttons unless there is a cancel button showing
         if (btnCancel.Visibility != Visibility.Visible)
         {
            WindowInteropHelper helper = new WindowInteropHelper(this);
            int value = NativeMethods.GetWindowLong(new HandleRef(helper, helper.Handle), NativeMethods.WindowLongIndex.GWL_STYLE);
            // Clears only the WS_SYSMENU bit and keeps every other style bit.
            NativeMethods.WindowStyle windowStyle = ((NativeMethods.WindowStyle)value) & ~NativeMethods.WindowStyle.WS_SYSMENU;
            NativeMethods.SetWindowLong(new HandleRef(helper, helper.Handle), NativeMethods.WindowLongIndex.GWL_STYLE, windowStyle);
         }
      }

      protected override void OnActivated(EventArgs e)
      {
         base.OnActivated(e);
         // Handles an operation that finished before the window was shown; the close goes through,
         // because OnClosing sees IsFinished true.
         if (mPendingClose)
            this.Close(); // diablog cannot close until operation is completed so this will hang until operation is is complete
      }

      protected override void OnClosing(CancelEventArgs e)
      {
         if (e == null)
            throw new ArgumentNullException("e");

         // Vetoes every close attempt, whether from the user, the owner or code, until the
         // operation finishes.
         if (mOperation != null && !mOperation.IsFinished)
            // diablog cannot close until operation is completed
            e.Cancel = true;
         
         base.OnClosing(e);
      }

      private void btnCancel_Click(object sender, RoutedEventArgs e)
      {
         // Only asks the operation to stop; the window stays until IsFinished becomes true.
         mOperation.Cancel();
      }

      #region IWeakEventListener Members

      /// <summary>
      /// Receives events from the centralized event manager.
      /// </summary>
      /// <param name="managerType">The type of the System.Windows.WeakEventManager calling this method.</param>
      /// <param name="sender">Object that originated the event.</param>
      /// <param name="e">Event data.</param>
      /// <returns>
      /// true if the listener handled the event. It is considered an error by the
      /// System.Windows.WeakEventManager to handle an event that the listener did not
      /// register for.
      /// </returns>
      public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
      {
         if (managerType == typeof(PropertyChangedEventManager))
         {
            PropertyChangedEventArgs propEventArgs = e as PropertyChangedEventArgs;
            if (propEventArgs != null)
            {
               // Also checks the current value, so a notification where IsFinished is false is
               // ignored.
               if (propEventArgs.PropertyName == "IsFinished" && mOperation.IsFinished)
               {
                  // Posts to the dialog's dispatcher so Close runs on the window's thread,
                  // whichever thread raised the event.
                  Dispatcher.BeginInvoke(
                     new Action(() =>
                        {
                           // window not shown yet, will handle in OnActiveted
                           if (IsLoaded)
                              Close(); // causes calling thread to unblock and return from ShowDialog
                           else
                              mPendingClose = true;
                        }));
               }
            }
            // Reports handled for any PropertyChangedEventManager event, whichever property it
            // names.
            return true;
         }
         else
         {
            return false;
         }
      }

      #endregion
   }
}
