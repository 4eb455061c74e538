/*
 * Connects a WPF TextBox to a spell checker that expects a Windows Forms-style text box.
 * BeginSpellChecking records each text box in a shared weak-reference list. It builds an adapter
 * that turns the box's WPF focus, key, mouse, scroll, size and text events into the Windows
 * Forms-style events the checker subscribes to, and it installs a ribbon context menu whose
 * commands act on the box. An adorner draws the underlines, reading the checker's underline list
 * through a utility adapter and repainting whenever the checker asks to paint. EndSpellChecking
 * removes the adorner, detaches the checker and disposes the adapter, which unhooks every event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Collections;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;
using Keyoti.RapidSpell;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Threading;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using TextBox = System.Windows.Controls.TextBox;
using ContextMenu = ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextMenu;
using Menu = ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu;
using Button = ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;
using KeyEventHandler = System.Windows.Input.KeyEventHandler;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using MouseEventHandler = System.Windows.Forms.MouseEventHandler;
using Underline = Keyoti.RapidSpell.Underline;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// The Keyoti RapidSpell library is used to spell check text boxes.  We use it for many of our own text box controls and for some third party ones.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     The WpfTextBoxAdapter class adapts a wpf text box so that it can be spell checked by the Keyoti RapidSpell library.  To spell check your text box call the static BeginSpellChecking
    ///     method e.g. <c>WpfTextBoxAdapter.BeginSpellChecking(textBox);</c>.  This will create a new instance of the class which will hook up the events of the text box and attach a SpellCheckHelper
    ///     for real time spell checking.  The WpfTextBoxAdapter is stored in an internal list that is keyed by a weak reference to the text box, so that you can turn off spell checking for that text box
    ///     by calling the static EndSpellChecking passing in the same text box.  Weak references are used so that it is not necessary to call EndSpellChecking when you have finished with your
    ///     text box.  The garbage collector can detect that the text box is gone and then the next time you call BeginSpellChecking or EndSpellChecking the marked list entries
    ///     will also be removed along with their associated WpfTextBoxAdapter classes.
    ///   </para>
    ///   <para>
    ///     If the text box that you are attaching to is readonly or disabled then the spell check helper will behave differently.  It will still underline misspellings but it won't let you
    ///     select spelling corrections from the context menu.
    ///   </para>
    ///   <para>
    ///     There are a few best practices for using this adapter.  First you should always turn off spell checking when you have finished with a text box.  This has a performance impact when text
    ///     changes in the text box, so it is better if we stop checking as soon as we can.  Secondly text boxes that have
    ///     been made readonly by setting IsReadonly property to true should have spell checking turned off.  Thirdly disabled text boxes should also have spell checking turned off.
    ///   </para>
    ///   <para>
    ///     To help manage these cases the adapter listens to changes of the IsEnabled and IsReadOnly properties of the text box and resets the real time checker whenever
    ///     one of them changes.
    ///   </para>
    /// </remarks>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal partial class WpfTextBoxAdapter:IAYTTextBox, ISpellCheckableTextComponent
    {
        /// <summary>
        /// The as-you-type checker working on this adapter. BeginSpellChecking sets it only after
        /// the constructor returns, because the checker is created from the finished adapter. The
        /// reset handlers and the context menu handler rely on it being set by then.
        /// </summary>
        private TextBoxSpellChecker mChecker;
        /// <summary>
        /// Created on first use by GetTBU and returned on every later call, so the checker and the
        /// adorner always share one underline list.
        /// </summary>
        private WpfTextBoxUtilityAdapter mUtilityAdapter;
        /// <summary>
        /// Created in the constructor and placed in the text box's adorner layer once the box is
        /// loaded. Every repaint request from the checker ends up in this adorner's Refresh.
        /// </summary>
        private UnderliningAdorner mAdorner;
        /// <summary>
        /// Holds whatever Windows Forms menu the checker assigns through the ContextMenu property.
        /// It is stored but never shown on the WPF text box.
        /// </summary>
        private System.Windows.Forms.ContextMenu mRapidSpellContextMenu;
        /// <summary>
        /// Same as the Windows Forms menu field: kept for the checker through ContextMenuStrip, but
        /// not displayed.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip mContextMenuStrip;
        /// <summary>
        /// The menu actually shown on the text box. It carries the cut, copy and paste command
        /// bindings and is registered with TextUtility until Dispose.
        /// </summary>
        private ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextMenu mContextMenu;
        private ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu mContextMenuInnerMenu;
        private ContextMenuItemsSource mContextMenuItems;
        /// <summary>
        /// True only while Dispose is running. The finally block resets it, so Disposing reads
        /// false both before and after disposal.
        /// </summary>
        private bool mIsDisposing;

        /// <summary>
        /// Attaches a spell check helper to a text box so that it will spell check of demand and underline misspelt texts.
        /// </summary>
        /// <param name="textBox">The text box to start spell checking.  Cannot be null.</param>
        /// <remarks>
        ///   <para>
        ///     This method creates a new instance of the WpfTextBoxAdapter class for the supplied textbox and hooks up event handlers on the text box events to simulate the real time spell checking functionality
        ///     of winforms text boxes.  It then attaches a SpellCheckHelper that watches for changes to the text on the text box and then triggers real time spell checking on those text changes.
        ///   </para>
        /// </remarks>
        public static void BeginSpellChecking(TextBox textBox)
        {
            // The text box becomes the key of the weak-reference list and the target of every
            // event hook, so a null box is rejected before anything is created or stored.
            if(textBox == null)
            {
                throw new ArgumentNullException("textBox");
            }

            // Pruning first keeps the duplicate scan short. After a collection, a live text box
            // can never match a stale entry, because a collected target reads as null.
            trimList();
            // Calling this method twice for the same text box returns early. Only one adapter and
            // one checker are ever attached to a box, which lets EndSpellChecking stop after its
            // first match.
            foreach(KeyValuePair<WeakReference, WeakReference> item in mList)
            {
                TextBox textBox2 = item.Key.Target as TextBox;
                if(textBox2 == textBox)
                {
                    //already present
                    return;
                }
            }

            // The order here matters. The adapter must exist before the checker, because
            // CreateAsYouType is given the adapter. Its constructor has already hooked events,
            // built the context menu and placed or scheduled the adorner.
            WpfTextBoxAdapter adapter = new WpfTextBoxAdapter(textBox);
            TextBoxSpellChecker checker = SpellCheckHelper.CreateAsYouType(adapter);
            adapter.mChecker = checker;

            //store weak references in the list so that if the textbox is disposed then it can be garbage collected and
            //we will remove the underlying checker and adapter on the next iteration of the list e.g. when this function
            //is called again.
            KeyValuePair<WeakReference,WeakReference> pair = new KeyValuePair<WeakReference,WeakReference>(new WeakReference(textBox),new WeakReference(adapter));
            // The adapter's instance methods are subscribed to the text box's events, so the box
            // keeps the adapter reachable. As long as the box lives, the adapter's weak reference
            // stays valid too.
            mList.Add(pair);
        }

        /// <summary>
        /// Removes a spell check helper from a text box.
        /// </summary>
        /// <param name="textBox">The text box to remove the spell check validator for.  Cannot be null.</param>
        /// <remarks>
        ///   <para>
        ///     If the text box is associated with a previously created spell checker represented by the WpfTextBoxAdapter class, this method removes the SpellCheckHelper and disposes of the
        ///     WpfTextBoxAdapter instance.  This has the side effect of removing underlining.
        ///   </para>
        /// </remarks>
        public static void EndSpellChecking(TextBox textBox)
        {
            // The list is pruned first, so entries whose text box and adapter have both been
            // collected are dropped even when this text box was never registered.
            trimList();
            // The list is walked from the end so that RemoveAt does not shift entries that have
            // not been visited yet. The loop returns after the first match, because
            // BeginSpellChecking never stores two entries for one box.
            for (int n = mList.Count - 1; n >= 0; n-- )
            {
                KeyValuePair<WeakReference, WeakReference> pair = mList[n];
                // Compares by reference, so only the exact instance passed to BeginSpellChecking
                // matches.
                if (pair.Key.Target == textBox)
                {
                    WpfTextBoxAdapter adapter = pair.Value.Target as WpfTextBoxAdapter;

                    // Teardown runs in this order: take the underlines off screen, detach the
                    // real-time checker, then dispose the adapter so its event hooks and context
                    // menu are removed last.
                    adapter.removeAdorner();
                    SpellCheckHelper.RemoveRealtimeChecker(adapter.mChecker);
                    if (adapter != null)
                    {
                        adapter.Dispose();
                    }

                    // Once removed, the entry no longer holds either weak reference, and the
                    // adapter stays reachable only while something else refers to it.
                    mList.RemoveAt(n);

                    return;
                }
            }
        }

        /// <summary>
        /// This method cleans up the list by removing any entries where the underlying text boxes or WPFAdapters have been garbage collected
        /// </summary>
        private static void trimList()
        {
            // Walking backwards makes RemoveAt safe inside the loop. For example, with 3 entries
            // where index 1 is dead, removing it leaves index 0 still to visit at its old
            // position.
            for (int n = mList.Count - 1; n >= 0; n--)
            {
                KeyValuePair<WeakReference, WeakReference> pair = mList[n];
                // An entry is dropped only when both targets are gone. A collected text box whose
                // adapter is still referenced from elsewhere stays listed until the adapter is
                // collected as well.
                if (pair.Key.Target == null && pair.Value.Target == null)
                {
                    mList.RemoveAt(n);
                }
            }
        }

        /// <summary>
        /// Constructor for the adapter. 
        /// </summary>
        /// <param name="textBox">The text box to spell check.  Cannot be null.</param>
        private WpfTextBoxAdapter(TextBox textBox)
        {
            // TextBox must be assigned first, because initContextMenu, hookEvents and the
            // UnderliningAdorner base constructor all read it.
            this.TextBox = textBox;

            initContextMenu();
            hookEvents();

            // The adorner is always created here, even before the box is loaded, so that
            // removeAdorner and the utility adapter's paint calls always have an instance to work
            // with.
            mAdorner = new UnderliningAdorner(this);
            // GetAdornerLayer finds a layer only once the box sits in a visual tree under an
            // adorner decorator. An unloaded box therefore waits for Loaded, and mTextBox_Loaded
            // then adds the adorner exactly once.
            if(!this.TextBox.IsLoaded)
            {
                this.TextBox.Loaded += new RoutedEventHandler(mTextBox_Loaded); //we need to add the adorner once the textbox is loaded and as an ApplyTemplate doesn't get called when we
                                                                                //assign the customised control template we need to wait
            }
            else
            {
                addAdorner();
            }
 
        }

        /// <summary>
        /// The text box being spell checked.
        /// </summary>
        internal TextBox TextBox { get; private set; }

        /// <summary>
        /// Replaces the text box's context menu with a ribbon menu. It holds a single inner menu
        /// whose items come from the items source, starting with cut, copy and paste buttons;
        /// correction items are added to that same source when the menu opens.
        /// </summary>
        private void initContextMenu()
        {
            mContextMenu = new ContextMenu();
            mContextMenuInnerMenu = new Menu();
            mContextMenuItems = new ContextMenuItemsSource(new object[]{new Button(ApplicationCommands.Cut),new Button(ApplicationCommands.Copy),new Button(ApplicationCommands.Paste)});

            mContextMenuInnerMenu.ItemsSource = mContextMenuItems;
            mContextMenu.Items.Add(mContextMenuInnerMenu);

            // The bindings sit on the menu itself. When one of its buttons raises a command, the
            // command is answered here and applied to this particular TextBox.
            CommandBinding cutBinding = new CommandBinding(ApplicationCommands.Cut, textBoxExecutedCut, canTextBoxExecuteCut);
            mContextMenu.CommandBindings.Add(cutBinding);

            CommandBinding copyBinding = new CommandBinding(ApplicationCommands.Copy, textBoxExecutedCopy, canTextBoxExecuteCopy);
            mContextMenu.CommandBindings.Add(copyBinding);

            CommandBinding pasteBinding = new CommandBinding(ApplicationCommands.Paste, textBoxExecutedPaste, canTextBoxExecutePaste);
            mContextMenu.CommandBindings.Add(pasteBinding);

            TextBox.ContextMenu = mContextMenu;
            // Stays registered for the adapter's lifetime. Dispose unregisters the same instance.
            TextUtility.RegisterTextBoxContextMenu(mContextMenu);
        }

        private void canTextBoxExecuteCut(object sender, CanExecuteRoutedEventArgs e)
        {
            // Cut is offered only when text is selected. For example, with "hello" and a
            // zero-length caret, CanExecute is false and the button is disabled.
            e.CanExecute = TextBox.SelectionLength > 0;
            e.Handled = true; //stops it performing the default cut behaviour and going to the underlying textbox
        }

        private void textBoxExecutedCut(object sender, ExecutedRoutedEventArgs e)
        {
            // The selection is checked again at execution time, so a stale invocation with nothing
            // selected does nothing.
            if (TextBox.SelectionLength > 0)
            {
                TextBox.Cut();
            }
            e.Handled = true;//stops it performing the default cut behaviour and going to the underlying textbox
        }

        private void canTextBoxExecuteCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same rule as cut: copy is offered only when the selection length is above zero.
            e.CanExecute = TextBox.SelectionLength > 0;
            e.Handled = true; //stops it performing the default copy behaviour and going to the underlying textbox
        }

        private void textBoxExecutedCopy(object sender, ExecutedRoutedEventArgs e)
        {
            if (TextBox.SelectionLength > 0)
            {
                TextBox.Copy();
            }
            e.Handled = true;//stops it performing the default copy behaviour and going to the underlying textbox
        }

        private void canTextBoxExecutePaste(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is enabled only while the clipboard holds text. Images or files on the
            // clipboard leave it disabled.
            e.CanExecute = System.Windows.Clipboard.ContainsText();
            e.Handled = true; //stops it performing the default paste behaviour and going to the underlying textbox
        }

        private void textBoxExecutedPaste(object sender, ExecutedRoutedEventArgs e)
        {
            // No clipboard check is made here, because WPF commands only execute after CanExecute
            // has returned true.
            TextBox.Paste();
            e.Handled = true; //stops it performing the default paste behaviour and going to the underlying textbox
        }

        /// <summary>
        /// Each WPF event is forwarded as the Windows Forms-style event the checker listens to. The
        /// preview events are tunnelling, so the adapter sees keys and clicks before the text box's
        /// own handling can mark them handled.
        /// </summary>
        private void hookEvents()
        {
            this.TextBox.GotFocus += new RoutedEventHandler(mTextBox_GotFocus);
            this.TextBox.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(mTextBox_GotKeyboardFocus);
            this.TextBox.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(mTextBox_LostKeyboardFocus);
            this.TextBox.PreviewKeyDown += new KeyEventHandler(mTextBox_PreviewKeyDown);
            this.TextBox.PreviewTextInput += new TextCompositionEventHandler(mTextBox_PreviewTextInput);
            this.TextBox.PreviewKeyUp += new KeyEventHandler(mTextBox_PreviewKeyUp);
            this.TextBox.TextChanged += new TextChangedEventHandler(mTextBox_TextChanged);
            // ScrollChanged is a routed event raised by the ScrollViewer inside the text box
            // template, and TextBox has no CLR event for it. It is therefore caught as it bubbles
            // up through the box with AddHandler.
            this.TextBox.AddHandler(ScrollViewer.ScrollChangedEvent, new RoutedEventHandler(mTextBox_ScrollChanged));
            this.TextBox.PreviewMouseDown += new MouseButtonEventHandler(mTextBox_PreviewMouseDown);
            this.TextBox.PreviewMouseUp += new MouseButtonEventHandler(mTextBox_PreviewMouseUp);
            this.TextBox.PreviewMouseWheel += new MouseWheelEventHandler(mTextBox_PreviewMouseWheel);
            this.TextBox.SizeChanged += new SizeChangedEventHandler(mTextBox_SizeChanged);
            this.TextBox.ContextMenuOpening += new ContextMenuEventHandler(mTextBox_ContextMenuOpening);
            this.TextBox.IsEnabledChanged += new DependencyPropertyChangedEventHandler(mTextBox_IsEnabledChanged);

            // IsReadOnly has no change event, so a property descriptor is used to watch it.
            // AddValueChanged keeps the handler, and with it the box, referenced from a static
            // table until RemoveValueChanged is called, which unhookEvents does, and so does
            // Unloaded until the box is loaded again.
            DependencyPropertyDescriptor isReadOnlyDescriptor = DependencyPropertyDescriptor.FromProperty(TextBox.IsReadOnlyProperty, typeof(TextBox));

            isReadOnlyDescriptor.AddValueChanged(this.TextBox, new EventHandler(mTextBox_IsReadOnlyChanged));
            this.TextBox.Unloaded += new RoutedEventHandler(mTextBox_Unloaded);
        }

        /// <summary>
        /// The removals use new delegate instances, which works because delegate equality compares
        /// target and method. Every hook made in hookEvents is reversed here, including the routed
        /// scroll handler and the IsReadOnly watcher.
        /// </summary>
        private void unhookEvents()
        {

            this.TextBox.GotFocus -= new RoutedEventHandler(mTextBox_GotFocus);
            this.TextBox.GotKeyboardFocus -= new KeyboardFocusChangedEventHandler(mTextBox_GotKeyboardFocus);
            this.TextBox.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(mTextBox_LostKeyboardFocus);
            this.TextBox.PreviewKeyDown -= new KeyEventHandler(mTextBox_PreviewKeyDown);
            this.TextBox.PreviewTextInput -= new TextCompositionEventHandler(mTextBox_PreviewTextInput);
            this.TextBox.PreviewKeyUp -= new KeyEventHandler(mTextBox_PreviewKeyUp);
            this.TextBox.TextChanged -= new TextChangedEventHandler(mTextBox_TextChanged);
            this.TextBox.RemoveHandler(ScrollViewer.ScrollChangedEvent, new RoutedEventHandler(mTextBox_ScrollChanged));
            this.TextBox.PreviewMouseDown -= new MouseButtonEventHandler(mTextBox_PreviewMouseDown);
            this.TextBox.PreviewMouseUp -= new MouseButtonEventHandler(mTextBox_PreviewMouseUp);
            this.TextBox.PreviewMouseWheel -= new MouseWheelEventHandler(mTextBox_PreviewMouseWheel);
            this.TextBox.SizeChanged -= new SizeChangedEventHandler(mTextBox_SizeChanged);
            this.TextBox.ContextMenuOpening -= new ContextMenuEventHandler(mTextBox_ContextMenuOpening);
            this.TextBox.IsEnabledChanged -= new DependencyPropertyChangedEventHandler(mTextBox_IsEnabledChanged);

            DependencyPropertyDescriptor isReadOnlyDescriptor = DependencyPropertyDescriptor.FromProperty(TextBox.IsReadOnlyProperty, typeof(TextBox));

            isReadOnlyDescriptor.RemoveValueChanged(this.TextBox, new EventHandler(mTextBox_IsReadOnlyChanged));
            this.TextBox.Unloaded -= new RoutedEventHandler(mTextBox_Unloaded);
            this.TextBox.Loaded -= new RoutedEventHandler(mTextBox_Reloaded);
        }

        private void mTextBox_Unloaded(object sender, RoutedEventArgs e)
        {
            DependencyPropertyDescriptor.FromProperty(TextBox.IsReadOnlyProperty, typeof(TextBox)).RemoveValueChanged(this.TextBox, new EventHandler(mTextBox_IsReadOnlyChanged));
            this.TextBox.Loaded += new RoutedEventHandler(mTextBox_Reloaded);
        }

        private void mTextBox_Reloaded(object sender, RoutedEventArgs e)
        {
            this.TextBox.Loaded -= new RoutedEventHandler(mTextBox_Reloaded);
            DependencyPropertyDescriptor.FromProperty(TextBox.IsReadOnlyProperty, typeof(TextBox)).AddValueChanged(this.TextBox, new EventHandler(mTextBox_IsReadOnlyChanged));
            // IsReadOnly may have changed while nothing watched it.
            mTextBox_IsReadOnlyChanged(sender, e);
        }

        private void mTextBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Both enabled and read-only changes trigger the same reset. The adapter passed in
            // reads IsEnabled and IsReadOnly from the text box live through its Enabled and
            // ReadOnly properties.
            SpellCheckHelper.ResetRealtimeChecker(mChecker, this);
        }

        private void mTextBox_IsReadOnlyChanged(object sender, EventArgs e)
        {
            SpellCheckHelper.ResetRealtimeChecker(mChecker, this);
        }

        private void mTextBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Suggestions are rebuilt every time the menu opens, from the checker's current state.
            // For a read-only or disabled box the correction items are cleared instead, so
            // suggestions from an earlier opening do not linger.
            if (this.TextBox.IsReadOnly == false && this.TextBox.IsEnabled)
            {
                mContextMenuItems.SetCorrectionItems(mChecker.GetSuggestionsToolStripItems());
            }
            else
            {
                //we don't show a correction item if we're readonly.
                mContextMenuItems.ClearCorrectionItems();
            }
        }

        private void mTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.OnGotFocus(EventArgs.Empty);
        }

        private void mTextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The position is taken relative to the text box and truncated to whole units. For
            // example, a click at (12.8, 5.3) is reported as (12, 5), with the button translated
            // and the click count passed through.
            System.Windows.Point point = e.GetPosition(TextBox);
            this.OnMouseDown(new MouseEventArgs(translateMouseButton(e.ChangedButton), e.ClickCount, (int)point.X, (int)point.Y, 0));
        }

        private void mTextBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Point point = e.GetPosition(TextBox);
            this.OnMouseUp(new MouseEventArgs(translateMouseButton(e.ChangedButton), e.ClickCount, (int)point.X, (int)point.Y, 0));
        }

        private void mTextBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A wheel event has no button, so it is reported as MouseButtons.None with a click
            // count of 0. The WPF Delta is passed through, for example 120 for one notch up.
            System.Windows.Point point = e.GetPosition(TextBox);
            this.OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, (int)point.X, (int)point.Y, e.Delta));
        }

        private void mTextBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.OnResize(EventArgs.Empty);
        }

        /// <summary>
        /// Maps each WPF mouse button to the Windows Forms flag of the same name. Any other value
        /// becomes MouseButtons.None.
        /// </summary>
        private static MouseButtons translateMouseButton(MouseButton mouseButton)
        {
            switch(mouseButton)
            {
                case MouseButton.Left:
                    {
                        return MouseButtons.Left;
                    }
                case MouseButton.Middle:
                    {
                        return MouseButtons.Middle;
                    }
                case MouseButton.Right:
                    {
                        return MouseButtons.Right;
                    }
                case MouseButton.XButton1:
                    {
                        return MouseButtons.XButton1;
                    }
                case MouseButton.XButton2:
                    {
                        return MouseButtons.XButton2;
                    }
                default:
                    {
                        return MouseButtons.None;
                    }
            }
        }

        private void mTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself before adding the adorner, so a later Loaded, for example
            // after the box is moved to a new parent, does not add the adorner a second time.
            this.TextBox.Loaded -= new RoutedEventHandler(mTextBox_Loaded);
            addAdorner();
        }

        private void addAdorner()
        {
            // If the text box has no adorner layer above it, nothing is added.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(TextBox);
            if(layer != null)
            {
                layer.Add(this.mAdorner);
            }
        }

        private void removeAdorner()
        {
            // A loaded box may have its adorner in a layer, so it is taken out there. An unloaded
            // box only drops the pending Loaded handler, so that the adorner is never added after
            // spell checking has ended.
            if (this.TextBox.IsLoaded)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(TextBox);
                if (layer != null)
                {
                    layer.Remove(this.mAdorner);
                }
            }
            else
            {
                //the layer will be removed when the textbox is garbage collected
                this.TextBox.Loaded -= new RoutedEventHandler(mTextBox_Loaded);
            }
            mAdorner.Unhook();//stops the adorner getting memory leaks even if the Add failed above
        }

        private void mTextBox_ScrollChanged(object sender, RoutedEventArgs e)
        {
            // WPF reports horizontal and vertical scrolling as one event, so every scroll change
            // raises all three checker events, even when only one direction moved.
            this.OnHScrolled(EventArgs.Empty);
            this.OnVScrolled(EventArgs.Empty);
            this.OnVScrollEnd(EventArgs.Empty);
        }

        private void mTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The checker receives only a notification. The changed ranges in the WPF arguments
            // are not passed on, and it reads the new text through the Text property.
            this.OnTextChanged(EventArgs.Empty);
        }

        private void mTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Keyboard focus is used for Leave and Enter, whereas the separate GotFocus event
            // follows WPF logical focus.
            this.OnLeave(EventArgs.Empty);
        }

        private static bool isInEnterOrLeave()
        {
            StackTrace trace = new StackTrace();
            foreach(StackFrame frame in trace.GetFrames())
            {
                System.Reflection.MethodBase method = frame.GetMethod();
                if(method.DeclaringType == typeof(WpfTextBoxAdapter))
                {
                    if(method.Name == "OnEnter" || method.Name == "OnLeave")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void mTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only single-character input from the primary keyboard becomes a KeyPress. For
            // example, typing "a" raises KeyPress('a'), while a multi-character composition such
            // as IME output raises nothing.
            if(e.Text.Length == 1 && e.Device == Keyboard.PrimaryDevice)
            {
                this.OnKeyPress(new KeyPressEventArgs(e.Text[0]));
            }
        }

        private void mTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only the keys translateKey knows about raise KeyDown. Space additionally raises
            // KeyPress(' ') from here, so the checker sees it as both a key down and a typed
            // character.
            Keys? key = translateKey(e.Key);
            if(key != null)
            {
                this.OnKeyDown(new System.Windows.Forms.KeyEventArgs(key.Value));
            }
            if(e.Key == Key.Space)
            {
                this.OnKeyPress(new KeyPressEventArgs(' '));
            }
        }

        private void mTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // KeyUp is filtered the same way as KeyDown, so the checker only sees matching down
            // and up events for the translated keys.
            Keys? key = translateKey(e.Key);
            if(key != null)
            {
                this.OnKeyUp(new System.Windows.Forms.KeyEventArgs(key.Value));
            }
        }

        /// <summary>
        /// Translates only navigation keys, Enter, Apps, F10 and Space. For example, Key.Prior
        /// (Page Up) becomes Keys.Prior, while Key.A returns null and so raises no KeyDown or
        /// KeyUp.
        /// </summary>
        private static Keys? translateKey(Key key)
        {
            switch(key)
            {
                case Key.Up:
                    {
                        return Keys.Up;
                    }
                case Key.Down:
                    {
                        return Keys.Down;
                    }
                case Key.Left:
                    {
                        return Keys.Left;
                    }
                case Key.Right:
                    {
                        return Keys.Right;
                    }
                case Key.Home:
                    {
                        return Keys.Home;
                    }
                case Key.End:
                    {
                        return Keys.End;
                    }
                case Key.Prior:
                    {
                        return Keys.Prior;
                    }
                case Key.Next:
                    {
                        return Keys.Next;
                    }
                case Key.Return:
                    {
                        return Keys.Return;
                    }
                case Key.Apps:
                    {
                        return Keys.Apps;
                    }
                case Key.F10:
                    {
                        return Keys.F10;
                    }
                case Key.Space:
                    {
                        return Keys.Space;
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        private void mTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            this.OnEnter(EventArgs.Empty);
        }

        public bool Disposing
        {
            get { return mIsDisposing; }
        }

        /// <summary>
        /// There is no Windows Forms parent control, so the checker always gets null here.
        /// </summary>
        public System.Windows.Forms.Control Parent { get { return null; } }

        public bool RecreatingHandle { get { return false; } }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public IAsyncResult BeginInvoke(Delegate d, object[] parameters)
        {
            // The delegate is queued on the text box's Dispatcher, so it runs later on the text
            // box's UI thread, and the returned operation is wrapped to look like a Windows Forms
            // asynchronous result.
            return new DispatcherResult(TextBox.Dispatcher.BeginInvoke(d,parameters));
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public IAsyncResult BeginInvoke(Delegate d)
        {
            // Passing null arguments makes this overload the no-argument form of the one above.
            return new DispatcherResult(TextBox.Dispatcher.BeginInvoke(d,null));
        }

        /// <summary>
        /// An implementation of the IAsyncResult interface used to put the Dispatcher invokes into something that conforms to the RapidSpell
        /// model.
        /// </summary>
        private class DispatcherResult:IAsyncResult,IDisposable
        {
            /// <summary>
            /// The wrapped operation, which is also the lock object for creating and signalling the
            /// wait handle.
            /// </summary>
            private DispatcherOperation mOperation;
            /// <summary>
            /// Null until AsyncWaitHandle is first read. Callers that only poll IsCompleted never
            /// cause an event object to be allocated.
            /// </summary>
            private ManualResetEvent mResetEvent;

            /// <summary>
            /// Constructor for the result.
            /// </summary>
            /// <param name="operation">The operation to wrap.  Cannot be null.</param>
            public DispatcherResult(DispatcherOperation operation)
            {
                mOperation = operation;
            }

            #region IAsyncResult Members

            /// <summary>
            /// Async state object.  Is not used in either the Winforms or WPF implementations.
            /// </summary>
            public object AsyncState
            {
                get { return null; }
            }

            /// <summary>
            /// The WaitHandle created by this method.
            /// </summary>
            public System.Threading.WaitHandle AsyncWaitHandle
            {
                get
                {
                    // Double-checked creation: the unlocked test skips the lock once the event
                    // exists, and the locked test stops two threads from both creating an event
                    // and subscribing twice.
                    if (mResetEvent == null)
                    {
                        lock (mOperation)
                        {
                            if (mResetEvent == null)
                            {
                                mResetEvent = new ManualResetEvent(false);
                                // Both completion and abort signal the same event, so a waiter is
                                // released whichever way the operation ends.
                                mOperation.Completed += new EventHandler(mOperation_Done);
                                mOperation.Aborted += new EventHandler(mOperation_Done);
                                if (IsCompleted)
                                {
                                    mResetEvent.Set();
                                }
                            }
                        }
                    }
                    return mResetEvent;
                }
            }

            /// <summary>
            /// Handles completion or aborted to set the reset event.
            /// </summary>
            /// <param name="sender">Ignorable.</param>
            /// <param name="e">Ignorable.</param>
            private void mOperation_Done(object sender, EventArgs e)
            {
                // Runs under the same lock as creation. Because of that, the handlers are detached
                // and the event set only after AsyncWaitHandle has finished storing mResetEvent.
                lock (mOperation)
                {
                    mOperation.Completed -= new EventHandler(mOperation_Done);
                    mOperation.Aborted -= new EventHandler(mOperation_Done);
                    mResetEvent.Set();
                }
            }

            /// <summary>
            /// Always returns false because we always execute asynchronously
            /// </summary>
            public bool CompletedSynchronously
            {
                get { return false; }
            }

            /// <summary>
            /// True if the operation is completed in one of the valid states.
            /// </summary>
            public bool IsCompleted
            {
                // Reads the operation status directly rather than the wait handle, so it works
                // whether or not AsyncWaitHandle was ever requested. Both an aborted and a
                // completed operation count as done.
                get { return mOperation.Status == DispatcherOperationStatus.Aborted || mOperation.Status == DispatcherOperationStatus.Completed; }
            }

            #endregion

            #region IDisposable Members

            /// <summary>
            /// Dispose of the associated reset event.
            /// </summary>
            public void Dispose()
            {
                // The event exists only if AsyncWaitHandle was read, so Dispose has nothing to
                // close otherwise.
                if (mResetEvent != null)
                {
                    mResetEvent.Close();
                }
                GC.SuppressFinalize(this);
            }

            #endregion
        }

        /// <summary>
        /// Adapts the WpfTextBoxUtilityAdapter so that it doesn't attempt to paint the underlying text box.
        /// </summary>
        private class WpfTextBoxUtilityAdapter:TextBoxUtilityAdapter
        {
            /// <summary>
            /// Links back to the owning adapter so that paint requests can reach its adorner.
            /// </summary>
            private WpfTextBoxAdapter mOwner;

            public WpfTextBoxUtilityAdapter(WpfTextBoxAdapter owner) :
                base((IAYTTextBox)owner)
            {
                mOwner = owner;
            }

            /// <summary>
            /// Exposes the base class's underlines list so that the adorner's RenderCore can read
            /// the current underline positions.
            /// </summary>
            public ArrayList Underlines { get { return underlines; } }

            /// <summary>
            /// Refreshes the adorner to update the underline markers.
            /// </summary>
            /// <param name="refreshTextBox">Not used.</param>
            public override void FullPaint(bool refreshTextBox)
            {
                // All painting is redirected to the adorner, which redraws over the text box. The
                // refreshTextBox flag has no effect here.
                mOwner.mAdorner.Refresh();
            }

            /// <summary>
            /// Refreshes the adorner.  painting is done through the adorner render call.
            /// </summary>
            protected override void paint()
            {
                mOwner.mAdorner.Refresh();
            }

            /// <summary>
            /// Does nothing
            /// </summary>
            protected override void prePaint()
            {
            }
        }

        /// <summary>
        /// Does the underlining of words where they are misspelt.
        /// </summary>
        private class UnderliningAdorner:TextBoxAdorner
        {
            /// <summary>
            /// Built on first use by the Brush property and frozen, then reused for every underline
            /// this adorner draws.
            /// </summary>
            private System.Windows.Media.Brush mBrush;
            /// <summary>
            /// The image's pixel height, which the Brush getter records when it builds the brush.
            /// </summary>
            private int mBrushHeight;
            private WpfTextBoxAdapter mOwner;
            /// <summary>
            /// Nesting counter for Suspend and Resume. RenderCore draws nothing while it is above
            /// zero.
            /// </summary>
            private int mSuspendLevel;

            /// <summary>
            /// The brush to use to draw the underline
            /// </summary>
            private System.Windows.Media.Brush Brush
            {
                get
                {
                    if (mBrush == null)
                    {
                        // A pack URI resolves the image from the application's own resources. The
                        // image is frozen before the brush is built on it.
                        BitmapImage image = new BitmapImage(new Uri("pack://application:,,,/Images/RedUnderline.png", UriKind.RelativeOrAbsolute));
                        image.Freeze();

                        ImageBrush brush = new ImageBrush(image);
                        brush.TileMode = System.Windows.Media.TileMode.Tile;
                        brush.Stretch = Stretch.None;
                        // An absolute viewport sized to the image makes the tile repeat at its
                        // native size along the underline rather than stretch. For example, a 4 by
                        // 3 image repeats every 4 units across a 40-unit word, giving 10 tiles.
                        brush.ViewportUnits = BrushMappingMode.Absolute;
                        mBrushHeight = image.PixelHeight;
                        brush.Viewport = new Rect(0, 0, image.PixelWidth, mBrushHeight);
                        brush.Freeze();
                        mBrush = brush;
                    }
                    return mBrush;
                }
            }

            /// <summary>
            /// Constructor for an UnderliningAdorner.
            /// </summary>
            /// <param name="owner">The text box adapter</param>
            public UnderliningAdorner(WpfTextBoxAdapter owner) :
                base(owner.TextBox)
            {
                mOwner = owner;
                // Snapping to device pixels, together with the rounded positions in drawUnderline,
                // keeps the tiled underline sharp instead of blurred across pixel boundaries.
                SnapsToDevicePixels = true;
            }

            /// <summary>
            /// Suspends painting
            /// </summary>
            public void Suspend()
            {
                // Suspend calls nest. The refresh makes the suspended state visible at once,
                // because RenderCore then draws nothing. For example, two Suspend calls need two
                // Resume calls before underlines reappear.
                mSuspendLevel++;
                Refresh();
            }

            /// <summary>
            /// Resumes painting
            /// </summary>
            public void Resume()
            {
                // Extra Resume calls at level zero are ignored, so the counter never goes
                // negative. A refresh happens only on the call that brings the level back to zero.
                if (mSuspendLevel > 0)
                {
                    mSuspendLevel--;
                    if (mSuspendLevel == 0)
                    {
                        Refresh();
                    }
                }
            }

            /// <summary>
            /// Does the rendering
            /// </summary>
            /// <param name="drawingContext">Context to manipulate.</param>
            protected override void RenderCore(System.Windows.Media.DrawingContext drawingContext)
            {
                if (mSuspendLevel == 0)
                {
                    // The text length is read once and used to reject underlines that fall outside
                    // the current text. The checker's list can still describe the text from before
                    // the latest edit.
                    int length = mOwner.TextBox.Text.Length;

                    WpfTextBoxUtilityAdapter util = (WpfTextBoxUtilityAdapter)mOwner.GetTBU();
                    // The utility adapter is always a WpfTextBoxUtilityAdapter, because GetTBU
                    // never creates any other type, so the cast holds.
                    foreach (Underline underline in util.Underlines)
                    {
                        if (!underline.Hidden)
                        {

                            if (underline.Start >= 0 && underline.End <= length && underline.End >= 0 && underline.End <= length)
                            {
                                // Drawing stops at the first underline that fails, because
                                // drawUnderline has already queued a full refresh that will try
                                // all underlines again once layout is ready.
                                if (drawUnderline(drawingContext, mOwner.TextBox, underline.Start, underline.End) == false)
                                    break;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Draws a single underline
            /// </summary>
            /// <param name="drawingContext">The context to draw in.</param>
            /// <param name="textBox">The text box we are working with.</param>
            /// <param name="startPosition">Start position of the underline</param>
            /// <param name="endPosition">End position of the underline</param>
            /// <returns>True if an underline has been drawn.  False indicates an error and that the control may not have completed its layout yet.</returns>
            private bool drawUnderline(DrawingContext drawingContext, TextBox textBox, int startPosition, int endPosition)
            {
                // FontFamily.Baseline is a fraction of the em size, so multiplying gives the
                // distance from the top of a line to its baseline. For example, a baseline of 0.9
                // at font size 12 places the underline 10.8 units below the top of the character
                // rectangle.
                double baseLine = textBox.FontFamily.Baseline * textBox.FontSize;

                // Line indices come back as -1 when the text box has not laid out its text yet.
                int startLine = textBox.GetLineIndexFromCharacterIndex(startPosition);
                int endLine = textBox.GetLineIndexFromCharacterIndex(endPosition);

                if (startLine == -1 || endLine == -1)
                {
                    this.Dispatcher.BeginInvoke(new ThreadStart(Refresh));//our text is not visible at the moment.
                    return false;
                }

                Rect startRect = textBox.GetRectFromCharacterIndex(startPosition);
                Rect endRect = textBox.GetRectFromCharacterIndex(endPosition);

                KeyValuePair<Point, Point>[] lines;

                // For a word on one line, the union of the start and end character rectangles
                // spans the word. Its top edge, from left to right, gives the horizontal extent,
                // and the baseline offset is added later.
                if (startLine == endLine)
                {
                    endRect.Union(startRect);
                    lines = new KeyValuePair<Point, Point>[] { new KeyValuePair<Point, Point>(endRect.TopLeft, endRect.TopRight) };
                }
                else
                {
                    List<KeyValuePair<Point, Point>> underline = new List<KeyValuePair<Point, Point>>();
                    int previousLine = -1;

                    // For a range across several lines, one segment is emitted per visual line,
                    // starting at the first character of the range on that line and running to the
                    // last character of that line. Empty lines produce no segment.
                    for (int n = startPosition; n < endPosition; n++)
                    {
                        int nLine = textBox.GetLineIndexFromCharacterIndex(n);

                        if (nLine != previousLine)
                        {
                            previousLine = nLine;
                            int lineLength = textBox.GetLineLength(nLine);

                            if (lineLength > 0)
                            {
                                Rect previousRect = textBox.GetRectFromCharacterIndex(n);
                                Rect currentRect = textBox.GetRectFromCharacterIndex(textBox.GetCharacterIndexFromLineIndex(nLine) + lineLength - 1);
                                currentRect.Union(previousRect);
                                underline.Add(new KeyValuePair<Point, Point>(currentRect.TopLeft, currentRect.TopRight));
                            }
                        }
                    }

                    lines = underline.ToArray();
                }
                foreach (KeyValuePair<System.Windows.Point, System.Windows.Point> line in lines)
                {
                    // Each segment is drawn in a translated space positioned at the rounded
                    // baseline point. Its width is the rounded segment length and its height is
                    // the image height, and Pop restores the transform before the next segment.
                    drawingContext.PushTransform(new TranslateTransform(Math.Round(line.Key.X), Math.Round(line.Key.Y + baseLine)));
                    System.Windows.Media.Brush brush = Brush;
                    Rect rectangle = new Rect(new Size(Math.Round(line.Value.X - line.Key.X), mBrushHeight));
                    drawingContext.DrawRectangle(brush, null, rectangle);
                    drawingContext.Pop();
                }
                return true;
            }

        }

        #region IAYTTextBox Members

        public System.Drawing.Size ClientSize
        {
            get
            {
                // The actual rendered size is truncated to whole units, so 120.7 by 22.4 is
                // reported as 120 by 22. The setter writes the requested Width and Height instead,
                // and layout may change them.
                return new System.Drawing.Size((int)this.TextBox.ActualWidth, (int)this.TextBox.ActualHeight);
            }
            set
            {
                this.TextBox.Width = value.Width;
                this.TextBox.Height = value.Height;
            }
        }

        public System.Windows.Forms.ContextMenu ContextMenu
        {
            get
            {
                return mRapidSpellContextMenu;
            }
            set
            {
                mRapidSpellContextMenu = value;
            }
        }

        public System.Windows.Forms.ContextMenu ContextMenuDefault
        {
            get { return null; }
        }

        public System.Windows.Forms.ContextMenuStrip ContextMenuStrip
        {
            get
            {
                return mContextMenuStrip;
            }
            set
            {
                mContextMenuStrip = value;
            }
        }

        public System.Windows.Forms.ContextMenuStrip ContextMenuStripDefault
        {
            get { return null; }
        }

        public System.Windows.Forms.ContextMenu DefaultContextMenu
        {
            get { return null; }
        }

        /// <summary>
        /// Read live from the text box, so the checker always sees the current IsEnabled value,
        /// which is the value the enabled-change reset reacts to.
        /// </summary>
        public bool Enabled
        {
            get { return this.TextBox.IsEnabled; }
        }

        /// <summary>
        /// The baseline offset, the first visible character and the line index are all reported as
        /// 0 for every index.
        /// </summary>
        public int GetBaselineOffsetAtCharIndex(int index)
        {
            return 0;
        }

        public int GetCharIndexFromPos(System.Drawing.Point pos)
        {
            // With snapToText true, WPF returns the nearest character index even when the point is
            // not over any text.
            return this.TextBox.GetCharacterIndexFromPoint(new System.Windows.Point(pos.X, pos.Y), true);
        }

        public int GetFirstVisibleCharIndex()
        {
            return 0;
        }

        public int GetLineFromCharIndex(int index)
        {
            return 0;
        }

        public System.Drawing.Point GetPosFromCharIndex(int index)
        {
            //this is used in the TextUtilities.positionSpeller function, but I don't think I need to
            //do anything with it.  Hopefully!
            return new System.Drawing.Point(0,0);
        }

        /// <summary>
        /// Created lazily, so the utility adapter is built the first time the checker or the
        /// adorner asks for it, and the same instance is reused from then on.
        /// </summary>
        public TextBoxUtilityAdapter GetTBU()
        {
            if (this.mUtilityAdapter == null)
            {
                this.mUtilityAdapter = new WpfTextBoxUtilityAdapter(this);
            }
            return mUtilityAdapter;
        }

        /// <summary>
        /// Not supported because we don't have a window handle
        /// </summary>
        public IntPtr Handle
        {
            get { return IntPtr.Zero; }
        }

        public int Height
        {
            get
            {
                return (int)this.TextBox.ActualHeight;
            }
            set
            {
                this.TextBox.Height = value;
            }
        }

        public bool IsDisposed
        {
            get { return false; }
        }

        /// <summary>
        /// A WPF text box has no window handle, so being loaded into the visual tree stands in for
        /// having one.
        /// </summary>
        public bool IsHandleCreated
        {
            get { return this.TextBox.IsLoaded; }
        }

        /// <summary>
        /// Read live from the text box, like Enabled, and it decides whether correction items are
        /// offered when the context menu opens.
        /// </summary>
        public bool ReadOnly
        {
            get { return this.TextBox.IsReadOnly; }
        }

        /// <summary>
        /// Repaints only the underline adorner. The text box itself is left alone.
        /// </summary>
        public void Refresh()
        {
            this.mAdorner.Refresh();
        }

        public string SelectedText
        {
            get
            {
                return this.TextBox.SelectedText;
            }
            set
            {
                this.TextBox.SelectedText = value;
            }
        }

        public int SelectionLength
        {
            get
            {
                return this.TextBox.SelectionLength;
            }
            set
            {
                this.TextBox.SelectionLength = value;
            }
        }

        public int SelectionStart
        {
            get
            {
                return this.TextBox.SelectionStart;
            }
            set
            {
                this.TextBox.SelectionStart = value;
            }
        }

        /// <summary>
        /// Suspends the adorner's drawing, and only a matching Resume on the adorner lets the
        /// underlines draw again.
        /// </summary>
        public void SuspendLayout()
        {
            this.mAdorner.Suspend();
        }

        public string Text
        {
            get
            {
                return this.TextBox.Text;
            }
            set
            {
                this.TextBox.Text = value;
            }
        }

        public int TextLength
        {
            // Counts the characters of the current Text each time it is read, the same length
            // RenderCore uses for its range check.
            get { return this.TextBox.Text.Length; }
        }

        public int Width
        {
            get
            {
                return (int)this.TextBox.ActualWidth;
            }
            set
            {
                this.TextBox.Width = value;
            }

        }

        #endregion

        #region event sets for RapidSpell
        /// <summary>
        /// Raised when the text is HorizontalScrolled
        /// </summary>
        public event EventHandler HScrolled;

        /// <summary>
        /// Raises the HScrolled event
        /// </summary>
        private void OnHScrolled(EventArgs e)
        {
            // The delegate is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation. Every raise method below follows
            // the same pattern.
            EventHandler handler = HScrolled;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the control is painted.
        /// </summary>
        public event EventHandler ControlPaint;

        /// <summary>
        /// Raises the ControlPaint event.
        /// </summary>
        /// <param name="e">Arguments to pass</param>
        private void OnControlPaint(EventArgs e)
        {
            EventHandler handler = ControlPaint;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the component is disposed by a call to the Dispose() method.
        /// </summary>
        public event EventHandler Disposed;

        /// <summary>
        /// Raises the Disposed event
        /// </summary>
        /// <param name="e">Arguments to pass</param>
        private void OnDisposed(EventArgs e)
        {
            EventHandler handler = Disposed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the input focus enters the control.
        /// </summary>
        public event EventHandler Enter;

        /// <summary>
        /// Raises the Enter event
        /// </summary>
        /// <param name="e">Arguments to pass</param>
        private void OnEnter(EventArgs e)
        {
            EventHandler handler = Enter;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Occurs when the RTF formatting has changed.
        /// </summary>
        public event EventHandler FormatChanged;

        /// <summary>
        /// Raises the FormatChanged event
        /// </summary>
        /// <param name="e">Arguments to pass</param>
        private void OnFormatChanged(EventArgs e)
        {
            EventHandler handler = FormatChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when a key is pressed while the control has focus.
        /// </summary>
        public event System.Windows.Forms.KeyEventHandler KeyDown;

        /// <summary>
        /// Raises the KeyDown event
        /// </summary>
        /// <param name="e">Arguments to pass</param>
        private void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            System.Windows.Forms.KeyEventHandler handler = KeyDown;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when a character, space or backspace is entered while the control has focus.
        /// </summary>
        public event KeyPressEventHandler KeyPress;

        /// <summary>
        /// Raises the KeyPress event
        /// </summary>
        /// <param name="e">Arguments to pass</param>
        private void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
        {
            KeyPressEventHandler handler = KeyPress;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when a key is released while the control has focus.
        /// </summary>
        public event System.Windows.Forms.KeyEventHandler KeyUp;

        /// <summary>
        /// Raises the KeyUp event
        /// </summary>
        /// <param name="e">Arguments to pass</param>
        private void OnKeyUp(System.Windows.Forms.KeyEventArgs e)
        {
            System.Windows.Forms.KeyEventHandler handler = KeyUp;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the input focus leaves the control.
        /// </summary>
        public event EventHandler Leave;

        /// <summary>
        /// Raises the Leave event
        /// </summary>
        /// <param name="e">Arguments to pass</param>
        private void OnLeave(EventArgs e)
        {
            EventHandler handler = Leave;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the mouse pointer is over the control and a mouse button is pressed.
        /// </summary>
        public event MouseEventHandler MouseDown;

        /// <summary>
        /// Raises the MouseDown event
        /// </summary>
        /// <param name="e">Arguments to pass</param>
        private void OnMouseDown(MouseEventArgs e)
        {
            MouseEventHandler handler = MouseDown;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the mouse pointer is over the control and a mouse button is released.
        /// </summary>
        public event MouseEventHandler MouseUp;

        /// <summary>
        /// Raises the MouseUp event
        /// </summary>
        /// <param name="e">Arguments to pass</param>
        private void OnMouseUp(MouseEventArgs e)
        {
            MouseEventHandler handler = MouseUp;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the mouse wheel moves while the control has focus.
        /// </summary>
        public event MouseEventHandler MouseWheel;

        /// <summary>
        /// Raises the MouseWheel event
        /// </summary>
        /// <param name="e">Arguments to pass</param>
        private void OnMouseWheel(MouseEventArgs e)
        {
            MouseEventHandler handler = MouseWheel;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the text box is resized
        /// </summary>
        public event EventHandler Resize;

        /// <summary>
        /// Raises the Resize event
        /// </summary>
        /// <param name="e">Arguments to pass</param>
        private void OnResize(EventArgs e)
        {
            EventHandler handler = Resize;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the caret is being moved
        /// </summary>
        public event EventHandler ScrollCaret;

        /// <summary>
        /// Raises the ScrollCaret event
        /// </summary>
        /// <param name="e">Arguments to pass</param>
        private void OnScrollCaret(EventArgs e)
        {
            EventHandler handler = ScrollCaret;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the Text property value changes.
        /// </summary>
        public event EventHandler TextChanged;

        /// <summary>
        /// Raises the TextChanged event
        /// </summary>
        /// <param name="e">Arguments to pass</param>
        private void OnTextChanged(EventArgs e)
        {
            EventHandler handler = TextChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the text box has been scrolled.
        /// </summary>
        public event EventHandler VScrollEnd;

        /// <summary>
        /// Raises the VScrollEnd event
        /// </summary>
        /// <param name="e">Arguments to pass</param>
        private void OnVScrollEnd(EventArgs e)
        {
            EventHandler handler = VScrollEnd;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Occurs when the text is VerticallyScrolled
        /// </summary>
        public event EventHandler VScrolled;

        /// <summary>
        /// Raises the VScrolled event
        /// </summary>
        /// <param name="e">Arguments to pass</param>
        private void OnVScrolled(EventArgs e)
        {
            EventHandler handler = VScrolled;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        public void Dispose()
        {
            try
            {
                // The finally block keeps Disposing true only while teardown runs, even if
                // unhooking throws.
                mIsDisposing = true;
                this.unhookEvents();
                TextUtility.UnregisterTextBoxContextMenu(mContextMenu);
                // ClearValue removes the locally set menu instead of setting null, so the text box
                // falls back to any menu supplied by a style or default value.
                this.TextBox.ClearValue(TextBox.ContextMenuProperty);
            }
            finally
            {
                mIsDisposing = false;
            }
        }

        public bool HideSelection
        {
            // The selection is always reported as shown, and assignments are ignored.
            get { return false; }
            set { }
        }

        public void ScrollToCaret()
        {
            // Scrolls so that the line containing the start of the selection is visible, which for
            // a collapsed selection is the caret line.
            this.TextBox.ScrollToLine(this.TextBox.GetLineIndexFromCharacterIndex(this.TextBox.SelectionStart));
        }

        /// <summary>
        /// Triggered when this object receives input focus.
        /// </summary>
        public event EventHandler GotFocus;

        /// <summary>
        /// Raises the GotFocus event
        /// </summary>
        /// <param name="e">Arguments to pass</param>
        private void OnGotFocus(EventArgs e)
        {
            EventHandler handler = GotFocus;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The map of text boxes and hence adapters being spell checked.  This list stores a weak reference to each text box and adapter pair
        /// so that they can be garbage collected if the text box goes away.
        /// </summary>
        private static List<KeyValuePair<WeakReference, WeakReference>> mList = new List<KeyValuePair<WeakReference, WeakReference>>();
    }
}
