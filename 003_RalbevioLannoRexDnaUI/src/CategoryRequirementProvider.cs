/*
 * Lists the requirements of one category and of its subcategories for a grid pane. New
 * requirements made from the pane go into the category; deleting removes them from the project,
 * as the all-requirements grid does. The list is built when the pane first asks for it and then
 * follows the project: requirements added, removed or moved into or out of the category.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI {
	internal class CategoryRequirementProvider : RequirementProvider, IWeakEventListener {
		private Category mCategory;

		public CategoryRequirementProvider(ApplicationContext context, Category category)
			: base(context.Project) {
			mCategory = category;
		}

		public override string Title {
			get { return mCategory.CategoryName; }
		}

		public override string Description {
			get { return string.Format(CultureInfo.CurrentCulture, Resources.CategoryRequirementProvider_DescriptionFormat, mCategory.CategoryName); }
		}

		public override ImageSource ImageSource {
			get { return Images.Category; }
		}

		public override bool UseAlternateAddAndRemove {
			get { return false; }
		}

		public override bool SupportsGridViews {
			get { return true; }
		}

		public override long? NewItemCategoryId {
			get { return mCategory.Id; }
		}

		public override Category SourceCategory {
			get { return mCategory; }
		}

		protected override IList<Requirement> CreateListCore(Project project) {
			ObservableCollection<Requirement> list = new ObservableCollection<Requirement>();
			foreach (Requirement requirement in project.Requirements) {
				PropertyChangedEventManager.AddListener(requirement, this, "Category");
				if (isInCategory(requirement)) {
					list.Add(requirement);
				}
			}
			CollectionChangedEventManager.AddListener(project.Requirements, this);
			return list;
		}

		private bool isInCategory(Requirement requirement) {
			for (Category category = requirement.Category; category != null; category = category.ParentCategory) {
				if (category == mCategory) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Adds the requirement to the list or takes it out, as its category now says.
		/// </summary>
		private void update(Requirement requirement) {
			bool listed = mList.Contains(requirement);
			if (isInCategory(requirement)) {
				if (!listed) mList.Add(requirement);
			}
			else if (listed) {
				mList.Remove(requirement);
			}
		}

		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e) {
			if (managerType == typeof(CollectionChangedEventManager)) {
				NotifyCollectionChangedEventArgs changed = (NotifyCollectionChangedEventArgs)e;
				if (changed.OldItems != null) {
					foreach (Requirement requirement in changed.OldItems) {
						PropertyChangedEventManager.RemoveListener(requirement, this, "Category");
						mList.Remove(requirement);
					}
				}
				if (changed.NewItems != null) {
					foreach (Requirement requirement in changed.NewItems) {
						PropertyChangedEventManager.AddListener(requirement, this, "Category");
						update(requirement);
					}
				}
				if (changed.Action == NotifyCollectionChangedAction.Reset) {
					mList.Clear();
					foreach (Requirement requirement in (IEnumerable<Requirement>)sender) {
						PropertyChangedEventManager.AddListener(requirement, this, "Category");
						update(requirement);
					}
				}
				return true;
			}
			if (managerType == typeof(PropertyChangedEventManager)) {
				update((Requirement)sender);
				return true;
			}
			return false;
		}

		protected override bool CanAddRequirementCore(ApplicationContext context) {
			return true;
		}

		protected override Requirement AddRequirementCore(ApplicationContext context) {
			AddRequirementAction action = new AddRequirementAction(context.Project);
			action.CategoryId = mCategory.Id;
			FacadeSpecifier.RealFacade(action.Facade).Name = string.Format(CultureInfo.CurrentCulture, Resources.CategorizedGridPane_NewRequirementName, action.Facade.Id);
			context.Controller.Execute(action);
			return context.Project.Requirements.GetById(action.Facade.Id);
		}

		protected override bool CanDeleteRequirementsCore(ApplicationContext context, IList<Requirement> requirements) {
			return true;
		}

		protected override void DeleteRequirementsCore(ApplicationContext context, IList<Requirement> requirements) {
			List<ISystemAction> actions = new List<ISystemAction>();
			foreach (Requirement requirement in requirements) {
				RemoveRequirementAction action = new RemoveRequirementAction();
				action.Id = requirement.Id;
				actions.Add(action);
			}
			foreach (ISystemAction action in actions) {
				context.Controller.Execute(action);
			}
		}
	}
}
