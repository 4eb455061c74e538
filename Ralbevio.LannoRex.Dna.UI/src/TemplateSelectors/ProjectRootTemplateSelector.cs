/*
 * Chooses the data template for a project explorer root item by testing the item's runtime type
 * against a fixed list, then looking up the matching resource key from the container outward. The
 * checks run in order and the first that fits wins. It returns null for a null item, a container
 * that is not a FrameworkElement, an unlisted type or a missing resource.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI.TemplateSelectors
{
	/// <summary>
	/// Returns the appropriate data template for the root items of the project explorer tree.
	/// </summary>
	internal class ProjectRootTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			DataTemplate template = null;
			if (item != null)
			{
				FrameworkElement element = container as FrameworkElement;
				if (element != null)
				{
					string resourceKey = null;
					if (item is Project)
						resourceKey = "ProjectTemplate";
					else if (item is Category)
						resourceKey = "CategoryTemplate";
					else if (item is Section)
						resourceKey = "SectionTemplate";
					else if (item is Snapshot)
						resourceKey = "SnapshotTemplate";
					else if (item is Ralbevio.LannoRex.Dna.Ors.OnlineReview)
						resourceKey = "OnlineReviewTemplate";
					else if (item is ReferenceTargetCollection<Section, Section>)
						resourceKey = "RootSectionsTemplate";
					else if (item is ReferenceTargetCollection<Category, Category>)
					{
						// The root category list looks different in the tree's category-picking
						// modes. With no such ancestor tree, it gets the normal root template.
						ProjectExplorerTree tree = TreeUtility.FindAncestor<ProjectExplorerTree>(container);
						if ((tree != null) && ((tree.Mode == ProjectExplorerTreeMode.CategorySelection) || (tree.Mode == ProjectExplorerTreeMode.CategoryPopup)))
							resourceKey = "NoCategoryTemplate";
						else
							resourceKey = "RootCategoriesTemplate";
					}
					else if (item is IList<Snapshot>)
						resourceKey = "RootSnapshotsTemplate";
					else if (item is IList<Ralbevio.LannoRex.Dna.Ors.OnlineReview>)
						resourceKey = "RootOnlineReviewsTemplate";
					else if (item is RootItemCollection<Ralbevio.LannoRex.Dna.Requirement>)
						resourceKey = "RootRequirementsTemplate";

					if (resourceKey != null)
						template = element.TryFindResource(resourceKey) as DataTemplate;
				}
			}

			return template;
		}
	}
}
