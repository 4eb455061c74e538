/*
 * Lists the requirements of one category and of its subcategories for a grid pane. New
 * requirements made from the pane go into the category; deleting removes them from the project,
 * as the all-requirements grid does. The list, a CategorizedRequirementCollection, is built when
 * the pane first asks for it and then follows the project: requirements added, removed or moved
 * into or out of the category.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI {
	internal class CategoryRequirementProvider : RequirementProvider {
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
			return new CategorizedRequirementCollection(project) { Category = mCategory };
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
