/*
 * Shows the current project's document styles both in this ribbon gallery and in the PopupGallery
 * placed inside its popup content, and keeps the two lists in step. The static constructor adds a
 * change callback to PopupContent. When the popup's StackPanel is replaced, the old PopupGallery
 * is detached and the panel's first child takes over this gallery's ItemsSource and ItemTemplate.
 * Assigning Project clears the selection in both galleries and points both at the project's
 * DocumentStyles, or at null when there is no project.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
	public partial class StyleGallery : RibbonGallery
	{
		#region Public Fields

		/// <summary>
		/// Identifies the <see cref="Project"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ProjectProperty = DependencyProperty.Register("Project", typeof(Project), typeof(StyleGallery), new FrameworkPropertyMetadata(OnProjectChanged));

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the <see cref="Project"/> backing the <see cref="StyleGallery"/>.
		/// </summary>
		/// <value>
		/// The <see cref="Project"/> backing the <see cref="StyleGallery"/>.
		/// </value>
		public Project Project
		{
		    get
		    {
		        return (Project)GetValue(ProjectProperty);
		    }
		    set
		    {
		        SetValue(ProjectProperty, value);
		    }
		}
		#endregion

		#region Static Constructor

		/// <summary>
		/// Initializes the <see cref="StyleGallery"/> type.
		/// </summary>
		[SuppressMessage("Microsoft.Performance","CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static StyleGallery()
		{
		    // We need to reset the popup gallery instances when its StackPanel content
		    // changes (happens when the project is reset)
		    PopupContentProperty.AddOwner(typeof(StyleGallery), new FrameworkPropertyMetadata(OnPopupContentChanged));
		}

		/// <summary>
		/// Only the first child of a StackPanel is used. Null, non-panel content or an empty panel
		/// detaches the current popup gallery and leaves none attached.
		/// </summary>
		private static void OnPopupContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		    StyleGallery styleGallery = (StyleGallery)d;
		    var popup = e.NewValue as System.Windows.Controls.StackPanel;
		    if ((popup != null) && (popup.Children.Count > 0))
		        styleGallery.resetPopupGallery(popup.Children[0] as PopupGallery);
		    else
		        styleGallery.resetPopupGallery(null);
		}

		private void resetPopupGallery(PopupGallery newGallery)
		{
		    // Clearing the source and template of the outgoing gallery stops it from still showing
		    // the styles list once it is replaced.
		    if (popupGallery != null)
		    {
		        popupGallery.ItemsSource = null;
		        popupGallery.ItemTemplate = null;
		    }
		    popupGallery = newGallery;
		    if (popupGallery != null)
		    {
		        // The new gallery copies whatever source and template this gallery holds right
		        // now, so it shows the same styles without waiting for Project to change again.
		        popupGallery.ItemsSource = ItemsSource;
		        popupGallery.ItemTemplate = ItemTemplate;
		    }
		}

		#endregion

		#region Private Methods

		private static void OnProjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		    StyleGallery styleGallery = (StyleGallery)d;
		    Project newProject = (Project)e.NewValue;

		    // Selections in both galleries are cleared before the source changes, so neither keeps
		    // pointing at a style from the previous project.
		    styleGallery.SelectedItem = null;
		    if (styleGallery.popupGallery != null)
		        styleGallery.popupGallery.SelectedItem = null;

		    if (newProject != null)
		    {
		        // Both galleries receive the same DocumentStyles collection, so changes to the
		        // project's styles reach both lists.
		        styleGallery.ItemsSource = newProject.DocumentStyles;
		        if (styleGallery.popupGallery != null)
		            styleGallery.popupGallery.ItemsSource = newProject.DocumentStyles;
		    }
		    else
		    {
		        styleGallery.ItemsSource = null;
		        if (styleGallery.popupGallery != null)
		            styleGallery.popupGallery.ItemsSource = null;
		    }
		}

		#endregion
		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="StyleGallery"/> class.
		/// </summary>
		public StyleGallery()
		{
		    InitializeComponent();

		    // The popup gallery reuses this gallery's item template. Items arrive only when
		    // Project is assigned.
		    popupGallery.ItemTemplate = ItemTemplate;
		}
		#endregion	
	}
}
