using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
using Ralbevio.LannoRex.Dna.UI.Properties;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Commands;
using Color=System.Drawing.Color;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal sealed partial class DocumentEditor
	{
		#region UseZoomSettings Dependency Property
		/// <summary>
		/// This is a property-change token for static access to the UseZoomSettings property.
		/// </summary>
		public static DependencyProperty UseZoomSettingsProperty = DependencyProperty.Register("UseZoomSettings", typeof(bool), typeof(DocumentEditor), new FrameworkPropertyMetadata(true));
		#endregion




		#region IsDirty Dependency Property

		/// <summary>
		/// The key stays private, so only this class can set IsDirty; outside code sees just the
		/// read-only IsDirtyProperty, and every change runs OnIsDirtyChanged.
		/// </summary>
		private static readonly DependencyPropertyKey IsDirtyPropertyKey = DependencyProperty.RegisterReadOnly("IsDirty", typeof(bool), typeof(DocumentEditor), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsDirtyChanged)));
		/// <summary>
		/// This is a read-only property-change token for static access to the IsDirty property.
		/// </summary>
		public static readonly DependencyProperty IsDirtyProperty = IsDirtyPropertyKey.DependencyProperty;
		#endregion

		#region IsReadOnly Dependency Property
		/// <summary>
		/// This is a property-change token for static access to the IsReadOnly property.
		/// </summary>
		public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(DocumentEditor), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsReadOnlyChanged), new CoerceValueCallback(OnCoerceIsReadOnly)));
		#endregion

		#region ScrollToLinks Dependency Property
		/// <summary>
		/// This is a property-change token for static access to the ScrollToLinks property.
		/// </summary>
		public static readonly DependencyProperty ScrollToLinksProperty = DependencyProperty.Register("ScrollToLinks", typeof(bool), typeof(DocumentEditor), new FrameworkPropertyMetadata(false));
		#endregion

		#region IsRulerVisible Dependency Property
		/// <summary>
		/// This is a property-change token for static access to the IsRulerVisible property.
		/// </summary>
		public static readonly DependencyProperty IsRulerVisibleProperty = DependencyProperty.Register("IsRulerVisible", typeof(bool), typeof(DocumentEditor), new FrameworkPropertyMetadata(true, new PropertyChangedCallback(OnIsRulerVisibleChanged), new CoerceValueCallback(OnCoerceIsRulerVisible)));
		#endregion

		#region HideRuler Dependency Property
		/// <summary>
		/// This is a property-change token for static access to the HideRuler property.
		/// </summary>
		public static readonly DependencyProperty HideRulerProperty = DependencyProperty.Register("HideRuler", typeof(bool), typeof(DocumentEditor), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnHideRulerChanged)));
		#endregion



		#region DocumentName Dependency Property
		/// <summary>
		/// This is a property-change token for static access to the DocumentName property.
		/// </summary>
		public static readonly DependencyProperty DocumentNameProperty = DependencyProperty.Register("DocumentName", typeof(string), typeof(DocumentEditor), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
		#endregion
		
		#region ShowContextMenu Dependency Property
		/// <summary>
		/// This is a property-change token for static access to the ShowContextMenu property.
		/// </summary>
		public static DependencyProperty ShowContextMenuProperty = DependencyProperty.Register("ShowContextMenu", typeof(bool), typeof(DocumentEditor), new FrameworkPropertyMetadata(true));
		#endregion
		



		#region TextAreaLeftMargin Dependency Property
		/// <summary>
		/// Set only through this private key, and it stays at 0.0 until the class writes a value.
		/// </summary>
		private static readonly DependencyPropertyKey TextAreaLeftMarginPropertyKey = DependencyProperty.RegisterReadOnly("TextAreaLeftMargin", typeof(double), typeof(DocumentEditor), new FrameworkPropertyMetadata(0.0));
		/// <summary>
		/// This is a read-only property-change token for static access to the TextAreaLeftMargin property.
		/// </summary>
		public static readonly DependencyProperty TextAreaLeftMarginProperty = TextAreaLeftMarginPropertyKey.DependencyProperty;
		#endregion




		#region Zoom Dependency Property
		/// <summary>
		/// Zoom starts at 1.0 and only this class can change it through the key; every change runs
		/// OnZoomChanged.
		/// </summary>
		private static readonly DependencyPropertyKey ZoomPropertyKey = DependencyProperty.RegisterReadOnly("Zoom", typeof(double), typeof(DocumentEditor), new FrameworkPropertyMetadata(1.0, new PropertyChangedCallback(OnZoomChanged)));
		/// <summary>
		/// This is a read-only property-change token for static access to the Zoom property.
		/// </summary>
		public static readonly DependencyProperty ZoomProperty = ZoomPropertyKey.DependencyProperty;
		#endregion
		
		#region DocumentId Dependency Property

		/// <summary>
		/// Nullable, so the value is null until the class sets an IdPair through this key.
		/// </summary>
		private static readonly DependencyPropertyKey DocumentIdPropertyKey = DependencyProperty.RegisterReadOnly("DocumentId", typeof(IdPair?), typeof(DocumentEditor), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
		/// <summary>
		/// This is a read-only property-change token for static access to the DocumentId property.
		/// </summary>
		public static readonly DependencyProperty DocumentIdProperty = DocumentIdPropertyKey.DependencyProperty;

		#endregion



		#region AvailableControlWidth Dependency Property
		/// <summary>
		/// This is a property-change token for static access to the AvailableControlWidth property.
		/// </summary>
		private static readonly DependencyProperty AvailableControlWidthProperty = DependencyProperty.Register("AvailableControlWidth", typeof(double), typeof(DocumentEditor), new FrameworkPropertyMetadata(0.0, new PropertyChangedCallback(OnAvailableControlSizeChanged)));
		#endregion

		#region AvailableControlHeight Dependency Property
		/// <summary>
		/// This is a property-change token for static access to the AvailableControlHeight property.
		/// </summary>
		private static readonly DependencyProperty AvailableControlHeightProperty = DependencyProperty.Register("AvailableControlHeight", typeof(double), typeof(DocumentEditor), new FrameworkPropertyMetadata(0.0, new PropertyChangedCallback(OnAvailableControlSizeChanged)));
		#endregion
		
		/// <summary>
		/// The command images are built once in the static initializer and shared by every
		/// DocumentEditor instance.
		/// </summary>
		private static readonly ImageSource mAddSpaceBeforeParagraphImageSource = new BitmapImage(new Uri("/Images/Commands/AddSpaceBeforeParagraph.png", UriKind.RelativeOrAbsolute));
		private static readonly ImageSource mAddSpaceAfterParagraphImageSource = new BitmapImage(new Uri("/Images/Commands/AddSpaceAfterParagraph.png", UriKind.RelativeOrAbsolute));
		private static readonly ImageSource mRemoveSpaceBeforeParagraphImageSource = new BitmapImage(new Uri("/Images/Commands/RemoveSpaceBeforeParagraph.png", UriKind.RelativeOrAbsolute));
		private static readonly ImageSource mRemoveSpaceAfterParagraphImageSource = new BitmapImage(new Uri("/Images/Commands/RemoveSpaceAfterParagraph.png", UriKind.RelativeOrAbsolute));

		/// <summary>
		/// The quick-table border settings are static, so a value changed through one editor is
		/// seen by every editor in the process; they start as a single line of size 10 in the
		/// default text color.
		/// </summary>
		private static TableBorderLineStyle mQuickTableBorderStyle = TableBorderLineStyle.Single;
		private static float mQuickTableBorderSize = 10f;
		private static ColorInfo mQuickTableBorderColor = CharacterStyleInfo.Default.TextColor.Value;

		/// <summary>
		/// Implements a menu that lets us reuse a DevExpress component here.
		/// </summary>
		private class StandinEditorMenu :
			DevExpress.Utils.Menu.IDXPopupMenu<DevExpress.XtraRichEdit.Commands.RichEditCommandId>
		{
			
			
			/// <summary>
			/// Initializes the object.
			/// </summary>
			public StandinEditorMenu()
			{
				// The list grows only through AddItem, and nothing removes items.
				mItems = new System.Collections.Generic.List<DevExpress.Utils.Menu.IDXMenuItemBase<DevExpress.XtraRichEdit.Commands.RichEditCommandId>>();
			}

			//==========================================================
			// AddItem
			//==========================================================
			public void AddItem(DevExpress.Utils.Menu.IDXMenuItemBase<DevExpress.XtraRichEdit.Commands.RichEditCommandId> item)
			{
				// Items are kept in call order, and CreateReadyItems relies on that order for
				// grouping.
				mItems.Add(item);
			}


			//==========================================================
			// CreateReadyItems
			//==========================================================
			/// <summary>
			/// Gets the internal items.
			/// </summary>
			public System.Collections.Generic.IList<ControlBase> CreateReadyItems()
			{
				// Converts the collected items into ribbon controls in order. Only
				// RichEditMenuItem entries become buttons; other item kinds are skipped and do not
				// count toward a group. A separator goes in only when an item begins a group and
				// the current group already holds a button. For A, B (begins group), C the result
				// is A, separator, B, C, and a group flag on the first item adds nothing.
				System.Collections.Generic.List<ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase> retval = new System.Collections.Generic.List<ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives.ControlBase>();
				int itemsInGroup = 0;
				foreach (DevExpress.Utils.Menu.IDXMenuItemBase<DevExpress.XtraRichEdit.Commands.RichEditCommandId> item in mItems)
				{
					DevExpress.XtraRichEdit.Menu.RichEditMenuItem realItem = item as DevExpress.XtraRichEdit.Menu.RichEditMenuItem;
					if(realItem != null)
					{
						if(item.BeginGroup && itemsInGroup > 0)
						{
							retval.Add(new ActiproSoftware.Windows.Controls.Ribbon.Controls.Separator());
							itemsInGroup = 0;
						}

						retval.Add(new RichEditCommandButton(realItem));
						itemsInGroup++;
					}
				}
				// An array satisfies the IList return type but has a fixed size, so callers cannot
				// add to or remove from the result.
				return retval.ToArray();
			}
			

			#region IDXPopupMenu<RichEditCommandId> Members

			/// <summary>
			/// Except for ItemsCount, the popup-menu members report fixed values and ignore
			/// assignments; only the item list carries state.
			/// </summary>
			public string Caption
			{
				get
				{
					return string.Empty;
				}
				set
				{
				}
			}

#pragma warning disable 612, 618
			public DevExpress.XtraRichEdit.Commands.RichEditCommandId Id
			{
				get
				{
					return default(DevExpress.XtraRichEdit.Commands.RichEditCommandId);
				}
				set
				{
				}
			}
#pragma warning restore 612, 618

			/// <summary>
			/// Counts every added item, including ones CreateReadyItems will skip.
			/// </summary>
			public int ItemsCount
			{
				get
				{
					return mItems.Count;
				}
			}

			public bool Visible
			{
				get
				{
					return false;
				}
				set
				{
				}
			}

			public bool BeginGroup
			{
				get
				{
					return false;
				}
				set
				{
				}
			}


			#endregion
			
			/// <summary>
			/// Menu items in insertion order, filled by AddItem and read by CreateReadyItems and
			/// ItemsCount.
			/// </summary>
			private System.Collections.Generic.List<DevExpress.Utils.Menu.IDXMenuItemBase<DevExpress.XtraRichEdit.Commands.RichEditCommandId>> mItems;
			
			/// <summary>
			/// Implements a custom button version of RichEditCommandBarButtonItem.  We can't use
			/// the normal RichEditCommandBarButtonItem since it wants to work with our ribbon.
			/// </summary>
			private class RichEditCommandButton : ActiproSoftware.Windows.Controls.Ribbon.Controls.Button
			{
				/// <summary>
				/// Copies the menu item's command, parameter, visibility, enabled state, label and
				/// glyph once at construction, so later changes on the menu item do not reach the
				/// button. A Content that is not a string gives a null label, and a glyph that is
				/// not an ImageSource leaves no small image.
				/// </summary>
				public RichEditCommandButton(DevExpress.XtraRichEdit.Menu.RichEditMenuItem menuItem) :
					base()
				{
					this.Command = menuItem.Command;
					this.CommandParameter = menuItem.CommandParameter;
					this.Visibility = menuItem.IsVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
					this.IsEnabled = menuItem.IsEnabled;
					this.Label = menuItem.Content as string;
					if(menuItem.Glyph != null)
					{
						this.ImageSourceSmall = menuItem.Glyph as System.Windows.Media.ImageSource;
					}
				}
			}
		}
		

		/// <summary>
		/// Implements a command that lets us set the underline type directly.
		/// </summary>
		private class ToggleUnderlineGenericCommand : ToggleFontUnderlineCommand
		{
			private DevExpress.XtraRichEdit.Model.UnderlineType mUnderlineType;


			/// <summary>
			/// The API underline type is converted once here and kept for the inherited toggle
			/// command to apply.
			/// </summary>
			public ToggleUnderlineGenericCommand(RichEditorPlus editor, DevExpress.XtraRichEdit.API.Native.UnderlineType underlineType) :
				base(editor)
			{
				mUnderlineType = convertUnderlineType(underlineType);
			}

			private static DevExpress.XtraRichEdit.Model.UnderlineType convertUnderlineType(DevExpress.XtraRichEdit.API.Native.UnderlineType underlineType)
			{
				// Converts by integer value: the default model value only serves as an
				// IConvertToInt instance to call FromInt on, so the mapping pairs the API and
				// model types by their numeric values.
				return ((DevExpress.Utils.IConvertToInt<DevExpress.XtraRichEdit.Model.UnderlineType>)default(DevExpress.XtraRichEdit.Model.UnderlineType)).FromInt((int)underlineType);
			}

			private static DevExpress.XtraRichEdit.API.Native.UnderlineType convertUnderlineType(DevExpress.XtraRichEdit.Model.UnderlineType underlineType)
			{
				// Reverse direction: the model value's ToInt result is cast straight to the API
				// enum.
				return (DevExpress.XtraRichEdit.API.Native.UnderlineType)((DevExpress.Utils.IConvertToInt<DevExpress.XtraRichEdit.Model.UnderlineType>)underlineType).ToInt();
			}


			/// <summary>
			/// Overriding this makes the inherited toggle apply the stored underline type instead
			/// of its own fixed one.
			/// </summary>
			protected override DevExpress.XtraRichEdit.Model.UnderlineType UnderlineType
			{
				get
				{
					return mUnderlineType;
				}
			}

			/// <summary>
			/// Reads the current underline through the base command; returns null when
			/// GetCurrentPropertyValue returns false, otherwise the model value converted back to
			/// the API type.
			/// </summary>
			public DevExpress.XtraRichEdit.API.Native.UnderlineType? GetUnderlineType()
			{
				DevExpress.XtraRichEdit.Model.UnderlineType underlineType;
				bool hasBorder = GetCurrentPropertyValue(out underlineType);

				if(hasBorder)
				{
					return convertUnderlineType(underlineType);
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Implements a command that lets us set the strikethrough type directly.
		/// </summary>
		private class ToggleStrikethroughGenericCommand : ToggleFontStrikeoutCommand
		{
			private DevExpress.XtraRichEdit.Model.StrikeoutType mStrikeoutType;


			public ToggleStrikethroughGenericCommand(RichEditorPlus editor, DevExpress.XtraRichEdit.API.Native.StrikeoutType strikeoutType) :
				base(editor)
			{
				// Converted once and kept so the inherited strikeout toggle applies exactly this
				// type.
				mStrikeoutType = convertStrikeoutType(strikeoutType);
			}


			private static DevExpress.XtraRichEdit.Model.StrikeoutType convertStrikeoutType(DevExpress.XtraRichEdit.API.Native.StrikeoutType underlineType)
			{
				// Same integer-based mapping as the underline command, here between the API and
				// model strikeout types.
				return ((DevExpress.Utils.IConvertToInt<DevExpress.XtraRichEdit.Model.StrikeoutType>)default(DevExpress.XtraRichEdit.Model.StrikeoutType)).FromInt((int)underlineType);
			}

			private static DevExpress.XtraRichEdit.API.Native.StrikeoutType convertStrikeoutType(DevExpress.XtraRichEdit.Model.StrikeoutType underlineType)
			{
				return (DevExpress.XtraRichEdit.API.Native.StrikeoutType)((DevExpress.Utils.IConvertToInt<DevExpress.XtraRichEdit.Model.StrikeoutType>)underlineType).ToInt();
			}


			/// <summary>
			/// Supplies the stored strikeout type to the inherited toggle in place of its own.
			/// </summary>
			protected override DevExpress.XtraRichEdit.Model.StrikeoutType StrikeoutType
			{
				get
				{
					return mStrikeoutType;
				}
			}

			/// <summary>
			/// Returns the current strikeout type in API form, or null when GetCurrentPropertyValue
			/// returns false.
			/// </summary>
			public DevExpress.XtraRichEdit.API.Native.StrikeoutType? GetStrikeoutType()
			{
				DevExpress.XtraRichEdit.Model.StrikeoutType StrikeoutType;
				bool hasBorder = GetCurrentPropertyValue(out StrikeoutType);

				if(hasBorder)
				{
					return convertStrikeoutType(StrikeoutType);
				}
				else
				{
					return null;
				}
			}
		}


		/// <summary>
		/// Implements a command that lets us get information about the font.
		/// </summary>
		private class FontCommand : DevExpress.XtraRichEdit.Commands.ChangeFontNameCommand
		{
			/// <summary>
			/// Built only to reuse the base command's lookup of the current font.
			/// </summary>
			public FontCommand(RichEditorPlus editor) :
				base(editor)
			{
			}


			/// <summary>
			/// Returns the font name that the base command reports for the current position, or
			/// null when GetCurrentPropertyValue returns false.
			/// </summary>
			public string GetName()
			{
				string fontName;
				bool hasFontName = GetCurrentPropertyValue(out fontName);
				if(hasFontName)
				{
					return fontName;
				}
				else
				{
					return null;
				}
			}
		}


		/// <summary>
		/// Implements a command that lets us get information about the text color.
		/// </summary>
		private class TextColorCommand : DevExpress.XtraRichEdit.Commands.ChangeFontColorCommand
		{
			public TextColorCommand(RichEditorPlus editor) :
				base(editor)
			{
			}


			/// <summary>
			/// Returns the current text color as a System.Drawing color, or null when the base
			/// command reports no value.
			/// </summary>
			public Color? GetColor()
			{
				Color color;
				bool hasColor = GetCurrentPropertyValue(out color);
				if(hasColor)
				{
					return color;
				}
				else
				{
					return null;
				}
			}
		}


		/// <summary>
		/// Implements a command that lets us get information about the highlight color.
		/// </summary>
		private class HighlightColorCommand : DevExpress.XtraRichEdit.Commands.ChangeFontBackColorCommand
		{
			public HighlightColorCommand(RichEditorPlus editor) :
				base(editor)
			{
			}

			
			/// <summary>
			/// Same pattern for the highlight (back) color: a color when the base command reports
			/// one, otherwise null.
			/// </summary>
			public Color? GetColor()
			{
				Color color;
				bool hasColor = GetCurrentPropertyValue(out color);
				if(hasColor)
				{
					return color;
				}
				else
				{
					return null;
				}
			}
		}

		#region AvailableLengthConverter Class

		//==========================================================
		// AvailableLengthConverter
		//==========================================================
		private class AvailableLengthConverter : IMultiValueConverter
		{
			/// <summary>
			/// Expects six bound values in this order: control width, ruler width, margin-reduction
			/// width, view type, ruler visibility and margin-reduction visibility. Any other count
			/// or type yields Binding.DoNothing, which leaves the target unchanged.
			/// </summary>
			public object Convert(
				object[] values,
				Type targetType,
				object parameter,
				CultureInfo culture)
			{
				if(values.Length == 6 &&
					values[0] is double &&
					values[1] is double &&
					values[2] is double &&
					values[3] is RichEditViewType &&
					values[4] is Visibility &&
					values[5] is Visibility)
				{
					double controlWidth = (double)values[0];
					double rulerWidth = (double)values[1];
					double marginReductionWidth = (double)values[2];
					RichEditViewType viewType = (RichEditViewType)values[3];
					Visibility rulerVisibility = (Visibility)values[4];
					Visibility marginReductionVisibility = (Visibility)values[5];

					// Only a parameter that is exactly the string "h" counts; it marks the binding
					// for the ruler's top corner piece.
					bool isHorizontalRuler = parameter is string && (string)parameter == "h";
					
					// If the view type isn't going to show the vertical ruler...
					// (isHorizontalRuler is used for the top corner piece of the ruler)
					if(viewType != RichEditViewType.PrintLayout)
					{
						// The ruler is dropped in every non-PrintLayout view, except that the "h"
						// binding keeps it in views other than Simple. Example: width 800, ruler
						// 20, margin reduction 30, both visible. PrintLayout gives 750. Another
						// non-Simple view gives 780, or 750 with "h". Simple gives 780 either way.
						if(!isHorizontalRuler || viewType == RichEditViewType.Simple)
						{
							rulerVisibility = Visibility.Collapsed;
						}
					}

					// If the vertical ruler is hidden...
					if(rulerVisibility == Visibility.Collapsed)
					{
						rulerWidth = 0.0;
					}

					// If the margin reduction control is hidden...
					if(marginReductionVisibility == Visibility.Collapsed)
					{
						marginReductionWidth = 0.0;
					}

					// Return the control width minus the ruler width...
					return controlWidth - rulerWidth - marginReductionWidth;
				}

				// Leaving the target untouched avoids pushing a wrong width while the bindings are
				// still incomplete.
				return Binding.DoNothing;
			}

			public object[] ConvertBack(
				object value,
				Type[] targetTypes,
				object parameter,
				CultureInfo culture)
			{
				// The converter is one-way only, and converting back always throws.
				throw new NotSupportedException();
			}
		}
		#endregion


		/// <summary>
		/// Keeps track of styles and restricts how the document can modify the styles.
		/// </summary>
		private sealed partial class StyleMonitor
			: IWeakEventListener, IDisposable
		{

			/// <summary>
			/// Initializes the object and hooks up the link to the editor.
			/// </summary>
			/// <param name="editor"></param>
			/// <param name="project"></param>
			public StyleMonitor(DocumentEditor editor, Project project)
			{
				// Both arguments are required, because the monitor reads the editor's document and
				// the project's style list for its whole lifetime.
				if(editor == null)
				{
					throw new ArgumentNullException("editor");
				}
				if(project == null)
				{
					throw new ArgumentNullException("project");
				}

				this.mEditor = editor;
				this.mProject = project;

				// Subscribe to events of the specific type
				CollectionChangedEventManager.AddListener(mProject.DocumentStyles, this);
				// The watched list mirrors DocumentStyles in order and pairs each style with its
				// name at this moment. That stored name is the one later document lookups use, so
				// on a rename it must stay behind until the rename has been handled.
				mWatchedStyles = new List<KeyValuePair<string, DocumentStyle>>(mProject.DocumentStyles.Count);
				foreach (DocumentStyle style in mProject.DocumentStyles)
				{
					mWatchedStyles.Add(new KeyValuePair<string, DocumentStyle>(style.Name, style));
					// An empty property name subscribes to changes of every property of the style.
					PropertyChangedEventManager.AddListener(style, this, string.Empty);
				}

				// Suspend monitoring during the dialog
				StyleDialogOpeningEventManager.AddListener(this);
				// The dialog open and close events drive Suspend and Resume for the length of a
				// dialog session.
				StyleDialogClosedEventManager.AddListener(this);
			}


			//==========================================================
			// Suspend
			//==========================================================
			public void Suspend()
			{
				// Suspensions nest, so each Suspend needs a matching Resume before formatting
				// changes reach the document again.
				mSuspendLevel++;
			}


			//==========================================================
			// Resume
			//==========================================================
			public void Resume()
			{
				// Extra Resume calls are ignored, so the level never drops below zero.
				if(mSuspendLevel > 0)
				{
					mSuspendLevel--;
				}
			}


			//==========================================================
			// ReceiveWeakEvent
			//==========================================================
			public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
			{
				// Dispatches by manager type. Each known manager returns true even when its
				// arguments are not the expected type, and any other manager gets false.
				if(managerType == typeof(CollectionChangedEventManager))
				{
					NotifyCollectionChangedEventArgs args = e as NotifyCollectionChangedEventArgs;
					if(args != null)
					{
						handleCollectionChanged(args);
					}
					return true;
				}
				else if(managerType == typeof(PropertyChangedEventManager))
				{
					PropertyChangedEventArgs args = e as PropertyChangedEventArgs;
					DocumentStyle style = sender as DocumentStyle;
					if(style != null && args != null)
					{
						handlePropertyChanged(style, args);
					}
					return true;
				}
				else if(managerType == typeof(StyleDialogOpeningEventManager))
				{
					// Preserve the current list of styles in the document
					if(mEditor.editor.Document != null)
					{
						// The returned scope is held until the dialog closes, so it spans the
						// whole dialog session; with no document loaded nothing is taken.
						mInternalizedStyleNames = mEditor.editor.InternalizeStyleNames(mEditor.Context.Project);
					}

					// Prevent style update while the dialog is being used
					// We don't want to save intermediate states
					Suspend();
					return true;
				}
				else if(managerType == typeof(StyleDialogClosedEventManager))
				{
					// Apply style changes
					if(!mEditor.IsReadOnly &&
						mEditor.Context != null && mEditor.Context.Project != null &&
						mEditor.editor.Document != null)
					{
						// The whole style set is pushed in one pass after the dialog, in place of
						// the per-property updates that were dropped while suspended. A read-only
						// editor, a missing context or project, or no document skips this pass,
						// but monitoring still resumes.
						StyleUtility.UpdateStyles(mEditor.editor, mEditor.Context.Project, false);
					}

					Resume();

					if(mInternalizedStyleNames != null)
					{
						// Releases the scope taken when the dialog opened.
						mInternalizedStyleNames.Dispose();
					}

					return true;
				}
				else
				{
					return false;
				}
			}

			/// <summary>
			/// Handles collection changes in the watched styles.
			/// </summary>
			/// <param name="e"></param>
			private void handleCollectionChanged(NotifyCollectionChangedEventArgs e)
			{
				// With no document loaded, the event is ignored and the watched list is left as it
				// was.
				if(mEditor.editor.Document == null)
				{
					return;
				}

				// All list edits run inside one InternalizeStyleNames scope, which is disposed
				// when the switch ends, even if a mismatch throws.
				using (mEditor.editor.InternalizeStyleNames(mEditor.Context.Project))
				{
					switch(e.Action)
					{
						case NotifyCollectionChangedAction.Add:
							{
								// The loop walks collection indexes and maps index i to position i
								// - NewStartingIndex in NewItems. For one style added at index 4,
								// count is 5 and the loop runs once with i = 4 and NewItems[0].
								// Each new style is added with its current name and subscribed.
								int count = e.NewStartingIndex + e.NewItems.Count;
								for(int i = e.NewStartingIndex; i < count; i++)
								{
									DocumentStyle style = (DocumentStyle)e.NewItems[i - e.NewStartingIndex];
									mWatchedStyles.Insert(i, new KeyValuePair<string, DocumentStyle>(style.Name, style));
									PropertyChangedEventManager.AddListener(style, this, string.Empty);
								}
								break;
							}
						case NotifyCollectionChangedAction.Remove:
							{
								// Each removed style must match the watched entry at its
								// collection index. Otherwise the lists are out of step, and the
								// method throws before unsubscribing anything. Example: removing
								// the style at index 2 checks mWatchedStyles[2], unsubscribes it,
								// removes that entry and then passes the style to
								// processRemovedStyle.
								int count = e.OldStartingIndex + e.OldItems.Count;
								for(int i = e.OldStartingIndex; i < count; i++)
								{
									DocumentStyle style = (DocumentStyle)e.OldItems[i - e.OldStartingIndex];
									KeyValuePair<string, DocumentStyle> oldPair = mWatchedStyles[e.OldStartingIndex];
									DocumentStyle watchedStyle = oldPair.Value;
									if(style != watchedStyle)
									{
										throw new InvalidOperationException(Properties.Resources.InvalidOperationException_RemovedItemNotFound);
									}
									PropertyChangedEventManager.RemoveListener(watchedStyle, this, string.Empty);
									mWatchedStyles.RemoveAt(e.OldStartingIndex);
									processRemovedStyle(watchedStyle);
								}
								break;
							}
						case NotifyCollectionChangedAction.Move:
							{
								// The move is replayed on the watched list item by item. Forward
								// moves (new index after old) keep removing at the old index and
								// insert at NewStartingIndex + count - 1; backward moves step both
								// positions by one per item. Example: one style moved from 1 to 3
								// is removed at 1 and inserted at 3, with its stored name
								// refreshed.
								int count = e.OldItems.Count;

								int startIncrement;
								int startStart;
								if(e.NewStartingIndex > e.OldStartingIndex)
								{
									startIncrement = 0;
									startStart = count - 1;
								}
								else
								{
									startIncrement = 1;
									startStart = 0;
								}

								int newStart = 0;

								for(int i = 0; i < count; i++)
								{
									KeyValuePair<string, DocumentStyle> oldPair = mWatchedStyles[e.OldStartingIndex + newStart];
									DocumentStyle style = oldPair.Value;
									// A mismatch means the watched list no longer mirrors the
									// collection, so the method throws rather than reorder the
									// wrong entry.
									if(style != e.OldItems[i])
									{
										throw new InvalidOperationException(Properties.Resources.InvalidOperationException_MovedItemNotFound);
									}
									mWatchedStyles.RemoveAt(e.OldStartingIndex + newStart);
									mWatchedStyles.Insert(e.NewStartingIndex + startStart + newStart, new KeyValuePair<string, DocumentStyle>(style.Name, style));
									newStart += startIncrement;
								}
								break;
							}
						case NotifyCollectionChangedAction.Replace:
							{
								// Each replaced slot must hold the old style. Its listener moves
								// to the new style, and the pair is rebuilt with the new style's
								// name. Only after every slot is swapped are the old styles passed
								// to processRemovedStyle.
								int count = e.OldStartingIndex + e.OldItems.Count;
								for(int i = e.OldStartingIndex; i < count; i++)
								{
									DocumentStyle watchedStyle = mWatchedStyles[i].Value;
									if(watchedStyle != e.OldItems[i - e.OldStartingIndex])
									{
										throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ReplacedItemNotFound);
									}
									PropertyChangedEventManager.RemoveListener(watchedStyle, this, string.Empty);

									DocumentStyle style = (DocumentStyle)e.NewItems[i - e.OldStartingIndex];
									mWatchedStyles[i] = new KeyValuePair<string, DocumentStyle>(style.Name, style);
									PropertyChangedEventManager.AddListener(style, this, string.Empty);
								}

								foreach(DocumentStyle style in e.OldItems)
								{
									processRemovedStyle(style);
								}
								break;
							}
						case NotifyCollectionChangedAction.Reset:
							{
								// Build a complete list of existing IDs and all found IDs
								Dictionary<long, DocumentStyle> removedItems = new Dictionary<long, DocumentStyle>();
								foreach(KeyValuePair<string, DocumentStyle> pair in mWatchedStyles)
								{
									PropertyChangedEventManager.RemoveListener(pair.Value, this, string.Empty);
									removedItems.Add(pair.Value.Id, pair.Value);
								}
								mWatchedStyles.Clear();
								foreach(DocumentStyle style in mProject.DocumentStyles)
								{
									mWatchedStyles.Add(new KeyValuePair<string, DocumentStyle>(style.Name, style));
									PropertyChangedEventManager.AddListener(style, this, string.Empty);
								}

								foreach(DocumentStyle style in removedItems.Values)
								{
									processRemovedStyle(style);
								}
								break;
							}
					}
				}
			}

			/// <summary>
			/// Handles an individual style being changed.
			/// </summary>
			/// <param name="style"></param>
			/// <param name="e"></param>
			[SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
			private void handlePropertyChanged(DocumentStyle style, PropertyChangedEventArgs e)
			{
				if(mEditor.editor.Document == null)
				{
					return;
				}

				// Property names other than the four handled below fall through with no effect.
				switch(e.PropertyName)
				{
					// Handle rename...
					case "Name":
						{
							// Update the name mapping so we can still handle underlying changes
							int index = findWatchedStyleIndex(style);

							// Update the styles stored by the viewer
							if(mSuspendLevel == 0 && mEditor.editor.AreStyleNamesReadable && index >= 0)
							{
								// The document styles are looked up by the old name still stored
								// as the Key, so this must happen before the pair is refreshed
								// below. Both renames run in one update batch. The paragraph style
								// is renamed only for a ParagraphStyle, while a character style
								// registered under the old name is renamed for either kind.
								using (mEditor.editor.CreateUpdate())
								{
									// Manually change the name so it translates the styles that were already converted
									if(style is ParagraphStyle)
									{
										DevExpress.XtraRichEdit.API.Native.ParagraphStyle oldStyle = mEditor.editor.Document.ParagraphStyles[mWatchedStyles[index].Key];
										if(oldStyle != null)
										{
											oldStyle.Name = style.Name;
										}
									}
									DevExpress.XtraRichEdit.API.Native.CharacterStyle oldCharacterStyle = mEditor.editor.Document.CharacterStyles[mWatchedStyles[index].Key];
									if(oldCharacterStyle != null)
									{
										oldCharacterStyle.Name = style.Name;
									}
								}
								// Clearing undo after the change means undo cannot step back
								// across a style change driven by the project; every applied
								// change below does the same.
								mEditor.editor.ClearUndo();
							}
							// This runs even while suspended, so a rename made in the dialog is
							// tracked and later lookups use the new name.
							mWatchedStyles[index] = new KeyValuePair<string, DocumentStyle>(style.Name, style);
							break;
						}
					// Handle character formatting...
					case "CharacterFormatting":
						{
							// Formatting changes are dropped while suspended; the dialog-close
							// handler then pushes the styles in one UpdateStyles pass.
							if(mSuspendLevel > 0)
							{
								return;
							}
							// For a paragraph style, the character formatting is applied to its
							// linked character style. Both the paragraph style and the linked
							// style must be found in the document before anything is applied.
							ParagraphStyle paragraphStyle = style as ParagraphStyle;
							if(paragraphStyle != null)
							{
								DevExpress.XtraRichEdit.API.Native.ParagraphStyle realParentStyle;
								DevExpress.XtraRichEdit.API.Native.CharacterStyle realLinkedStyle;
								StyleUtility.FindControlStyle(mEditor.editor, paragraphStyle, out realParentStyle, out realLinkedStyle);

								if(realParentStyle != null && realLinkedStyle != null)
								{
									StyleUtility.ApplyCharacterStyleToStyle(realLinkedStyle, style);
									mEditor.editor.ClearUndo();
								}
							}
							else
							{
								// A plain character style is applied to its own document style; a
								// style that is neither kind causes nothing to happen.
								CharacterStyle realCharacterStyle = style as CharacterStyle;
								if(realCharacterStyle != null)
								{
									DevExpress.XtraRichEdit.API.Native.CharacterStyle realStyle = StyleUtility.FindControlStyle(mEditor.editor, realCharacterStyle);

									if(realStyle != null)
									{
										StyleUtility.ApplyCharacterStyleToStyle(realStyle, style);
										mEditor.editor.ClearUndo();
									}
								}
							}
							break;
						}
					// Handle paragraph formatting...
					case "ParagraphFormatting":
						{
							if(mSuspendLevel > 0)
							{
								return;
							}
							ParagraphStyle paragraphStyle = style as ParagraphStyle;
							if(paragraphStyle != null)
							{
								// Only paragraph styles carry paragraph formatting, and when no
								// matching document style is found there is nothing to update.
								DevExpress.XtraRichEdit.API.Native.ParagraphStyle realStyle = StyleUtility.FindControlStyle(mEditor.editor, paragraphStyle);

								if(realStyle != null)
								{
									StyleUtility.ApplyParagraphStyleToStyle(realStyle, paragraphStyle);
									mEditor.editor.ClearUndo();
								}
							}
							break;
						}
					// Handle following style...
					case "FollowingStyle":
						{
							if(mSuspendLevel > 0)
							{
								return;
							}
							ParagraphStyle paragraphStyle = style as ParagraphStyle;
							if(paragraphStyle != null)
							{
								DevExpress.XtraRichEdit.API.Native.ParagraphStyle realStyle = StyleUtility.FindControlStyle(mEditor.editor, paragraphStyle);

								if(realStyle != null)
								{
									// The following style is ensured in the document first. If it
									// does not resolve to a paragraph style, the cast yields null
									// and NextStyle is cleared.
									DevExpress.XtraRichEdit.API.Native.ParagraphStyle newNextStyle = StyleUtility.EnsureStyle(mEditor.editor, paragraphStyle.FollowingStyle) as DevExpress.XtraRichEdit.API.Native.ParagraphStyle;
									realStyle.NextStyle = newNextStyle;
									mEditor.Editor.ClearUndo();
								}
							}
							break;
						}
					// Reject parent style changes...
					case "ParentStyle":
						{
							// A parent change on any watched style is rejected, even while
							// suspended; it escapes the throw only when no document is loaded,
							// because of the early return above.
							throw new InvalidOperationException(Properties.Resources.InvalidOperationException_CannotChangeParentOfActiveStyle);
						}
				}
			}
			
			/// <summary>
			/// Set once in the constructor and never replaced.
			/// </summary>
			private DocumentEditor mEditor;
			private Project mProject;
			/// <summary>
			/// Nesting depth of Suspend calls; zero means formatting changes flow to the document.
			/// </summary>
			private int mSuspendLevel = 0;
			/// <summary>
			/// Kept in the same order as the project's DocumentStyles, because Remove, Move and
			/// Replace index it by collection position.
			/// </summary>
			private List<KeyValuePair<string, DocumentStyle>> mWatchedStyles;
			/// <summary>
			/// Scope from InternalizeStyleNames, held between the dialog opening and closing.
			/// </summary>
			private IDisposable mInternalizedStyleNames;
		}
	}
}
