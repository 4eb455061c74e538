/*
 * Keeps keyboard focus on one element by watching the first time it loses focus. If focus went to
 * a designated other element, or to anything beneath it, focus is moved straight back. EnsureFocus
 * creates a restorer whose constructor subscribes to the legitimate element's LostKeyboardFocus
 * and then focuses that element. The handler runs once and unsubscribes. The static field holds
 * only a weak reference, so the restorer stays alive through the event delegate the element holds
 * until the handler removes it.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI {
    /// <summary>
    /// Ensures a control has focus by detecting undesired focus switches.
    /// </summary>
    /// <remarks>
    /// <para>
    /// In cases where a rouge control attempts to steal focus after standard
    /// libraries or internal methods change it, this class allows you to
    /// detect those instances and force focus back to where it should be.
    /// </para>
    /// </remarks>
    internal class FocusRestorer {
        /// <summary>
        /// Ensures focus is set to a given control by forcing focus back to
        /// the control if it leaves unintended.
        /// </summary>
        /// <param name="legitimateControl">The control to force focus to.</param>
        /// <param name="usurperControl">The only control allowed to change focus from the legitimate control.</param>
        /// <remarks>
        /// <para>
        /// The focus change is setup and the given arguments become effective when
        /// this method returns.
        /// </para>
        /// </remarks>
        public static void EnsureFocus(IInputElement legitimateControl, IInputElement usurperControl) {
            // Each call replaces the previous weak reference; earlier restorers that are still
            // subscribed keep working, because the element's event holds them.
            mLastRestorer = new WeakReference(new FocusRestorer(legitimateControl, usurperControl));
        }

        private FocusRestorer(IInputElement legitimateControl, IInputElement usurperControl) {
            // With a null legitimate element nothing happens. With a null usurper there is no
            // subscription, and the element is only focused.
            if (!(legitimateControl == null)) {
                mLegitimateControl = legitimateControl;
                if (!(usurperControl == null)) {
                    mUsurperControl = usurperControl;
                    mLegitimateControl.LostKeyboardFocus += mLegitimateControl_LostKeyboardFocus;
                }

                // Set focus to the legit control with the hopes that it is a duplicate action
                // if the insertion control was the one to set focus.  If the insertion control
                // never actually has focus, this will move focus to the insertion control
                // and it will never get focus back since we unsubscribe from the LostFocus event
                // after this.
                mLegitimateControl.Focus();
            }
        }

        /// <summary>
        /// Reaction to unwanted focus event to force focus back to the primary control.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Event data.</param>
        /// <remarks>
        /// <para>
        /// This event checks mUsurperControl to make sure it is not the new focus
        /// element.  It is only run once, so stale events should
        /// not have any impact.
        /// </para>
        /// </remarks>
        private void mLegitimateControl_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            // First pass walks from the new focus up the visual tree. If the usurper is the new
            // focus or one of its visual ancestors, focus returns to the legitimate element. The
            // walk stops at a non-Visual element or at the root.
            IInputElement newFocus = e.NewFocus;
            DependencyObject newFocusDO = newFocus as DependencyObject;

            do {
                if(newFocus==mUsurperControl) {
                    mLegitimateControl.Focus();
                    break;
                } else if(newFocusDO != null) {
                    if(newFocusDO is System.Windows.Media.Visual) {
                        newFocusDO = System.Windows.Media.VisualTreeHelper.GetParent(newFocusDO);
                    }
                    else {
                        break;
                    }
                    // A parent that isn't an input element becomes null here, which never equals
                    // the usurper (it is non-null whenever this handler is subscribed), so the
                    // walk just continues upward.
                    newFocus = newFocusDO as IInputElement;
                }
            } while(newFocusDO != null);

            // Second pass repeats the check over logical parents, catching focus whose visual
            // ancestry doesn't reach the usurper, such as a window. Each step still requires a
            // Visual, so a content element ends the walk.
            newFocus = e.NewFocus;
            newFocusDO = newFocus as DependencyObject;
            do {
                if(newFocus == mUsurperControl) {
                    mLegitimateControl.Focus();
                    break;
                }
                else if(newFocusDO != null) {
                    // If we're here, then the visual parent was not the usurper.  This can
                    // happen when focus is not in the visual tree.  In this case, we can walk
                    // up the logical tree to look for our usurper for cases like force focus
                    // on a window, which is not in our visual tree.
                    if(newFocusDO is System.Windows.Media.Visual) {
                        newFocusDO = System.Windows.LogicalTreeHelper.GetParent(newFocusDO);
                    }
                    else {
                        break;
                    }
                    newFocus = newFocusDO as IInputElement;
                }
            } while(newFocusDO != null);

            // Now unsubscribe as we no longer need this code.
            mLegitimateControl.LostKeyboardFocus -= mLegitimateControl_LostKeyboardFocus;
        }

        private static WeakReference mLastRestorer;
        private IInputElement mLegitimateControl;
        private IInputElement mUsurperControl;
    }
}
