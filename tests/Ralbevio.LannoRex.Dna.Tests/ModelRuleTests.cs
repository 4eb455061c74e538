/*
 * The rules of the project model that the edits rest on: removals unlink what points at the
 * removed item and undo links it back, custom values are checked against their definition, edits
 * that change nothing leave the modification date alone, style names stay unique and standard
 * styles stay, a list gallery's entries compare alike both ways, ranks follow the weights, and
 * snapshots keep their state when others are removed.
 */
using System;
using System.Linq;
using Ralbevio.LannoRex.Dna.Actions;
using Xunit;

namespace Ralbevio.LannoRex.Dna.Tests
{
	/// <summary>
	/// Each test sets up a fresh Project and checks one model rule through the same Run and Undo
	/// calls that the program's commands use.
	/// </summary>
	public class ModelRuleTests
	{
		[Fact]
		public void RemovedCategoryLiftsChildrenUnlinksRequirementsAndUndoRestoresBoth()
		{
			var project = new Project();
			Category first = project.AddCategory("First");
			Category parent = project.AddCategory("Parent");
			Category child = project.AddCategory("Child", parent);
			Category last = project.AddCategory("Last");
			Requirement requirement = project.AddRequirement("Login");
			project.Run(RequirementPropertyActions.Category(requirement, parent));

			// Removing a category lifts its child into its place. The roots go from first, parent,
			// last to first, child, last, and the requirement filed under the removed category
			// loses it.
			project.Run(new RemoveCategoryAction { Id = parent.Id });
			Assert.Equal(new[] { first, child, last }, project.RootSubcategories);
			Assert.Null(requirement.Category);

			// One undo restores the order, nests the child under the same parent instance again,
			// and relinks the requirement.
			project.Controller().Undo();
			Assert.Equal(new[] { first, parent, last }, project.RootSubcategories);
			Assert.Same(child, parent.Subcategories.Single());
			Assert.Same(parent, requirement.Category);
		}

		[Fact]
		public void RemovedSectionLiftsOrTakesItsSubsectionsAndUndoPutsThemBack()
		{
			var project = new Project();
			Section first = project.AddSection("First");
			Section parent = project.AddSection("Parent");
			Section child = project.AddSection("Child", parent);
			Section last = project.AddSection("Last");

			// Without RemoveChildSections, the child is lifted into the removed section's place,
			// just as with categories.
			project.Run(new RemoveSectionAction { Id = parent.Id });
			Assert.Equal(new[] { first, child, last }, project.RootSubsections);
			project.Controller().Undo();
			Assert.Equal(new[] { first, parent, last }, project.RootSubsections);
			Assert.Same(child, parent.Subsections.Single());

			// With RemoveChildSections, the child goes too, from both the root tree and the flat
			// Sections list.
			project.Run(new RemoveSectionAction { Id = parent.Id, RemoveChildSections = true });
			Assert.Equal(new[] { first, last }, project.RootSubsections);
			Assert.Equal(new[] { first, last }, project.Sections);
		}

		[Fact]
		public void RemovedDefinitionTakesItsValuesAndUndoRestoresThem()
		{
			var project = new Project();
			Requirement requirement = project.AddRequirement("Login");
			project.Run(new AddTextPropertyDefinitionAction(project));
			CustomPropertyDefinition definition = project.CustomPropertyDefinitions.Single();
			project.Run(new SetCustomPropertyValueAction { RequirementId = requirement.Id, PropertyDefinitionId = definition.Id, NewValue = "Ann" });

			// Removing the definition drops the value set through it; undo must bring back both
			// the same definition instance and the value.
			project.Run(new RemoveCustomPropertyDefinitionAction { Id = definition.Id });
			project.Controller().Undo();

			Assert.Same(definition, project.CustomPropertyDefinitions.Single());
			Assert.Equal("Ann", requirement.GetCustomProperty(definition));
		}

		[Fact]
		public void UndoOfARepeatedDefinitionKeepsTheLink()
		{
			var project = new Project();
			Section section = project.AddSection("Scope");
			Requirement requirement = project.AddRequirement("Login");
			project.Run(new DefineRequirementInSectionAction { SectionId = section.Id, RequirementId = requirement.Id });
			// Defining the same pair twice keeps a single link, so undoing the second definition
			// must not remove the link made by the first.
			project.Run(new DefineRequirementInSectionAction { SectionId = section.Id, RequirementId = requirement.Id });

			project.Controller().Undo();
			Assert.Same(requirement, section.DefinedRequirements.Single());
		}

		[Fact]
		public void CustomValueMustFitItsDefinition()
		{
			var project = new Project();
			Requirement requirement = project.AddRequirement("Login");
			project.Run(new AddWholeNumberPropertyDefinitionAction(project));
			var definition = (WholeNumberPropertyDefinition)project.CustomPropertyDefinitions.Single();
			// Enabling the limit and setting it to 10 are separate journaled actions.
			project.Run(CustomPropertyDefinitionPropertyActions.WholeNumberHasMaxValue(definition, true));
			project.Run(CustomPropertyDefinitionPropertyActions.WholeNumberMaxValue(definition, 10));
			// The journal count is taken here so the failed runs below can be shown to have
			// recorded nothing.
			int count = project.Controller().ActionJournal.Count;

			// 11L is one over the maximum, and the string "7" is the wrong type for a whole
			// number, whose values are longs; both throw ArgumentException.
			foreach (object value in new object[] { 11L, "7" })
			{
				var action = new SetCustomPropertyValueAction { RequirementId = requirement.Id, PropertyDefinitionId = definition.Id, NewValue = value };
				Assert.Throws<ArgumentException>(() => project.Run(action));
			}
			Assert.False(requirement.HasCustomProperty(definition));
			Assert.Equal(count, project.Controller().ActionJournal.Count);

			// 10L, equal to the maximum, is accepted, so the limit is inclusive.
			project.Run(new SetCustomPropertyValueAction { RequirementId = requirement.Id, PropertyDefinitionId = definition.Id, NewValue = 10L });
			Assert.Equal(10L, requirement.GetCustomProperty(definition));
		}

		[Fact]
		public void EditThatChangesNothingKeepsTheDateAndUndoRestoresIt()
		{
			var project = new Project();
			Requirement requirement = project.AddRequirement("Login");
			DateTimeOffset date = requirement.DateLastModified;
			// The pause makes sure a real change later gets a modification date strictly after the
			// one recorded here.
			System.Threading.Thread.Sleep(20);

			// Renaming to the current name still records a journal entry with its description, but
			// the date stays as it was.
			project.Run(RequirementPropertyActions.Name(requirement, "Login"));
			Assert.Equal(date, requirement.DateLastModified);
			ActionController controller = project.Controller();
			Assert.Equal("Rename requirement to 'Login'", controller.ActionJournal[controller.CurrentActionIndex].Description);

			project.Run(RequirementPropertyActions.Description(requirement, "Users sign in"));
			Assert.True(requirement.DateLastModified > date);
			// Undoing a real change sets the modification date back to the value it had before.
			project.Controller().Undo();
			Assert.Equal(date, requirement.DateLastModified);
		}

		[Fact]
		public void StyleNamesStayUniqueAndStandardStylesStay()
		{
			var project = new Project();
			project.Run(new AddCharacterStyleAction(project));
			DocumentStyle code = project.DocumentStyles.Last();
			project.Run(DocumentStylePropertyActions.Name(code, "Code"));
			project.Run(new AddParagraphStyleAction(project));
			DocumentStyle other = project.DocumentStyles.Last();
			DocumentStyle heading = project.GetStandardStyle(StandardStyleId.Heading1);
			int count = project.DocumentStyles.Count;

			// Style names compare without regard to case, and an added style cannot take a
			// standard style's name; both throw ArgumentException.
			Assert.Throws<ArgumentException>(() => project.Run(DocumentStylePropertyActions.Name(other, "CODE")));
			Assert.Throws<ArgumentException>(() => project.Run(DocumentStylePropertyActions.Name(other, heading.Name)));
			// Standard styles can be neither renamed nor removed, and a paragraph style cannot be
			// removed through the character style action; each of these throws
			// InvalidOperationException.
			Assert.Throws<InvalidOperationException>(() => project.Run(DocumentStylePropertyActions.Name(heading, "Chapter")));
			Assert.Throws<InvalidOperationException>(() => project.Run(new RemoveParagraphStyleAction { Id = heading.Id }));
			Assert.Throws<InvalidOperationException>(() => project.Run(new RemoveCharacterStyleAction { Id = other.Id }));
			Assert.Equal(count, project.DocumentStyles.Count);
			Assert.NotEqual("CODE", other.Name);
		}

		[Fact]
		public void FormattingWithAClearedFlagMatchesFormattingThatNeverSetIt()
		{
			var character = new CharacterStyleInfo { IsBold = true };
			// Setting a nullable flag back to null must count as unset, so the result matches
			// formatting that never had the flag.
			character.IsBold = null;
			Assert.True(character.Matches(new CharacterStyleInfo()));

			var level = new ListLevelInfo { DisableNumberingRestart = true };
			level.DisableNumberingRestart = null;
			Assert.True(level.Matches(new ListLevelInfo()));
		}

		[Fact]
		public void AListStyleEntryWithoutAStyleEqualsNoNoneEntryEitherWay()
		{
			// The list galleries' items: a wrapper whose style is not set yet, and the shared "none" entry.
			Type wrapper = typeof(Ralbevio.LannoRex.Dna.UI.SpellCheckSettings).Assembly.GetType("Ralbevio.LannoRex.Dna.UI.ListStyleWrapper", true);
			// ListStyleWrapper is reached by name through the assembly of a public UI type, then
			// created with its parameterless constructor.
			object empty = Activator.CreateInstance(wrapper);
			object none = wrapper.GetProperty("BulletNone").GetValue(null);
			// Equality is checked in both directions because a wrapper with no style must not
			// equal the shared none entry from either side.
			Assert.False(empty.Equals(none));
			Assert.False(none.Equals(empty));
		}

		[Fact]
		public void RankFollowsTheWeights()
		{
			var project = new Project();
			Requirement requirement = project.AddRequirement("Login");
			project.Run(RequirementPropertyActions.Priority(requirement, RequirementRank.High));
			project.Run(RequirementPropertyActions.Effort(requirement, RequirementRank.Medium));
			project.Run(RequirementPropertyActions.Risk(requirement, RequirementRank.Low));

			project.Run(ProjectActions.PriorityWeight(1));
			project.Run(ProjectActions.EffortWeight(1));
			project.Run(ProjectActions.RiskWeight(1));
			// With all weights at 1 and ranks of High, Medium and Low for priority, effort and
			// risk, the rank is 250/3, about 83.333333, compared to six decimal places.
			Assert.Equal(250.0 / 3, requirement.Rank, 6);

			Assert.Throws<ArgumentOutOfRangeException>(() => project.Run(ProjectActions.RiskWeight(Project.MaximumWeight + 1)));
			project.Run(ProjectActions.PriorityWeight(0));
			project.Run(ProjectActions.EffortWeight(0));
			project.Run(ProjectActions.RiskWeight(0));
			// With every weight at zero, the rank comes out as exactly 0.
			Assert.Equal(0, requirement.Rank);
		}

		[Fact]
		public void SnapshotSpecificationShowsVisibleSectionsAndSurvivesRemovingOthers()
		{
			var project = new Project();
			Section parent = project.AddSection("Parent");
			Section child = project.AddSection("Child", parent);
			Section hidden = project.AddSection("Hidden");
			// The hidden section is left out of every specification built below.
			project.Run(SectionPropertyActions.IsHidden(hidden, true));
			Requirement requirement = project.AddRequirement("Login");
			project.Run(new DefineRequirementInSectionAction { SectionId = parent.Id, RequirementId = requirement.Id });
			project.Run(new DefineRequirementInSectionAction { SectionId = child.Id, RequirementId = requirement.Id });

			Snapshot first = project.CreateSnapshot("v1", null);
			project.Run(SectionPropertyActions.Name(child, "Renamed"));
			Snapshot second = project.CreateSnapshot("v2", null);
			// The child is renamed and then removed between snapshots, so only the first snapshot
			// still has it under its first name.
			project.Run(new RemoveSectionAction { Id = child.Id });
			Snapshot third = project.CreateSnapshot("v3", null);
			// Removing the middle snapshot must leave the first and third with the states they
			// were taken in.
			project.RemoveSnapshot(second);

			var documents = first.CreateSpecification().Documents;
			Assert.Equal(new[] { "Parent", "Child" }, documents.Select(d => d.Title));
			// The child document sits one level deeper and is listed among the parent document's
			// related documents.
			Assert.Equal(new[] { 0, 1 }, documents.Select(d => d.IndentationLevel));
			Assert.Same(documents[1], documents[0].RelatedDocuments.Single());
			// The requirement defined in both sections appears as one shared object in both
			// documents.
			Assert.Same(documents[0].RelatedRequirements.Single(), documents[1].RelatedRequirements.Single());
			// The third snapshot, taken after the child's removal, shows only the parent.
			Assert.Equal(new[] { "Parent" }, third.CreateSpecification().Documents.Select(d => d.Title));
		}
	}
}
