/*
 * Adapts the program's diagram items and lines to a GoXam graph-links model, with long item ids as
 * node keys and strings as port parameters. GoXam calls the Find overrides to read keys, group
 * membership and link ends, and calls the Modify overrides, InsertLink and DeleteNode to write
 * them back. Group membership is held in two places, each item's ParentGroupId and each group's
 * SubitemIds, and the writing overrides update both together. Property changes made outside undo
 * or redo are recorded per property name and type, and ApplyAutoStyle replays the best-matching
 * recorded change onto a new item or line.
 */
#pragma warning disable 1591

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
    public partial class DiagramControl
    {
        private partial class DnaModel : Northwoods.GoXam.Model.GraphLinksModel<Ralbevio.LannoRex.Dna.Diagram.DiagramItem, long, string, Ralbevio.LannoRex.Dna.Diagram.DiagramLine>
        {
            #region Public Properties

            /// <summary>
            /// Line type for the next link that InsertLink creates. InsertLink reads it once and
            /// clears it, so it affects only one link; null means the Directed default.
            /// </summary>
            public System.Nullable<Ralbevio.LannoRex.Dna.Diagram.LineType> OverrideNewLineType
            {
                get
                {
                    return this.mOverrideNewLineType;
                }

                set
                {
                    this.mOverrideNewLineType = value;
                }
            }

            #endregion

            #region ModifyObjectState Handling

            /// <summary>
            /// Suspensions nest. Each call must be matched by ResumeAutoStyling, and auto-styling
            /// stays off while the counter is above zero, so two suspends need two resumes.
            /// </summary>
            public void SuspendAutoStyling()
            {
                this.mAutoStyleSuspendCount++;
            }

            public void ResumeAutoStyling()
            {
                // The guard keeps the counter from going negative, so an unmatched resume does
                // nothing rather than absorbing a later suspend.
                if (this.mAutoStyleSuspendCount > 0)
                {
                    this.mAutoStyleSuspendCount--;
                }
            }
            /// <summary>
            /// Item and line records are kept in separate tables, so an item is styled only from
            /// item changes and a line only from line changes.
            /// </summary>
            public void ApplyAutoStyle(Ralbevio.LannoRex.Dna.Diagram.DiagramItem item)
            {
                this.applyAutoStyle(item, this.mItemAutoStyles);
            }

            public void ApplyAutoStyle(Ralbevio.LannoRex.Dna.Diagram.DiagramLine line)
            {
                this.applyAutoStyle(line, this.mLineAutoStyles);
            }

            /// <summary>
            /// For each property name, picks the recorded change whose key type is the most derived
            /// type the target can be assigned to, then re-applies that change's new value to the
            /// target.
            /// </summary>
            private void applyAutoStyle(object target, System.Collections.Generic.Dictionary<StylePropertyKey, Northwoods.GoXam.Model.ModelChangedEventArgs> styles)
            {
                // Styling is skipped while suspended, during a Paste transaction (so pasted items
                // keep their own values), when the bound Info turns auto-styling off, and while
                // either Ctrl key is held down.
                if (this.mAutoStyleSuspendCount > 0 || this.UndoManager.CurrentTransactionName == "Paste" || this.Info != null && !this.Info.EnableAutoStyling || System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.LeftCtrl) == System.Windows.Input.KeyStates.Down || System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.RightCtrl) == System.Windows.Input.KeyStates.Down)
                {
                    return;
                }

                // The matching type comes from StyleHelper.GetTypeForObject, the same call
                // handlePartPropertyChanged uses when it builds keys, so recording and replay
                // compare the same kind of type.
                System.Type type = StyleHelper.GetTypeForObject(target);
                // Maps each property name to the key type and recorded change chosen so far, so at
                // most one change per property name is replayed.
                System.Collections.Generic.Dictionary<string, System.Collections.Generic.KeyValuePair<System.Type, Northwoods.GoXam.Model.ModelChangedEventArgs>> propagateTable = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.KeyValuePair<System.Type, Northwoods.GoXam.Model.ModelChangedEventArgs>>();
                foreach (System.Collections.Generic.KeyValuePair<StylePropertyKey, Northwoods.GoXam.Model.ModelChangedEventArgs> styleItem in styles)
                {
                    StylePropertyKey styleKey = styleItem.Key;
                    // Only keys whose type the target's type is assignable to take part; every
                    // other key is ignored.
                    if (styleKey.Type.IsAssignableFrom(type))
                    {
                        System.Collections.Generic.KeyValuePair<System.Type, Northwoods.GoXam.Model.ModelChangedEventArgs> tableKvp;
                        // The first applicable key met for a property name becomes the candidate.
                        if (!propagateTable.TryGetValue(styleItem.Key.Name, out tableKvp))
                        {
                            tableKvp = new System.Collections.Generic.KeyValuePair<System.Type, Northwoods.GoXam.Model.ModelChangedEventArgs>(styleKey.Type, styleItem.Value);
                            propagateTable.Add(styleItem.Key.Name, tableKvp);
                        }
                        else
                        {
                            // A later key replaces the candidate only if walking up its base-type
                            // chain reaches the candidate's type. Example with a Derived target:
                            // if ("P", Base) comes first and ("P", Derived) later, Derived's chain
                            // reaches Base, so Derived's change wins. In the reverse order, Base's
                            // chain never reaches Derived, so Derived still wins. Between keys on
                            // unrelated branches, the one met first stays.
                            System.Type checkType = styleKey.Type;
                            bool found = false;
                            while (checkType != typeof(System.Object))
                            {
                                if (checkType == tableKvp.Key)
                                {
                                    found = true;
                                    break;
                                }

                                checkType = checkType.BaseType;
                            }

                            if (found)
                            {
                                propagateTable[styleItem.Key.Name] = new System.Collections.Generic.KeyValuePair<System.Type, Northwoods.GoXam.Model.ModelChangedEventArgs>(styleKey.Type, styleItem.Value);
                            }
                        }
                    }
                }

                // Each chosen change is copied with the target as its data. The copy keeps the
                // recorded property name, old and new values and parameters, and is bound to this
                // model so that Redo writes the new value into the target.
                foreach (System.Collections.Generic.KeyValuePair<System.Type, Northwoods.GoXam.Model.ModelChangedEventArgs> kvp in propagateTable.Values)
                {
                    Northwoods.GoXam.Model.ModelChangedEventArgs e = new Northwoods.GoXam.Model.ModelChangedEventArgs(kvp.Value.PropertyName, target, kvp.Value.OldValue, kvp.Value.NewValue)
                    {
                        OldParam = kvp.Value.OldParam,
                        NewParam = kvp.Value.NewParam,
                        Model = this
                    };
                    // If CanRedo rejects the copied change, that property is left as it is.
                    if (e.CanRedo())
                    {
                        e.Redo();
                    }
                }
            }

            #endregion

            #region GoModel Overrides

            /// <summary>
            /// Returned names must match the keys added in InitializeNodeTemplates or
            /// InitializeGroupTemplates. Checks run top to bottom and the first matching type wins,
            /// so a subtype has to be tested before any listed base type. Shapes, plain groups and
            /// unlisted types get the empty category, which selects the dictionary's Default
            /// template.
            /// </summary>
            protected override string FindCategoryForNode(Ralbevio.LannoRex.Dna.Diagram.DiagramItem nodedata)
            {
                if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramShape)
                {
                    return string.Empty;
                }
                else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramImage)
                {
                    return "Image";
                }
                else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramGroup)
                {
                    return string.Empty;
                }
                else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramHorizontalSeparator)
                {
                    return "HorizontalSeparator";
                }
                else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramVerticalSeparator)
                {
                    return "VerticalSeparator";
                }
                else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramUIElement)
                {
                    // Control mockups are matched only inside this branch, so a mockup type gets
                    // its own category only if it is a DiagramUIElement.
                    if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramButton)
                    {
                        return "Button";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramGroupBox)
                    {
                        return "GroupBox";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramUIWindow)
                    {
                        return "Window";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramBrowser)
                    {
                        return "Browser";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramTabControl)
                    {
                        return "TabControl";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramPanel)
                    {
                        return "Panel";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramTextBox)
                    {
                        return "TextBox";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramTextArea)
                    {
                        return "TextArea";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramLabel)
                    {
                        return "Label";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramHorizontalScrollBar)
                    {
                        return "HorizontalScrollBar";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramVerticalScrollBar)
                    {
                        return "VerticalScrollBar";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramRadioButton)
                    {
                        return "RadioButton";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramCheckBox)
                    {
                        return "CheckBox";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramListBox)
                    {
                        return "ListBox";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramComboBox)
                    {
                        return "ComboBox";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramBreadcrumb)
                    {
                        return "Breadcrumb";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramMenuBar)
                    {
                        return "MenuBar";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramMenu)
                    {
                        return "Menu";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramHorizontalSplitter)
                    {
                        return "HorizontalSplitter";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramVerticalSplitter)
                    {
                        return "VerticalSplitter";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramTreeView)
                    {
                        return "TreeView";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramProgressBar)
                    {
                        return "ProgressBar";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramSlider)
                    {
                        return "Slider";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramTagCloud)
                    {
                        return "TagCloud";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramDataGrid)
                    {
                        return "DataGrid";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramCalendar)
                    {
                        return "Calendar";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramFormatBar)
                    {
                        return "FormatBar";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramAccordion)
                    {
                        return "Accordion";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramRibbon)
                    {
                        return "Ribbon";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramRibbonGroup)
                    {
                        return "RibbonGroup";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramSmallRibbonButton)
                    {
                        return "SmallRibbonButton";
                    }
                    else if (nodedata is Ralbevio.LannoRex.Dna.Diagram.DiagramLargeRibbonButton)
                    {
                        return "LargeRibbonButton";
                    }
                }

                // Also reached by a DiagramUIElement with none of the listed subtypes, which then
                // falls back to the default template.
                return string.Empty;
            }

            /// <summary>
            /// FindResource searches the control's resources and throws if a key is missing, so
            /// every resource name here must exist in the XAML. Category strings must be spelled
            /// exactly as FindCategoryForNode returns them, otherwise the node falls back to
            /// ShapeTemplate.
            /// </summary>
            internal static void InitializeNodeTemplates(DiagramControl resourceSource, Northwoods.GoXam.DataTemplateDictionary dictionary)
            {
                dictionary.Default = (System.Windows.DataTemplate)resourceSource.FindResource("ShapeTemplate");
                dictionary.Add("Image", (System.Windows.DataTemplate)resourceSource.FindResource("ImageTemplate"));
                dictionary.Add("Button", (System.Windows.DataTemplate)resourceSource.FindResource("ButtonTemplate"));
                dictionary.Add("TextBox", (System.Windows.DataTemplate)resourceSource.FindResource("TextBoxTemplate"));
                dictionary.Add("TextArea", (System.Windows.DataTemplate)resourceSource.FindResource("TextAreaTemplate"));
                dictionary.Add("Label", (System.Windows.DataTemplate)resourceSource.FindResource("LabelTemplate"));
                dictionary.Add("Breadcrumb", (System.Windows.DataTemplate)resourceSource.FindResource("BreadcrumbTemplate"));
                dictionary.Add("HorizontalScrollBar", (System.Windows.DataTemplate)resourceSource.FindResource("HorizontalScrollBarControlTemplate"));
                dictionary.Add("VerticalScrollBar", (System.Windows.DataTemplate)resourceSource.FindResource("VerticalScrollBarControlTemplate"));
                dictionary.Add("RadioButton", (System.Windows.DataTemplate)resourceSource.FindResource("RadioButtonTemplate"));
                dictionary.Add("CheckBox", (System.Windows.DataTemplate)resourceSource.FindResource("CheckBoxTemplate"));
                dictionary.Add("ListBox", (System.Windows.DataTemplate)resourceSource.FindResource("ListBoxTemplate"));
                dictionary.Add("ComboBox", (System.Windows.DataTemplate)resourceSource.FindResource("ComboBoxTemplate"));
                dictionary.Add("Menu", (System.Windows.DataTemplate)resourceSource.FindResource("MenuTemplate"));
                dictionary.Add("MenuBar", (System.Windows.DataTemplate)resourceSource.FindResource("MenuBarTemplate"));
                dictionary.Add("HorizontalSplitter", (System.Windows.DataTemplate)resourceSource.FindResource("HorizontalSplitterControlTemplate"));
                dictionary.Add("VerticalSplitter", (System.Windows.DataTemplate)resourceSource.FindResource("VerticalSplitterControlTemplate"));
                dictionary.Add("HorizontalSeparator", (System.Windows.DataTemplate)resourceSource.FindResource("HorizontalSeparatorTemplate"));
                dictionary.Add("VerticalSeparator", (System.Windows.DataTemplate)resourceSource.FindResource("VerticalSeparatorTemplate"));
                dictionary.Add("TreeView", (System.Windows.DataTemplate)resourceSource.FindResource("TreeViewTemplate"));
                dictionary.Add("ProgressBar", (System.Windows.DataTemplate)resourceSource.FindResource("ProgressBarTemplate"));
                dictionary.Add("Slider", (System.Windows.DataTemplate)resourceSource.FindResource("SliderTemplate"));
                dictionary.Add("TagCloud", (System.Windows.DataTemplate)resourceSource.FindResource("TagCloudTemplate"));
                dictionary.Add("DataGrid", (System.Windows.DataTemplate)resourceSource.FindResource("DataGridTemplate"));
                dictionary.Add("Calendar", (System.Windows.DataTemplate)resourceSource.FindResource("CalendarTemplate"));
                dictionary.Add("FormatBar", (System.Windows.DataTemplate)resourceSource.FindResource("FormatBarTemplate"));
                dictionary.Add("SmallRibbonButton", (System.Windows.DataTemplate)resourceSource.FindResource("SmallRibbonButtonTemplate"));
                dictionary.Add("LargeRibbonButton", (System.Windows.DataTemplate)resourceSource.FindResource("LargeRibbonButtonTemplate"));
            }

            /// <summary>
            /// Templates for items whose IsGroup is true. Container mockups such as GroupBox,
            /// Window and Ribbon are registered here rather than among the node templates, so new
            /// container categories belong on this side.
            /// </summary>
            internal static void InitializeGroupTemplates(DiagramControl resourceSource, Northwoods.GoXam.DataTemplateDictionary dictionary)
            {
                dictionary.Default = (System.Windows.DataTemplate)resourceSource.FindResource("GroupTemplate");
                dictionary.Add("GroupBox", (System.Windows.DataTemplate)resourceSource.FindResource("GroupBoxTemplate"));
                dictionary.Add("Window", (System.Windows.DataTemplate)resourceSource.FindResource("WindowTemplate"));
                dictionary.Add("Browser", (System.Windows.DataTemplate)resourceSource.FindResource("BrowserTemplate"));
                dictionary.Add("TabControl", (System.Windows.DataTemplate)resourceSource.FindResource("TabControlTemplate"));
                dictionary.Add("Panel", (System.Windows.DataTemplate)resourceSource.FindResource("PanelTemplate"));
                dictionary.Add("Accordion", (System.Windows.DataTemplate)resourceSource.FindResource("AccordionTemplate"));
                dictionary.Add("Ribbon", (System.Windows.DataTemplate)resourceSource.FindResource("RibbonTemplate"));
                dictionary.Add("RibbonGroup", (System.Windows.DataTemplate)resourceSource.FindResource("RibbonGroupTemplate"));
            }

            /// <summary>
            /// Creates the line object when GoXam asks for a new link between two nodes. With no
            /// bound Info it creates nothing and returns null.
            /// </summary>
            protected override Ralbevio.LannoRex.Dna.Diagram.DiagramLine InsertLink(Ralbevio.LannoRex.Dna.Diagram.DiagramItem fromdata, string fromparam, Ralbevio.LannoRex.Dna.Diagram.DiagramItem todata, string toparam)
            {
                if (this.Info != null)
                {
                    Ralbevio.LannoRex.Dna.Diagram.DiagramLine linkdata = new Ralbevio.LannoRex.Dna.Diagram.DiagramLine(this.Info)
                    {
                        LineType = this.mOverrideNewLineType.HasValue ? this.mOverrideNewLineType.GetValueOrDefault() : Ralbevio.LannoRex.Dna.Diagram.LineType.Direct
                    };
                    // Cleared right after use so the override applies to exactly one link.
                    this.mOverrideNewLineType = null;
                    // Ends are stored as item ids plus port names, the same fields that the
                    // FindFrom and FindTo overrides read back.
                    linkdata.FromItemId = this.FindKeyForNode(fromdata);
                    linkdata.FromItemPort = fromparam;
                    linkdata.ToItemId = this.FindKeyForNode(todata);
                    linkdata.ToItemPort = toparam;
                    // Styling runs before InsertLink adds the line, so the recorded line styles
                    // are already set when the link enters the model.
                    this.ApplyAutoStyle(linkdata);
                    this.InsertLink(linkdata);
                    return linkdata;
                }

                return null;
            }

            protected override string FindCategoryForLink(Ralbevio.LannoRex.Dna.Diagram.DiagramLine linkdata)
            {
                return string.Empty;
            }

            /// <summary>
            /// Null maps to 0, which the rest of the model reads as no item; for example, a
            /// ParentGroupId of 0 means the item is top-level.
            /// </summary>
            protected override long FindKeyForNode(Ralbevio.LannoRex.Dna.Diagram.DiagramItem nodedata)
            {
                return nodedata != null ? nodedata.Id : 0;
            }

            /// <summary>
            /// IsGroup decides whether GoXam treats the item as a group and takes its template from
            /// the group dictionary. Here and in the overrides below, nodedata is used without a
            /// null check.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override bool FindIsGroupForNode(Ralbevio.LannoRex.Dna.Diagram.DiagramItem nodedata)
            {
                return nodedata.IsGroup;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override long FindGroupKeyForNode(Ralbevio.LannoRex.Dna.Diagram.DiagramItem nodedata)
            {
                return nodedata.ParentGroupId;
            }

            /// <summary>
            /// A group with no member list reports an empty sequence instead of null.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override System.Collections.IEnumerable FindMemberNodeKeysForNode(Ralbevio.LannoRex.Dna.Diagram.DiagramItem nodedata)
            {
                return nodedata.SubitemIds ?? new long[0];
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override long FindFromNodeKeyForLink(Ralbevio.LannoRex.Dna.Diagram.DiagramLine linkdata)
            {
                return linkdata.FromItemId;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override long FindToNodeKeyForLink(Ralbevio.LannoRex.Dna.Diagram.DiagramLine linkdata)
            {
                return linkdata.ToItemId;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override string FindFromParameterForLink(Ralbevio.LannoRex.Dna.Diagram.DiagramLine linkdata)
            {
                return linkdata.FromItemPort;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override string FindToParameterForLink(Ralbevio.LannoRex.Dna.Diagram.DiagramLine linkdata)
            {
                return linkdata.ToItemPort;
            }

            /// <summary>
            /// Ports compare by plain string equality, so two null ports match and names are
            /// case-sensitive.
            /// </summary>
            protected override bool IsEqualPortParameters(string a, string b)
            {
                return a == b;
            }

            /// <summary>
            /// Once bound, reports the item's existing Id as acceptable without asking the base
            /// logic to change it; before binding, the base logic decides.
            /// </summary>
            protected override bool MakeNodeKeyUnique(Ralbevio.LannoRex.Dna.Diagram.DiagramItem nodedata)
            {
                if (this.Info != null)
                {
                    return true;
                }

                return base.MakeNodeKeyUnique(nodedata);
            }

            /// <summary>
            /// Entry point GoXam uses when a node's containing group changes. Calls through here
            /// always take part in the drop-time chain check.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void ModifyGroupNodeKey(Ralbevio.LannoRex.Dna.Diagram.DiagramItem nodedata, long groupkey)
            {
                this.modifyGroupNodeKey(nodedata, groupkey, false);
            }

            /// <summary>
            /// Keeps both sides of membership in step: it removes the id from the old group's
            /// SubitemIds, sets ParentGroupId, adds the id to the new group's SubitemIds, and then
            /// raises GroupingUpdated. ignoreDropState is true only for the internal call that
            /// moves the last member out of a group that is being dissolved.
            /// </summary>
            private void modifyGroupNodeKey(Ralbevio.LannoRex.Dna.Diagram.DiagramItem nodedata, long groupkey, bool ignoreDropState)
            {
                // this.Info == null means that this DnaModel is not bound yet and initializing.
                if (this.Info != null && nodedata != null)
                {
                    // A key of 0 means no group, so these stay null for a move to or from the top
                    // level.
                    Ralbevio.LannoRex.Dna.Diagram.DiagramItem oldGroupData = (nodedata.ParentGroupId != 0) ? this.Info.Items.GetById(nodedata.ParentGroupId) : null;
                    Ralbevio.LannoRex.Dna.Diagram.DiagramItem newGroupData = (groupkey != 0) ? this.Info.Items.GetById(groupkey) : null;

                    // Stays null unless the drop branch below runs. In that case it collects the
                    // DiagramGroup chain above the item, so that groups left nearly empty can be
                    // dissolved after the move.
                    System.Collections.Generic.List<Ralbevio.LannoRex.Dna.Diagram.DiagramItem> oldChainItems = null;
                    if (oldGroupData != null)
                    {
                        if (!ignoreDropState && this.mIsHandlingDrop && oldGroupData is Ralbevio.LannoRex.Dna.Diagram.DiagramGroup && !(newGroupData is Ralbevio.LannoRex.Dna.Diagram.DiagramGroup))
                        {
                            // After dragging out a part from a groupbox, GoWPF WPFDiagram.HandleDrop calls this.ModifyGroupNodeKey.
                                    // But the logic is wrong. It does not see whether this group box (old owner of the part) is contained by
                                    // the new owner. So if this group box does not belong to anywhere else, then it is removed. If it is contained, we must not
                                    // touch it because under that situation GoWPF will take a wrong look into this control tree chain.

                            // The logic requires the ParentGroupId to be registered forehand before the actual model modification takes place.
                                    // The model modification is when the part actually moves inside the visual tree.

                            oldChainItems = new System.Collections.Generic.List<Ralbevio.LannoRex.Dna.Diagram.DiagramItem>();

                            // Walks up through consecutive DiagramGroup ancestors and stops at the
                            // first owner that is not a DiagramGroup, or at the top. Example: X
                            // sits in DiagramGroup G1 inside GroupBox B and is dropped onto B.
                            // G1's parent is B, which is the new owner, so the method returns and
                            // nothing changes.
                            Ralbevio.LannoRex.Dna.Diagram.DiagramItem check = oldGroupData;
                            bool containedByNewOwner = false;
                            while (check is Ralbevio.LannoRex.Dna.Diagram.DiagramGroup)
                            {
                                oldChainItems.Add(check);
                                if (check.ParentGroupId != 0)
                                {
                                    check = this.Info.Items.GetById(check.ParentGroupId);
                                    if (check == newGroupData)
                                    {
                                        containedByNewOwner = true;
                                        // Although cannot add part containment reciprocal loop, but very old groupbox might enclose something:
                                        // Good -> (Bad -> (Embrace (-> (... -> Good))))
                                    }
                                }
                                else
                                {
                                    check = null;
                                }
                            }

                            // Returning here leaves ParentGroupId, both SubitemIds lists and the
                            // GroupingUpdated event untouched.
                            if (containedByNewOwner)
                            {
                                return;
                            }
                        }

                        // Runs for every move that has an old group, including ordinary moves that
                        // skip the chain check.
                        oldGroupData.SubitemIds.Remove(nodedata.Id);
                    }

                    nodedata.ParentGroupId = groupkey;

                    if (newGroupData != null)
                    {
                        if (newGroupData.SubitemIds == null)
                        {
                            newGroupData.SubitemIds = new System.Collections.Generic.List<long>();
                        }

                        newGroupData.SubitemIds.Add(nodedata.Id);
                    }

                    // Example: G1 held X and Y. After X leaves, G1 holds only Y, so Y is moved to
                    // G1's parent (or to the top level if G1 had no parent), and then G1 is
                    // removed.
                    if (oldChainItems != null)
                    {
                        foreach (Ralbevio.LannoRex.Dna.Diagram.DiagramItem oldChainItem in oldChainItems)
                        {
                            // Groups left with one item or fewer are deleted.
                            if (oldChainItem is Ralbevio.LannoRex.Dna.Diagram.DiagramGroup && oldChainItem.SubitemIds.Count <= 1)
                            {
                                // The recursive call passes ignoreDropState so it skips the chain
                                // walk. It also takes the remaining member out of oldChainItem's
                                // SubitemIds, leaving the group empty before RemoveNode runs.
                                if (oldChainItem.SubitemIds.Count == 1)
                                {
                                    // Although it already is a move, as oldChainItem is removed, its containee becomes NEW containee.
                                    this.modifyGroupNodeKey(this.Info.Items.GetById(oldChainItem.SubitemIds[0]), (oldChainItem.ParentGroupId != 0) ? this.Info.Items.GetById(oldChainItem.ParentGroupId).Id : 0, true);
                                }

                                // The group is removed only after its remaining member, if any,
                                // has been moved out.
                                this.RemoveNode(oldChainItem);
                            }
                        }
                    }

                    // No event is raised while undo or redo is replaying, or when the item stays
                    // in the same group.
                    if (!this.UndoManager.IsUndoingRedoing && oldGroupData != newGroupData)
                    {
                        this.OnGroupingUpdated(new Ralbevio.LannoRex.Dna.UI.Diagram.DiagramControl.GroupingUpdatedEventArgs(nodedata, oldGroupData, newGroupData));
                    }
                }
            }

            /// <summary>
            /// Node key and port are written together, so each end matches what
            /// FindFromNodeKeyForLink and FindFromParameterForLink read back; ModifyLinkToPort does
            /// the same for the other end.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void ModifyLinkFromPort(Ralbevio.LannoRex.Dna.Diagram.DiagramLine linkdata, long nodekey, string portparam)
            {
                linkdata.FromItemId = nodekey;
                linkdata.FromItemPort = portparam;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void ModifyLinkToPort(Ralbevio.LannoRex.Dna.Diagram.DiagramLine linkdata, long nodekey, string portparam)
            {
                linkdata.ToItemId = nodekey;
                linkdata.ToItemPort = portparam;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void ModifyMemberNodeKeys(Ralbevio.LannoRex.Dna.Diagram.DiagramItem nodedata, System.Collections.IEnumerable membernodekeys)
            {
                // Only an IList<long> or null is stored. Any other enumerable leaves SubitemIds as
                // it was, and items that are not groups are never changed.
                System.Collections.Generic.IList<long> memberKeyList = membernodekeys as System.Collections.Generic.IList<long>;

                if (nodedata.IsGroup && (memberKeyList != null || membernodekeys == null))
                {
                    // We ignore a HashSet<long> here because XML serializer doesn't handle an ICollection very well.
                    nodedata.SubitemIds = memberKeyList;
                }
            }

            /// <summary>
            /// The counter is nonzero while GoXam replays a change during undo or redo.
            /// handlePartPropertyChanged checks it, so replayed values are not recorded as new
            /// auto-styles. The finally block restores the counter even if the base throws, so
            /// recording cannot stay switched off.
            /// </summary>
            protected override void ChangeDataValue(Northwoods.GoXam.Model.ModelChangedEventArgs e, bool undo)
            {
                try
                {
                    this.mUndoRedoCount++;
                    base.ChangeDataValue(e, undo);
                }
                finally
                {
                    this.mUndoRedoCount--;
                }
            }

            /// <summary>
            /// Base handling runs first, then the change is passed to the auto-style recorder.
            /// </summary>
            protected override void HandleNodePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                base.HandleNodePropertyChanged(sender, e);
                this.handlePartPropertyChanged(e);
            }

            /// <summary>
            /// Before the item is removed, it is taken out of its parent's SubitemIds; if it is a
            /// group, its direct members move up one level. Example: group G in parent P has
            /// members A and B. P.SubitemIds changes from [G, C] to [C, A, B], and A and B get P's
            /// id as their ParentGroupId.
            /// </summary>
            protected override void DeleteNode(Ralbevio.LannoRex.Dna.Diagram.DiagramItem nodedata)
            {
                // this.Info == null means that this DnaModel is not bound yet and initializing.
                if (this.Info != null)
                {
                    long groupKey = nodedata.ParentGroupId;
                    Ralbevio.LannoRex.Dna.Diagram.DiagramItem oldGroupData;
                    // When the parent lookup fails, groupKey becomes 0, so the deleted group's
                    // members are moved to the top level.
                    if (this.Info.Items.TryGetById(groupKey, out oldGroupData) && oldGroupData != null)
                    {
                        if (oldGroupData.SubitemIds.Contains(nodedata.Id))
                        {
                            oldGroupData.SubitemIds.Remove(nodedata.Id);
                        }
                    }
                    else
                    {
                        groupKey = 0;
                    }

                    if (nodedata.IsGroup && nodedata.SubitemIds != null)
                    {
                        foreach (long subKey in nodedata.SubitemIds)
                        {
                            Ralbevio.LannoRex.Dna.Diagram.DiagramItem subitem;
                            if (this.Info.Items.TryGetById(subKey, out subitem))
                            {
                                // Only members whose ParentGroupId still points at this group are
                                // moved; ids that no longer resolve to an item are skipped.
                                if (subitem.ParentGroupId == nodedata.Id)
                                {
                                    subitem.ParentGroupId = groupKey;
                                    if (oldGroupData != null)
                                    {
                                        oldGroupData.SubitemIds.Add(subitem.Id);
                                    }
                                }
                            }
                        }
                    }
                }

                // Base deletion runs in every case, including the unbound case where no membership
                // is adjusted.
                base.DeleteNode(nodedata);
            }

            #endregion

            #region Private Methods

            /// <summary>
            /// Records the change under every type, from the data's type up its base chain, that
            /// AutoStylePropertyTable lists for this property name, replacing any earlier record
            /// for that key. Example: if the table lists property P for both Derived and Base, and
            /// P changes on a Derived item, then both (P, Derived) and (P, Base) now hold this
            /// change, so later items of either type can pick it up.
            /// </summary>
            private void handlePartPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
            {
                // Skips changes replayed through ChangeDataValue during undo or redo.
                if (this.mUndoRedoCount == 0)
                {
                    // Only ModelChangedEventArgs carry the old and new values needed for replay;
                    // plain PropertyChangedEventArgs are ignored.
                    Northwoods.GoXam.Model.ModelChangedEventArgs modelArgs = e as Northwoods.GoXam.Model.ModelChangedEventArgs;
                    if (modelArgs != null && modelArgs.Data != null)
                    {
                        System.Type t = StyleHelper.GetTypeForObject(modelArgs.Data);
                        System.Collections.Generic.HashSet<System.Type> types;
                        if (StyleHelper.AutoStylePropertyTable.TryGetValue(e.PropertyName, out types))
                        {
                            while (t != typeof(System.Object))
                            {
                                if (types.Contains(t))
                                {
                                    System.Collections.Generic.Dictionary<StylePropertyKey, Northwoods.GoXam.Model.ModelChangedEventArgs> dict;
                                    // Data that is neither a DiagramItem nor a DiagramLine is
                                    // walked but never recorded.
                                    if (modelArgs.Data is Ralbevio.LannoRex.Dna.Diagram.DiagramItem)
                                    {
                                        dict = this.mItemAutoStyles;
                                    }
                                    else if (modelArgs.Data is Ralbevio.LannoRex.Dna.Diagram.DiagramLine)
                                    {
                                        dict = this.mLineAutoStyles;
                                    }
                                    else
                                    {
                                        dict = null;
                                    }

                                    StylePropertyKey key = new StylePropertyKey(e.PropertyName, t);
                                    if (dict != null)
                                    {
                                        dict[key] = modelArgs;
                                    }
                                }

                                t = t.BaseType;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Lines use the same recorder, which files their changes in the line table.
            /// </summary>
            protected override void HandleLinkPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                base.HandleLinkPropertyChanged(sender, e);
                this.handlePartPropertyChanged(e);
            }

            #endregion
        }
    }
}

#pragma warning restore 1591
