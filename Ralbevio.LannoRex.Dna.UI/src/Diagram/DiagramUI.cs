/*
 * Coordinates one editing session: the control edits a clone of the diagram passed in, and Save
 * copies that working diagram into the saved copy, so edits made after the last Save stay out of
 * FinalDiagram. A format painter reads style values from the current selection into two tables,
 * one for items and one for lines. It then replays them as model changes onto parts selected
 * later. Custom ribbon controls whose commands the command table handles get their can-execute
 * state refreshed on each command requery and are executed through the table when they raise their
 * executed event. New parts are placed at a grid-snapped spot inside the chosen group or the
 * visible area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon.UI;
using Ralbevio.LannoRex.Dna.Diagram;
using Northwoods.GoXam;
using Northwoods.GoXam.Layout;
using Northwoods.GoXam.Model;
using Northwoods.GoXam.Tool;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
    internal partial class DiagramUI : NotifyPropertyChanged, IInterfaceScope, IWeakEventListener
    {
        internal const double DefaultDpi = 96;
        private const double DiagramImageMargin = 20;
        private const string DiagramFragmentClipboardDataType = "Ralbevio.LannoRex.Dna.Diagram.DiagramFragment";

        private DiagramSpecialContexts mSpecialContexts;
        private Window mDialogOwner;
        private DiagramControl mDiagramControl;
        private CommandTable mCommandTable;
        private DiagramInfo mFinalDiagram;
        private WindowManager mWindowManager;
        private ApplicationContext mContext;
        private EventHandler mRequerySuggestedHandler;
        /// <summary>
        /// Keyed by command, so each command can have at most one custom control; Dictionary.Add
        /// throws if a second control with the same command is registered.
        /// </summary>
        private Dictionary<ICommand, CustomCommandControlInfo> mCustomControlInfos;
        private bool mIsFormatPainting;
        /// <summary>
        /// Maps a property name to a captured change whose values hold the style to paint; both
        /// tables are null while the painter is off.
        /// </summary>
        private Dictionary<string, ModelChangedEventArgs> mItemFormatPainterTable;
        private Dictionary<string, ModelChangedEventArgs> mLineFormatPainterTable;
        private PaletteSnapDraggingTool mPaletteSnapDraggingTool;

        public DiagramUI(Window dialogOwner, DiagramControl diagramControl, DiagramInfo initialDiagram, ApplicationContext context)
        {
            this.mDialogOwner = dialogOwner;
            this.mDiagramControl = diagramControl;
            this.mFinalDiagram = initialDiagram;
            // The control edits a clone, so mFinalDiagram keeps the caller's diagram until Save
            // replaces it.
            this.mDiagramControl.DiagramInfo = (DiagramInfo)initialDiagram.Clone();

            this.mCommandTable = new CommandTable();
            this.mWindowManager = new WindowManager(this.mDiagramControl.Model.UndoManager, this);

            this.mContext = context;

            this.initializeCommands();

            this.mDiagramControl.Model.Changed += new EventHandler<ModelChangedEventArgs>(this.mDiagramControl_Model_Changed);

            this.mCustomControlInfos = new Dictionary<ICommand, CustomCommandControlInfo>();
            this.mRequerySuggestedHandler = new EventHandler(this.CommandManager_RequerySuggested);
            // The handler is kept in a field because WPF's CommandManager holds RequerySuggested
            // handlers only weakly, so an unreferenced delegate could be collected and stop
            // firing.
            CommandManager.RequerySuggested += this.mRequerySuggestedHandler;

            this.mPaletteSnapDraggingTool = new PaletteSnapDraggingTool();
            this.mPaletteSnapDraggingTool.Diagram = this.mDiagramControl;
        }

        public bool IsFormatPainting
        {
            get { return this.mIsFormatPainting; }
        }

        public DiagramInfo Diagram
        {
            get { return this.mDiagramControl.DiagramInfo; }
        }

        public DiagramInfo FinalDiagram
        {
            get { return this.mFinalDiagram; }
        }

        private bool Enabled
        {
            get { return this.Diagram != null; }
        }

        /// <summary>
        /// Does nothing when no diagram is open, so after CloseDiagram FinalDiagram keeps the last
        /// saved copy.
        /// </summary>
        public void Save()
        {
            if (this.Diagram != null)
            {
                this.mFinalDiagram = (DiagramInfo)this.Diagram.Clone();
            }
        }

        public void CloseDiagram()
        {
            this.mDiagramControl.DiagramInfo = null;
            // Stopping the painter drops its captured tables along with the closed diagram.
            this.StopFormatPainter();
        }

        /// <summary>
        /// For each selected item or line, every public property whose name startFormatPainter
        /// captured is set by replaying that captured change against this part's data; it relies on
        /// the tables that method filled.
        /// </summary>
        public void ApplyFormatPainting()
        {
            // All property changes go into one transaction, so the whole paste forms a single
            // model change.
            using (ModelTransaction t = this.mDiagramControl.CreateTransaction("Apply Formatting"))
            {
                bool anyChanged = false;
                foreach (Part part in this.mDiagramControl.SelectedParts)
                {
                    object data = part.Data;
                    Dictionary<string, ModelChangedEventArgs> table;
                    if (data is DiagramItem)
                    {
                        table = this.mItemFormatPainterTable;
                    }
                    else if (data is DiagramLine)
                    {
                        table = this.mLineFormatPainterTable;
                    }
                    else
                    {
                        table = null;
                    }

                    if (table != null)
                    {
                        Type type = data.GetType();
                        foreach (PropertyInfo pi in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                        {
                            ModelChangedEventArgs e;
                            if (table.TryGetValue(pi.Name, out e))
                            {
                                // The captured args came from the source part; this copy keeps
                                // their old and new values and params but targets this part's
                                // data. For example, if Fill was captured as Red, Redo writes Red
                                // into this part's Fill.
                                ModelChangedEventArgs NewArgs = new ModelChangedEventArgs(pi.Name, data, e.OldValue, e.NewValue);
                                NewArgs.OldParam = e.OldParam;
                                NewArgs.NewParam = e.NewParam;
                                NewArgs.Model = this.mDiagramControl.Model;
                                // Properties that CanRedo rejects for this part are skipped and do
                                // not count as a change.
                                if (NewArgs.CanRedo())
                                {
                                    NewArgs.Redo();
                                    anyChanged = true;
                                }
                            }
                        }
                    }
                }

                // The transaction is committed only when at least one property was actually set.
                if (anyChanged)
                {
                    t.Commit();
                }
            }

            // Clearing the selection makes the next selection a fresh paint target.
            this.mDiagramControl.SelectedParts.Clear();

            // Holding either Ctrl key keeps the painter active for further targets; otherwise one
            // paste ends painting.
            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {
                this.StopFormatPainter();
            }
        }

        #region Dialogs

        private void OnDialogShowing(Window window)
        {
        }

        private void OnDialogClosed(Window window)
        {
        }

        #endregion

        #region Custom Commands

        /// <summary>
        /// Registers a control only when it implements ICustomCommandControl, carries a ribbon
        /// command and that command is handled by the command table; other controls are ignored
        /// without error.
        /// </summary>
        public void AddCustomCommandControl(FrameworkElement control)
        {
            ICommand command = RibbonControlService.GetCommand(control);

            ICustomCommandControl commandControl = control as ICustomCommandControl;
            if (command != null && commandControl != null)
            {
                if (this.mCommandTable.HandledCommands.Contains(command))
                {
                    CustomCommandControlInfo info = new CustomCommandControlInfo(control, command);
                    this.mCustomControlInfos.Add(command, info);
                    // Subscribes through the weak event manager, so ReceiveWeakEvent below
                    // receives the control's executed event.
                    ExecutedEventManager.AddListener(commandControl, this);
                }
            }
        }

        /// <summary>
        /// Runs on every command requery so each registered control's enabled state follows its
        /// command's can-execute result from the command table.
        /// </summary>
        private void CommandManager_RequerySuggested(object sender, EventArgs e)
        {
            foreach (CustomCommandControlInfo info in this.mCustomControlInfos.Values)
            {
                info.ProcessCanExecute(this.mCommandTable);
            }
        }

        #endregion

        #region IWeakEventListener Members

        /// <summary>
        /// Returns true for every ExecutedEventManager event, even when the args are not
        /// CustomCommandEventArgs or the command is unknown, and false for events from any other
        /// manager.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(ExecutedEventManager))
            {
                CustomCommandEventArgs ccArgs = e as CustomCommandEventArgs;
                CustomCommandControlInfo info;
                if (ccArgs != null && this.mCustomControlInfos.TryGetValue(ccArgs.Command, out info))
                {
                    info.ProcessExecute(this.mCommandTable);
                }
                return true;
            }
            return false;
        }

        #endregion

        #region Layout

        /// <summary>
        /// Proposes a rectangle for a new part: its top-left sits 10% into the target area, and
        /// both corners are snapped to the grid separately. For a viewport at (200,100) sized
        /// 1000x500 with no group, the unsnapped start is (300,150). The returned size is the
        /// distance between the snapped corners, so it can differ from the item's own size.
        /// </summary>
        internal Rect GetNewItemPosition(object newItem, out DiagramItem parentGroup)
        {
            Rect Rect = this.mDiagramControl.Panel.ViewportBounds;
            parentGroup = null;
            double width, height;
            DiagramItem itemData = newItem as DiagramItem;
            if (itemData != null)
            {
                // Only a DiagramItem gets a parent group and keeps its own size; anything else is
                // sized like a palette item.
                parentGroup = getNewPartParentGroup();
                width = itemData.Width;
                height = itemData.Height;
            }
            else
            {
                width = DiagramWindow.PaletteItemWidth;
                height = DiagramWindow.PaletteItemHeight;
            }
            Point pt0;
            if (parentGroup != null)
            {
                Point location = parentGroup.Location;
                // Offsets the start by 10% of the group's width and height from the group's
                // location.
                pt0 = new Point(location.X + parentGroup.Width * 0.1, parentGroup.Location.Y + parentGroup.Height * 0.1);
            }
            else
            {
                pt0 = new Point(Rect.X + Rect.Width * 0.1, Rect.Y + Rect.Height * 0.1);
            }

            pt0 = mPaletteSnapDraggingTool.SnapPoint(pt0);
            Point pt1 = new Point(pt0.X + width, pt0.Y + height);
            pt1 = mPaletteSnapDraggingTool.SnapPoint(pt1);

            // If both corners snap to the same column, the width would be zero, so it becomes the
            // grid cell width capped at 25. For example, with 40-unit cells the width becomes 25.
            if (pt1.X == pt0.X)
            {
                pt1.X += Math.Min(25, mDiagramControl.GridSnapCellSize.Width);
            }
            if (pt1.Y == pt0.Y)
            {
                pt1.Y += Math.Min(25, mDiagramControl.GridSnapCellSize.Height);
            }
            width = pt1.X - pt0.X;
            height = pt1.Y - pt0.Y;
            return new Rect(pt0.X, pt0.Y, width, height);
        }

        /// <summary>
        /// Walks up from the selected node through ParentGroupId links until it reaches an item
        /// that is a group but not a DiagramGroup. A ParentGroupId of 0 marks the top level and
        /// ends the walk with null, and a selection that is not a node also yields null.
        /// </summary>
        private DiagramItem getNewPartParentGroup()
        {
            DiagramItem parentGroup = null;
            Node selectedNode = this.mDiagramControl.SelectedPart as Node;
            if (selectedNode != null)
            {
                parentGroup = selectedNode.Data as DiagramItem;
                while (parentGroup != null && (!parentGroup.IsGroup || parentGroup is DiagramGroup))
                {
                    if (parentGroup.ParentGroupId == 0)
                    {
                        parentGroup = null;
                    }
                    else
                    {
                        Diagram.Items.TryGetById(parentGroup.ParentGroupId, out parentGroup);
                    }
                }
            }
            return parentGroup;
        }

        #endregion

        #region Format Painter

        /// <summary>
        /// Captures style values from the selected parts. A property is considered when its name
        /// appears in CopiedStylePropertyTable and that entry's candidate types include the part's
        /// exact runtime type. The first part that has the property records its value. Any later
        /// part of the same kind with a different value marks that name for exclusion. As a result,
        /// only values shared by every selected item, or by every selected line, are painted. For
        /// example, two items with Fill Red and Blue drop Fill, while a shared black Stroke is
        /// kept.
        /// </summary>
        private void startFormatPainter()
        {
            // Calling this again while painting keeps the tables already captured instead of
            // re-reading the selection.
            if (this.mIsFormatPainting)
            {
                return;
            }

            this.mItemFormatPainterTable = new Dictionary<string, ModelChangedEventArgs>();
            this.mLineFormatPainterTable = new Dictionary<string, ModelChangedEventArgs>();
            HashSet<string> itemBuf = new HashSet<string>();
            HashSet<string> lineBuf = new HashSet<string>();

            foreach (Part part in this.mDiagramControl.SelectedParts)
            {
                object data = part.Data;

                Type type = data.GetType();
                foreach (PropertyInfo pi in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    HashSet<Type> typeCandidates;
                    if (StyleHelper.CopiedStylePropertyTable.TryGetValue(pi.Name, out typeCandidates))
                    {
                        type = data.GetType();
                        if (typeCandidates.Contains(type))
                        {
                            Dictionary<string, ModelChangedEventArgs> table;
                            HashSet<string> exclusionBuf;
                            if (data is DiagramItem)
                            {
                                table = this.mItemFormatPainterTable;
                                exclusionBuf = itemBuf;
                            }
                            else if (data is DiagramLine)
                            {
                                table = this.mLineFormatPainterTable;
                                exclusionBuf = lineBuf;
                            }
                            else
                            {
                                table = null;
                                exclusionBuf = null;
                            }

                            if (table != null)
                            {
                                object propValue = pi.GetValue(data, null);
                                ModelChangedEventArgs e;
                                if (table.TryGetValue(pi.Name, out e))
                                {
                                    // Compares through EqualityComparer<T>.Default for the
                                    // property's declared type, built by reflection because T is
                                    // known only at run time. This way the type's own Equals
                                    // decides equality, rather than the identity of boxed values.
                                    Type comparerType = typeof(EqualityComparer<>).MakeGenericType(new Type[] { pi.PropertyType });
                                    if (comparerType != null)
                                    {
                                        PropertyInfo comparerProp = comparerType.GetProperty("Default", BindingFlags.Static | BindingFlags.Public);
                                        if (comparerProp != null)
                                        {
                                            object comparer = comparerProp.GetValue(null, null);
                                            if (comparer != null)
                                            {
                                                MethodInfo comparerMeth = comparer.GetType().GetMethod("Equals", new Type[] { pi.PropertyType, pi.PropertyType });
                                                if (comparerMeth != null)
                                                {
                                                    if (!(bool)comparerMeth.Invoke(comparer, new object[] { e.NewValue, propValue }))
                                                    {
                                                        // A name marked here stays in its table until the
                                                        // loop ends and is removed afterwards.
                                                        exclusionBuf.Add(pi.Name);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    table = null;
                                }
                                else
                                {
                                    // Both old and new values hold the source value;
                                    // ApplyFormatPainting copies them into the change it replays
                                    // on each target.
                                    e = new ModelChangedEventArgs(pi.Name, data, propValue, propValue);
                                    e.Model = this.mDiagramControl.Model;
                                    table.Add(pi.Name, e);
                                }
                            }
                        }
                    }
                }
            }

            // Exclusions are removed only after every part has been read, so every later part is
            // still compared with the first part's recorded value.
            foreach (string exclusion in itemBuf)
            {
                this.mItemFormatPainterTable.Remove(exclusion);
            }

            foreach (string exclusion in lineBuf)
            {
                this.mLineFormatPainterTable.Remove(exclusion);
            }

            // Clears the source selection so the parts the user selects next become the paint
            // targets, and announces the mode change to bindings.
            this.mDiagramControl.SelectedParts.Clear();
            this.mIsFormatPainting = true;
            this.OnPropertyChanged("IsFormatPainting");
        }

        /// <summary>
        /// Does nothing when the painter is already off, so IsFormatPainting is only announced when
        /// its value actually changes.
        /// </summary>
        public void StopFormatPainter()
        {
            if (!this.mIsFormatPainting)
            {
                return;
            }

            this.mIsFormatPainting = false;
            this.mItemFormatPainterTable = null;
            this.mLineFormatPainterTable = null;
            this.OnPropertyChanged("IsFormatPainting");
        }

        #endregion
    }
}
