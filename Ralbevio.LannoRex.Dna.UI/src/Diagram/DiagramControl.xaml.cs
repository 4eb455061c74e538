#region Namespaces

using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Windows.Interop;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

using Ralbevio.LannoRex.Dna;
using Ralbevio.LannoRex.Dna.Diagram;
using Ralbevio.LannoRex.Dna.UI;
using Ralbevio.LannoRex.Dna.UI.Controls;
using Ralbevio.LannoRex.Dna.UI.Converters;
using Northwoods.GoXam;
using Northwoods.GoXam.Model;
using Northwoods.GoXam.Tool;

using Point = System.Windows.Point;
using Color = System.Windows.Media.Color;

#endregion

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public partial class DiagramControl : Northwoods.GoXam.Diagram, IWeakEventListener, IComponentConnector
    {
        #region Fields

        private const double SnaplineMinDistance = 10;
        private const double SnaplineVisibleMinDistance = 30;
        internal const double MaximumSize = 1000000;

        public static readonly Thickness StandardOuterMargin = new Thickness(6, 4, 6, 4);
        public static readonly Thickness StandardInnerMargin = new Thickness(8);

        public static DependencyProperty EditingTextBlockNameProperty
                    = DependencyProperty.RegisterAttached("EditingTextBlockName", typeof(string), typeof(DiagramControl), new FrameworkPropertyMetadata(null));

        public static DependencyProperty EditingTextBoxMarginProperty
                    = DependencyProperty.RegisterAttached("EditingTextBoxMargin", typeof(Thickness), typeof(DiagramControl), new FrameworkPropertyMetadata(new Thickness(0)));

        public static DependencyProperty TreatAsControlTextProperty
            = DependencyProperty.RegisterAttached("TreatAsControlText", typeof(bool), typeof(DiagramControl), new FrameworkPropertyMetadata(false));

        public static DependencyProperty HiddenControlNameProperty
                    = DependencyProperty.RegisterAttached("HiddenControlName", typeof(string), typeof(DiagramControl), new FrameworkPropertyMetadata(null));

		public static DependencyProperty PreviewImageProperty
                    = DependencyProperty.RegisterAttached("PreviewImage", typeof(ImageSource), typeof(DiagramControl), new FrameworkPropertyMetadata(null));

        public static DependencyProperty OverrideCursorProperty
                    = DependencyProperty.Register("OverrideCursor", typeof(Cursor), typeof(DiagramControl), new FrameworkPropertyMetadata(null,
                            new PropertyChangedCallback(OnOverrideCursorChanged)));

        public static DependencyProperty SnaplineElementNameProperty
                    = DependencyProperty.RegisterAttached("SnaplineElementName", typeof(string), typeof(DiagramControl), new FrameworkPropertyMetadata(null));

        public static DependencyProperty SupportsSnaplinesProperty
                    = DependencyProperty.RegisterAttached("SupportsSnaplines", typeof(bool), typeof(DiagramControl), new FrameworkPropertyMetadata(false));

        public static DependencyProperty ShowOuterMarginSnaplinesProperty
                    = DependencyProperty.RegisterAttached("ShowOuterMarginSnaplines", typeof(bool), typeof(DiagramControl), new FrameworkPropertyMetadata(false));

        public static DependencyProperty ShowInnerMarginSnaplinesProperty
                    = DependencyProperty.RegisterAttached("ShowInnerMarginSnaplines", typeof(bool), typeof(DiagramControl), new FrameworkPropertyMetadata(false));

        public static DependencyProperty OuterSnaplineMarginProperty
                    = DependencyProperty.RegisterAttached("OuterSnaplineMargin", typeof(Thickness), typeof(DiagramControl), new FrameworkPropertyMetadata(new Thickness(8)));

        public static DependencyProperty InnerSnaplineMarginProperty
                    = DependencyProperty.RegisterAttached("InnerSnaplineMargin", typeof(Thickness), typeof(DiagramControl), new FrameworkPropertyMetadata(new Thickness(8)));

        private static DependencyPropertyKey SelectionXPropertyKey
                    = DependencyProperty.RegisterReadOnly("SelectionX", typeof(double), typeof(DiagramControl), new FrameworkPropertyMetadata(double.NaN));
        public static DependencyProperty SelectionXProperty = SelectionXPropertyKey.DependencyProperty;

        private static DependencyPropertyKey SelectionYPropertyKey
                    = DependencyProperty.RegisterReadOnly("SelectionY", typeof(double), typeof(DiagramControl), new FrameworkPropertyMetadata(double.NaN));

        public static DependencyProperty SelectionYProperty = SelectionYPropertyKey.DependencyProperty;

        private static DependencyPropertyKey SelectionWidthPropertyKey
                    = DependencyProperty.RegisterReadOnly("SelectionWidth", typeof(double), typeof(DiagramControl), new FrameworkPropertyMetadata(double.NaN));

        public static DependencyProperty SelectionWidthProperty = SelectionWidthPropertyKey.DependencyProperty;

        private static DependencyPropertyKey SelectionHeightPropertyKey
                    = DependencyProperty.RegisterReadOnly("SelectionHeight", typeof(double), typeof(DiagramControl), new FrameworkPropertyMetadata(double.NaN));

        private static DependencyPropertyKey ScalePropertyKey
                    = DependencyProperty.RegisterReadOnly("Scale", typeof(double), typeof(DiagramControl), new FrameworkPropertyMetadata(1.0));

        public static DependencyProperty ScaleProperty = ScalePropertyKey.DependencyProperty;
        public static DependencyProperty SelectionHeightProperty = SelectionHeightPropertyKey.DependencyProperty;

        private static DependencyPropertyKey IsLinkingPropertyKey
                    = DependencyProperty.RegisterReadOnly("IsLinking", typeof(bool), typeof(DiagramControl), new FrameworkPropertyMetadata(false));

        public static DependencyProperty IsExportingProperty
                    = DependencyProperty.Register("IsExporting", typeof(bool), typeof(DiagramControl), new FrameworkPropertyMetadata(false));

        public static DependencyProperty DiagramInfoProperty
                    = DependencyProperty.Register("DiagramInfo", typeof(DiagramInfo), typeof(DiagramControl), new FrameworkPropertyMetadata(null, OnDiagramInfoChanged));

        private bool mIsHandlingLayoutCompleted = false;
        
        private static DependencyPropertyKey MouseOverIndexPropertyKey
                    = DependencyProperty.RegisterReadOnly("MouseOverIndex", typeof(int), typeof(DiagramControl), new FrameworkPropertyMetadata(0));

        public static DependencyProperty IsLinkingProperty = IsLinkingPropertyKey.DependencyProperty;
        public static DependencyProperty MouseOverIndexProperty = MouseOverIndexPropertyKey.DependencyProperty;

        int mLinkingCount = 0;

        CustomPanel mHookedPanel;

        DiagramLine mPrototypeLinkingLine = null;

        #endregion

        #region Implementation

        private static void OnOverrideCursorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(CursorProperty);
        }

        private static object CoerceCursor(DependencyObject d, object value)
        {
            object overrideValue = d.GetValue(OverrideCursorProperty);
            if (overrideValue != null)
                return overrideValue;

            return value;
        }
        static DiagramControl()
        {
            CursorProperty.AddOwner(typeof(DiagramControl), new FrameworkPropertyMetadata(null, null, CoerceCursor));
        }

        public DiagramControl()
        {
            Model = new DnaModel()
            {
                Modifiable = true,
                HasUndoManager = true,
            };

            InitializeComponent();

            this.Padding = new Thickness(20);

            this.Loaded += this_Loaded;

            this.Layout = null;

            this.SetBinding(BackgroundProperty, new Binding("DiagramInfo.BackgroundColor")
            {
                Source = this,
                Converter = FindResource("ColorToBrushConverter") as IValueConverter,
                NotifyOnTargetUpdated = true
            });

            this.SetBinding(GridSnapEnabledProperty, new Binding("DiagramInfo.SnapMode")
            {
                Source = this,
                Converter = new EqualityToBooleanConverter(),
                ConverterParameter = DiagramSnapMode.SnapToGrid,
            });

            this.SetBinding(GridSnapCellSizeProperty, new Binding("DiagramInfo.GridSize")
            {
                Source = this,
                Converter = FindResource("GridSizeConverter") as IValueConverter,
            });

            this.TargetUpdated += this_TargetUpdated;

            var nodeDictionary = new DataTemplateDictionary();
            DnaModel.InitializeNodeTemplates(this, nodeDictionary);

            var groupDictionary = new DataTemplateDictionary();
            DnaModel.InitializeGroupTemplates(this, groupDictionary);

            this.Resources.Add("NodeTemplates", nodeDictionary);
            this.Resources.Add("GroupTemplates", groupDictionary);

            this.NodeTemplateDictionary = nodeDictionary;
            this.LinkTemplate = FindResource("LineTemplate") as DataTemplate;
            this.GroupTemplateDictionary = groupDictionary;

            this.SelectionChanged += this_SelectionChanged;

            mLastSelectedLineType = LineType.RightAngle;

            var partManager = new CustomPartManager();
            this.PartManager = partManager;

            partManager.LinkModel(Model);

            var manager = new SnaplineManager();

            this.LinkingTool = new CustomLinkingTool(this)
            {
                TemporaryNodeTemplate = FindResource("TemporaryLinkingNodeTemplate") as DataTemplate,
                TemporaryLinkTemplate = FindResource("TemporaryLineTemplate") as DataTemplate,
            };

            this.RelinkingTool = new CustomRelinkingTool(this)
            {
                TemporaryNodeTemplate = FindResource("TemporaryLinkingNodeTemplate") as DataTemplate,
                TemporaryLinkTemplate = FindResource("TemporaryLineTemplate") as DataTemplate,
            };

            this.TextEditingTool = new CustomTextEditingTool();
            this.TextEditingTool.EditorTemplate = FindResource("TextEditorTemplate") as DataTemplate;
            this.RotatingTool = new CustomRotatingTool();
            this.ResizingTool = new CustomResizingTool(manager);
            this.DraggingTool = new CustomDraggingTool(manager)
            {
                DropOntoEnabled = true,
                DraggableLinks = true,
            };
            this.DragSelectingTool = new CustomDragSelectingTool()
            {
                BoxTemplate = FindResource("BoxSelectionTemplate") as DataTemplate,
            };
            this.ClickCreatingTool = new CustomClickCreatingTool();
            this.LinkReshapingTool = new CustomLinkReshapingTool();
            this.ClickSelectingTool = new CustomClickSelectingTool();

            LineLabelDraggingTool draggingTool = new LineLabelDraggingTool()
            {
                Diagram = this,
            };

            this.MouseMoveTools.Insert(0, draggingTool);
            this.MouseDownTools.Insert(0, draggingTool);

            this.MouseMoveTools.Remove(this.LinkingTool);
            this.MouseDownTools.Insert(0, this.LinkingTool); //Higher priority than node dragging.

            loadDiagram(null);

            this.ClipboardPasted += this_ClipboardPasted;

            this.Model.UndoManager = new CustomUndoManager();
        }

        void this_ClipboardPasted(object sender, DiagramEventArgs e)
        {
            if (this.Panel != null)
            {
                foreach (var part in this.SelectedParts)
                {
                    var diagramItem = part.Data as DiagramItem;
                    if (diagramItem != null && diagramItem.IsGroup)
                    {
                        var uniqueIds = new HashSet<long>(diagramItem.SubitemIds);
                        if (uniqueIds.Count < diagramItem.SubitemIds.Count) //There's a duplicate; repair
                        {
                            diagramItem.SubitemIds = new List<long>(uniqueIds);
                        }
                    }
                }

                foreach (var child in this.Panel.Children)
                {
                    var nodeLayer = child as OrderedNodeLayer;
                    if (nodeLayer != null)
                    {
                        nodeLayer.InvalidateOrder();
                    }
                    else
                    {
                        var lineLayer = child as OrderedLinkLayer;
                        if (lineLayer != null)
                        {
                            lineLayer.InvalidateOrder();
                        }
                    }
                }
            }
        }

        private void panel_ScaleChanged(object sender, EventArgs e)
        {
            this.Scale = this.Panel.Scale;
        }

        bool mIsUpdatingSelection = false;

        internal void HandlePartSelected(Part selectedPart)
        {
            if (mIsUpdatingSelection)
                return;

            try
            {
                mIsUpdatingSelection = true;

                if (selectedPart != this.SelectedPart)
                {
                    var oldSelection = new List<Part>(this.SelectedParts);
                    this.SelectedPart = selectedPart;
                    foreach (var part in oldSelection)
                    {
                        if (part != selectedPart)
                        {
                            part.IsSelected = true;
                        }
                    }
                }
            }

            finally
            {
                mIsUpdatingSelection = false;
            }
        }

        AdjustedItemGroup mSelectionGroup;
        DiagramItem mSelectionItem;

        private void this_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DiagramItem newSelectionItem;
            if (this.SelectedPart != null)
                newSelectionItem = this.SelectedPart.Data as DiagramItem;
            else
                newSelectionItem = null;

            if (newSelectionItem != mSelectionItem)
            {
                //Stop watching old selection, if any
                if (mSelectionGroup != null)
                {
                    PropertyChangedEventManager.RemoveListener(mSelectionGroup, this, "Location");
                    PropertyChangedEventManager.RemoveListener(mSelectionGroup, this, "Width");
                    PropertyChangedEventManager.RemoveListener(mSelectionGroup, this, "Height");

                    mSelectionGroup.Stop();
                    mSelectionGroup = null;
                }

                mSelectionItem = newSelectionItem;
                if (mSelectionItem != null)
                {
                    //Build selection group based on diagram item
                    mSelectionGroup = new AdjustedItemGroup(mSelectionItem);
                    
                    PropertyChangedEventManager.AddListener(mSelectionGroup, this, "Location");
                    PropertyChangedEventManager.AddListener(mSelectionGroup, this, "Width");
                    PropertyChangedEventManager.AddListener(mSelectionGroup, this, "Height");

                    SelectionX = mSelectionGroup.Location.X;
                    SelectionY = mSelectionGroup.Location.Y;
                    SelectionWidth = mSelectionGroup.Width;
                    SelectionHeight = mSelectionGroup.Height;
                }
                else
                {
                    SelectionX = double.NaN;
                    SelectionY = double.NaN;
                    SelectionWidth = double.NaN;
                    SelectionHeight = double.NaN;
                }
            }
        }

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyChangedEventManager))
            {
                if (sender == mSelectionGroup)
                {
                    var pce = (PropertyChangedEventArgs)e;

                    if (string.IsNullOrEmpty(pce.PropertyName)) //All changed
                    {
                        SelectionX = mSelectionGroup.Location.X;
                        SelectionY = mSelectionGroup.Location.Y;
                        SelectionWidth = mSelectionGroup.Width;
                        SelectionHeight = mSelectionGroup.Height;
                    }
                    else
                    {
                        if (pce.PropertyName == "Location")
                        {
                            SelectionX = mSelectionGroup.Location.X;
                            SelectionY = mSelectionGroup.Location.Y;
                        }
                        else if (pce.PropertyName == "Width")
                        {
                            SelectionWidth = mSelectionGroup.Width;
                        }
                        else if (pce.PropertyName == "Height")
                        {
                            SelectionHeight = mSelectionGroup.Height;
                        }
                    }
                }

                return true;
            }

            return false;
        }

        private void this_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            //Ugly but effective - force grid pattern to update once attributes change
            if (this.GridPattern != null)
            {
                this.InvalidateProperty(DiagramControl.GridPatternProperty);
            }
        }

        #region Public Properties

        public bool IsExporting
        {
            get { return (bool)GetValue(IsExportingProperty); }
            set { SetValue(IsExportingProperty, value); }
        }

        public bool IsLinking
        {
            get { return (bool)GetValue(IsLinkingProperty); }
            private set { SetValue(IsLinkingPropertyKey, value); }
        }

        public DiagramInfo DiagramInfo
        {
            get { return (DiagramInfo)GetValue(DiagramInfoProperty); }
            set { SetValue(DiagramInfoProperty, value); }
        }

        public int MouseOverIndex
        {
            get { return (int)GetValue(MouseOverIndexProperty); }
            private set { SetValue(MouseOverIndexPropertyKey, value); }
        }

        #endregion Public Properties

        public Cursor OverrideCursor
        {
            get { return (Cursor)GetValue(OverrideCursorProperty); }
            set { SetValue(OverrideCursorProperty, value); }
        }

        internal DiagramLine PrototypeLinkingLine
        {
            get { return mPrototypeLinkingLine; }
            set { mPrototypeLinkingLine = value; }
        }

        #region Selection - X/Y/W/H

        public double SelectionX
        {
            get { return (double)GetValue(SelectionXProperty); }
            private set { SetValue(SelectionXPropertyKey, value); }
        }

        public double SelectionY
        {
            get { return (double)GetValue(SelectionYProperty); }
            private set { SetValue(SelectionYPropertyKey, value); }
        }

        public double SelectionWidth
        {
            get { return (double)GetValue(SelectionWidthProperty); }
            private set { SetValue(SelectionWidthPropertyKey, value); }
        }

        public double SelectionHeight
        {
            get { return (double)GetValue(SelectionHeightProperty); }
            private set { SetValue(SelectionHeightPropertyKey, value); }
        }

        #endregion

        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            private set { SetValue(ScalePropertyKey, value); }
        }

        LineType mLastSelectedLineType;
        internal LineType LastSelectedLineType
        {
            get { return mLastSelectedLineType; }
            set { mLastSelectedLineType = value; }
        }

        internal bool IsBuildingSelection
        {
            get
            {
                var tool = this.DragSelectingTool as CustomDragSelectingTool;
                return tool != null && tool.IsBuildingSelection;
            }
        }

        internal void ApplyAutoStyle(DiagramItem item)
        {
            this.Model.ApplyAutoStyle(item);
        }

        internal void ApplyAutoStyle(DiagramLine line)
        {
            this.Model.ApplyAutoStyle(line);
        }

        internal void CopyAutoStyleValues(DiagramItem item)
        {
            this.copyAutoStyleValues(item);
        }

        internal void CopyAutoStyleValues(DiagramLine line)
        {
            this.copyAutoStyleValues(line);
        }

        void copyAutoStyleValues(object target)
        {
            this.Model.CopyAutoStyleValues(target);
        }

        #region Dependency Property Accessors

        public static string GetEditingTextBlockName(DependencyObject target)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            return (string)target.GetValue(EditingTextBlockNameProperty);
        }

        public static void SetEditingTextBlockName(DependencyObject target, string name)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            target.SetValue(EditingTextBlockNameProperty, name);
        }

        public static Thickness GetEditingTextBoxMargin(DependencyObject target)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            return (Thickness)target.GetValue(DiagramControl.EditingTextBoxMarginProperty);
        }

        public static void SetEditingTextBoxMargin(DependencyObject target, Thickness margin)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            target.SetValue(DiagramControl.EditingTextBoxMarginProperty, margin);
        }

        public static bool GetTreatAsControlText(DependencyObject target)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            return (bool)target.GetValue(TreatAsControlTextProperty);
        }

        public static void SetTreatAsControlText(DependencyObject target, bool value)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            target.SetValue(TreatAsControlTextProperty, value);
        }

        public static string GetHiddenControlName(DependencyObject target)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            return (string)target.GetValue(HiddenControlNameProperty);
        }

        public static void SetHiddenControlName(DependencyObject target, string value)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            target.SetValue(HiddenControlNameProperty, value);
        }

        public static ImageSource GetPreviewImage(DependencyObject target)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            return (ImageSource)target.GetValue(PreviewImageProperty);
        }

        public static void SetPreviewImage(DependencyObject target, ImageSource value)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            target.SetValue(PreviewImageProperty, value);
        }

        public static string GetSnaplineElementName(DependencyObject target)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            return (string)target.GetValue(SnaplineElementNameProperty);
        }

        public static void SetSnaplineElementName(DependencyObject target, string value)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            target.SetValue(SnaplineElementNameProperty, value);
        }

        public static bool GetSupportsSnaplines(DependencyObject target)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            return (bool)target.GetValue(SupportsSnaplinesProperty);
        }

        public static void SetSupportsSnaplines(DependencyObject target, bool value)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            target.SetValue(SupportsSnaplinesProperty, value);
        }

        public static bool GetShowOuterMarginSnaplines(DependencyObject target)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            return (bool)target.GetValue(ShowOuterMarginSnaplinesProperty);
        }

        public static void SetShowOuterMarginSnaplines(DependencyObject target, bool value)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            target.SetValue(ShowOuterMarginSnaplinesProperty, value);
        }

        public static bool GetShowInnerMarginSnaplines(DependencyObject target)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            return (bool)target.GetValue(ShowInnerMarginSnaplinesProperty);
        }

        public static void SetShowInnerMarginSnaplines(DependencyObject target, bool value)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            target.SetValue(ShowInnerMarginSnaplinesProperty, value);
        }

        public static Thickness GetOuterSnaplineMargin(DependencyObject target)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            return (Thickness)target.GetValue(OuterSnaplineMarginProperty);
        }

        public static void SetOuterSnaplineMargin(DependencyObject target, Thickness value)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            target.SetValue(OuterSnaplineMarginProperty, value);
        }

        public static Thickness GetInnerSnaplineMargin(DependencyObject target)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            return (Thickness)target.GetValue(InnerSnaplineMarginProperty);
        }

        public static void SetInnerSnaplineMargin(DependencyObject target, Thickness value)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            target.SetValue(InnerSnaplineMarginProperty, value);
        }

        #endregion

        internal void SuspendAutoStyling()
        {
            this.Model.SuspendAutoStyling();
        }

        internal void ResumeAutoStyling()
        {
            this.Model.ResumeAutoStyling();
        }

        private void startLinking()
        {
            mLinkingCount++;

            if (mLinkingCount == 1)
            {
                this.IsLinking = true;
            }
        }

        #endregion
    }
}
