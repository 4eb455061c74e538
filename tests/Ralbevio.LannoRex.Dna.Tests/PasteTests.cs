/*
 * Copy and paste of requirements with custom property values, through the program's own classes:
 * ClipboardUtility packs the requirements into a MemoryDataImage as the grid's Copy does, and
 * AddRequirementsFromImageAction adds them to a project as the grid's Paste does.
 */
using System.Linq;
using System.Reflection;
using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.Serialization;
using Xunit;

namespace Ralbevio.LannoRex.Dna.Tests
{
	public class PasteTests
	{
		static MemoryDataImage Copy(Requirement requirement)
		{
			MethodInfo copy = Assembly.Load("Ralbevio.LannoRex.Dna.UI")
				.GetType("Ralbevio.LannoRex.Dna.UI.ClipboardUtility", true).GetMethod("GetRequirementsImage");
			return (MemoryDataImage)copy.Invoke(null, new object[] { new[] { requirement } });
		}

		static Requirement Paste(Project project, MemoryDataImage image)
		{
			project.Run(new AddRequirementsFromImageAction(image));
			return project.Requirements.Last();
		}

		// A project with a text and a yes/no property, and a requirement with a value for each.
		static Requirement RequirementWithValues(Project project)
		{
			project.Run(new AddTextPropertyDefinitionAction(project));
			project.Run(new AddBooleanPropertyDefinitionAction(project));
			Requirement requirement = project.AddRequirement("Login");
			project.Run(new SetCustomPropertyValueAction { RequirementId = requirement.Id, PropertyDefinitionId = project.CustomPropertyDefinitions[0].Id, NewValue = "Ann" });
			project.Run(new SetCustomPropertyValueAction { RequirementId = requirement.Id, PropertyDefinitionId = project.CustomPropertyDefinitions[1].Id, NewValue = true });
			return requirement;
		}

		[Fact]
		public void PasteKeepsCustomValuesInTheSameAndInAnotherProject()
		{
			var source = new Project();
			Requirement login = RequirementWithValues(source);
			MemoryDataImage image = Copy(login);

			Requirement pasted = Paste(source, image);
			Assert.NotEqual(login.Id, pasted.Id);
			Assert.Equal("Ann", pasted.GetCustomProperty(source.CustomPropertyDefinitions[0]));
			Assert.Equal(true, pasted.GetCustomProperty(source.CustomPropertyDefinitions[1]));

			var target = new Project();
			target.AddRequirement("Logout");
			Requirement other = RequirementWithValues(target);
			Requirement copy = Paste(target, image);
			Assert.NotEqual(other.Id, copy.Id);
			Assert.Equal("Ann", copy.GetCustomProperty(target.CustomPropertyDefinitions[0]));
			Assert.Equal(true, copy.GetCustomProperty(target.CustomPropertyDefinitions[1]));

			// The pasted requirements are written again, as saving and copying do.
			Assert.True(Copy(pasted).HasRequirements);
			Assert.True(Copy(copy).HasRequirements);
		}

		[Fact]
		public void ValuesWithoutADefinitionInTheTargetProjectAreNotWritten()
		{
			var source = new Project();
			Requirement login = RequirementWithValues(source);

			Requirement pasted = Paste(new Project(), Copy(login));
			Requirement back = Paste(source, Copy(pasted));

			Assert.Equal("Login", back.Name);
			Assert.False(back.HasCustomProperty(source.CustomPropertyDefinitions[0]));
			Assert.False(back.HasCustomProperty(source.CustomPropertyDefinitions[1]));
		}
	}
}
