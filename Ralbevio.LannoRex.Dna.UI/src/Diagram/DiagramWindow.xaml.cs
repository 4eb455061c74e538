/*
 * Hosts one diagram or mockup in a ribbon window and connects its palette, ribbon controls and
 * keyboard to the editing logic in DiagramUI. The constructor picks the mode-specific resources,
 * builds the palette prototypes and routes commands through a CommandTunneler that forwards to
 * mUI. Palette clicks and Enter clone a prototype into the model inside a transaction, while drags
 * copy a part from the hidden paletteDiagram onto the drag data. The window placement, Quick
 * Access Toolbar and palette width are read from Settings when the window opens and written back
 * when it closes. Contextual ribbon tabs are remembered and reselected when the selection returns
 * to the same context object.
 */
#pragma warning disable 1591

namespace Ralbevio.LannoRex.Dna.UI.Diagram {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using Ralbevio.LannoRex.Dna.Diagram;
    using Ralbevio.LannoRex.Dna.UI.Controls;
    using Ralbevio.LannoRex.Dna.UI.Properties;
    using ActiproSoftware.Windows.Controls.Ribbon;
    using ActiproSoftware.Windows.Controls.Ribbon.UI;
    using ActiproSoftware.Windows;
    using Tab = ActiproSoftware.Windows.Controls.Ribbon.Controls.Tab;
    using ContextualTabGroup = ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextualTabGroup;
    
    /// <summary>
    /// Interaction logic for DiagramWindow.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal partial class DiagramWindow : ActiproSoftware.Windows.Controls.Ribbon.RibbonWindow, IInterfaceScope {
        
        public static readonly double PreviewImageSize = 16.0;
        public static readonly DependencyProperty SpecialContextsProperty = DependencyProperty.Register("SpecialContexts", typeof(DiagramSpecialContexts), typeof(DiagramWindow), new FrameworkPropertyMetadata(DiagramSpecialContexts.None));

        /// <summary>
        /// Base palette cell size in diagram units; every prototype size and line geometry below is
        /// a multiple or fraction of these two values.
        /// </summary>
        private const double mPaletteItemWidth = 100;
        private const double mPaletteItemHeight = 100;

        private Ralbevio.LannoRex.Dna.Diagram.DiagramType mDiagramType;
        private DiagramUI mUI;
        private CommandTunneler mCommandTunneler;
        private CustomPanel mHookedPanel;
        private bool mIsScaling;
        private LIbraryImageCollection mLibaryImageCollection;
        
        /// <summary>
        /// Shared, ordered list of shape prototypes. getPaletteItems emits a category header each
        /// time the category differs from the one before, so entries of one category must stay next
        /// to each other or the header repeats. Entries with no multiplier keep
        /// ShapePaletteItemInfo's own default.
        /// </summary>
        private static ShapePaletteItemInfo[] mPaletteShapes = new ShapePaletteItemInfo[] {
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_BasicShapes, Properties.Resources.DiagramPalette_Item_Rectangle, Ralbevio.LannoRex.Dna.Diagram.Shape.Rectangle) {
                // With the 100-unit base, this gives the rectangle prototype a size of 100 x 50.
                HeightMultiplier = 0.5
            },
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_BasicShapes, Properties.Resources.DiagramPalette_Item_RoundedRectangle, Ralbevio.LannoRex.Dna.Diagram.Shape.RoundedRectangle),
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_BasicShapes, Properties.Resources.DiagramPalette_Item_Square, Ralbevio.LannoRex.Dna.Diagram.Shape.SquareRectangle),
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_BasicShapes, Properties.Resources.DiagramPalette_Item_Ellipse, Ralbevio.LannoRex.Dna.Diagram.Shape.Ellipse) {
                HeightMultiplier = 0.5
            },
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_BasicShapes, Properties.Resources.DiagramPalette_Item_Circle, Ralbevio.LannoRex.Dna.Diagram.Shape.Circle),
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_BasicShapes, Properties.Resources.DiagramPalette_Item_Note, Ralbevio.LannoRex.Dna.Diagram.Shape.Note),
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_Flowchart1, Properties.Resources.DiagramPalette_Item_StartEnd, Ralbevio.LannoRex.Dna.Diagram.Shape.StartEnd) {
                HeightMultiplier = 0.5
            },
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_Flowchart1, Properties.Resources.DiagramPalette_Item_Process, Ralbevio.LannoRex.Dna.Diagram.Shape.Process),
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_Flowchart1, Properties.Resources.DiagramPalette_Item_Subroutine, Ralbevio.LannoRex.Dna.Diagram.Shape.Subroutine),
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_Flowchart1, Properties.Resources.DiagramPalette_Item_InputOutput, Ralbevio.LannoRex.Dna.Diagram.Shape.InputOutput),
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_Flowchart1, Properties.Resources.DiagramPalette_Item_Decision, Ralbevio.LannoRex.Dna.Diagram.Shape.Decision),
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_Flowchart1, Properties.Resources.DiagramPalette_Item_Preparation, Ralbevio.LannoRex.Dna.Diagram.Shape.Preparation),
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_Flowchart1, Properties.Resources.DiagramPalette_Item_Connector, Ralbevio.LannoRex.Dna.Diagram.Shape.Connector) {
                WidthMultiplier = 0.6, HeightMultiplier = 0.6
            },
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_Flowchart2, Properties.Resources.DiagramPalette_Item_Document, Ralbevio.LannoRex.Dna.Diagram.Shape.Document),
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_Flowchart2, Properties.Resources.DiagramPalette_Item_MultiDocument, Ralbevio.LannoRex.Dna.Diagram.Shape.MultiDocument),
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_Flowchart2, Properties.Resources.DiagramPalette_Item_StoredData, Ralbevio.LannoRex.Dna.Diagram.Shape.StoredData),
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_Flowchart2, Properties.Resources.DiagramPalette_Item_Database, Ralbevio.LannoRex.Dna.Diagram.Shape.Database),
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_Flowchart2, Properties.Resources.DiagramPalette_Item_DiskStorage, Ralbevio.LannoRex.Dna.Diagram.Shape.DiskStorage),
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_Flowchart2, Properties.Resources.DiagramPalette_Item_ManualOperation, Ralbevio.LannoRex.Dna.Diagram.Shape.ManualOperation),
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_Flowchart2, Properties.Resources.DiagramPalette_Item_LoopLimit, Ralbevio.LannoRex.Dna.Diagram.Shape.LoopLimit),
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_Flowchart2, Properties.Resources.DiagramPalette_Item_Display, Ralbevio.LannoRex.Dna.Diagram.Shape.Display),
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_Flowchart2, Properties.Resources.DiagramPalette_Item_Delay, Ralbevio.LannoRex.Dna.Diagram.Shape.Delay),
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_Flowchart2, Properties.Resources.DiagramPalette_Item_SummingJunction, Ralbevio.LannoRex.Dna.Diagram.Shape.SummingJunction),
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_Flowchart2, Properties.Resources.DiagramPalette_Item_InternalStorage, Ralbevio.LannoRex.Dna.Diagram.Shape.InternalStorage),
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_UseCase, Properties.Resources.DiagramPalette_Item_UseCase, Ralbevio.LannoRex.Dna.Diagram.Shape.UseCase) {
                HeightMultiplier = 0.75
            },
            new ShapePaletteItemInfo(Properties.Resources.DiagramPalette_Category_UseCase, Properties.Resources.DiagramPalette_Item_Actor, Ralbevio.LannoRex.Dna.Diagram.Shape.Actor)
        };
        /// <summary>
        /// Read-only wrapper over the static array, so code using PaletteShapes cannot replace
        /// entries that every window shares.
        /// </summary>
        private static System.Collections.ObjectModel.ReadOnlyCollection<ShapePaletteItemInfo> mPaletteShapeList
            = new System.Collections.ObjectModel.ReadOnlyCollection<ShapePaletteItemInfo>(mPaletteShapes);

        public static double PaletteItemWidth {
            get {
                return mPaletteItemWidth;
            }
        }

        public static double PaletteItemHeight {
            get {
                return mPaletteItemHeight;
            }
        }
        
        /// <summary>
        /// Both arguments are required and throw ArgumentNullException when null. The order
        /// matters: the mode is read first, InitializeComponent creates the named controls, mUI is
        /// built over them, and only then are the bindings, command bindings and palette that
        /// depend on mUI set up.
        /// </summary>
        public DiagramWindow(ApplicationContext context, DiagramInfo diagramInfo) {
            if (context == null) {
                throw new ArgumentNullException("context");
            }

            if (diagramInfo == null) {
                throw new ArgumentNullException("diagramInfo");
            }
            
            // Read before InitializeComponent because DiagramOrMockup, and therefore every
            // settings key used in OnInitialized, depends on it.
            mDiagramType = diagramInfo.DiagramType;
            
            mCommandTunneler = new CommandTunneler(null, this);
            
            // One image collection is shared by the gallery of the active mode and by every ribbon
            // clone of the images button, so a filter set through any search box applies to all of
            // them.
            mLibaryImageCollection = new LIbraryImageCollection();
            mLibaryImageCollection.SetContents(ImageLibrary.Images);

            InitializeComponent();
            
            // Mockup mode gets its own application name, context menu and palette background.
            // Every other DiagramType falls through to the diagram context menu.
            if (mDiagramType == DiagramType.Mockup) {
                this.ApplicationName = "LannoRex DNA Mockup";
                diagram.ContextMenu = (ContextMenu)this.FindResource("MockupContextMenu");
                palette.Background = (Brush)this.FindResource("PaletteMockupBackground");
            } else {
                diagram.ContextMenu = (ContextMenu)this.FindResource("DiagramContextMenu");
            }
            
            Loaded += new RoutedEventHandler(this_Loaded);

            // mUI wraps the diagram control and owns editing, saving and the special-context
            // state; the bindings and handlers below all read from it.
            mUI = new DiagramUI(this, diagram, diagramInfo, context);
            mUI.DiagramStateChanged += mUI_DiagramStateChanged;
            
            // Only the image group of the active mode is made visible and wired. The Tag chain
            // button to search box to gallery is what the search and popup-closed handlers follow
            // to find their gallery.
            if (mDiagramType == DiagramType.Flowchart) {
                grpFlowchartImage.Visibility = Visibility.Visible;
                imageGallery.CategorizedItemsSource = mLibaryImageCollection;
                
                btnImages.Tag = imageSearchBox;
                imageSearchBox.Tag = imageGallery;
                
                // The generic resource keys are pointed at the diagram-mode entries, so anything
                // that resolves GlowColor1, PaletteTextBrush and the category brushes by key gets
                // this mode's colours.
                this.Resources["GlowColor1"] = this.Resources["DiagramGlowColor1"];
                this.Resources["GlowColor2"] = this.Resources["DiagramGlowColor2"];
                
                this.Resources["PaletteTextBrush"] = this.Resources["DiagramPaletteTextBrush"];
                this.palette.Background = (Brush)this.Resources["DiagramPaletteBackground"];
                this.Resources["PaletteCategoryHighlightBrush"] = this.Resources["DiagramPaletteCategoryHighlightBrush"];
                this.Resources["PaletteCategoryCheckedBrush"] = this.Resources["DiagramPaletteCategoryCheckedBrush"];
                this.Resources["PaletteCategoryUncheckedBrush"] = this.Resources["DiagramPaletteCategoryUncheckedBrush"];
                this.Resources["PaletteCategoryTextBrush"] = this.Resources["DiagramPaletteCategoryTextBrush"];
            } else {
                grpMockupImage.Visibility = Visibility.Visible;
                grpMockupVisualOptions.Visibility = Visibility.Visible;
                imageGallery2.CategorizedItemsSource = mLibaryImageCollection;
                
                btnImages2.Tag = imageSearchBox2;
                imageSearchBox2.Tag = imageGallery2;
                
                this.Resources["GlowColor1"] = this.Resources["MockupGlowColor1"];
                this.Resources["GlowColor2"] = this.Resources["MockupGlowColor2"];
                
                this.Resources["PaletteTextBrush"] = this.Resources["MockupPaletteTextBrush"];
                this.palette.Background = (Brush)this.Resources["MockupPaletteBackground"];
                this.Resources["PaletteCategoryHighlightBrush"] = this.Resources["MockupPaletteCategoryHighlightBrush"];
                this.Resources["PaletteCategoryCheckedBrush"] = this.Resources["MockupPaletteCategoryCheckedBrush"];
                this.Resources["PaletteCategoryUncheckedBrush"] = this.Resources["MockupPaletteCategoryUncheckedBrush"];
                this.Resources["PaletteCategoryTextBrush"] = this.Resources["MockupPaletteCategoryTextBrush"];
            }

            // These controls are registered with mUI as custom command controls; the shown code
            // does nothing else with them.
            mUI.AddCustomCommandControl(udOpacity);
            mUI.AddCustomCommandControl(udValue);
            
            // The diagram's override cursor follows mUI.IsFormatPainting one way: the
            // format-painter cursor while painting, no override otherwise.
            Binding cursorBinding = new Binding("IsFormatPainting") { Source = mUI, Mode = BindingMode.OneWay, Converter = new CursorConverter() };
            diagram.SetBinding(DiagramControl.OverrideCursorProperty, cursorBinding);

            // Replaces the temporary tunneler, so commands handled by this window are now
            // forwarded to mUI.
            mCommandTunneler = new CommandTunneler(this, mUI);
            
            // NotifyOnTargetUpdated makes each change of mUI.SpecialContexts raise TargetUpdated
            // on this window; this_TargetUpdated uses that to restore a saved contextual tab.
            Binding targetBinding = new Binding() { Path = new PropertyPath("SpecialContexts"), Source = mUI, NotifyOnTargetUpdated = true };
            this.SetBinding(DiagramWindow.SpecialContextsProperty, targetBinding);
            
            // Keeps the remembered context object id up to date while a contextual tab stays
            // selected.
            mUI.SpecialContextIdChanged += mUI_SpecialContextIdChanged;
            
            // Implicit ScrollBar style based on the ribbon's scroll bar style, applied to every
            // ScrollBar in the window that has no explicit style.
            this.Resources.Add(typeof(ScrollBar), new Style(typeof(ScrollBar), (Style)this.FindResource(RibbonStyles.ScrollBarKey)));
            
            ribbon.TargetContentContainer = diagram;
            
            // Handles ActivateSpecialContext by selecting the first tab of the matching contextual
            // group, when that group is active.
            this.CommandBindings.Add(new CommandBinding(Commands.UICommands.ActivateSpecialContext, uiCommands_ActivateSpecialContext_Executed));

            // Subscribed after the SpecialContexts binding is in place; it reacts only to that
            // property.
            this.TargetUpdated += this_TargetUpdated;
            
            // Every routed command executed inside the window is reported to CommandUtility,
            // whether or not another handler already marked it handled.
            this.AddHandler(CommandManager.ExecutedEvent, new ExecutedRoutedEventHandler(this_CommandExecuted));
            CommandUtility.CommandExecuted += CommandUtility_CommandExecuted;
            
            // Copies the window's command bindings present at this point onto the ribbon, so
            // commands raised from ribbon controls reach the same handlers. Bindings added later
            // are not copied.
            foreach (CommandBinding cb in this.CommandBindings) {
                ribbon.CommandBindings.Add(cb);
            }
            
            // Must run before the drag controller is created, because drags read prototypes from
            // the palette this fills.
            initializePalette();
            
            // Palette items can be dragged out as copies and reordered, but not deleted by
            // dragging.
            mDragController = new ListDragController(palette, enableDrag: true, enableDrop: false);
            mDragController.QueryBeginDrag += new EventHandler<BeginDragEventArgs>(mDragController_QueryBeginDrag);
        }

        /// <summary>
        /// Delegates to mUI; the window keeps no copy of its own.
        /// </summary>
        public DiagramInfo FinalDiagram {
            get {
                return mUI.FinalDiagram;
            }
        }
        
        public DiagramSpecialContexts SpecialContexts {
            get { return (DiagramSpecialContexts)GetValue(SpecialContextsProperty); }
            set { SetValue(SpecialContextsProperty, value); }
        }

        /// <summary>
        /// CommandUtility is told about each executed command and its parameter;
        /// CommandUtility_CommandExecuted, subscribed in the constructor, clears the remembered
        /// contextual tab.
        /// </summary>
        private void this_CommandExecuted(object sender, ExecutedRoutedEventArgs e) {
            CommandUtility.NotifyCommandExecuted(e.Command, e.Parameter);
        }
        
        /// <summary>
        /// Prefix for every settings key this window uses, so diagram and mockup windows keep
        /// separate layouts, for example "DiagramWindow_QatItems" and "MockupWindow_QatItems".
        /// </summary>
        private string DiagramOrMockup {
            get {
                if (mDiagramType == Ralbevio.LannoRex.Dna.Diagram.DiagramType.Flowchart) {
                    return "Diagram";
                } else {
                    return "Mockup";
                }
            }
        }
        
        /// <summary>
        /// Restores the Quick Access Toolbar and ribbon state before base.OnInitialized runs. A
        /// saved toolbar that fails to parse, with a XamlParseException or FileNotFoundException,
        /// is ignored and the default Save, Undo and Redo items are added instead; any other
        /// exception still propagates.
        /// </summary>
        protected override void OnInitialized(EventArgs e) {
            bool areQatItemsSet = false;
            if (!string.IsNullOrEmpty((string)Settings.Default[DiagramOrMockup + "Window_QatItems"])) {
                try {
                    ribbon.DeserializeQuickAccessToolBarItems((string)Settings.Default[DiagramOrMockup + "Window_QatItems"]);
                    areQatItemsSet = true;
                } catch (System.Windows.Markup.XamlParseException) {
                } catch (System.IO.FileNotFoundException) {
                }
            }
            // Also taken when the setting is null or empty, so a first run gets the same three
            // default items.
            if (!areQatItemsSet) {
                addQatCommonItem("Save");
                addQatCommonItem("Undo");
                addQatCommonItem("Redo");
            }
            
            // The cast assumes the setting holds a bool; the location changes only for a saved
            // true value.
            if ((bool)Settings.Default[DiagramOrMockup + "Window_IsQatBelowRibbon"]) {
                ribbon.QuickAccessToolBarLocation = ActiproSoftware.Windows.Controls.Ribbon.QuickAccessToolBarLocation.BelowRibbon;
            }
            
            ribbon.IsMinimized = (bool)Settings.Default[DiagramOrMockup + "Window_IsRibbonMinimized"];

            base.OnInitialized(e);
        }

        /// <summary>
        /// The sender's Tag holds the gallery to filter; it is set in the constructor for both
        /// modes and in btnImages_CloneCreated for clones.
        /// </summary>
        private void imageSearchBox_TextChanged(object sender, TextChangedEventArgs e) {
            var tb = (ActiproSoftware.Windows.Controls.Ribbon.Controls.TextBox)sender;
            this.updateImageGalleryFilter(tb.Text, (ActiproSoftware.Windows.Controls.Ribbon.Controls.PopupGallery)tb.Tag);
        }
        
        /// <summary>
        /// Galleries whose items source is not a LIbraryImageCollection are left unfiltered.
        /// Because the collection is shared, the filter also applies to the other galleries bound
        /// to it.
        /// </summary>
        private void updateImageGalleryFilter(string filter, ActiproSoftware.Windows.Controls.Ribbon.Controls.PopupGallery gallery) {
            var imageCollection = gallery.CategorizedItemsSource as LIbraryImageCollection;
            if (imageCollection != null) {
                imageCollection.SetFilter(filter);
            }
        }

        /// <summary>
        /// Arrow keys move the selection by one unit in their direction, and Shift plus an arrow
        /// changes its size instead. Keys are handled only when the command can execute, so
        /// otherwise they reach the focused control normally.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e) {
            base.OnPreviewKeyDown(e);

            // Leaves arrow keys alone while a text box has focus, so they move the caret instead
            // of the selected parts.
            if (Keyboard.FocusedElement is TextBox) {
                return;
            }

            // Unit step vector: Left gives (-1, 0), Down gives (0, 1). Any other key leaves it at
            // (0, 0) and nothing is nudged.
            Point move = new Point();
            if (e.Key == Key.Left) {
                move.X = -1;
            } else if (e.Key == Key.Right) {
                move.X = 1;
            } else if (e.Key == Key.Up) {
                move.Y = -1;
            } else if (e.Key == Key.Down) {
                move.Y = 1;
            } else if (e.Key == Key.Escape && mUI.IsFormatPainting) {
                mUI.StopFormatPainter();
            }

            if (move.X != 0 || move.Y != 0) {
                // Either Shift key switches from moving to resizing, with the same step vector
                // passed as the parameter.
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) {
                    if (mCommandTunneler.CanExecuteCommand(DiagramCommands.NudgeSize, move)) {
                        mCommandTunneler.ExecuteCommand(DiagramCommands.NudgeSize, move);
                        e.Handled = true;
                    }
                } else if (mCommandTunneler.CanExecuteCommand(DiagramCommands.Nudge, move)) {
                    mCommandTunneler.ExecuteCommand(DiagramCommands.Nudge, move);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Adds a clone of the common tool bar item with this id to the Quick Access Toolbar.
        /// </summary>
        private void addQatCommonItem(string id) {
            // Every common item with a matching Id is cloned and added, so two items sharing an Id
            // add two buttons and an unknown Id adds none.
            foreach (var item in ribbon.QuickAccessToolBarCommonItems) {
                var controlBase = item as ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase;
                if (controlBase != null && controlBase.Id == id) {
                    ribbon.QuickAccessToolBarItems.Add((UIElement)CloneService.CreateClone(item));
                }
            }
        }
        
        /// <summary>
        /// The placement is restored here because the native window handle exists by this point but
        /// the window has not been shown yet. An unreadable setting makes the window open maximized
        /// using its current placement.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);
            
            // The setting holds a base64 string of a binary-serialized WINDOWPLACEMENT, written by
            // OnClosing. An empty setting skips the placement step entirely.
            string placementSetting = (string)Settings.Default[DiagramOrMockup + "Window_Placement"];
            if (!string.IsNullOrEmpty(placementSetting)) {
                NativeMethods.WINDOWPLACEMENT? placement;
                // A malformed base64 string throws here, before the try block below.
                byte[] serializedPlacement = Convert.FromBase64String(placementSetting);
                using (var stream = new System.IO.MemoryStream(serializedPlacement)) {
                    var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    // The binder only resolves value types found in the assembly that defines
                    // WINDOWPLACEMENT; any other type name makes deserialization fail and fall
                    // through to the catch.
                    formatter.Binder = new WindowPlacementBinder();
                    
                    // this resolver needed because apparently Application quit will not be able to find the MainWindow
                    // class anymore once the main window is closed and it will not be able to deserialize

                    ResolveEventHandler r = (o, args) => {
                        // Only assembly names starting with this prefix are redirected to the
                        // assembly containing MainWindow; every other lookup returns null and is
                        // left to the default resolution.
                        string targetAssembly = "Ralbevio.LannoRex.Dna.UI";
                        if (args.Name.StartsWith(targetAssembly, StringComparison.Ordinal)) {
                            return typeof(MainWindow).Assembly;
                        }
                        return null;
                    };

                    // The resolver is attached only for the duration of the Deserialize call, and
                    // the finally block removes it even when deserialization throws.
                    try {
                        AppDomain.CurrentDomain.AssemblyResolve += r;
                        placement = (NativeMethods.WINDOWPLACEMENT)formatter.Deserialize(stream);
                    } catch (Exception ex) {
                        // Critical runtime exceptions are rethrown; every other failure, including
                        // a type rejected by the binder or a wrong cast, just leaves no saved
                        // placement.
                        if (ex is OutOfMemoryException || ex is StackOverflowException || ex is System.Threading.ThreadAbortException) {
                            throw;
                        }
                        placement = null;
                    } finally {
                        AppDomain.CurrentDomain.AssemblyResolve -= r;
                    }
                }
                
                IntPtr hwnd = new WindowInteropHelper(this).Handle;

                // The placement is copied into a local struct so the fields can be adjusted before
                // it is applied.
                NativeMethods.WINDOWPLACEMENT p = placement ?? default(NativeMethods.WINDOWPLACEMENT);


                // Without a usable saved placement, the window's current placement is read and
                // changed to maximized.
                if (placement == null) {
                    // init, no setting
                    NativeMethods.GetWindowPlacement(new System.Runtime.InteropServices.HandleRef(this, hwnd), out p);
                    p.showCmd = NativeMethods.ShowWindowCommand.SW_SHOWMAXIMIZED;
                }

                // The length field must be set to the struct size for SetWindowPlacement, and
                // flags are cleared so none of the saved flags are reapplied.
                p.length = System.Runtime.InteropServices.Marshal.SizeOf(typeof(NativeMethods.WINDOWPLACEMENT));
                p.flags = 0;
                // Any saved state other than normal or maximized, such as minimized, becomes
                // normal, so the window never opens minimized.
                if (p.showCmd != NativeMethods.ShowWindowCommand.SW_SHOWNORMAL && p.showCmd != NativeMethods.ShowWindowCommand.SW_SHOWMAXIMIZED) {
                    p.showCmd = NativeMethods.ShowWindowCommand.SW_SHOWNORMAL;
                }
                NativeMethods.SetWindowPlacement(new System.Runtime.InteropServices.HandleRef(this, hwnd), ref p);
            }

            // Created only once, even if the source is initialized again; the key prefix keeps the
            // palette width separate for each mode.
            if (mColumnManager == null) {
                mColumnManager = new GridExpanderManager(this.gridMain, this.colPalette, this.colDiagram, DiagramOrMockup + "Window_PaletteWidth");
            }
        }

        /// <summary>
        /// Asks whether to save a modified model, then stores the ribbon, placement and column
        /// settings. Choosing Cancel stops the close before any setting is written.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            if (e == null) {
                throw new ArgumentNullException("e");
            }

            // The prompt appears only when mUI still holds a diagram and the model reports
            // changes; answering No closes without saving.
            if (mUI.Diagram != null && diagram.Model.IsModified) {
                MessageBoxResult result = mUI.MessageBox(Properties.Resources.DiagramWindow_SaveBeforeClosingPrompt, Properties.Resources.DialogTitle, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.Cancel) {
                    e.Cancel = true;
                    return;
                } else if (result == MessageBoxResult.Yes) {
                    mUI.Save();
                }
            }
            
            // Settings are written on every close that is not cancelled, with the mode prefix
            // keeping the diagram and mockup layouts apart.
            Settings.Default[DiagramOrMockup + "Window_QatItems"] = ribbon.SerializeQuickAccessToolBarItems();
            Settings.Default[DiagramOrMockup + "Window_IsQatBelowRibbon"] = ribbon.QuickAccessToolBarLocation == ActiproSoftware.Windows.Controls.Ribbon.QuickAccessToolBarLocation.BelowRibbon;
            Settings.Default[DiagramOrMockup + "Window_IsRibbonMinimized"] = ribbon.IsMinimized;

            // The current placement, including normal bounds while maximized, is serialized with
            // the same formatter type that OnSourceInitialized reads back.
            NativeMethods.WINDOWPLACEMENT wp = new NativeMethods.WINDOWPLACEMENT();
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            
            NativeMethods.GetWindowPlacement(new System.Runtime.InteropServices.HandleRef(this, hwnd), out wp);
            
            using (var stream = new System.IO.MemoryStream()) {
                var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                formatter.Serialize(stream, wp);
                Settings.Default[DiagramOrMockup + "Window_Placement"] = Convert.ToBase64String(stream.ToArray());
            }

            // A failure to persist settings does not stop the window from closing.
            try {
                Settings.Default.Save();
            } catch (Exception) {
                // hmm, save failed...
            }

            // mColumnManager stays null if OnSourceInitialized never ran, so the palette width is
            // saved only when the manager exists.
            if (mColumnManager != null) {
                mColumnManager.SaveSettings();
            }
            
            base.OnClosing(e);
        }

        /// <summary>
        /// CommandUtility.CommandExecuted is a static event, so it is unsubscribed here; otherwise
        /// the closed window would stay referenced and keep receiving notifications.
        /// </summary>
        protected override void OnClosed(EventArgs e) {
            CommandUtility.CommandExecuted -= CommandUtility_CommandExecuted;
            
            // The palette's source is detached before its contents are cleared, so the list does
            // not react to each removal.
            PaletteItemCollection paletteContents = palette.ItemsSource as PaletteItemCollection;
            palette.ItemsSource = null;
            if (paletteContents != null) {
                paletteContents.ClearContents();
            }
            
            // Releases the palette prototype diagram and the shape gallery's sources when the
            // window goes away.
            paletteDiagram.DiagramInfo = null;

            shapeGallery.CategorizedItemsSource = null;
            shapeGallery.ItemsSource = null;
            
            base.OnClosed(e);
        }

        /// <summary>
        /// Both command handlers forward to the tunneler, which after construction passes the
        /// request on to mUI.
        /// </summary>
        private void command_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            mCommandTunneler.ProcessCanExecute(e);
        }

        private void command_Execute(object sender, ExecutedRoutedEventArgs e) {
            mCommandTunneler.ProcessExecute(e);
        }
        
        /// <summary>
        /// paletteDiagram only serves as the source for drag copies in
        /// mDragController_QueryBeginDrag, so it is hidden once the window is loaded.
        /// </summary>
        private void this_Loaded(object sender, RoutedEventArgs e) {
            // Hide default palette
            this.paletteDiagram.Visibility = Visibility.Collapsed;
            
            // Unhooks the previous panel first, so a repeated Loaded event never subscribes twice
            // or leaves a replaced panel attached.
            if (mHookedPanel != null) {
                mHookedPanel.ScaleChanged -= mHookedPanel_ScaleChanged;
            }
            
            // Only a CustomPanel raises ScaleChanged; any other panel type leaves the slider
            // unsynchronised.
            mHookedPanel = diagram.Panel as CustomPanel;
            if (mHookedPanel != null) {
                mHookedPanel.ScaleChanged += mHookedPanel_ScaleChanged;
            }
        }
        
        /// <summary>
        /// The slider works in percent and the panel in a factor: a slider value of 150 sets a
        /// scale of 1.5.
        /// </summary>
        private void scaleSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            if (diagram.Panel != null) {
                diagram.Panel.Scale = scaleSlider.Value / 100;
            }
        }
        
        private void mHookedPanel_ScaleChanged(object sender, EventArgs e) {
            // If a control on the ribbon has the focus, and the scroll wheel is used, it will change both the map scale AND the
            // slider value (which is databound to the map scale). We want the behavior where only the map scale changes, so we
            // have this flag set to avoid the scroll wheel scale change from resetting the slider value.
            if (!mIsScaling) {
                try {
                    mIsScaling = true;

                    // when panel scale changes, the scale should not be larger than the scaleSlider's maximum
                    // and smaller than the minimum. bind this slider to panel's scale option to have a better view.
                    if (diagram.Panel != null) {
                        // Example: a panel scale of 0.25 gives 25; if the slider minimum is 50,
                        // the scale is reset to 0.5, otherwise the slider just shows 25. Setting
                        // the slider value triggers scaleSlider_ValueChanged, and the panel change
                        // that follows is ignored because mIsScaling is still true.
                        double scaleSliderValue = diagram.Panel.Scale * 100;
                        if (scaleSliderValue < scaleSlider.Minimum) {
                            diagram.Panel.Scale = scaleSlider.Minimum / 100;
                        } else if (scaleSliderValue > scaleSlider.Maximum) {
                            diagram.Panel.Scale = scaleSlider.Maximum / 100;
                        } else {
                            scaleSlider.Value = scaleSliderValue;
                        }
                    }
                } finally {
                    mIsScaling = false;
                }
            }
        }

        /// <summary>
        /// Ignored while the diagram is still building a selection, so command states are refreshed
        /// and format painting is applied once per finished selection change.
        /// </summary>
        private void diagram_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (!diagram.IsBuildingSelection) {
                CommandManager.InvalidateRequerySuggested();
                
                // While the format painter is on, each selection that contains at least one part
                // receives the painted format.
                if (mUI.IsFormatPainting && diagram.SelectedParts.Count > 0) {
                    mUI.ApplyFormatPainting();
                }
            }
        }

        /// <summary>
        /// Exposes the shared static shape list; the diagram-mode palette uses every entry and the
        /// mockup palette a subset.
        /// </summary>
        public static System.Collections.ObjectModel.ReadOnlyCollection<ShapePaletteItemInfo> PaletteShapes {
            get {
                return mPaletteShapeList;
            }
        }

        /// <summary>
        /// Wraps the name in parentheses because DiagramTextHelper.GetPrefixImage reads an image
        /// name written that way; the palette texts below use the same "(name)" prefix on their
        /// lines.
        /// </summary>
        private static System.Windows.Media.ImageSource getImageByName(string name) {
            var result = "(" + name + ")";
            return DiagramTextHelper.GetPrefixImage(ref result);
        }

        /// <summary>
        /// Turns IsFormatPainting into a cursor: true gives the format-painter cursor, false gives
        /// null for no override, and any non-bool value leaves the target unchanged.
        /// </summary>
        private class CursorConverter : IValueConverter {
            /// <summary>
            /// Static cache: the cursor is built from the resource bytes on first use and then
            /// shared by every window and binding.
            /// </summary>
            private static Cursor mFormatPainterCursor;

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
                if (value is bool) {
                    var currentlyFormatPainting = (bool)value;
                    if (currentlyFormatPainting) {
                        // The stream is only needed while the Cursor is constructed, so it is
                        // disposed straight after.
                        if (mFormatPainterCursor == null) {
                            using (var ms = new System.IO.MemoryStream(Properties.Resources.ShapeFormatPainterCursor)) {
                                mFormatPainterCursor = new Cursor(ms);
                            }
                        }
                        return mFormatPainterCursor;
                    }
                    return null;
                }
                return Binding.DoNothing;
            }

            /// <summary>
            /// The binding is one way, so converting back never changes the source.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
                return Binding.DoNothing;
            }
        }

        /// <summary>
        /// Restricts which types BinaryFormatter may create when reading the saved window
        /// placement.
        /// </summary>
        private sealed class WindowPlacementBinder : System.Runtime.Serialization.SerializationBinder {
            public override Type BindToType(string assemblyName, string typeName) {
                // The type is looked up only in the assembly containing WINDOWPLACEMENT, ignoring
                // the assembly name in the stream; a missing name or a reference type is rejected
                // with a SerializationException.
                Type type = typeName == null ? null : typeof(NativeMethods.WINDOWPLACEMENT).Assembly.GetType(typeName, false);
                if (type == null || !type.IsValueType) {
                    throw new System.Runtime.Serialization.SerializationException("Unexpected type in window placement data.");
                }
                return type;
            }
        }

        /// <summary>
        /// Builds a separate DiagramInfo that owns every palette prototype, then uses it as the
        /// prototype group, the hidden palette diagram and the template for lines drawn by linking.
        /// Nodes and lines are sorted into Items and Lines, and each gets the main diagram's
        /// automatic style values copied.
        /// </summary>
        private void initializePalette() {
            var paletteInfo = new DiagramInfo();
            diagram.CommandHandler.PrototypeGroup = new Ralbevio.LannoRex.Dna.Diagram.DiagramGroup(paletteInfo);

            // SetContents enumerates the lazy getPaletteItems iterator, so every prototype is
            // created here at once.
            var paletteContents = new PaletteItemCollection();
            paletteContents.SetContents(getPaletteItems(paletteInfo));

            // Only the last annotation found is kept, and its style values are copied after all
            // other items instead of at its place in the loop.
            DiagramAutoAnnotation annotation = null;
            foreach (object entry in paletteContents) {
                var paletteItem = entry as PaletteItem;
                if (paletteItem != null) {
                    var item = paletteItem.Item as DiagramItem;
                    if (item != null) {
                        var autoAnnotation = item as DiagramAutoAnnotation;
                        if (autoAnnotation != null) {
                            annotation = autoAnnotation;
                        } else {
                            diagram.CopyAutoStyleValues(item);
                        }
                        // Annotations are still added to Items at their own position; only their
                        // styling is put off.
                        paletteInfo.Items.Add(item);
                    } else {
                        // Entries that are neither DiagramItem nor DiagramLine, such as category
                        // headers, are shown in the palette but not added to paletteInfo.
                        var line = paletteItem.Item as Ralbevio.LannoRex.Dna.Diagram.DiagramLine;
                        if (line != null) {
                            diagram.CopyAutoStyleValues(line);
                            paletteInfo.Lines.Add(line);
                        }
                    }
                }
            }

            if (annotation != null) {
                diagram.CopyAutoStyleValues((DiagramItem)annotation);
            }

            // The palette list, the hidden palette diagram and the linking prototype all share the
            // same paletteInfo objects.
            palette.ItemsSource = paletteContents;
            paletteDiagram.DiagramInfo = paletteInfo;
            diagram.PrototypeLinkingLine = new Ralbevio.LannoRex.Dna.Diagram.DiagramLine(paletteInfo);
        }

        /// <summary>
        /// Lazy sequence of palette entries: category headers and items that wrap a prototype owned
        /// by paletteInfo. The two modes fill different categories, and both end with the same
        /// Lines category of four arrowed lines.
        /// </summary>
        private IEnumerable<object> getPaletteItems(DiagramInfo paletteInfo) {
            // One image prototype is looked up once and used by the Image item in either mode.
            System.Windows.Media.ImageSource image = getImageByName("Image");
            
            // Diagram mode follows PaletteShapes in order and emits a header whenever the category
            // changes.
            if (mDiagramType == DiagramType.Flowchart) {
                String lastCategory = null;
                foreach (var item in PaletteShapes) {
                    var category = ActiproSoftware.Windows.Controls.Ribbon.Controls.PopupGallery.GetCategory(item);

                    if (category != lastCategory) {
                        // When the loop leaves the basic shapes category, the Image and Annotation
                        // items are inserted before the next header, so they appear at the end of
                        // basic shapes. If basic shapes were the last category they would not be
                        // added.
                        if (lastCategory == Properties.Resources.DiagramPalette_Category_BasicShapes) {
                            yield return new PaletteItem(new DiagramImage(paletteInfo) {
                                Image = image,
                                Width = PaletteItemWidth,
                                Height = PaletteItemHeight
                            }, Properties.Resources.DiagramPalette_Item_Image);

                            yield return new PaletteItem(new DiagramAutoAnnotation(paletteInfo) {
                                Width = 30,
                                Height = 30,
                                FontSize = 12,
                                FontStyles = Ralbevio.LannoRex.Dna.Diagram.FontStyles.Italic
                            }, Properties.Resources.DiagramPalette_Item_Annotation, PaletteItemWidth * 0.3, PaletteItemHeight * 0.3);
                        }
                        // lastCategory starts as null, so the very first entry always emits a
                        // header.
                        yield return new PaletteCategoryHeader(category);
                        lastCategory = category;
                    }

                    // Size comes from the base cell times the entry's multipliers: the connector
                    // at 0.6 by 0.6 becomes 60 x 60.
                    var shape = new Ralbevio.LannoRex.Dna.Diagram.DiagramShape(paletteInfo) {
                        Shape = item.Shape,
                        Width = PaletteItemWidth * item.WidthMultiplier,
                        Height = PaletteItemHeight * item.HeightMultiplier
                    };

                    // The actor shape puts its text at the bottom centre.
                    if (shape.Shape == Ralbevio.LannoRex.Dna.Diagram.Shape.Actor) {
                        shape.ContentAlignment = System.Drawing.ContentAlignment.BottomCenter;
                    }
                    // The two trailing arguments repeat the prototype's own width and height.
                    yield return new PaletteItem(shape, item.Name, PaletteItemWidth * item.WidthMultiplier, PaletteItemHeight * item.HeightMultiplier);
                }
            } else {
                // Mockup mode has fixed categories in this order: UI containers, controls, charts
                // and shapes.
                yield return new PaletteCategoryHeader(Properties.Resources.DiagramPalette_Category_UIContainers);

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramUIWindow(paletteInfo) {
                    Text = "Window",
                    Width = PaletteItemWidth,
                    Height = PaletteItemHeight,
                    ContentAlignment = System.Drawing.ContentAlignment.TopLeft
                }, "Window");

                // Multi-line texts list one entry per line, here one per tab, and a leading
                // "(name)" attaches an image to that entry as in getImageByName.
                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramTabControl(paletteInfo) {
                    Text = "Tab 1\r\n(Settings)Tab 2",
                    Width = PaletteItemWidth * 2,
                    Height = PaletteItemHeight,
                    ContentAlignment = System.Drawing.ContentAlignment.TopLeft
                }, "Tab Control");

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramGroupBox(paletteInfo) {
                    Text = "Group Box",
                    Width = PaletteItemWidth,
                    Height = PaletteItemHeight,
                    ContentAlignment = System.Drawing.ContentAlignment.TopLeft
                }, "Group Box");

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramPanel(paletteInfo) {
                    Width = PaletteItemWidth,
                    Height = PaletteItemHeight
                }, "Panel");

                // Three categories with the one at index 1 selected; the prototype is twice the
                // base height.
                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramAccordion(paletteInfo) {
                    Text = "(Settings)Category 1\r\n(Settings)Category 2\r\n(Settings)Category 3",
                    SelectedTabIndex = 1,
                    Width = PaletteItemWidth,
                    Height = PaletteItemHeight * 2,
                    ContentAlignment = System.Drawing.ContentAlignment.TopLeft
                }, "Accordion");

                // Fixed height of 112 and triple base width; the texts of the two tabs are
                // separated by a line break.
                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramRibbon(paletteInfo) {
                    Text = "Home\r\nTools",
                    Image = getImageByName("White Software CD"),
                    SelectedTabIndex = 0,
                    Width = PaletteItemWidth * 3,
                    Height = 112,
                    ContentAlignment = System.Drawing.ContentAlignment.TopLeft
                }, "Ribbon");

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramRibbonGroup(paletteInfo) {
                    Text = "Group",
                    Width = PaletteItemWidth,
                    Height = 87
                }, "Ribbon Group");

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramBrowser(paletteInfo) {
                    Text = "Browser\r\nhttp://www.example.com",
                    Width = PaletteItemWidth * 3,
                    Height = PaletteItemHeight,
                    ContentAlignment = System.Drawing.ContentAlignment.TopLeft
                }, "Browser");
                
                yield return new PaletteCategoryHeader(Properties.Resources.DiagramPalette_Category_Controls);

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramButton(paletteInfo) {
                    Text = Properties.Resources.DiagramPalette_Item_Button,
                    Width = PaletteItemWidth,
                    Height = 24
                }, Properties.Resources.DiagramPalette_Item_Button, null, 40);

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramSmallRibbonButton(paletteInfo) {
                    Text = "Button",
                    Width = PaletteItemWidth * 0.6,
                    Height = 20,
                    AutoSize = true,
                    Image = getImageByName("Settings")
                }, "Small Ribbon Button");

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramLargeRibbonButton(paletteInfo) {
                    Text = "Button",
                    Width = 54,
                    Height = 64,
                    Image = getImageByName("Settings")
                }, "Large Ribbon Button");

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramRadioButton(paletteInfo) {
                    Text = "Radio Button",
                    Width = PaletteItemWidth,
                    Height = 20
                }, "Radio Button", null, 60);

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramCheckBox(paletteInfo) {
                    Text = "Check Box",
                    Width = PaletteItemWidth,
                    Height = 20
                }, "Check Box", null, PaletteItemHeight * 0.6);

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramLabel(paletteInfo) {
                    Text = "Label",
                    Width = PaletteItemWidth,
                    Height = 16,
                }, "Label", null, 50);

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramHyperlink(paletteInfo) {
                    Text = "http://www.example.com",
                    Width = PaletteItemWidth * 2,
                    Height = 16
                }, "Hyperlink", null, 50);

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramTextBox(paletteInfo) {
                    Text = "Text Box",
                    Width = PaletteItemWidth,
                    Height = PaletteItemHeight * 0.3
                }, "Text Box", null, PaletteItemHeight * 0.3);

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramTextArea(paletteInfo) {
                    Text = "Text Area",
                    Width = PaletteItemWidth,
                    Height = PaletteItemHeight
                }, "Text Area");

                // Each line becomes a list entry, with its own prefix image.
                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramListBox(paletteInfo) {
                    Text = "(Box)Item 1\r\n(Box)Item 2\r\n(Open Box)Item 3",
                    Width = PaletteItemWidth,
                    Height = PaletteItemHeight
                }, "List Box");

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramTreeView(paletteInfo) {
                    Text = "(Folder)Root I\r\n>(XML File)Item A\r\n>(Folder)Item B\r\n>>(JS File)Subitem 1\r\n+(Folder)Root II",
                    Width = PaletteItemWidth * 1.5,
                    Height = PaletteItemHeight
                }, "Tree View");

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramDataGrid(paletteInfo) {
                    Text = "Active;Name;Status;Code\r\n(+);Support;Alpha(V);4949-9292\r\n(-);Service;(Error)Error(V);6789-1234",
                    Width = PaletteItemWidth * 3,
                    Height = PaletteItemHeight * 2
                }, "Data Grid");

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramComboBox(paletteInfo) {
                    Text = "(Green Info)Item 1\r\n(Green Info)Item 1\r\n(Black Info)Item 2",
                    Width = PaletteItemWidth,
                    Height = PaletteItemHeight * 0.2
                }, "Combo Box", null, PaletteItemHeight * 0.3);

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramProgressBar(paletteInfo) {
                    Width = PaletteItemWidth,
                    Height = PaletteItemHeight * 0.16,
                    Value = 0.4
                }, "Progress Bar", null, PaletteItemHeight * 0.3);

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramSlider(paletteInfo) {
                    Width = PaletteItemWidth,
                    Height = PaletteItemHeight * 0.2,
                }, "Slider", null, PaletteItemHeight * 0.3);

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramBreadcrumb(paletteInfo) {
                    Text = "(Computer)Root\r\nItem\r\nSubitem",
                    Width = PaletteItemWidth * 2,
                    Height = 18,
                }, "Breadcrumb");

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramMenuBar(paletteInfo) {
                    Text = "File\r\nEdit\r\nView\r\nTools\r\n(Info)Help",
                    Width = PaletteItemWidth * 3,
                    Height = PaletteItemHeight * 0.2,
                }, "Menu Bar", null, PaletteItemHeight * 0.3);

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramMenu(paletteInfo) {
                    Text = "(Document)New\r\n(Folder)Open...\r\n-\r\n(Floppy)Save\r\nSave As...\r\n-\r\nExit",
                    Width = PaletteItemWidth,
                    Height = PaletteItemHeight
                }, "Menu");

                // Scroll bars, splitters and separators are thin strips, 0.2 of the base or 10
                // units across, and full base length the other way.
                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramVerticalScrollBar(paletteInfo) {
                    Width = PaletteItemWidth * 0.2,
                    Height = PaletteItemHeight
                }, "Vertical Scrollbar", PaletteItemWidth * 0.2);

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramHorizontalScrollBar(paletteInfo) {
                    Width = PaletteItemWidth,
                    Height = PaletteItemHeight * 0.2
                }, "Horizontal Scrollbar", null, PaletteItemHeight * 0.2);

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramVerticalSplitter(paletteInfo) {
                    Width = 10,
                    Height = PaletteItemHeight
                }, "Vertical Splitter", PaletteItemWidth * 0.2);

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramHorizontalSplitter(paletteInfo) {
                    Width = PaletteItemWidth,
                    Height = 10
                }, "Horizontal Splitter", null, PaletteItemHeight * 0.2);

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramVerticalSeparator(paletteInfo) {
                    Width = 10,
                    Height = PaletteItemHeight
                }, "Vertical Separator", PaletteItemWidth * 0.2);

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramHorizontalSeparator(paletteInfo) {
                    Width = PaletteItemWidth,
                    Height = 10
                }, "Horizontal Separator", null, PaletteItemHeight * 0.2);

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramCalendar(paletteInfo) {
                    Width = PaletteItemWidth,
                    Height = PaletteItemHeight
                }, "Calendar");

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramFormatBar(paletteInfo) {
                    Width = PaletteItemWidth * 3,
                    Height = PaletteItemHeight * 0.25
                }, "Format Toolbar", null, 70);

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramTagCloud(paletteInfo) {
                    Text = "Lorem\r\nIpsum\r\nDolor",
                    Width = PaletteItemWidth * 2.5,
                    Height = PaletteItemHeight * 1.8,
                    FontSize = 14
                }, "Tag Cloud");
                
                yield return new PaletteCategoryHeader(Properties.Resources.DiagramPalette_Category_Charts);

                // The four chart items are images with a solid border on white, and differ only in
                // image and name.
                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramImage(paletteInfo) {
                    Image = getImageByName("Column Chart"),
                    Width = PaletteItemWidth,
                    Height = PaletteItemHeight,
                    BorderStyle = LineStyle.Solid,
                    BackgroundColor = System.Windows.Media.Colors.White
                }, "Column Chart");

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramImage(paletteInfo) {
                    Image = getImageByName("Bar Chart"),
                    Width = PaletteItemWidth,
                    Height = PaletteItemHeight,
                    BorderStyle = LineStyle.Solid,
                    BackgroundColor = System.Windows.Media.Colors.White
                }, "Bar Chart");

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramImage(paletteInfo) {
                    Image = getImageByName("Line Chart"),
                    Width = PaletteItemWidth,
                    Height = PaletteItemHeight,
                    BorderStyle = LineStyle.Solid,
                    BackgroundColor = System.Windows.Media.Colors.White
                }, "Line Chart");

                yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramImage(paletteInfo) {
                    Image = getImageByName("Pie Chart"),
                    Width = PaletteItemWidth,
                    Height = PaletteItemHeight,
                    BorderStyle = LineStyle.Solid,
                    BackgroundColor = System.Windows.Media.Colors.White
                }, "Pie Chart");

                // The shapes category gathers an annotation, the image and seven basic shapes
                // taken from PaletteShapes.
                yield return new PaletteCategoryHeader(Properties.Resources.DiagramPalette_Category_Shapes);

                // Fixed 30 x 30 annotation in 12-point italic, with palette dimensions of 0.3 of
                // the base cell.
                yield return new PaletteItem(new DiagramAutoAnnotation(paletteInfo) {
                    Width = 30,
                    Height = 30,
                    FontSize = 12,
                    FontStyles = Ralbevio.LannoRex.Dna.Diagram.FontStyles.Italic
                }, "Annotation", PaletteItemWidth * 0.3, PaletteItemHeight * 0.3);
                
                yield return new PaletteItem(new DiagramImage(paletteInfo) {
                    Image = image,
                    Width = PaletteItemWidth,
                    Height = PaletteItemHeight
                }, Properties.Resources.DiagramPalette_Item_Image);
                
                // Only these seven shapes of the shared list appear in mockup mode, in the order
                // they have in PaletteShapes, not in the order of this set.
                var includedShapes = new HashSet<Ralbevio.LannoRex.Dna.Diagram.Shape>(new[] { Ralbevio.LannoRex.Dna.Diagram.Shape.Rectangle, Ralbevio.LannoRex.Dna.Diagram.Shape.RoundedRectangle, Ralbevio.LannoRex.Dna.Diagram.Shape.Ellipse, Ralbevio.LannoRex.Dna.Diagram.Shape.SquareRectangle, Ralbevio.LannoRex.Dna.Diagram.Shape.Circle, Ralbevio.LannoRex.Dna.Diagram.Shape.Note, Ralbevio.LannoRex.Dna.Diagram.Shape.Actor });
                foreach (var item in PaletteShapes) {
                    if (includedShapes.Contains(item.Shape)) {
                        var shape = new Ralbevio.LannoRex.Dna.Diagram.DiagramShape(paletteInfo) {
                            Shape = item.Shape,
                            Width = PaletteItemWidth * item.WidthMultiplier,
                            Height = PaletteItemHeight * item.HeightMultiplier
                        };
                        if (shape.Shape == Ralbevio.LannoRex.Dna.Diagram.Shape.Actor) {
                            shape.ContentAlignment = System.Drawing.ContentAlignment.BottomCenter;
                        }

                        yield return new PaletteItem(shape, item.Name, PaletteItemWidth * item.WidthMultiplier, PaletteItemHeight * item.HeightMultiplier);
                    }
                }
            }

            // Reached by both modes, so the lines category is always the last one.
            yield return new PaletteCategoryHeader(Properties.Resources.DiagramPalette_Category_Lines);

            // Lines are defined by points inside a 100 x 100 box and rescaled when added; this one
            // runs straight from (0,0) to (100,100).
            yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramLine(paletteInfo) {
                LineType = LineType.Direct,
                Points = new PointList(new Point[] { new Point(0, 0), new Point(PaletteItemWidth, PaletteItemHeight) }),
                ToArrowhead = Ralbevio.LannoRex.Dna.Diagram.Arrowhead.StickArrow
            }, Properties.Resources.DiagramPalette_Item_DirectLine);

            // Four control points give the bezier curve its bend inside the same box.
            yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramLine(paletteInfo) {
                LineType = LineType.Curved,
                Points = new PointList(new Point[] { new Point(0, 0), new Point(PaletteItemWidth * 0.5, PaletteItemHeight * 0.15), new Point(PaletteItemWidth * 0.85, PaletteItemHeight * 0.5), new Point(PaletteItemWidth, PaletteItemHeight) }),
                ToArrowhead = Ralbevio.LannoRex.Dna.Diagram.Arrowhead.StickArrow
            }, Properties.Resources.DiagramPalette_Item_CurvedLine);

            // The right-angle line runs down to half height, across, then down to the far corner.
            yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramLine(paletteInfo) {
                LineType = LineType.RightAngle,
                Points = new PointList(new Point[] { new Point(0, 0), new Point(0, PaletteItemHeight * 0.5), new Point(PaletteItemWidth, PaletteItemHeight * 0.5), new Point(PaletteItemWidth, PaletteItemHeight) }),
                ToArrowhead = Ralbevio.LannoRex.Dna.Diagram.Arrowhead.StickArrow
            }, Properties.Resources.DiagramPalette_Item_RoutedLine);

            // Uses the same points as the curved line but with rounded right-angle routing.
            yield return new PaletteItem(new Ralbevio.LannoRex.Dna.Diagram.DiagramLine(paletteInfo) {
                LineType = LineType.RightAngleRounded,
                Points = new PointList(new Point[] { new Point(0, 0), new Point(PaletteItemWidth * 0.5, PaletteItemHeight * 0.15), new Point(PaletteItemWidth * 0.85, PaletteItemHeight * 0.5), new Point(PaletteItemWidth, PaletteItemHeight) }),
                ToArrowhead = Ralbevio.LannoRex.Dna.Diagram.Arrowhead.StickArrow
            }, Properties.Resources.DiagramPalette_Item_RoutedRoundedLine);
        }
        
        #region Data
        
        /// <summary>
        /// Manages the width split between the palette and diagram columns; it is created in
        /// OnSourceInitialized and saves in OnClosing.
        /// </summary>
        private GridExpanderManager mColumnManager;
        
        /// <summary>
        /// Clearing the text raises TextChanged, which passes the cleared text to the palette
        /// filter.
        /// </summary>
        private void btnClearPaletteSearch_Click(object sender, ActiproSoftware.Windows.Controls.Ribbon.Controls.ExecuteRoutedEventArgs e) {
            this.txtSearchPalette.Clear();
        }

        /// <summary>
        /// The filter is applied only when the palette shows the PaletteItemCollection set by
        /// initializePalette.
        /// </summary>
        private void txtSearchPalette_TextChanged(object sender, TextChangedEventArgs e) {
            PaletteItemCollection paletteContents = palette.ItemsSource as PaletteItemCollection;
            if (paletteContents != null) {
                paletteContents.SetFilter(this.txtSearchPalette.Text);
            }
        }

        /// <summary>
        /// Enter adds the selected palette item just as a click does; with no PaletteItem selected
        /// nothing happens.
        /// </summary>
        private void palette_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return) {
                addSelectedPaletteItem(palette.SelectedItem as PaletteItem);
            }
        }
        
        private void palette_ItemClick(object sender, PaletteItemClickEventArgs e) {
            addSelectedPaletteItem(e.Item);
        }

        /// <summary>
        /// Adds a copy of a palette prototype at the position mUI suggests, scaled to fit that
        /// area, and selects it. Nodes and lines are handled separately; a null item or any other
        /// item type does nothing.
        /// </summary>
        private void addSelectedPaletteItem(PaletteItem paletteItem) {
            if (paletteItem != null) {
                // mUI returns the target rectangle and, through the out parameter, a group to nest
                // the new item in, or null.
                Rect rect = mUI.GetNewItemPosition(paletteItem.Item, out DiagramItem parentGroup);
                DiagramItem item = paletteItem.Item as DiagramItem;
                if (item != null) {
                    // The prototype itself stays in the palette; only the clone is moved into the
                    // edited diagram.
                    item = item.Clone();
                    item.AssignDiagram(diagram.DiagramInfo);
                    item.Location = rect.TopLeft;
                    
                    // Uniform scale keeps the aspect ratio: a 100 x 50 prototype in an 80 x 80
                    // area gets min(0.8, 1.6) = 0.8 and becomes 80 x 40. Math.Max with 1 prevents
                    // dividing by a zero size.
                    var factor = Math.Min(rect.Width / Math.Max(item.Width, 1), rect.Height / Math.Max(item.Height, 1));
                    item.Width *= factor;
                    item.Height *= factor;
                    
                    // Snapping after scaling can make the item slightly larger than the target
                    // area.
                    item.Width = snapSize(diagram.DiagramInfo, item.Width);
                    item.Height = snapSize(diagram.DiagramInfo, item.Height);

                    // Adding the node, applying the automatic style and linking it to the parent
                    // group happen in one transaction, so a single undo removes them all.
                    using (ModelTransaction transaction = diagram.CreateTransaction(Properties.Resources.Diagram_Edit_AddItem)) {
                        diagram.Model.AddNode(item);
                        diagram.ApplyAutoStyle(item);

                        // Parent and child are linked in both directions: the item stores the
                        // group id and the group lists the item id.
                        if (parentGroup != null) {
                            item.ParentGroupId = parentGroup.Id;
                            parentGroup.SubitemIds.Add(item.Id);
                        }
                        
                        transaction.Commit();
                    }
                    // The node part is looked up only after the commit; the new part is selected
                    // and the diagram focused, so arrow-key nudging acts on it at once.
                    var node = diagram.PartManager.AddNodeForData(item, diagram.Model);
                    if (node != null) {
                        diagram.SelectedPart = node;
                        diagram.Focus();
                    }
                } else {
                    // Lines are placed by rescaling their points instead of setting a location and
                    // size.
                    Ralbevio.LannoRex.Dna.Diagram.DiagramLine line = paletteItem.Item as Ralbevio.LannoRex.Dna.Diagram.DiagramLine;
                    if (line != null) {
                        line = line.Clone();
                        line.AssignDiagram(diagram.DiagramInfo);

                        // Builds the bounding box of the points. Starting at the largest double
                        // means the first point sets X and Y; for the direct line (0,0),(100,100)
                        // the result is 0,0 with size 100 x 100.
                        Rect lineRect = new Rect(double.MaxValue, double.MaxValue, 0, 0);
                        foreach (Point p in line.Points) {
                            if (p.X < lineRect.X) {
                                lineRect.X = p.X;
                            }
                            // Right is X plus Width, so width grows only when a point lies beyond
                            // the current right edge.
                            if (p.X > lineRect.Right) {
                                lineRect.Width = p.X - lineRect.X;
                            }
                            if (p.Y < lineRect.Y) {
                                lineRect.Y = p.Y;
                            }
                            if (p.Y > lineRect.Bottom) {
                                lineRect.Height = p.Y - lineRect.Y;
                            }
                        }

                        // Same fit-inside rule as for nodes: a 100 x 100 line in a 60 x 40 area
                        // gets factor 0.4.
                        var factor = Math.Min(rect.Width / Math.Max(lineRect.Width, 1), rect.Height / Math.Max(lineRect.Height, 1));
                        Point[] points = new Point[line.Points.Count];
                        for (int i = 0; i < points.Length; i++) {
                            Point p = line.Points[i];
                            // Each point is moved relative to the box corner and scaled: with
                            // factor 0.4, the point (100,100) lands at rect.X + 40, rect.Y + 40.
                            points[i] = new Point(rect.X + ((p.X - lineRect.X) * factor), rect.Y + ((p.Y - lineRect.Y) * factor));
                        }
                        line.Points = new PointList(points);

                        // The model is cast to the graph-links model with long node keys to add
                        // the link; a model of any other type would throw here.
                        using (ModelTransaction transaction = diagram.CreateTransaction(Properties.Resources.Diagram_Edit_AddLine)) {
                            ((Northwoods.GoXam.Model.GraphLinksModel<DiagramItem, long, string, Ralbevio.LannoRex.Dna.Diagram.DiagramLine>)diagram.Model).AddLink(line);
                            diagram.ApplyAutoStyle(line);
                            transaction.Commit();
                        }
                        // The route is invalidated so the new link is laid out from its rescaled
                        // points before it is selected.
                        var link = diagram.PartManager.AddLinkForData(line, diagram.Model);
                        if (link != null) {
                            link.Route.InvalidateRoute();
                            diagram.SelectedPart = link;
                            diagram.Focus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If the snap mode of "<paramref name="info"/>" is enabled, "<paramref name="size"/>" is increased up to the next
        /// grid size. This is then returned or "<paramref name="size"/>" is returned if snap mode is not enabled.
        /// </summary>
        private double snapSize(DiagramInfo info, double size) {
            if (info.SnapMode == DiagramSnapMode.SnapToGrid) {
                // Example: a size of 95 with a grid size of 10 gives 95 + (10 - 5) = 100.
                size += (info.GridSize - (size % info.GridSize)) % info.GridSize;
            }
            return size;
        }

        /// <summary>
        /// Starts a drag from the palette by copying the pressed item through the hidden palette
        /// diagram. The copies are put on the drag data in the main model's format, so dropping on
        /// the diagram adds them as new parts.
        /// </summary>
        private void mDragController_QueryBeginDrag(object sender, BeginDragEventArgs e) {
            // Nothing is put on the drag data when no item was under the mouse.
            var paletteItem = palette.MouseDownSelectedItem;
            if (paletteItem != null) {
                Northwoods.GoXam.Part part;
                // Nodes and links need different part-manager calls to get a part for the
                // prototype.
                if (paletteItem.Item is DiagramItem) {
                    part = paletteDiagram.PartManager.AddNodeForData(paletteItem.Item, paletteDiagram.Model);
                } else {
                    part = paletteDiagram.PartManager.AddLinkForData(paletteItem.Item, paletteDiagram.Model);
                }
                var partsCollection = new Northwoods.GoXam.Part[] { part };
                // CopyParts produces independent data copies, so the prototypes in the palette are
                // not changed by the drop.
                var copyResult = paletteDiagram.PartManager.CopyParts(partsCollection, null);
                var copies = copyResult.Copies;
                // Only copied nodes are snapped to the target diagram's grid; copied lines keep
                // their points.
                if (copies.Nodes != null) {
                    foreach (object copyItem in copies.Nodes) {
                        var diagramItem = copyItem as DiagramItem;
                        if (diagramItem != null) {
                            diagramItem.Width = snapSize(diagram.DiagramInfo, diagramItem.Width);
                            diagramItem.Height = snapSize(diagram.DiagramInfo, diagramItem.Height);
                        }
                    }
                }
                // Only a copy effect is allowed, so the palette item is never moved or removed by
                // the drop.
                e.Data.SetData(diagram.Model.DataFormat, copies);
                e.AllowedEffects = DragDropEffects.Copy;
            }
        }
        
        /// <summary>
        /// Registers for the clone events, so ribbon clones of the images button, such as Quick
        /// Access Toolbar copies, get their own gallery and search wiring.
        /// </summary>
        private void btnImages_Initialized(object sender, EventArgs e) {
            var btn = (ActiproSoftware.Windows.Controls.Ribbon.Controls.PopupButton)sender;
            btn.AddHandler(CloneService.CloneCreatedEvent, new EventHandler<DependencyObjectItemRoutedEventArgs>(btnImages_CloneCreated));
            btn.AddHandler(CloneService.CloneDisposedEvent, new EventHandler<DependencyObjectItemRoutedEventArgs>(btnImages_CloneDisposed));
        }

        /// <summary>
        /// Wires a cloned images button the same way the constructor wires the original, provided
        /// the clone's popup has the expected layout: a StackPanel whose first child is a Grid
        /// holding the search box at index 1 and whose second child is the gallery.
        /// </summary>
        private void btnImages_CloneCreated(object sender, ItemRoutedEventArgs<DependencyObject> e) {
            var btn = e.Item as ActiproSoftware.Windows.Controls.Ribbon.Controls.PopupButton;
            
            if (btn != null) {
                btn.PopupClosed += new RoutedEventHandler(btnImages_PopupClosed);
            
                var stackPanel = btn.PopupContent as StackPanel;
                // Clones with any other popup layout are left unwired, except for the popup-closed
                // handler.
                if (stackPanel != null && stackPanel.Children.Count >= 2) {
                    var grid = stackPanel.Children[0] as Grid;
                    var gallery = stackPanel.Children[1] as ActiproSoftware.Windows.Controls.Ribbon.Controls.PopupGallery;
                    if (grid != null && gallery != null && grid.Children.Count >= 2) {
                        // The clone uses the shared image collection, so its filter also affects
                        // the galleries in the ribbon.
                        gallery.CategorizedItemsSource = mLibaryImageCollection;
						
                        // Tags are linked as in the constructor: the button points at its search
                        // box and the search box at its gallery.
                        var clonedImageSearchBox = grid.Children[1] as ActiproSoftware.Windows.Controls.Ribbon.Controls.TextBox;
                        if (clonedImageSearchBox != null) {
                            clonedImageSearchBox.Tag = gallery;
                            clonedImageSearchBox.TextChanged += new TextChangedEventHandler(imageSearchBox_TextChanged);
                            btn.Tag = clonedImageSearchBox;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Undoes the subscriptions made in btnImages_CloneCreated, so the window holds no handlers
        /// on disposed clones.
        /// </summary>
        private void btnImages_CloneDisposed(object sender, ItemRoutedEventArgs<DependencyObject> e) {
            var btn = e.Item as ActiproSoftware.Windows.Controls.Ribbon.Controls.PopupButton;
            if (btn != null) {
                btn.PopupClosed -= new RoutedEventHandler(btnImages_PopupClosed);

                // The search box is found through the button's Tag; when none was attached, only
                // the popup handler is removed.
                var imageSearchBox = btn.Tag as ActiproSoftware.Windows.Controls.Ribbon.Controls.TextBox;
                if (imageSearchBox != null) {
                    imageSearchBox.TextChanged -= new TextChangedEventHandler(imageSearchBox_TextChanged);
                }
            }
        }
        
        /// <summary>
        /// Clears the search text once the image popup closes, which resets the shared filter
        /// through TextChanged.
        /// </summary>
        private void btnImages_PopupClosed(object sender, RoutedEventArgs e) {
            var btn = sender as ActiproSoftware.Windows.Controls.Ribbon.Controls.PopupButton;
            if (btn != null) {
                var imageSearchBox = btn.Tag as ActiproSoftware.Windows.Controls.Ribbon.Controls.TextBox;
                if (imageSearchBox != null) {
                    // Deferred through the dispatcher, so the clear runs after the popup has
                    // finished closing.
                    this.Dispatcher.BeginInvoke(new Action(imageSearchBox.Clear));
                }
            }
        }
        
        /// <summary>
        /// Registers clone handlers, so every copy of the undo and redo split buttons gets its own
        /// history list.
        /// </summary>
        private void btnUndoRedo_Initialized(object sender, EventArgs e) {
            var btn = (ActiproSoftware.Windows.Controls.Ribbon.Controls.SplitButton)sender;
            btn.AddHandler(CloneService.CloneCreatedEvent, new EventHandler<DependencyObjectItemRoutedEventArgs>(btnUndoRedo_CloneCreated));
            btn.AddHandler(CloneService.CloneDisposedEvent, new EventHandler<DependencyObjectItemRoutedEventArgs>(btnUndoRedo_CloneDisposed));
        }

        /// <summary>
        /// Gives each clone a fresh ActionList as popup content; the button's Tag, "Undo" or
        /// "Redo", chooses the count text and the handler that fills the list when it opens.
        /// </summary>
        private void btnUndoRedo_CloneCreated(object sender, ItemRoutedEventArgs<DependencyObject> e) {
            var btn = e.Item as ActiproSoftware.Windows.Controls.Ribbon.Controls.SplitButton;
            if (btn != null) {
                // Each clone needs its own list because one control cannot be the content of two
                // popups.
                var actionList = new UI.Controls.ActionList();
                actionList.list.ItemTemplate = (DataTemplate)this.FindResource("UndoItemTemplate");
                actionList.MinWidth = 160;
                actionList.ItemSelected += new EventHandler<ItemSelectedEventArgs>(undoRedoDropDown_ItemSelected);
                btn.PopupContent = actionList;
                
                // A Tag other than "Undo" or "Redo" gives a list that is never filled.
                if (btn.Tag as string == "Undo") {
                    actionList.CountConverterFormat = Properties.Resources.Undo_ActionCountFormat;
                    btn.PopupOpening += new EventHandler<ActiproSoftware.Windows.CancelRoutedEventArgs>(btnUndo_PopupOpening);
                } else if (btn.Tag as string == "Redo") {
                    actionList.CountConverterFormat = Properties.Resources.Redo_ActionCountFormat;
                    btn.PopupOpening += new EventHandler<ActiproSoftware.Windows.CancelRoutedEventArgs>(btnRedo_PopupOpening);
                }
            }
        }

        /// <summary>
        /// Removes the opening handler added for the clone's Tag; the list's ItemSelected handler
        /// stays on the list.
        /// </summary>
        private void btnUndoRedo_CloneDisposed(object sender, ItemRoutedEventArgs<DependencyObject> e) {
            var btn = e.Item as ActiproSoftware.Windows.Controls.Ribbon.Controls.SplitButton;
            if (btn != null) {
                if (btn.Tag as string == "Undo") {
                    btn.PopupOpening -= new EventHandler<ActiproSoftware.Windows.CancelRoutedEventArgs>(btnUndo_PopupOpening);
                } else if (btn.Tag as string == "Redo") {
                    btn.PopupOpening -= new EventHandler<ActiproSoftware.Windows.CancelRoutedEventArgs>(btnRedo_PopupOpening);
                }
            }
        }

        /// <summary>
        /// Undoes or redoes up to the edit the user picked in a history list. The button is found
        /// by walking up the logical tree from the list that raised the event.
        /// </summary>
        private void undoRedoDropDown_ItemSelected(object sender, ItemSelectedEventArgs e) {
            DependencyObject parent = sender as DependencyObject;
            var splitButton = parent as ActiproSoftware.Windows.Controls.Ribbon.Controls.SplitButton;
            // The walk stops at the first SplitButton ancestor or at the root; without one,
            // nothing runs.
            while (parent != null && splitButton == null) {
                parent = LogicalTreeHelper.GetParent(parent);
                splitButton = parent as ActiproSoftware.Windows.Controls.Ribbon.Controls.SplitButton;
            }
            if (splitButton != null) {
                // The popup is closed before the command runs.
                splitButton.IsPopupOpen = false;

                RoutedCommand command;
                // The button's Tag decides between UndoTo and RedoTo; any other Tag runs nothing.
                if (splitButton.Tag as string == "Undo") {
                    command = Commands.ProjectCommands.UndoTo;
                } else if (splitButton.Tag as string == "Redo") {
                    command = Commands.ProjectCommands.RedoTo;
                } else {
                    command = null;
                }

                // The selected compound edit is the command parameter, and the command runs only
                // when the tunneler reports it can execute.
                if (command != null && mCommandTunneler.CanExecuteCommand(command, e.SelectedItem)) {
                    mCommandTunneler.ExecuteCommand(command, e.SelectedItem);
                }
            }
        }

        /// <summary>
        /// Rebuilds the undo list each time it opens, newest edit first.
        /// </summary>
        private void btnUndo_PopupOpening(object sender, ActiproSoftware.Windows.CancelRoutedEventArgs e) {
            var btn = sender as ActiproSoftware.Windows.Controls.Ribbon.Controls.SplitButton;
            if (btn != null) {
                var actionList = (UI.Controls.ActionList)btn.PopupContent;
                actionList.Items.Clear();
                // An empty list is shown when there is nothing to undo or the undo index is
                // negative.
                if (diagram.Model.UndoManager.EditToUndo != null && diagram.Model.UndoManager.UndoEditIndex >= 0) {
                    // Shows at most ten edits, from the current index back: with UndoEditIndex 14,
                    // entries 14 down to 5 are listed; with index 3, entries 3 down to 0.
                    for (int i = Math.Max(diagram.Model.UndoManager.UndoEditIndex - 9, 0), j = diagram.Model.UndoManager.UndoEditIndex; j >= i; j--) {
                        actionList.Items.Add(diagram.Model.UndoManager.CompoundEdits[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the redo list each time it opens, oldest redoable edit first.
        /// </summary>
        private void btnRedo_PopupOpening(object sender, ActiproSoftware.Windows.CancelRoutedEventArgs e) {
            var btn = sender as ActiproSoftware.Windows.Controls.Ribbon.Controls.SplitButton;
            if (btn != null) {
                var actionList = (UI.Controls.ActionList)btn.PopupContent;
                actionList.Items.Clear();
                if (diagram.Model.UndoManager.EditToRedo != null) {
                    // Shows up to ten edits after the current index, capped at the list end: with
                    // 20 edits and UndoEditIndex 4, entries 5 to 14 are listed; with 8 edits,
                    // entries 5 to 7.
                    for (int i = Math.Min(diagram.Model.UndoManager.CompoundEdits.Count - 1, diagram.Model.UndoManager.UndoEditIndex + 10), j = diagram.Model.UndoManager.UndoEditIndex + 1; j <= i; j++) {
                        actionList.Items.Add(diagram.Model.UndoManager.CompoundEdits[j]);
                    }
                }
            }
        }
        
        private void cboFontName_Initialized(object sender, EventArgs e) {
            var cbo = (ActiproSoftware.Windows.Controls.Ribbon.Controls.ComboBox)sender;
            cbo.AddHandler(CloneService.CloneCreatedEvent, new EventHandler<DependencyObjectItemRoutedEventArgs>(cboFontName_CloneCreated));
            cbo.AddHandler(CloneService.CloneDisposedEvent, new EventHandler<DependencyObjectItemRoutedEventArgs>(cboFontName_CloneDisposed));
        }

        private void cboFontName_CloneCreated(object sender, ActiproSoftware.Windows.DependencyObjectItemRoutedEventArgs e) {
            var cbo = e.Item as ActiproSoftware.Windows.Controls.Ribbon.Controls.ComboBox;
            if (cbo != null) {
                cbo.SelectionChanged += new SelectionChangedEventHandler(cboFontName_SelectionChanged);
                cbo.Click += new EventHandler<ActiproSoftware.Windows.Controls.Ribbon.Controls.ExecuteRoutedEventArgs>(cboFontName_Click);
            }
        }

        private void cboFontName_CloneDisposed(object sender, ActiproSoftware.Windows.DependencyObjectItemRoutedEventArgs e) {
            var cbo = e.Item as ActiproSoftware.Windows.Controls.Ribbon.Controls.ComboBox;
            if (cbo != null) {
                cbo.SelectionChanged -= new SelectionChangedEventHandler(cboFontName_SelectionChanged);
                cbo.Click -= new EventHandler<ActiproSoftware.Windows.Controls.Ribbon.Controls.ExecuteRoutedEventArgs>(cboFontName_Click);
            }
        }

        /// <summary>
        /// Runs SetFontFamily with the picked typeface in the combo's own parameter.
        /// </summary>
        private void cboFontName_Click(object sender, ActiproSoftware.Windows.Controls.Ribbon.Controls.ExecuteRoutedEventArgs e) {
            var cbo = (ActiproSoftware.Windows.Controls.Ribbon.Controls.ComboBox)sender;
            var selected = cbo.SelectedItem as NamedTypeface;
            if (selected != null) {
                var parameter = (TypefaceValueCommandParameter)cbo.CommandParameter;
                parameter.Value = selected;
                parameter.Action = ActiproSoftware.Windows.Controls.Ribbon.Input.ValueCommandParameterAction.Commit;
                cbo.Command.Execute(parameter);
            }
        }

        /// <summary>
        /// A separator can't be picked: the selection goes back to the previous typeface, or to
        /// the one the selection uses.
        /// </summary>
        private void cboFontName_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            var cbo = (ActiproSoftware.Windows.Controls.Ribbon.Controls.ComboBox)sender;
            var typeface = e.AddedItems.Count == 1 ? e.AddedItems[0] as NamedTypeface : null;
            if (typeface == null) {
                if (e.RemovedItems.Count == 1 && e.RemovedItems[0] is NamedTypeface) {
                    cbo.SelectedItem = e.RemovedItems[0];
                }
                else {
                    var parameter = (TypefaceValueCommandParameter)cbo.CommandParameter;
                    cbo.Command.CanExecute(parameter);
                    cbo.SelectedItem = parameter.UpdatedValue;
                }
            }
        }

        #endregion

        #region Drag/Drop

        /// <summary>
        /// Drag support for the palette list, created in the constructor after the palette is
        /// filled.
        /// </summary>
        private ListDragController mDragController;

        #endregion
        
        #region Interface Scope
        
        /// <summary>
        /// This window can execute only the save-and-close and close-without-saving commands; every
        /// other command is refused.
        /// </summary>
        public bool CanExecuteCommand(ICommand command, object parameter) {
            if (command == DiagramCommands.SaveDiagram) {
                return true;
            } else if (command == DiagramCommands.CloseWithoutSave) {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Returns true when the command was handled here. Both commands close the diagram in mUI
        /// before closing the window.
        /// </summary>
        public bool ExecuteCommand(ICommand command, object parameter) {
            // The save comes first, so the model is written before the diagram is closed;
            // OnClosing then still runs as part of Close.
            if (command == DiagramCommands.SaveDiagram) {
                mUI.Save();
                mUI.CloseDiagram();
                this.Close();
                return true;
            } else if (command == DiagramCommands.CloseWithoutSave) {
                mUI.CloseDiagram();
                this.Close();
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Marks this window as the last scope for the same two commands handled by ExecuteCommand.
        /// </summary>
        public bool IsFinalInterfaceScope(ICommand command) {
            if (command == DiagramCommands.SaveDiagram) {
                return true;
            } else if (command == DiagramCommands.CloseWithoutSave) {
                return true;
            }
            return false;
        }

        #endregion

        #region Context Specific

        /// <summary>
        /// Any diagram state change drops the remembered contextual tab, so a stale tab is never
        /// restored.
        /// </summary>
        private void mUI_DiagramStateChanged(object sender, EventArgs e) {
            mSavedContextualTab = null;
        }

        /// <summary>
        /// The contextual tab to restore, and the id of the context object it showed. The tab is
        /// saved when its group went inactive and the user moved to a normal tab; it is restored
        /// when SpecialContexts changes back to the same object.
        /// </summary>
        private Tab mSavedContextualTab;
        private object mSavedContextualTabObjectId;
        
        /// <summary>
        /// Selects the first tab of the contextual group whose IsActive binding has the requested
        /// context as its converter parameter. The search stops at the first matching group, and
        /// the command stays unhandled when that group is inactive.
        /// </summary>
        private void uiCommands_ActivateSpecialContext_Executed(object sender, ExecutedRoutedEventArgs e) {
            if (e.Parameter is DiagramSpecialContexts) {
                var context = (DiagramSpecialContexts)e.Parameter;
                foreach (var group in ribbon.ContextualTabGroups) {
                    // The group's context is read from the converter parameter of its IsActive
                    // binding; groups without such a binding are skipped.
                    var groupBinding = BindingOperations.GetBinding(group, ContextualTabGroup.IsActiveProperty);
                    if (groupBinding != null && groupBinding.ConverterParameter is DiagramSpecialContexts && (DiagramSpecialContexts)groupBinding.ConverterParameter == context) {
                        if (group.IsActive) {
                            ribbon.SelectedTab = (Tab)group.Items[0];
                            e.Handled = true;
                        }
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Records which tab to restore and which context object a contextual tab belongs to, each
        /// time the selected tab changes.
        /// </summary>
        private void ribbon_SelectedTabChanged(object sender, PropertyChangedRoutedEventArgs<Tab> e) {
            bool oldTabIsStillActive = true;
            // A non-contextual old tab, or a contextual tab whose group is no longer found, counts
            // as still active and is never saved.
            if (e.OldValue != null && e.OldValue.IsContextualTab) {
                foreach (var group in ribbon.ContextualTabGroups) {
                    if (group.Items.Contains(e.OldValue)) {
                        oldTabIsStillActive = group.IsActive;
                        break;
                    }
                }
            }
            
            if (!oldTabIsStillActive && !e.NewValue.IsContextualTab) {
                // restore the old tab if the new tab is not contextual and the old tab no-longer
                // supports the available special contexts
                mSavedContextualTab = e.OldValue;
            } else {
                mSavedContextualTab = null;
            }

            // When a contextual tab is chosen, the id of the object behind its context is
            // recorded, so a later restore can check it is the same object.
            if (e.NewValue.IsContextualTab) {
                var context = getTabSpecialContexts(e.NewValue);
                if (context.HasValue) {
                    mSavedContextualTabObjectId = mUI.GetSpecialContextId(context.Value);
                }
            }
        }
        
        /// <summary>
        /// Finds the special context of a tab through the IsActive binding of the contextual group
        /// that contains it. Returns null for a null or non-contextual tab, or when its group has
        /// no such binding parameter.
        /// </summary>
        private DiagramSpecialContexts? getTabSpecialContexts(Tab tab) {
            if (tab != null && tab.IsContextualTab) {
                foreach (var group in ribbon.ContextualTabGroups) {
                    if (group.Items.Contains(tab)) {
                        Binding groupBinding = BindingOperations.GetBinding(group, ContextualTabGroup.IsActiveProperty);
                        if (groupBinding != null && groupBinding.ConverterParameter is DiagramSpecialContexts) {
                            return (DiagramSpecialContexts)groupBinding.ConverterParameter;
                        }
                        break;
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Any executed command drops the remembered tab, so only selection changes without an
        /// intervening command can bring it back.
        /// </summary>
        private void CommandUtility_CommandExecuted(object sender, CommandEventArgs e) {
            mSavedContextualTab = null;
        }
        
        /// <summary>
        /// Runs after each update of SpecialContexts from mUI. If the saved tab's context now
        /// refers to the same object id as when it was left, that tab is selected again.
        /// </summary>
        private void this_TargetUpdated(object sender, DataTransferEventArgs e) {
            if (e.Property == DiagramWindow.SpecialContextsProperty && mSavedContextualTab != null && mSavedContextualTabObjectId != null) {
                var specialContexts = getTabSpecialContexts(mSavedContextualTab);
                if (specialContexts.HasValue) {
                    object objectId = mUI.GetSpecialContextId(specialContexts.Value);
                    // Ids are compared with Equals, so an id of a different object, or a null id,
                    // leaves the current tab selected.
                    if (mSavedContextualTabObjectId.Equals(objectId)) {
                        ribbon.SelectedTab = mSavedContextualTab;
                    }
                }
            }
        }
        
        /// <summary>
        /// Refreshes the remembered object id while a contextual tab remains selected and its
        /// context object changes underneath it.
        /// </summary>
        private void mUI_SpecialContextIdChanged(object sender, EventArgs e) {
            var specialContexts = getTabSpecialContexts(ribbon.SelectedTab);
            if (specialContexts.HasValue) {
                mSavedContextualTabObjectId = mUI.GetSpecialContextId(specialContexts.Value);
            }
        }

        #endregion
    }
}
#pragma warning restore 1591
