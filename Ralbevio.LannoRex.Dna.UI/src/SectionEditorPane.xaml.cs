/*
 * Hosts a rich-text editor for one section and swaps the document whenever the Section dependency
 * property changes. updateSection moves the weak listeners to the new section, and refresh saves
 * the outgoing document to the project before it loads the new section body or hides the editor.
 * Edits reach the project only through SaveDocToProject, which runs on refresh, on deactivation
 * (deferred to Background priority), on project save and update, and before every print, export,
 * mail or publish. Requirements added to the section are queued from weak events and shown one at
 * a time in a popup, while a second popup offers the context's defining requirement. A nested
 * command scope sends editing commands to the comparison pane when focus is there.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using System.Windows.Xps.Packaging;
using Ralbevio.LannoRex.Dna;
using Ralbevio.LannoRex.Dna.Actions;
using ActiproSoftware.Windows.Controls.Ribbon;
using System.ComponentModel;
using ActiproSoftware.Windows;
using Ralbevio.LannoRex.Dna.Ors;
using System.Threading;
using Ralbevio.LannoRex.Dna.UI.Ors;
using Ralbevio.LannoRex.Dna.UI.Commands;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal sealed partial class SectionEditorPane : ContentPane, IWeakEventListener, IDisposable
	{
		/// <summary>
		/// The primary editor. It is replaced only through SetEditor, which disposes the previous
		/// one and rewires events, title bindings, child-pane registration and the status bar.
		/// </summary>
		private DocumentEditor				mEditor;
		/// <summary>
		/// Set while SetEditor assigns Section from the editor's document id, so the refresh
		/// started by OnSectionChanged returns early.
		/// </summary>
		private bool						mIsRefreshing;
		/// <summary>
		/// True for the whole of SetEditor. refresh and BindToProject skip their work meanwhile, so
		/// a half-wired editor is never saved or loaded.
		/// </summary>
		private bool						mIsSettingEditor;
		private bool						mIsDisposed;
		/// <summary>
		/// The last defining requirement offered in popDefining. updateDefiningRequirement pops in
		/// again only when the context's defining requirement differs from it, so the same
		/// requirement is not offered over and over.
		/// </summary>
		private Requirement					mShownDefiningRequirement;
		/// <summary>
		/// Requirements added to the section but not yet shown, in FIFO order.
		/// showAddedRequirements dequeues one per pop-in, and updateSection clears the queue when
		/// the section changes.
		/// </summary>
		private Queue<Requirement>			mUnshownAddedRequirements;

		//	Dependency Properties
		#region X:SectionEditorPane.Section
		public static readonly DependencyProperty SectionProperty
					  = DependencyProperty.Register("Section"
										, typeof(Section)
										, typeof(SectionEditorPane)
										, new FrameworkPropertyMetadata(null, OnSectionChanged));
		#endregion
		#region X:SectionEditorPane.SecondEditorHeight
		/// <summary>
		/// Height of the comparison pane, read from and written to the application settings in
		/// LoadGlobalSettings and SaveGlobalSettings. No metadata is registered, so it starts at
		/// 0.0.
		/// </summary>
		public static readonly DependencyProperty SecondEditorHeightProperty
					  = DependencyProperty.Register("SecondEditorHeight"
										, typeof(double)
										, typeof(SectionEditorPane));
		#endregion
		#region X:SectionEditorPane.ForceIsDirty
		/// <summary>
		/// Read-only to other code: only this class can set it through the key. When true,
		/// SaveDocToProject writes the body even if the editor reports no changes. loadDocument and
		/// every successful save reset it to false.
		/// </summary>
		private static readonly DependencyPropertyKey ForceIsDirtyPropertyKey
					  = DependencyProperty.RegisterReadOnly(
											"ForceIsDirty"
										, typeof(bool)
										, typeof(SectionEditorPane)
										, new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Public identifier of the read-only property, for GetValue and bindings. Writes must go
		/// through ForceIsDirtyPropertyKey.
		/// </summary>
		public static readonly DependencyProperty ForceIsDirtyProperty
					  = ForceIsDirtyPropertyKey.DependencyProperty;
		#endregion

		/// <summary>
		/// Used by XAML. It passes null, so the other constructor creates a fresh DocumentEditor.
		/// </summary>
		public SectionEditorPane() : this(null)
		{ }

		/// <summary>
		/// Order matters here. InitializeComponent must run first because SetEditor uses named
		/// elements such as editorContainer, pnlTitle and statusBar. The queue must exist before
		/// SetEditor, because SetEditor may assign Section, which runs updateSection and clears the
		/// queue.
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public SectionEditorPane(DocumentEditor editor)
		{
			InitializeComponent();

			mUnshownAddedRequirements = new Queue<Requirement>();

			if (editor != null)
			{
				SetEditor(editor);
			}
			else
			{
				SetEditor(new DocumentEditor());
			}

			RegisterChildPane(secondEditor);

			FocusHelper.SetInitialElement(this, mEditor);			

			// Installs SecondPaneCommandManager as this pane's command handler. Its methods
			// forward editing commands to the comparison pane when focus is there.
			SetCommandHandler(new SecondPaneCommandManager(this));

			DependencyPropertyDescriptor descr;
			// Property descriptors observe the comparison pane's dependency properties from
			// outside that class, keeping the creator's snapshot id and comparing flag in step.
			// Dispose removes each of these registrations.
			descr = DependencyPropertyDescriptor.FromProperty(SnapshotComparisonPane.SnapshotProperty
															, typeof(SnapshotComparisonPane));
			descr.AddValueChanged(secondEditor
						, new EventHandler(secondEditor_SnapshotChanged));

			descr = DependencyPropertyDescriptor.FromProperty(SnapshotComparisonPane.IsComparingProperty
															  , typeof(SnapshotComparisonPane));
			descr.AddValueChanged(secondEditor
						, new EventHandler(secondEditor_IsComparingChanged));

			// Watching IsActive drives the popups on activation and the deferred save on
			// deactivation.
			descr = DependencyPropertyDescriptor.FromProperty(IsActiveProperty, typeof(ContentPane));
			descr.AddValueChanged(this, new EventHandler(this_IsActiveChanged));

			// Focus changes in the comparison editor must also recompute IsActive, because
			// CalculateIsActive treats keyboard focus inside either editor as active.
			secondEditor.Editor.Editor.GotFocus += new RoutedEventHandler(handleEditorFocusChange);
			secondEditor.Editor.Editor.LostFocus += new RoutedEventHandler(handleEditorFocusChange);
		}

		#region X:properties
		/// <summary>
		/// Setting this runs OnSectionChanged. That saves the editor's current document through
		/// refresh and then loads the new section.
		/// </summary>
		public Section Section
		{
			get { return (Section) GetValue(SectionProperty); }
			set { SetValue(SectionProperty, value); }
		}
		
		public double SecondEditorHeight
		{
			get { return (double) GetValue(SecondEditorHeightProperty); }
			set { SetValue(SecondEditorHeightProperty, value); }
		}
		public bool ForceIsDirty
		{
			get { return (bool) GetValue(ForceIsDirtyProperty); }
			private set { SetValue(ForceIsDirtyPropertyKey, value); }
		}
		/// <summary>
		/// Typed view of the base creator; the cast throws if the pane was made by another creator
		/// type. This pane keeps the section id and the comparison state in it up to date.
		/// </summary>
		public new SectionPaneCreator Creator
		{
			get { return (SectionPaneCreator) base.Creator; }
		}
		public DocumentEditor Editor
		{
			get { return mEditor; }
		}
		#endregion

		#region X:IDisposable Members
		public override bool IsDisposed
		{
			get { return mIsDisposed; }
		}
		#endregion

		#region X:ContentPane Members

		#region X:Calculators
		/// <summary>
		/// Falls back to a resource string when no section is shown. ResetTitle calls this again
		/// after Section or the section's Name changes.
		/// </summary>
		protected override string CalculateTitle()
		{
			if (Section != null)
			{
				return Section.Name;
			}
			return Properties.Resources.SectionEditorPane_EmptyTitle;
		}

		protected override ImageSource CalculateImageSource()
		{
			return Images.MakeSectionImage(Section);
		}

		/// <summary>
		/// Adds one case to the base rule: the pane is active when no element holds keyboard focus
		/// but either editor's text area still reports keyboard focus within.
		/// </summary>
		protected override bool CalculateIsActive()
		{
			return base.CalculateIsActive()
				   || (Keyboard.FocusedElement == null
					   && (mEditor.Editor.IsKeyboardFocusWithin
						   || secondEditor.editor.Editor.IsKeyboardFocusWithin));
		}
		#endregion

		#region X:Events
		/// <summary>
		/// Dependency property callbacks are static, so the owner is recovered by cast and both
		/// values are forwarded.
		/// </summary>
		private static void OnSectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var self = (SectionEditorPane) d;
			self.updateSection((Section) e.OldValue
							 , (Section) e.NewValue);
		}

		/// <summary>
		/// Old-section listeners are removed before anything else, so events from a section no
		/// longer shown stop reaching this pane. Without a context, the creator, ActiveSection,
		/// title and image are left untouched.
		/// </summary>
		private void updateSection(Section oldSection, Section newSection)
		{
			if (oldSection != null)
			{
				CollectionChangedEventManager.RemoveListener(
						oldSection.DefinedRequirements, this);
				PropertyChangedEventManager.RemoveListener(
						oldSection, this, "Name");
			}

			if (Context!= null)
			{
				if (newSection != null)
				{
					Creator.SectionId = newSection.Id;
					ActiveSection = newSection;
					ResetTitle();
					ResetImageSource();
				}
				else
				{
					// A SectionId of 0 in the creator stands for no section.
					Creator.SectionId = 0;
					ActiveSection = null;
					ResetTitle();
					ResetImageSource();
				}
			}

			// Runs before the new listeners are attached but after Section holds the new value.
			// The defining prompt therefore reflects whether the new section already contains that
			// requirement.
			updateDefiningRequirement();
			secondEditor.Section = newSection;
			
			if (newSection != null)
			{
				CollectionChangedEventManager.AddListener(
						newSection.DefinedRequirements, this);
				PropertyChangedEventManager.AddListener(
						newSection, this, "Name");
			}

			// Queued requirements belong to the old section, so they are dropped.
			mUnshownAddedRequirements.Clear();
			// The editor still holds the previous section's document at this point, so refresh
			// saves it before it loads the new one.
			refresh();
		}

		protected override void DefiningRequirementChanged(Requirement requirement)
		{
			updateDefiningRequirement();
		}

		/// <summary>
		/// On deactivation the save is queued at Background priority with the current Section as
		/// argument. saveCurrentDocumentAfterDelay then skips the save if the pane has switched
		/// sections in between.
		/// </summary>
		private void this_IsActiveChanged(object sender, EventArgs e)
		{
			if (IsActive)
			{
				updateDefiningRequirement();
				showAddedRequirements();
			}
			else
			{
				//	save after letting everything else update
				this.Dispatcher.BeginInvoke(
						new Action<Section>(saveCurrentDocumentAfterDelay)
					  , System.Windows.Threading.DispatcherPriority.Background
					  , Section);
			}
		}

		/// <summary>
		/// Only one popup shows at a time. When one fades out, the defining prompt gets the first
		/// chance and then the next queued addition, because showAddedRequirements waits while
		/// popDefining is popped in.
		/// </summary>
		private void popup_FadeOutCompleted(object sender, EventArgs e)
		{
			if (IsActive)
			{
				updateDefiningRequirement();
				showAddedRequirements();
			}
		}

		/// <summary>
		/// The prompt is offered only when the context's defining requirement is missing from the
		/// shown section, the added popup is hidden, and this requirement was not the last one
		/// offered. Example: R is not in the section, popAdded is hidden and
		/// mShownDefiningRequirement is null, so R is stored and popped in; a later call with R
		/// again changes nothing. In every case that fails the outer test, the Add link is disabled
		/// and the prompt hidden.
		/// </summary>
		private void updateDefiningRequirement()
		{
			if (IsActive && Context != null && Context.Project != null
			 && Context.DefiningRequirement != null && Section != null
			 && !Section.DefinedRequirements.Contains(Context.DefiningRequirement))
			{
				if (!popAdded.IsPoppedIn
				 && Context.DefiningRequirement != mShownDefiningRequirement)
				{
					mShownDefiningRequirement = Context.DefiningRequirement;
					lnkAddDefinedRequirementToSection.IsEnabled = true;
					popDefining.PopIn();
				}
			}
			else
			{
				lnkAddDefinedRequirementToSection.IsEnabled = false;
				popDefining.Hide();
			}
		}

		/// <summary>
		/// Shows at most one requirement per call, and only when neither popup is visible; the rest
		/// wait for a fade-out or the next activation. When the pane is inactive or has no section,
		/// the popup is hidden but the queue is kept.
		/// </summary>
		private void showAddedRequirements()
		{
			if (IsActive && Context != null && Context.Project != null
			 && Section != null)
			{
				if (!popDefining.IsPoppedIn && !popAdded.IsPoppedIn
				 && mUnshownAddedRequirements.Count > 0)
				{
					reqAdded.Requirement = mUnshownAddedRequirements.Dequeue();
					popAdded.PopIn();
				}
			}
			else
			{
				popAdded.Hide();
			}
		}

		/// <summary>
		/// Rechecks every condition, since the context or section may have changed after the prompt
		/// appeared. The change goes through the controller as an action.
		/// </summary>
		private void lnkAddDefinedRequirementToSection_Click(object sender, RoutedEventArgs e)
		{
			if (Context != null && Context.Project != null
			 && Context.DefiningRequirement != null && Section != null
			 && !Section.DefinedRequirements.Contains(Context.DefiningRequirement))
			{
				var action = new DefineRequirementInSectionAction();
				action.SectionId = Section.Id;
				action.RequirementId = Context.DefiningRequirement.Id;
				Context.Controller.Execute(action);
				popDefining.Hide();
			}
		}

		private void lnkClearDefiningRequirement_Click(object sender, RoutedEventArgs e)
		{
			if (Context != null && Context.Project != null
			 && Context.DefiningRequirement != null)
			{
				Context.DefiningRequirement = null;
				popDefining.Hide();
			}
		}

		/// <summary>
		/// A null id in the creator means no comparison snapshot is open.
		/// </summary>
		private void secondEditor_SnapshotChanged(object sender, EventArgs e)
		{
			if (secondEditor.Snapshot != null)
			{
				Creator.SecondPaneSnapshotId = secondEditor.Snapshot.Id;
			}
			else
			{
				Creator.SecondPaneSnapshotId = null;
			}
		}

		private void secondEditor_IsComparingChanged(object sender, EventArgs e)
		{
			Creator.SecondPaneIsComparing = secondEditor.IsComparing;
		}

		#region X:Commands
		/// <summary>
		/// Maps each command to its can-execute and execute pair. All exports, sends and publishing
		/// share canExport, which requires a project and a section.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		protected override void InitializeCommands(CommandTable commandTable)
		{
			commandTable.AddCommand(ProjectCommands.AddRequirement
								  , canAddRequirement
								  , executeAddRequirement);

			commandTable.AddCommand(ProjectCommands.SectionProperties
								  , canSectionProperties
								  , executeSectionProperties);

			commandTable.AddCommand(ApplicationCommands.Print
								  , canPrint, executePrint);
			commandTable.AddCommand(ApplicationCommands.PrintPreview
								  , canPrintPreview, executePrintPreview);

			commandTable.AddCommand(SpecCommands.ExportAsDocx,
									canExport, executeExportAsDocx);
			commandTable.AddCommand(SpecCommands.ExportAsPdf,
									canExport, executeExportAsPdf);
			commandTable.AddCommand(SpecCommands.ExportAsRtf,
									canExport, executeExportAsRtf);
			commandTable.AddCommand(SpecCommands.ExportAsHtm,
									canExport, executeExportAsHtm);
			commandTable.AddCommand(SpecCommands.Export,
									canExport, executeExport);
			commandTable.AddCommand(SpecCommands.SendAsDoc,
									canExport, executeSendAsDoc);
			commandTable.AddCommand(SpecCommands.SendAsPdf,
									canExport, executeSendAsPdf);
			commandTable.AddCommand(SpecCommands.PublishToOrs
								  , canExport, executePublishToOrs);
		}
		#endregion
		#endregion

		#region X:Utility
		/// <summary>
		/// The central reload step. It does nothing while SetEditor is running. It saves the
		/// editor's current document unless the controller is executing an action. It loads only a
		/// section that belongs to the context's project, and otherwise unloads.
		/// </summary>
		private void refresh()
		{
			if (mIsRefreshing || mIsSettingEditor)
			{
				return;
			}

			if (Context != null && Context.Project != null)
			{
				if (mEditor.DocumentId.HasValue
				 && !Context.Controller.IsExecutingAction)
				{
					SaveDocToProject();
				}
			}

			if (Context != null && Context.Project != null
			 && Section != null
			 && Section.Project == Context.Project)
			{
				loadDocument();
			}
			else
			{
				unloadDocument();
			}
		}

		/// <summary>
		/// Closes any open comparison and clears the forced dirty flag. The body is read from
		/// storage on first use. The editor reloads only when its document id differs from the
		/// section's IdPair, so a refresh for the section already shown leaves the editor's content
		/// as it is. A null body loads an empty document tagged with the section's id.
		/// </summary>
		private void loadDocument()
		{
			secondEditor.Snapshot = null;
			ForceIsDirty = false;

			if (!Section.IsBodyLoaded)
			{
				Section.LoadBody(Context.Storage);
			}

			byte[] docData = Section.GetBody();

			if (mEditor.DocumentId != Section.IdPair)
			{
				if (docData != null)
				{
					mEditor.LoadDocument(docData, Section.IdPair);
				}
				else
				{
					mEditor.LoadEmptyDocument(Section.IdPair);
				}
			}

			mEditor.Visibility = Visibility.Visible;
			header.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Clears DataContext and hides both the editor and the header links, leaving the pane
		/// blank.
		/// </summary>
		private void unloadDocument()
		{
			DataContext = null;
			mEditor.UnloadDocument();
			mEditor.Visibility = Visibility.Collapsed;
			header.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Runs at Background priority after deactivation. It saves only if the pane still shows
		/// the same section, the editor still holds that section's document, the pane is still
		/// inactive, and keyboard focus is not inside a Ribbon.
		/// </summary>
		private void saveCurrentDocumentAfterDelay(Section currentSection)
		{
			if (Section == currentSection && currentSection != null)
			{
				if (mEditor.DocumentId.HasValue
				 && mEditor.DocumentId == currentSection.IdPair
				 && !IsActive
				 && TreeUtility.FindAncestor<Ribbon>(
						Keyboard.FocusedElement as DependencyObject) == null)
				{
					SaveDocToProject();
				}
			}
		}

		/// <summary>
		/// The only path that writes the editor's content into the project. It needs a loaded
		/// document that is dirty or forced dirty and whose id is still among the project's
		/// sections, so a removed section is not written back. The body is stored against the
		/// section whose id the editor's document carries.
		/// </summary>
		private void SaveDocToProject()
		{
			if (Context != null && Context.Project != null
			 && mEditor.DocumentId.HasValue && (mEditor.IsDirty || ForceIsDirty)
			 && Context.Project.Sections.ContainsId(mEditor.DocumentId.Value.Value))
			{
				Context.Project.UpdateSectionBody(Context.Project.Sections.GetById(mEditor.DocumentId.Value.Value),
												  mEditor.SaveDocument(),
												  Context.Storage);

				ForceIsDirty = false;
			}
		}

		/// <summary>
		/// Focus is deferred to Background priority, so it is applied after pending layout and
		/// other queued dispatcher work.
		/// </summary>
		internal void FocusEditor()
		{
			if (mEditor != null)
			{
				Dispatcher.BeginInvoke(new Action(()
									   => mEditor.Editor.Focus())
									 , System.Windows.Threading.DispatcherPriority.Background);
			}
		}

		/// <summary>
		/// The old editor is detached from events, the title panel and menu items; it saves its
		/// settings when there is a context, is unregistered, removed from the container and
		/// disposed. The new editor is wired the same way. The title panel's left margin follows
		/// the editor's TextAreaLeftMargin, and both title elements scale with its Zoom, so the
		/// header lines up with the text at any zoom.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		internal void SetEditor(DocumentEditor editor)
		{
			if (editor == null)
			{
				throw new ArgumentNullException("editor");
			}
			// Passing the current editor does nothing; otherwise it would be disposed and then
			// wired up again.
			if (editor == mEditor)
			{
				return;
			}
			try
			{
				mIsSettingEditor = true;

				if (mEditor != null)
				{
					mEditor.IsDirtyChanged -= mEditor_IsDirtyChanged;
					mEditor.DroppedItems -= mEditor_DroppedItems;

					mEditor.Editor.GotFocus -= handleEditorFocusChange;
					mEditor.Editor.LostFocus -= handleEditorFocusChange;
					pnlTitle.ClearValue(MarginProperty);
					pnlTitle.ClearValue(LayoutTransformProperty);
					pnlTitle.ClearValue(LayoutTransformProperty);
					mEditor.SetExtraMenuItems(null);

					if (Context != null)
					{
						mEditor.ForceSaveSettings();
					}

					RemoveChildPane(mEditor);

					editorContainer.Children.Clear();
					mEditor.Dispose();
				}
				mEditor = editor;

				mEditor.IsDirtyChanged += mEditor_IsDirtyChanged;
				mEditor.DroppedItems += mEditor_DroppedItems;

				mEditor.Editor.GotFocus += handleEditorFocusChange;
				mEditor.Editor.LostFocus += handleEditorFocusChange;

				mEditor.IsTabStop = true;
				mEditor.SetExtraMenuItems(new object[] { new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button(ProjectCommands.AddRequirement)
																										  , new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button(ProjectCommands.DefineRequirement)});				
				RegisterChildPane(mEditor);

				editorContainer.Children.Add(mEditor);

				Binding binding = new Binding("TextAreaLeftMargin");
				binding.Source = mEditor;
				binding.Converter = (IValueConverter) FindResource("DoubleToThicknessPartConverter");
				binding.ConverterParameter = ThicknessParts.Left;
				pnlTitle.SetBinding(MarginProperty, binding);

				ScaleTransform transform = new ScaleTransform();
				binding = new Binding("Zoom");
				binding.Source = mEditor;
				BindingOperations.SetBinding(transform, ScaleTransform.ScaleXProperty, binding);
				BindingOperations.SetBinding(transform, ScaleTransform.ScaleYProperty, binding);
				pnlTitle.LayoutTransform = transform;
				imgTitle.LayoutTransform = transform;

				// A pane without its own context adopts the editor's context.
				if (Context == null && mEditor.Context != null)
				{
					SetContext(this, mEditor.Context);
				}

				// When the editor already holds a document, Section is looked up from that
				// document's id. mIsRefreshing keeps the OnSectionChanged path from reloading
				// while Section is assigned.
				if (mEditor.DocumentId != null && Context != null)
				{
					try
					{
						mIsRefreshing = true;

						Section section = Context.Project.Sections
												 .GetById(mEditor.DocumentId.Value.Value);
						Section = section;
					}
					finally
					{
						mIsRefreshing = false;
						refresh();
					}
				}

				statusBar.PrimaryEditor = editor;
			}
			finally
			{
				mIsSettingEditor = false;
			}
		}

		/// <summary>
		/// All dropped requirements are grouped under one mergeable history entry held open by
		/// ExecuteHold, each as its own action inside it. Ids whose type is not "REQ", unknown ids
		/// and requirements already in the section are skipped. Example: dropping REQ 5, REQ 7 and
		/// a section id, with 5 already defined, runs one action for 7 and finishes the hold. If
		/// nothing was added, the empty hold is undone and e.Handled stays false.
		/// </summary>
		private void mEditor_DroppedItems(object sender, DroppedItemsEventArgs e)
		{
			if (Context != null && Context.Project != null && Section != null)
			{
				var historyAction = new MergableTransactionAction(
					Properties.Resources.SectionEditorPane_DropRequirements);

				Context.Controller.ExecuteHold(historyAction);

				try
				{
					//	Add requirements that are not already part of this section.  Note
					//	that each requirement gets its own action so we can undo just the
					//	current requirement when just the current section is shown.
					foreach (IdPair idPair in e.IdPairs)
					{
						Requirement requirement;

						if (idPair.IdType == "REQ"
						 && Context.Project.Requirements.TryGetById(idPair.Value, out requirement)
						 && !Section.DefinedRequirements.Contains(requirement))
						{
							var action = new DefineRequirementInSectionAction();
							action.RequirementId = requirement.Id;
							action.SectionId = Section.Id;
							Context.Controller.Execute(action);
						}
					}
				}
				finally
				{
					if (historyAction.HasActions)
					{
						e.Handled = true;
						Context.Controller.FinishHold();
					}
					else
					{
						Context.Controller.Undo();
					}
				}
			}
		}

		private void handleEditorFocusChange(object sender, RoutedEventArgs e)
		{
			ResetIsActive();
		}

		private void mEditor_IsDirtyChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Opens the comparison against the newest snapshot by CreationDate that contains this
		/// section. Nothing happens if no snapshot contains it or a comparison is already open.
		/// </summary>
		private void lnkOpenSecondPane_Click(object sender, RoutedEventArgs e)
		{
			if (Context != null && Context.Project != null && Section != null
			 && secondEditor.Snapshot == null)
			{
				Snapshot snapshot = Context.Project.Snapshots
							 .Where(snapshot_ => snapshot_.CheckHasSection(Section.Id))
							 .OrderByDescending(snapshot_ => snapshot_.CreationDate)
							 .FirstOrDefault();

				if (snapshot != null)
				{
					secondEditor.Snapshot = snapshot;
				}
			}
		}

		private void lnkCloseSecondPane_Click(object sender, RoutedEventArgs e)
		{
			if (secondEditor.Snapshot != null)
			{
				secondEditor.Snapshot = null;
			}
		}
		#endregion

		#region X:Event handlers
		/// <summary>
		/// Effects are rebuilt from None on every DragEnter and DragOver. A section dragged from
		/// this application permits Copy, and whatever GetSupportedDropEffects reports for the data
		/// is added, both masked by AllowedEffects. Example: AllowedEffects Copy|Move, an own
		/// section, and the helper returning None give Copy. Marking the event handled keeps WPF
		/// from applying its default effects.
		/// </summary>
		private void checkSupportedEffects(DragEventArgs e)
		{
			e.Effects = DragDropEffects.None;

		    if (Context != null && Context.Project != null
		        && e.Data.GetDataPresent(typeof (DraggedSectionInfo)))
		    {
		        var info = (DraggedSectionInfo) e.Data.GetData(typeof (DraggedSectionInfo));
		        if (info.IsFromCurrentApplication)
		        {
		            e.Effects |= e.AllowedEffects & DragDropEffects.Copy;
		        }
		    }

		    var effects = ContentPane.GetSupportedDropEffects(e.Data);
			if (effects != DragDropEffects.None)
			{
				e.Effects |= e.AllowedEffects & effects;
			}

			e.Handled = true;
		}

		private void gridContent_DragEnter(object sender, DragEventArgs e)
		{
			checkSupportedEffects(e);
		}

		private void gridContent_DragOver(object sender, DragEventArgs e)
		{
			checkSupportedEffects(e);
		}

		/// <summary>
		/// Only copy drops are acted on. A section from this application that still exists in the
		/// project replaces the shown one, and through refresh the current one is saved first.
		/// Other data goes to the shared HandleDrop, with the window as target, or this pane when
		/// it has no window.
		/// </summary>
		private void gridContent_Drop(object sender, DragEventArgs e)
		{
			if ((e.Effects & DragDropEffects.Copy) == DragDropEffects.Copy)
			{
				if (e.Data.GetDataPresent(typeof(DraggedSectionInfo)))
				{
					var info = (DraggedSectionInfo) e.Data.GetData(typeof(DraggedSectionInfo));

					if (Context != null && Context.Project != null
					 && info.IsFromCurrentApplication
					 && Context.Project.Sections.ContainsId(info.Id))
					{
						Section = Context.Project.Sections.GetById(info.Id);
					}
				}
				else
				{
				    ContentPane.HandleDrop(e.Data, (IInputElement) Window.GetWindow(this) ?? this);
				}

				e.Handled = true;
			}
		}
		#endregion

		#region X:implementation
		private bool canAddRequirement(ICommand command, object parameter)
		{
			return Context != null && Context.Project != null && Section != null;
		}

		/// <summary>
		/// The new requirement and its dialog share one held history entry. On OK, the requirement
		/// is also defined in the section if one is still shown, and the entry is sealed and
		/// committed as one undo step. On cancel, UndoTo rolls back to the entry and removes the
		/// new requirement again. The dialog edits a facade over the requirement, looked up by the
		/// id the add action reports.
		/// </summary>
		private bool executeAddRequirement(ICommand command, object parameter)
		{
			if (Context != null && Context.Project != null && Section != null)
			{
				var action1 = new AddRequirementAction(Context.Project);
				var historyAction = new MergableTransactionAction(CommandUtility.GetCommandText(command));
				Context.Controller.ExecuteHold(historyAction);
				Context.Controller.Execute(action1);

				var dlg = new RequirementPropertiesDialog();
				SetContext(dlg, Context);
				dlg.Requirement = new RequirementFacade(
									Context.Project.Requirements.GetById(
										action1.Facade.Id));

				if (Context.ShowDialog(dlg) == true)
				{
					if (Section != null)
					{
						var action2 = new DefineRequirementInSectionAction();
						action2.RequirementId = action1.Facade.Id;
						action2.SectionId = Section.Id;
						Context.Controller.Execute(action2);
					}
					historyAction.Seal();
					Context.Controller.FinishHold();
				}
				else
				{
					Context.Controller.UndoTo(historyAction);
				}

				return true;
			}

			return false;
		}

		private bool canPrintPreview(ICommand command, object parameter)
		{
			return Context != null && Context.Project != null && Section != null;
		}

		/// <summary>
		/// Saves first so the output includes unsaved edits. The generator runs asynchronously
		/// while the modal progress dialog is shown; the XPS bytes are read once it closes. A null
		/// result returns false and shows nothing.
		/// </summary>
		private bool executePrintPreview(ICommand command, object parameter)
		{
			if (Context != null && Context.Project != null && Section != null)
			{
				SaveDocToProject();
				byte[] xpsBytes;

				using (SectionDocumentGenerator generator = new SectionDocumentGenerator(Context.Project, Context.Storage, Section, Context.DirectProjectSettings))
				{
					var dialog = new ProgressDialog(generator, Properties.Resources.Document_ProgressDialogTitle);
					generator.StartAsync();
					Context.ShowDialog(dialog);
					xpsBytes = generator.GetGeneratedXps();
				}

				if (xpsBytes != null)
				{
					PrintingHelper.PrintPreviewDocument(Context, xpsBytes, Title);
					return true;
				}
				else
				{
					return false;
				}
			}

			return false;
		}

		private bool canPrint(ICommand command, object parameter)
		{
			return Context != null && Context.Project != null && Section != null;
		}

		/// <summary>
		/// Same generation path as print preview, but the XPS goes to the printer.
		/// </summary>
		private bool executePrint(ICommand command, object parameter)
		{
			if (Context != null && Context.Project != null && Section != null)
			{
				SaveDocToProject();
				byte[] xpsBytes;

				using (SectionDocumentGenerator generator = new SectionDocumentGenerator(Context.Project, Context.Storage, Section, Context.DirectProjectSettings))
				{
					var dialog = new ProgressDialog(generator, Properties.Resources.Document_ProgressDialogTitle);
					generator.StartAsync();
					Context.ShowDialog(dialog);
					xpsBytes = generator.GetGeneratedXps();
				}

				if (xpsBytes != null)
				{
					PrintingHelper.PrintDocument(Context, xpsBytes, Title);
					return true;
				}
				else
				{
					return false;
				}
			}

			return false;
		}

		/// <summary>
		/// Publishing needs stored project data. Without storage, the global Save command runs
		/// first, and publishing stops if storage is still missing. An access check dialog then
		/// decides which wizard page opens first.
		/// </summary>
		private bool executePublishToOrs(ICommand command, object parameter)
		{
			if (Context.Storage == null)
			{
				Context.GlobalScope.ExecuteCommand(ApplicationCommands.Save, null);
			}

			if (Context.Storage == null)
			{
				return false;
			}

			var checkDlg = new OrsAccessCheckDialog(true);

			if (Context.ShowDialog(checkDlg).Value)
			{
				OnlineReview publishedItem = new OnlineReview(Context.Project, true);
				// The review is marked as a trial when no license key is set.
				publishedItem.IsTrial = String.IsNullOrEmpty(LicenseUtility.LicenseKey);
				publishedItem.ReviewService = OrsServiceHelper.GetService();
				publishedItem.Title = Section.Name;
				CalculateTitle();
				WizardDialog wizard = null;
				WizardPage page = null;
				
				// The account status picks the wizard's first page: review details for an active
				// user, e-mail validation for an unconfirmed one, and account creation for a new
				// user. A user with no account or an expired one gets account creation only while
				// evaluation days remain; otherwise an error is shown and nothing is published.
				if (checkDlg.Status == OrsAccountStatus.ActiveUser)
				{
					page = new Ors.ReviewDetailsPage(publishedItem, Context);
				}
				else if (checkDlg.Status == OrsAccountStatus.UnconfirmedUser)
				{
					page = new Ors.ValidateEmailPage(publishedItem, Context);
				}
				else if (checkDlg.Status == OrsAccountStatus.NewUser)
				{
					page = new Ors.CreateAccountPage(publishedItem, Context);
				}
				else if (checkDlg.Status == OrsAccountStatus.NoUser || checkDlg.Status == OrsAccountStatus.ExpiredUser)
				{
					if (LicenseUtility.RemainingEvaluationDays > 0)
					{
						page = new Ors.CreateAccountPage(publishedItem, Context);
					}
					else
					{
						MessageBox.Show(Window.GetWindow(this), "Your evaluation period has expired.", "LannoRex DNA", MessageBoxButton.OK, MessageBoxImage.Error);
						return false;
					}
				}

				wizard = new WizardDialog(page, "Publish Document", "Images\\Commands\\PublishToOrs32.png");

				if (Context.ShowDialog(wizard) == true)
				{
					// After the wizard succeeds, the section is rendered to XPS in a temp file
					// with a GUID name, and the upload dialog sends that file. Only a confirmed
					// upload records the review in the project and saves the project to storage.
					Guid guid = Guid.NewGuid();
					string fileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), string.Format(CultureInfo.InvariantCulture, "{0}.xps", guid.ToString()));

					using (FileStream file = File.Open(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
					{
						using (SectionDocumentGenerator generator = new SectionDocumentGenerator(Context.Project, Context.Storage, Section, Context.DirectProjectSettings))
						{
							var dialog = new ProgressDialog(generator, Properties.Resources.Document_ProgressDialogTitle);
							generator.StartAsync();
							Context.ShowDialog(dialog); byte[] docBytes = generator.GetGeneratedXps();
							if (docBytes == null)
							{
								return false;
							}
							file.Write(docBytes, 0, docBytes.Length);
						}
					}

					var uploadDlg = new OrsPublishReviewProgressDialog(publishedItem, fileName);

					if (Context.ShowDialog(uploadDlg) == true)
					{
						Context.Project.AddOnlineReview(publishedItem);
						Context.Storage.SaveProject(Context.Project);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Shared by all export commands: it saves edits, generates the document behind a progress
		/// dialog, and writes the file only when IsFinished is true. The file is then opened with
		/// the shell. Errors from that launch are shown in a message box, except the three fatal
		/// exception types, which are rethrown.
		/// </summary>
		private void export(string fileName, Aspose.Words.SaveFormat format)
		{
			SaveDocToProject();

			using (SectionDocumentGenerator generator = new SectionDocumentGenerator(Context.Project, Context.Storage, Section, Context.DirectProjectSettings))
			{
				var dialog = new ProgressDialog(generator, Properties.Resources.Document_ProgressDialogTitle);
				generator.StartAsync();
				Context.ShowDialog(dialog);

				if (generator.IsFinished)
				{
					using (FileStream file = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
					{
						generator.SaveConvertedDocument(file, format);
					}
					
					try
					{
						launchFile(fileName);
					}
					catch (Exception ex)
					{
						if (ex is OutOfMemoryException || ex is ThreadAbortException || ex is StackOverflowException)
						{
							throw;
						}
						else
						{
							Context.MessageBox(String.Format(CultureInfo.CurrentCulture,
								Properties.Resources.Document_ExportError, ex.Message));
						}
					}
				}
			}
		}

		private bool canExport(ICommand command, object parameter)
		{
			return Context != null && Context.Project != null && Section != null;
		}

		private bool executeExportAsHtm(ICommand command, object parameter)
		{			
			var dlg = new Microsoft.Win32.SaveFileDialog();
			dlg.Filter = Properties.Resources.DocumentViewer_HtmlFilter;
			dlg.DefaultExt = "html;htm";
			dlg.FileName = Section.Name;

			if (Context.ShowDialog(dlg) == true)
			{
				export(dlg.FileName, Aspose.Words.SaveFormat.Html);
				return true;
			}

			return false;
		}

		private bool executeExportAsRtf(ICommand command, object parameter)
		{
			var dlg = new Microsoft.Win32.SaveFileDialog();
			dlg.Filter = Properties.Resources.DocumentViewer_RtfFilter;
			dlg.DefaultExt = "rtf";
			dlg.FileName = Section.Name;

			if (Context.ShowDialog(dlg) == true)
			{
				export(dlg.FileName, Aspose.Words.SaveFormat.Rtf);
				return true;
			}

			return false;
		}
		
		private bool executeExportAsPdf(ICommand command, object parameter)
		{
			var dlg = new Microsoft.Win32.SaveFileDialog();
			dlg.Filter = Properties.Resources.DocumentViewer_PdfFilter;
			dlg.DefaultExt = "pdf";
			dlg.FileName = Section.Name;

			if (Context.ShowDialog(dlg) == true)
			{
				export(dlg.FileName, Aspose.Words.SaveFormat.Pdf);
				return true;
			}

			return false;
		}

		private bool executeExportAsDocx(ICommand command, object parameter)
		{
			var dlg = new Microsoft.Win32.SaveFileDialog();
			dlg.Filter = Properties.Resources.DocumentViewer_DocxFilter;
			dlg.DefaultExt = "docx";
			dlg.FileName = Section.Name;

			if (Context.ShowDialog(dlg) == true)
			{
				export(dlg.FileName, Aspose.Words.SaveFormat.Docx);
				return true;
			}

			return false;
		}

		private bool executeExport(ICommand command, object parameter)
		{
			var dlg = new Microsoft.Win32.SaveFileDialog();
			dlg.Filter = Properties.Resources.DocumentExport_SaveFilter;

			if (Context.ShowDialog(dlg) == true)
			{
				Aspose.Words.SaveFormat format;

				// FilterIndex is 1-based and must follow the entry order of
				// DocumentExport_SaveFilter: 1 Rtf, 2 Html, 3 Doc, 4 Odt, 5 Xps, 6 Text. Any other
				// index shows an error and still returns true, so the command counts as handled.
				switch (dlg.FilterIndex)
				{
					case 1:
						format = Aspose.Words.SaveFormat.Rtf;
						break;

					case 2:
						format = Aspose.Words.SaveFormat.Html;
						break;

					case 3:
						format = Aspose.Words.SaveFormat.Doc;
						break;

					case 4:
						format = Aspose.Words.SaveFormat.Odt;
						break;

					case 5:
						format = Aspose.Words.SaveFormat.Xps;
						break;

					case 6:
						format = Aspose.Words.SaveFormat.Text;
						break;

					default:
						Context.MessageBox(Properties.Resources.DocumentExport_InvalidFormatError, Properties.Resources.DialogTitle);
						return true; //	just get out
				}

				export(dlg.FileName, format);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Saves edits and generates the document behind a progress dialog. Once it is finished,
		/// the document is converted to the requested format and attached to a MAPI mail whose
		/// subject is the section name. Any failure other than the three fatal types is reported in
		/// a message box.
		/// </summary>
		private void sendMail(Aspose.Words.SaveFormat format)
		{
			SaveDocToProject();

			using (SectionDocumentGenerator generator = new SectionDocumentGenerator(Context.Project, Context.Storage, Section, Context.DirectProjectSettings))
			{
				var dialog = new ProgressDialog(generator
											  , Properties.Resources.Document_ProgressDialogTitle);
				generator.StartAsync();
				Context.ShowDialog(dialog);

				if (generator.IsFinished)
				{
					try
					{
						// The temp name is made unique from the section name plus docx for Docx
						// and pdf for every other format.
						string filename = MapiUtility
							.GetUniqueTempName(String.Format(
													  CultureInfo.InvariantCulture
													, "{0}.{1}", Section.Name
													, (format == Aspose
																 .Words
																 .SaveFormat
																 .Docx
													   ? "docx" : "pdf")));

						using (FileStream file = File.Open(filename,
										FileMode.Create,
										FileAccess.Write,
										FileShare.None))
						{
							generator.SaveConvertedDocument(file, format);
						}

						//	Wait for the file handles to get released so we can delete
						//	the temp file.
						System.Windows.Application.Current.Dispatcher.Invoke(
							System.Windows.Threading.DispatcherPriority.Background,
							new ThreadStart(delegate { })); 

						// A false return is turned into an exception so it is reported through the
						// same message box as other failures.
						if (!MapiUtility.SendMail(Section.Name, filename))
						{
							throw new InvalidOperationException(
								Properties.Resources.SpecCommands_SendEmailError);
						}

						// Deleting the temp file is best effort; lock, access and path errors
						// leave it in place without a message.
						try
						{
							File.Delete(filename);
						}
						catch (System.UnauthorizedAccessException)
						{}
						catch (System.ArgumentException)
						{}
						catch (System.IO.IOException)
						{}
						catch (System.NotSupportedException)
						{}
					}
					catch (Exception ex)
					{
						if (ex is OutOfMemoryException || ex is ThreadAbortException || ex is StackOverflowException)
						{
							throw;
						}
						else
						{
							Context.MessageBox(
									String.Format(CultureInfo.CurrentCulture,
												  Properties.Resources
															.Document_ExportError
												, ex.Message));
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true even when sending failed, because sendMail reports its own errors.
		/// </summary>
		private bool executeSendAsDoc(ICommand command, object parameter)
		{
			sendMail(Aspose.Words.SaveFormat.Docx);
			return true;
		}

		private bool executeSendAsPdf(ICommand command, object parameter)
		{
			sendMail(Aspose.Words.SaveFormat.Pdf);
			return true;
		}

		/// <summary>
		/// Opens the file with its associated program. A missing association or file is ignored, so
		/// an export still counts as done.
		/// </summary>
		private static void launchFile(string fileName)
		{
			try
			{
				System.Diagnostics.Process.Start(fileName);
			}
			catch (System.ComponentModel.Win32Exception)
			{}
			catch (System.IO.FileNotFoundException)
			{}
		}

		private bool canSectionProperties(ICommand command, object parameter)
		{
			return Context != null && Context.Project != null && Section != null;
		}
		
		/// <summary>
		/// Requests a project update before the dialog opens, and the dialog edits a binding facade
		/// of the section rather than the section itself.
		/// </summary>
		private bool executeSectionProperties(ICommand command, object parameter)
		{
			if (Context != null && Context.Project != null)
			{
				Section section = Section;
				if (section != null)
				{
					Context.RequestProjectUpdate();
					var dlg = new SectionPropertiesDialog();
					dlg.Section = FacadeSpecifier.RealFacade(FacadeBuilder.GetBindingFacade<Section>(section));
					SetContext(dlg, Context);
					Context.ShowDialog(dlg, Properties.Resources.Section_EditProperties);
				}
			}
			return false;
		}
		#endregion
		#endregion

		#region X:ProjectPane implementation
		/// <summary>
		/// Listening to the project's section collection lets ReceiveWeakEvent close the pane when
		/// its section is removed. Reloading is skipped while SetEditor runs.
		/// </summary>
		protected override void BindToProject(Project oldProject, Project project)
		{	
			if (oldProject != null)
			{
				CollectionChangedEventManager.RemoveListener(
						oldProject.Sections, this);
			}
			if (project != null)
			{
				CollectionChangedEventManager.AddListener(
						project.Sections, this);
			}

			if (!mIsSettingEditor)
			{
				refresh();
			}
		}

		protected override void LoadGlobalSettings()
		{
			SecondEditorHeight = Properties.Settings.Default
										   .SectionEditorPane_SecondEditorHeight;
		}

		protected override void SaveGlobalSettings()
		{
			Properties.Settings.Default.SectionEditorPane_SecondEditorHeight
				= SecondEditorHeight;
		}

		/// <summary>
		/// Every project save, settings save and update flushes the editor first, so what the
		/// project writes includes the current text.
		/// </summary>
		protected override void SaveProjectSettings()
		{
			SaveDocToProject();
		}
		
		protected override void UpdateProject()
		{
			SaveDocToProject();		//	more info is in the status bar so
									//	make sure it's up to date
		}
		protected override void ProjectSaving(Project project)
		{
			SaveDocToProject();
		}
		#endregion

		#region X:IWeakEventListener Members
		/// <summary>
		/// A change to the section collection closes the pane when the shown section's id is gone
		/// from the project; the close runs in finally, after the result is decided. A change to
		/// this section's DefinedRequirements queues the added requirements and tries to show one.
		/// Only Name is subscribed for PropertyChanged, so that event just refreshes the title.
		/// Returning true tells the manager the event was handled.
		/// </summary>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			bool isChecked = false;

			try
			{
				if (managerType == typeof(CollectionChangedEventManager))
				{
					RootItemCollection<Section> sections = sender as RootItemCollection<Section>;
					if (sections != null && Section != null)
					{
						if (!Context.Project.Sections.ContainsId(Section.Id))
						{
							isChecked = true;
						}
					}
					else
					{
						// Only Add notifications are queued; removals, resets and moves are
						// ignored. A collection that is not the current section's
						// DefinedRequirements is ignored by the reference check.
						var definedRequirements = sender as ReferenceTargetCollection<Section, Requirement>;
						if (definedRequirements != null && Section != null
						 && definedRequirements == Section.DefinedRequirements)
						{
							var collEvent = e as NotifyCollectionChangedEventArgs;
							if (collEvent != null && collEvent.Action == NotifyCollectionChangedAction.Add)
							{
								foreach (Requirement requirement in collEvent.NewItems)
								{
									mUnshownAddedRequirements.Enqueue(requirement);
								}
								showAddedRequirements();
							}
						}
					}

					return true;
				}
				else if (managerType == typeof(PropertyChangedEventManager))
				{
					ResetTitle();
					return true;
				}

				return false;
			}
			finally
			{
				if (isChecked && Context != null)
				{
					Context.ContentPaneManager.ClosePane(this);
				}
			}
		}
		#endregion

		#region X:IDisposable Members
		/// <summary>
		/// RemoveValueChanged matches handlers by delegate target and method, so these new delegate
		/// instances remove the ones added in the constructor. The weak collection listeners are
		/// not removed here.
		/// </summary>
		public new void Dispose()
		{
			DependencyPropertyDescriptor descr;
			descr = DependencyPropertyDescriptor.FromProperty(SnapshotComparisonPane.SnapshotProperty
															, typeof(SnapshotComparisonPane));
			descr.RemoveValueChanged(this.secondEditor
						, new EventHandler(secondEditor_SnapshotChanged));

			descr = DependencyPropertyDescriptor.FromProperty(SnapshotComparisonPane.IsComparingProperty
															  , typeof(SnapshotComparisonPane));
			descr.RemoveValueChanged(this.secondEditor
						, new EventHandler(secondEditor_IsComparingChanged));

			descr = DependencyPropertyDescriptor.FromProperty(IsActiveProperty, typeof(ContentPane));
			descr.RemoveValueChanged(this, new EventHandler(this_IsActiveChanged));
			
			if (Section != null)
			{
				PropertyChangedEventManager.RemoveListener(
						Section, this, "Name");
			}

			mEditor.Dispose();
			mIsDisposed = true;
			secondEditor.Dispose();
			popAdded.Dispose();
			popDefining.Dispose();
		}
		#endregion

		/// <summary>
		/// Command scope for the pane. When keyboard focus is in the comparison pane, or the
		/// command belongs to SnapshotComparisonCommands, it forwards the command there. Otherwise
		/// it declines, so the primary editor handles it.
		/// </summary>
		private class SecondPaneCommandManager : IInterfaceScope
		{
			private SectionEditorPane mOwner;
		    /// <summary>
		    /// Editing commands that stop at the comparison pane even when it cannot run them, so
		    /// an edit aimed at the comparison never falls through to the primary editor.
		    /// </summary>
		    private static HashSet<RoutedCommand> mDocumentCommands
		        = new HashSet<RoutedCommand>(new[]
		            {
						EditingCommands.AlignCenter,
						EditingCommands.AlignJustify,
						EditingCommands.AlignLeft,
						EditingCommands.AlignRight,
						EditingCommands.Backspace,
						EditingCommands.DecreaseFontSize,
						EditingCommands.DecreaseIndentation,
						EditingCommands.Delete,
						EditingCommands.DeleteNextWord,
						EditingCommands.DeletePreviousWord,
						EditingCommands.EnterLineBreak,
						EditingCommands.EnterParagraphBreak,
						EditingCommands.CorrectSpellingError,
						EditingCommands.IgnoreSpellingError,
						EditingCommands.IncreaseFontSize,
						EditingCommands.IncreaseIndentation,
						EditingCommands.TabBackward,
						EditingCommands.TabForward,
						EditingCommands.ToggleBold,
						EditingCommands.ToggleBullets,
						EditingCommands.ToggleInsert,
						EditingCommands.ToggleItalic,
						EditingCommands.ToggleNumbering,
						EditingCommands.ToggleSubscript,
						EditingCommands.ToggleSuperscript,
						EditingCommands.ToggleUnderline,
						ApplicationCommands.Cut,
						ApplicationCommands.Delete,
						ApplicationCommands.Replace
		            });

			public SecondPaneCommandManager(SectionEditorPane owner)
			{
				mOwner = owner;
			}

			/// <summary>
			/// Reports the command as executable only when it belongs to the comparison pane and
			/// that pane can run it.
			/// </summary>
			public bool CanExecuteCommand(ICommand command, object parameter)
			{
				if (isSecondEditorCommand(command))
				{
					if (mOwner.secondEditor.CanExecuteCommand(command, parameter))
					{
						return true;
					}
					else if (mOwner.secondEditor.IsFinalInterfaceScope(command))
					{
						return false;
					}
				}

				return false;
			}

			/// <summary>
			/// A command the comparison pane declines but claims as final is still reported as
			/// executed. It is swallowed instead of being passed on.
			/// </summary>
			public bool ExecuteCommand(ICommand command, object parameter)
			{
				if (isSecondEditorCommand(command))
				{
					if (mOwner.secondEditor.ExecuteCommand(command, parameter))
					{
						return true;
					}
					else if (mOwner.secondEditor.IsFinalInterfaceScope(command))
					{
						//	cancel
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// Final for the comparison pane's own final commands, any command owned by
			/// DocumentCommands, and the editing commands in mDocumentCommands, but only when
			/// isSecondEditorCommand holds.
			/// </summary>
			public bool IsFinalInterfaceScope(ICommand command)
			{
				if (isSecondEditorCommand(command))
				{
				    if (mOwner.secondEditor.IsFinalInterfaceScope(command)) 
						return true;

					RoutedCommand routedCommand = command as RoutedCommand;

					if (routedCommand != null)
					{
						if (routedCommand.OwnerType == typeof(DocumentCommands))
						{
							return true;
						}
						else if (mDocumentCommands.Contains(routedCommand))
						{
							return true;
						}
					}
				}

				return false;
			}

			/// <summary>
			/// Focus counts when it is within the comparison pane, or within its inner editor,
			/// which is checked only while that editor is not disposed. Commands owned by
			/// SnapshotComparisonCommands go to the comparison pane regardless of focus.
			/// </summary>
			private bool isSecondEditorCommand(ICommand command)
			{
				bool isInEditors = mOwner.secondEditor.IsKeyboardFocusWithin
								   || (!mOwner.secondEditor.Editor.IsDisposed
									   && mOwner.secondEditor.Editor.Editor.IsKeyboardFocusWithin);

				if (!isInEditors)
				{
					RoutedCommand routedCommand = command as RoutedCommand;
					if (routedCommand != null)
					{
						isInEditors = routedCommand.OwnerType == typeof(SnapshotComparisonCommands);
					}
				}

				return isInEditors;
			}
	    }
	}
}
