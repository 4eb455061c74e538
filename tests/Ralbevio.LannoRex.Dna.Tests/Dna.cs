/*
 * Small helpers shared by the tests: every edit goes through the project's ActionController the
 * way the program runs its commands, and each add returns the item the project now holds.
 */
using System.Linq;
using Ralbevio.LannoRex.Dna.Actions;

namespace Ralbevio.LannoRex.Dna.Tests
{
	static class Dna
	{
		public static ActionController Controller(this Project project)
		{
			return ActionController.GetProjectController(project);
		}

		public static void Run(this Project project, ISystemAction action)
		{
			ActionController.GetProjectController(project).Execute(action);
		}

		public static Requirement AddRequirement(this Project project, string name)
		{
			project.Run(new AddRequirementAction(project));
			Requirement requirement = project.Requirements.Last();
			project.Run(RequirementPropertyActions.Name(requirement, name));
			return requirement;
		}

		public static Section AddSection(this Project project, string name, Section parent = null)
		{
			project.Run(new AddSectionAction(project) { ParentId = parent == null ? (long?)null : parent.Id });
			Section section = project.Sections.Last();
			project.Run(SectionPropertyActions.Name(section, name));
			return section;
		}

		public static Category AddCategory(this Project project, string name, Category parent = null)
		{
			project.Run(new AddCategoryAction(project) { ParentId = parent == null ? (long?)null : parent.Id });
			Category category = project.Categories.Last();
			project.Run(CategoryPropertyActions.CategoryName(category, name));
			return category;
		}
	}
}
