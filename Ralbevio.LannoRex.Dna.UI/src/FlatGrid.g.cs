#define CODE_ANALYSIS
#pragma warning disable 1591

namespace Ralbevio.LannoRex.Dna.UI {
    
    
    /// <summary>
    /// FlatGrid
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    internal class FlatGrid : Xceed.Wpf.DataGrid.DataGridControl, IExtraMouseEvents, System.Windows.Markup.IComponentConnector {
        
        /// <summary>
        /// AllowUserFilterProperty
        /// </summary>
        public static readonly System.Windows.DependencyProperty AllowUserFilterProperty;
        
        /// <summary>
        /// ColumnHeaderContextMenuProperty
        /// </summary>
        public static readonly System.Windows.DependencyProperty ColumnHeaderContextMenuProperty;
        
        /// <summary>
        /// HighlightIncompleteProperty
        /// </summary>
        public static readonly System.Windows.DependencyProperty HighlightIncompleteProperty;
        
        private bool mHasSetupApplied;
        
        private Xceed.Wpf.DataGrid.DataCell mMouseDownCell;
        
        private bool _contentLoaded;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        static FlatGrid() {
            AllowUserFilterProperty = System.Windows.DependencyProperty.Register("AllowUserFilter", typeof(bool), typeof(FlatGrid));
            ColumnHeaderContextMenuProperty = System.Windows.DependencyProperty.Register("ColumnHeaderContextMenu", typeof(System.Windows.Controls.ContextMenu), typeof(FlatGrid), new System.Windows.FrameworkPropertyMetadata(((System.Windows.PropertyChangedCallback)(null))));
            HighlightIncompleteProperty = System.Windows.DependencyProperty.Register("HighlightIncomplete", typeof(bool), typeof(FlatGrid), new System.Windows.FrameworkPropertyMetadata(((bool)(false))));
            SelectedItemProperty.AddOwner(typeof(FlatGrid), new System.Windows.FrameworkPropertyMetadata(new System.Windows.PropertyChangedCallback(OnSelectedItemChanged)));
        }
        
        private static void OnSelectedItemChanged(
                    System.Windows.DependencyObject d, 
                    System.Windows.DependencyPropertyChangedEventArgs e) {
            ((FlatGrid)(d)).OnSelectedItemChanged(d, System.EventArgs.Empty);
        }
        
        public FlatGrid() {
            this.InitializeComponent();
            this.ItemScrollingBehavior = Xceed.Wpf.DataGrid.ItemScrollingBehavior.Deferred; 
        }
        
        public System.Windows.Controls.ContextMenu ColumnHeaderContextMenu {
            get {
                return ((System.Windows.Controls.ContextMenu)(this.GetValue(FlatGrid.ColumnHeaderContextMenuProperty)));
            }
            set {
                this.SetValue(FlatGrid.ColumnHeaderContextMenuProperty, value);
            }
        }
        
        public bool HighlightIncomplete {
            get {
                return ((bool)(this.GetValue(FlatGrid.HighlightIncompleteProperty)));
            }
            set {
                this.SetValue(FlatGrid.HighlightIncompleteProperty, value);
            }
        }
        
        public bool AllowUserFilter {
            get {
                return ((bool)(this.GetValue(FlatGrid.AllowUserFilterProperty)));
            }
            set {
                this.SetValue(FlatGrid.AllowUserFilterProperty, value);
            }
        }
        
        internal bool HasSetupApplied {
            get {
                return mHasSetupApplied;
            }
            set {
                mHasSetupApplied = value;
            }
        }
        
        public event System.EventHandler SelectedItemChanged;
        
        public event System.Windows.Controls.ContextMenuEventHandler ColumnHeaderContextMenuOpening;
        
        public event System.Windows.Controls.ContextMenuEventHandler ColumnHeaderContextMenuClosing;
        
        public event System.Windows.Input.MouseButtonEventHandler ExtraPreviewMouseLeftButtonDown;
        
        public event System.Windows.Input.MouseButtonEventHandler ExtraPreviewMouseLeftButtonUp;
        
        protected override void OnInitialized(System.EventArgs e) {
            base.OnInitialized(e);
            this.EditTriggers = Xceed.Wpf.DataGrid.EditTriggers.BeginEditCommand | Xceed.Wpf.DataGrid.EditTriggers.ActivationGesture;
            foreach (Xceed.Wpf.DataGrid.Column column in this.Columns) {
                Ralbevio.LannoRex.Dna.UI.Controls.GridColumn gridColumn = column as Ralbevio.LannoRex.Dna.UI.Controls.GridColumn;
                if (gridColumn != null) {
                    gridColumn.MinimumVisiblePosition = 0;
                }
            }
            this.setResourceMinimumPositions(this.Resources);
        }
        
        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue) {
            base.OnItemsSourceChanged(oldValue, newValue);
            this.refreshAutoFilters();
        }
        
        protected override void OnPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e) {
            if (e == null) {
                throw new System.ArgumentNullException("e");
            }
            if (e.OriginalSource is System.Windows.Media.Visual) {
                Xceed.Wpf.DataGrid.DataCell cell = TreeUtility.FindAncestor<Xceed.Wpf.DataGrid.DataCell>(e.OriginalSource as System.Windows.DependencyObject);
                System.Windows.Input.ModifierKeys modifiers = System.Windows.Input.Keyboard.Modifiers;
                bool noModifier = (modifiers & System.Windows.Input.ModifierKeys.Control) != System.Windows.Input.ModifierKeys.Control
                    && (modifiers & System.Windows.Input.ModifierKeys.Shift) != System.Windows.Input.ModifierKeys.Shift;
                if (cell != null && !cell.IsBeingEdited && !e.Handled && !GridUtility.IsCellReadOnly(cell) && cell.IsCurrent && noModifier) {
                    this.mMouseDownCell = cell;
                    e.Handled = true;
                    this.OnExtraPreviewMouseLeftButtonDown(e);
                }
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }
        
        protected override void OnPreviewMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e) {
            if (e == null) {
                throw new System.ArgumentNullException("e");
            }
            Xceed.Wpf.DataGrid.DataCell cell = TreeUtility.FindAncestor<Xceed.Wpf.DataGrid.DataCell>(e.OriginalSource as System.Windows.DependencyObject);
            System.Windows.Input.ModifierKeys modifiers = System.Windows.Input.Keyboard.Modifiers;
            bool noModifier = (modifiers & System.Windows.Input.ModifierKeys.Control) != System.Windows.Input.ModifierKeys.Control
                && (modifiers & System.Windows.Input.ModifierKeys.Shift) != System.Windows.Input.ModifierKeys.Shift;
            if (cell != null && !cell.IsBeingEdited && !e.Handled && this.mMouseDownCell == cell && noModifier) {
                cell.BeginEdit();
                e.Handled = true;
                this.OnExtraPreviewMouseLeftButtonUp(e);
            }
            this.mMouseDownCell = null;
            base.OnPreviewMouseLeftButtonUp(e);
        }
        
        internal void ClearFilters() {
            Xceed.Wpf.DataGrid.DataGridCollectionView view = this.ItemsSource as Xceed.Wpf.DataGrid.DataGridCollectionView;
            if (view != null) {
                foreach (string key in view.AutoFilterValues.Keys) {
                    System.Collections.IList values = view.AutoFilterValues[key];
                    values.Clear();
                }
            }
        }
        
        private void refreshAutoFilters() {
            Xceed.Wpf.DataGrid.DataGridCollectionView view = this.ItemsSource as Xceed.Wpf.DataGrid.DataGridCollectionView;
            if (view != null) {
                foreach (ColumnPrototype prototype in ColumnHelper.ColumnTable.Values) {
                    Xceed.Wpf.DataGrid.DataGridItemPropertyBase itemProperty = view.ItemProperties[prototype.PropertyName];
                    if (itemProperty != null) {
                        itemProperty.CalculateDistinctValues = prototype.FilterStyle == ColumnFilterStyle.DistinctValue;
                    }
                }
            }
        }
        
        private void setResourceMinimumPositions(System.Windows.ResourceDictionary resources) {
            foreach (System.Collections.DictionaryEntry entry in resources) {
                Ralbevio.LannoRex.Dna.UI.Controls.GridColumn gridColumn = entry.Value as Ralbevio.LannoRex.Dna.UI.Controls.GridColumn;
                if (gridColumn != null) {
                    gridColumn.MinimumVisiblePosition = 0;
                }
            }
            foreach (System.Windows.ResourceDictionary merged in resources.MergedDictionaries) {
                this.setResourceMinimumPositions(merged);
            }
        }
        
        protected override void OnContextMenuOpening(System.Windows.Controls.ContextMenuEventArgs e) {
            if (e == null) {
                throw new System.ArgumentNullException("e");
            }
            if (isInColumnManagerRow(e.OriginalSource)) {
                this.OnColumnHeaderContextMenuOpening(e);
            }
            base.OnContextMenuOpening(e);
        }
        
        protected override void OnContextMenuClosing(System.Windows.Controls.ContextMenuEventArgs e) {
            if (e == null) {
                throw new System.ArgumentNullException("e");
            }
            if (isInColumnManagerRow(e.OriginalSource)) {
                this.OnColumnHeaderContextMenuClosing(e);
            }
            base.OnContextMenuClosing(e);
        }
        
        private static bool isInColumnManagerRow(object content) {
            for (System.Windows.DependencyObject current = content as System.Windows.DependencyObject; current != null; current = System.Windows.Media.VisualTreeHelper.GetParent(current)) {
                if (current is Xceed.Wpf.DataGrid.ColumnManagerRow) {
                    return true;
                }
            }
            return false;
        }
        
        protected override void OnLostKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e) {
            if (e == null) {
                throw new System.ArgumentNullException("e");
            }
            if (this.IsBeingEdited && !this.IsKeyboardFocusWithin && !this.HasValidationError && !(System.Windows.Input.Keyboard.FocusedElement is System.Windows.Controls.ContextMenu)) {
                try {
                    this.EndEdit();
                    FocusRestorer.EnsureFocus(e.NewFocus, this);
                } catch (Xceed.Wpf.DataGrid.DataGridException) {
                } catch (System.InvalidOperationException) {
                }
            }
            base.OnLostKeyboardFocus(e);
        }
        
        protected virtual void OnSelectedItemChanged(object sender, System.EventArgs e) {
            System.EventHandler handler = this.SelectedItemChanged;
            if (handler != null) {
                handler(this, e);
            }
        }
        
        protected virtual void OnColumnHeaderContextMenuOpening(System.Windows.Controls.ContextMenuEventArgs e) {
            System.Windows.Controls.ContextMenuEventHandler handler = this.ColumnHeaderContextMenuOpening;
            if (handler != null) {
                handler(this, e);
            }
        }
        
        protected virtual void OnColumnHeaderContextMenuClosing(System.Windows.Controls.ContextMenuEventArgs e) {
            System.Windows.Controls.ContextMenuEventHandler handler = this.ColumnHeaderContextMenuClosing;
            if (handler != null) {
                handler(this, e);
            }
        }
        
        protected virtual void OnExtraPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e) {
            System.Windows.Input.MouseButtonEventHandler handler = this.ExtraPreviewMouseLeftButtonDown;
            if (handler != null) {
                handler(this, e);
            }
        }
        
        protected virtual void OnExtraPreviewMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e) {
            System.Windows.Input.MouseButtonEventHandler handler = this.ExtraPreviewMouseLeftButtonUp;
            if (handler != null) {
                handler(this, e);
            }
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Ralbevio.LannoRex.Dna.UI;component/flatgrid.xaml", System.UriKind.Relative);
            
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
}
