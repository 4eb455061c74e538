/*
 * Starts the WPF application: it shows a splash screen, merges a theme resource dictionary into
 * the application resources and wires cut, copy and paste into a shared text-box context menu. The
 * private TargetProvider supplies the services that ThemeDictionaryExtension.ProvideValue needs
 * outside XAML. The context-menu command handlers find their TextBox through the menu's
 * PlacementTarget. GradientHighlightColor mixes two system colours. Any unhandled dispatcher
 * exception triggers at most one crash-report dialog and then ends the process.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows;

using System.Windows.Controls;  // TextBox, ContextMenu, etc
using System.Windows.Input; // ApplicationCommands, CommandBinding, etc
using System.Windows.Markup;
using System.Windows.Media; // color
using System.Reflection;
using System.Net;
using System.Windows.Media.TextFormatting;
using System.Resources;

namespace Ralbevio.LannoRex.Dna.UI {
    public partial class App : Application {

        /// <summary>
        /// Set on the first unhandled exception. ShowDialog runs a nested message loop, so a second
        /// exception can re-enter the handler while the dialog is open; the flag then skips a
        /// second report and goes straight to exit.
        /// </summary>
        private bool mHasHandledCrash = false;

        /// <summary>
        /// Shown with autoClose false, so it stays on screen until other code calls Close on this
        /// internal field.
        /// </summary>
        internal SplashScreen AppSplash;

        protected override void OnStartup(StartupEventArgs e) {
            AppSplash = new SplashScreen("images/SplashScreen.png");
            AppSplash.Show(false);

            Xceed.Wpf.DataGrid.Licenser.LicenseKey = "<XCEED_LICENSE_KEY>";

            // The theme dictionary must be merged before initializeTextBoxContextMenu runs,
            // because that method's FindResource searches the application resources, including
            // merged dictionaries.
            ResourceDictionary rd = new ResourceDictionary();
            try {
                rd.Source = (Uri)new ThemeDictionaryExtension("Ralbevio.LannoRex.Dna.UI").ProvideValue(new TargetProvider(rd, "Source"));
            } catch (IOException) {
                // If resolving the theme-specific dictionary throws IOException, the generic theme
                // dictionary packed in this assembly is loaded instead.
                rd.Source = new Uri("/Ralbevio.LannoRex.Dna.UI;component/themes/generic.xaml", UriKind.RelativeOrAbsolute);
            }
            this.Resources.MergedDictionaries.Add(rd);
            // text box and text box context menu initialization
            CommandUtility.RegisterStandardCommands();
            initializeTextBoxContextMenu();

            this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);

            // finish with base method
            base.OnStartup(e);
        }

        /// <summary>
        /// Acts as the service provider passed to a markup extension's ProvideValue. GetService
        /// returns this object for any requested interface it implements (IServiceProvider,
        /// IProvideValueTarget, IXamlTypeResolver) and returns null otherwise.
        /// </summary>
        private class TargetProvider : IServiceProvider, IProvideValueTarget, IXamlTypeResolver {

            private object mTarget;
            private object mProperty;

            /// <summary>
            /// Resolves the target property in three steps: a public instance CLR property as a
            /// PropertyInfo, then a TypeDescriptor PropertyDescriptor, then, for a DependencyObject
            /// only, a public static DependencyProperty field named either property or property +
            /// "Property". For ResourceDictionary and "Source", the first step already succeeds.
            /// </summary>
            public TargetProvider(object target, string property) {
                this.mTarget = target;
                if (mTarget != null && !String.IsNullOrEmpty(property)) {
                    this.mProperty = mTarget.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public);
                    if (this.mProperty == null) {
                        this.mProperty = TypeDescriptor.GetProperties(target)[property];
                        if (this.mProperty == null) {
                            if (mTarget is DependencyObject) {
                                FieldInfo info = mTarget.GetType().GetField(property, BindingFlags.Static | BindingFlags.Public | BindingFlags.GetField);
                                if (((info == null) || (info.FieldType != typeof(DependencyProperty)))) {
                                    info = mTarget.GetType().GetField(property + "Property", BindingFlags.Static | BindingFlags.Public | BindingFlags.GetField);
                                }
                                if ((info != null) && (info.FieldType == typeof(DependencyProperty))) {
                                    this.mProperty = info.GetValue(null);
                                }
                            }
                        }
                    }
                }
            }

            public object GetService(Type serviceType) {
                return ((serviceType != null) && serviceType.IsAssignableFrom(this.GetType())) ? this : null;
            }

            public object TargetObject {
                get {
                    return this.mTarget;
                }
            }

            public object TargetProperty {
                get {
                    return this.mProperty;
                }
            }

            public Type Resolve(string qualifiedTypeName) {
                return Type.GetType(qualifiedTypeName);
            }
        }

        /// <summary>
        /// The bindings sit on the ContextMenu itself, so each handler receives the menu as sender
        /// and reaches the TextBox through getContextMenuTextBox.
        /// </summary>
        private void initializeTextBoxContextMenu() {
            // find the context menu that is defined in the application resources 
            ContextMenu contextMenu = this.FindResource("TextBoxContextMenu") as ContextMenu;

            if (contextMenu != null) {
                // add command bindings to make context menu item commands work
                contextMenu.CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, textBoxExecutedCut, canTextBoxExecuteCut));
                contextMenu.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, textBoxExecutedCopy, canTextBoxExecuteCopy));
                contextMenu.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, textBoxExecutedPaste, canTextBoxExecutePaste));
            }

            // set the text box context menu property to our context menu
            TextUtility.RegisterTextBoxContextMenu(contextMenu);
        }

        ///////////////////////////////////////////////////////////////////////////////
        // Get a refrence to the TextBox that owns the context menu
        private static TextBox getContextMenuTextBox(object sender) {
            // PlacementTarget is the element the menu was opened on; the result is null when
            // sender is not a ContextMenu or the menu was opened on something other than a
            // TextBox.
            ContextMenu contextMenu = sender as ContextMenu;
            if (contextMenu != null) {
                return contextMenu.PlacementTarget as TextBox;
            }
            return null;
        }

        #region Context menu Cut command
        /// <summary>
        /// With no TextBox, CanExecute keeps its default of false. Handled is always set, so the
        /// query never routes further.
        /// </summary>
        private void canTextBoxExecuteCut(object sender, CanExecuteRoutedEventArgs e) {
            TextBox textBox = getContextMenuTextBox(sender);

            if (textBox != null) {
                e.CanExecute = (textBox.SelectionLength > 0);
            }

            e.Handled = true;
        }

        private void textBoxExecutedCut(object sender, ExecutedRoutedEventArgs e) {
            TextBox textBox = getContextMenuTextBox(sender);

            if (textBox != null) {
                // The selection is checked again at execution, so an empty selection never reaches
                // Cut.
                if (textBox.SelectionLength > 0) {
                    textBox.Cut();
                }
            }

            e.Handled = true;
        }
        #endregion // Context menu Cut command

        #region Context menu Copy command
        private void canTextBoxExecuteCopy(object sender, CanExecuteRoutedEventArgs e) {
            TextBox textBox = getContextMenuTextBox(sender);

            if (textBox != null) {
                e.CanExecute = (textBox.SelectionLength > 0);
            }

            e.Handled = true;
        }

        private void textBoxExecutedCopy(object sender, ExecutedRoutedEventArgs e) {
            TextBox textBox = getContextMenuTextBox(sender);

            if (textBox != null) {
                if (textBox.SelectionLength > 0) {
                    textBox.Copy();
                }
            }

            e.Handled = true;
        }
        #endregion // Context menu Copy command

        #region Context menu Paste command
        private void canTextBoxExecutePaste(object sender, CanExecuteRoutedEventArgs e) {
            TextBox textBox = getContextMenuTextBox(sender);

            if (textBox != null) {
                // Paste is offered only while the clipboard holds text, whatever the TextBox
                // selection is.
                e.CanExecute = Clipboard.ContainsText();
            }

            e.Handled = true;
        }

        private void textBoxExecutedPaste(object sender, ExecutedRoutedEventArgs e) {
            TextBox textBox = getContextMenuTextBox(sender);

            if (textBox != null) {
                textBox.Paste();
            }

            e.Handled = true;
        }
        #endregion // Context menu Paste command

        ///////////////////////////////////////////////////////////////////////////////
        //This property brightens up the highlight color for grid rows
        public static Color GradientHighlightColor {
            get {
                // Each output channel is the highlight channel plus half of (255 minus the window
                // channel), using integer division, capped at 255.
                // Example: highlight (0,120,215) with window (240,240,240) adds
                // (255-240)/2 = 7 to each channel, giving (7,127,222); a white window leaves the
                // highlight unchanged.
                Color c1 = SystemColors.HighlightColor;
                Color c2 = SystemColors.WindowColor;
                Int16 R1 = Convert.ToInt16(c1.R);
                Int16 G1 = Convert.ToInt16(c1.G);
                Int16 B1 = Convert.ToInt16(c1.B);
                Int16 R2 = Convert.ToInt16(c2.R);
                Int16 G2 = Convert.ToInt16(c2.G);
                Int16 B2 = Convert.ToInt16(c2.B);
                return Color.FromRgb(Convert.ToByte(Math.Min(255, R1 + (255 - R2) / 2)), Convert.ToByte(Math.Min(255, G1 + (255 - G2) / 2)), Convert.ToByte(Math.Min(255, B1 + (255 - B2) / 2)));
            }
        }

        private static void reportUnhandledException(Exception ex) {
            // Fills the report with the exception message, the exception details and the loaded
            // assembly list before the user sees it, so the dialog can present the full report.
            FogBugz.BugReport br = new FogBugz.BugReport("https://bugs.example/scoutSubmit.asp", "Support User");
            br.Project = "LannoRex DNA";
            br.Area = "Unhandled Exceptions";
            br.Description = ex.Message;
            br.SetException(ex, true, "{0}.{1}.{2}.{3}");
            br.AppendAssemblyList();

            ExceptionReportDialog erd = new ExceptionReportDialog(br);
            var result = erd.ShowDialog();
            // ShowDialog returns a nullable bool; the report is sent only on an explicit true, and
            // a false or null result drops it.
            if (result != null && (bool)result) {
                // we want to use the web proxy so we can get to the internet
                
                br.WebProxy = Updater.GetProxy();

                // submit the report, if you can.
                br.Submit();
            }
        }

        void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e) {
            if (!mHasHandledCrash) {
                this.mHasHandledCrash = true;
                reportUnhandledException(e.Exception);
            }
            // Marking the exception handled stops WPF's default crash path. Environment.Exit then
            // ends the process with code 1 whether or not a report was sent.
            e.Handled = true;
            Environment.Exit(1);
        }
    }
}
