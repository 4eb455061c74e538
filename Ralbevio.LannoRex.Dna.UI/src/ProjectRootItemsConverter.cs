/*
 * Gives the project node of the project tree its children: the root sections, all requirements,
 * the root categories, the snapshots (newest first) and the online reviews, in that order. The
 * tree's template selector then picks each child's template by the child's type.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI {
	internal class ProjectRootItemsConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			Project project = value as Project;
			if (project == null) {
				return null;
			}
			return new object[] {
				project.RootSubsections,
				project.Requirements,
				project.RootSubcategories,
				SortedSnapshotCollection.GetProjectList(project),
				SortedOnlineReviewCollection.GetProjectList(project)
			};
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			return Binding.DoNothing;
		}
	}
}
