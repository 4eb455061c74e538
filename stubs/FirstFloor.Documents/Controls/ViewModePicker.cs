/*
 * Stand-in for FirstFloor.Documents.Controls.ViewModePicker, the drop-down that chooses how the
 * viewer lays out pages. It lists a fixed set of view modes (ViewModes) and applies the selected
 * one (SelectedViewMode) to the viewer it is bound to (Viewer).
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace FirstFloor.Documents.Controls
{
	/// <summary>A way of laying out pages: a zoom factor, or fitting a number of pages across.</summary>
	public class ViewMode
	{
		public ViewMode(string name, double zoom, int pagesAcross, bool fitWidth)
		{
			Name = name;
			Zoom = zoom;
			PagesAcross = pagesAcross;
			FitWidth = fitWidth;
		}

		public string Name { get; private set; }

		/// <summary>Zoom in percent, or 0 when the mode fits pages to the viewer.</summary>
		public double Zoom { get; private set; }

		public int PagesAcross { get; private set; }

		public bool FitWidth { get; private set; }

		/// <summary>Lays out the viewer's pages in this mode.</summary>
		public void Apply(DocumentViewer viewer)
		{
			if (viewer == null)
			{
				return;
			}
			if (Zoom > 0)
			{
				viewer.Zoom = Zoom;
			}
			else if (FitWidth)
			{
				viewer.FitToWidth();
			}
			else
			{
				viewer.FitToMaxPagesAcross(PagesAcross);
			}
		}

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>Chooses the view mode of a document viewer.</summary>
	public class ViewModePicker : ComboBox
	{
		public static readonly DependencyProperty ViewerProperty = DependencyProperty.Register(
			"Viewer", typeof(DocumentViewer), typeof(ViewModePicker), new PropertyMetadata(null, OnViewerChanged));

		private readonly ReadOnlyCollection<ViewMode> mViewModes = new ReadOnlyCollection<ViewMode>(new List<ViewMode>
		{
			new ViewMode("Actual size", 100, 1, false),
			new ViewMode("150%", 150, 1, false),
			new ViewMode("Page width", 0, 1, true),
			new ViewMode("Two pages", 0, 2, false),
			new ViewMode("Whole page", 0, 1, false),
		});

		public ViewModePicker()
		{
			ItemsSource = mViewModes;
			SelectedIndex = 0;
		}

		/// <summary>The viewer whose layout is chosen.</summary>
		public DocumentViewer Viewer
		{
			get { return (DocumentViewer)GetValue(ViewerProperty); }
			set { SetValue(ViewerProperty, value); }
		}

		/// <summary>The modes offered, in a fixed order.</summary>
		public IList<ViewMode> ViewModes
		{
			get { return mViewModes; }
		}

		public ViewMode SelectedViewMode
		{
			get { return SelectedItem as ViewMode; }
			set { SelectedItem = value; }
		}

		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			base.OnSelectionChanged(e);
			if (SelectedViewMode != null)
			{
				SelectedViewMode.Apply(Viewer);
			}
		}

		private static void OnViewerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewModePicker picker = (ViewModePicker)d;
			if (picker.SelectedViewMode != null)
			{
				picker.SelectedViewMode.Apply(picker.Viewer);
			}
		}
	}
}
