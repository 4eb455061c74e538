/*
 * One test for each job of the core library that runs under Mono: a new project, adding, editing
 * and removing each kind of item, undo and redo, and snapshots with their specification. Every
 * change runs through the project's ActionController as the program's commands do.
 */
using System.Linq;
using Ralbevio.LannoRex.Dna.Actions;
using Xunit;

namespace Ralbevio.LannoRex.Dna.Tests
{
	/// <summary>
	/// Each test builds its own Project, so nothing carries between tests; edits made through Run
	/// are recorded on the controller's journal and can be undone.
	/// </summary>
	public class JobTests
	{
		[Fact]
		public void NewProjectStartsEmptyWithTheStandardStyles()
		{
			var project = new Project();

			Assert.Empty(project.Requirements);
			Assert.Empty(project.Sections);
			Assert.Equal("Normal", project.GetStandardStyle(StandardStyleId.Normal).Name);
			Assert.Equal(17, project.DocumentListStyles.Count);
			// Construction leaves the journal empty, so the standard styles a new project starts
			// with cannot be undone.
			Assert.False(project.Controller().CanUndo);
		}

		[Fact]
		public void RequirementIsAddedEditedAndRemoved()
		{
			var project = new Project();
			// AddRequirement is itself journaled: UndoAndRedoWalkTheJournal shows it takes two
			// undo steps.
			Requirement requirement = project.AddRequirement("Login");
			project.Run(RequirementPropertyActions.Priority(requirement, RequirementRank.High));

			Assert.Equal("Login", project.Requirements.Single().Name);
			Assert.Equal(RequirementRank.High, requirement.Priority);

			project.Run(new RemoveRequirementAction { Id = requirement.Id });
			Assert.Empty(project.Requirements);
		}

		[Fact]
		public void SectionIsAddedEditedAndRemoved()
		{
			var project = new Project();
			Section section = project.AddSection("Scope");
			Requirement requirement = project.AddRequirement("Login");
			// Defining the requirement in a section is what moves its Status to Defined, as
			// checked below.
			project.Run(new DefineRequirementInSectionAction { SectionId = section.Id, RequirementId = requirement.Id });

			// A section added without a parent becomes a root, and the tree holds the very
			// instance that AddSection returned.
			Assert.Same(section, project.RootSubsections.Single());
			Assert.Equal("Scope", section.Name);
			Assert.Equal(RequirementStatus.Defined, requirement.Status);

			// Removal must clear the section from both the flat Sections list and the root tree,
			// which are checked separately.
			project.Run(new RemoveSectionAction { Id = section.Id });
			Assert.Empty(project.Sections);
			Assert.Empty(project.RootSubsections);
		}

		[Fact]
		public void CategoryIsAddedEditedAndRemoved()
		{
			var project = new Project();
			Category category = project.AddCategory("Security");
			Requirement requirement = project.AddRequirement("Login");
			project.Run(RequirementPropertyActions.Category(requirement, category));

			Assert.Equal("Security", project.RootSubcategories.Single().CategoryName);
			Assert.Same(category, requirement.Category);

			project.Run(new RemoveCategoryAction { Id = category.Id });
			Assert.Empty(project.Categories);
		}

		[Fact]
		public void CustomPropertyDefinitionIsAddedEditedAndRemoved()
		{
			var project = new Project();
			// Add actions take the project and create the item themselves, so the test reads the
			// new definition back from the project's list.
			project.Run(new AddTextPropertyDefinitionAction(project));
			var definition = (TextPropertyDefinition)project.CustomPropertyDefinitions.Single();
			project.Run(CustomPropertyDefinitionPropertyActions.Name(definition, "Owner"));
			project.Run(CustomPropertyDefinitionPropertyActions.TextMaxLength(definition, 40));

			Assert.Equal("Owner", definition.Name);
			Assert.Equal(40, definition.MaxLength);

			project.Run(new RemoveCustomPropertyDefinitionAction { Id = definition.Id });
			Assert.Empty(project.CustomPropertyDefinitions);
		}

		[Fact]
		public void CustomPropertyValueIsSetChangedAndCleared()
		{
			var project = new Project();
			Requirement requirement = project.AddRequirement("Login");
			project.Run(new AddTextPropertyDefinitionAction(project));
			CustomPropertyDefinition definition = project.CustomPropertyDefinitions.Single();

			project.Run(new SetCustomPropertyValueAction { RequirementId = requirement.Id, PropertyDefinitionId = definition.Id, NewValue = "Ann" });
			Assert.Equal("Ann", requirement.GetCustomProperty(definition));

			project.Run(new ClearCustomPropertyValueAction { RequirementId = requirement.Id, PropertyDefinitionId = definition.Id });
			// After clearing, a text value still reads back as an empty string, so only
			// HasCustomProperty tells a cleared value from a set one.
			Assert.False(requirement.HasCustomProperty(definition));
			Assert.Equal("", requirement.GetCustomProperty(definition));
		}

		[Fact]
		public void StyleIsAddedAndRemoved()
		{
			var project = new Project();
			// A new project already holds the standard styles, so the count is taken as a baseline
			// rather than assumed to be zero.
			int standardCount = project.DocumentStyles.Count;
			project.Run(new AddCharacterStyleAction(project));
			DocumentStyle style = project.DocumentStyles.Last();
			project.Run(DocumentStylePropertyActions.Name(style, "Code"));

			Assert.Equal(standardCount + 1, project.DocumentStyles.Count);
			Assert.Equal("Code", style.Name);
			// Only styles that are not standard can be removed; ModelRuleTests shows that removing
			// a standard style throws.
			Assert.False(style.IsStandardStyle);

			project.Run(new RemoveCharacterStyleAction { Id = style.Id });
			Assert.Equal(standardCount, project.DocumentStyles.Count);
		}

		[Fact]
		public void UndoAndRedoWalkTheJournal()
		{
			var project = new Project();
			// The journal now holds exactly three steps: AddRequirement's add, its naming, and
			// then the removal.
			Requirement requirement = project.AddRequirement("Login");
			project.Run(new RemoveRequirementAction { Id = requirement.Id });
			ActionController controller = project.Controller();

			// The first undo reverses the removal and brings back the same instance, not a copy.
			controller.Undo();
			Assert.Same(requirement, project.Requirements.Single());
			// The second undo reverses the naming that AddRequirement journals, so Name returns to
			// null.
			controller.Undo();
			Assert.Null(requirement.Name);
			// The third undo reverses the add itself, and with the journal at its start nothing is
			// left to undo.
			controller.Undo();
			Assert.Empty(project.Requirements);
			Assert.False(controller.CanUndo);

			// Two redos replay the add and the naming; the removal stays undone, so one redo is
			// still left.
			controller.Redo();
			controller.Redo();
			Assert.Equal("Login", project.Requirements.Single().Name);
			Assert.True(controller.CanRedo);
		}

		[Fact]
		public void SnapshotSpecificationKeepsTheProjectAsItWasTaken()
		{
			var project = new Project();
			Section section = project.AddSection("Scope");
			Requirement requirement = project.AddRequirement("Login");
			project.Run(new DefineRequirementInSectionAction { SectionId = section.Id, RequirementId = requirement.Id });

			// The snapshot is taken before the rename and the removal below, and neither may reach
			// it.
			Snapshot first = project.CreateSnapshot("v1", "first draft");
			project.Run(SectionPropertyActions.Name(section, "Goals"));
			project.Run(new RemoveRequirementAction { Id = requirement.Id });
			project.CreateSnapshot("v2", null);

			// The specification is built from the snapshot's state: it keeps the old section title
			// and the requirement removed since, while the live specification further down shows
			// the new title.
			ISpecification specification = first.CreateSpecification();
			Assert.Equal("v1", specification.Name);
			Assert.False(specification.IsLiveSpecification);
			ISpecificationDocument document = specification.Documents.Single();
			Assert.Equal("Scope", document.Title);
			Assert.Equal("Login", document.RelatedRequirements.Single().Name);
			Assert.Equal("Goals", project.CreateSpecification().Documents.Single().Title);
		}
	}
}
