/*
 * Copy and paste of requirements with custom property values, through the program's own classes:
 * ClipboardUtility packs the requirements into a MemoryDataImage as the grid's Copy does, and
 * AddRequirementsFromImageAction adds them to a project as the grid's Paste does.
 */
using System.IO;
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

		// Writes the whole project as saving writes its root slot.
		static void Save(Project project)
		{
			new DnaSerializer(new MemoryStream()).Serialize(project, project, null, "Project");
		}

		[Fact]
		public void PasteKeepsCustomValuesOnlyInTheSameProject()
		{
			var source = new Project();
			Requirement login = RequirementWithValues(source);
			MemoryDataImage image = Copy(login);

			Requirement pasted = Paste(source, image);
			Assert.NotEqual(login.Id, pasted.Id);
			Assert.Equal("Ann", pasted.GetCustomProperty(source.CustomPropertyDefinitions[0]));
			Assert.Equal(true, pasted.GetCustomProperty(source.CustomPropertyDefinitions[1]));
			Save(source);

			// The other project numbers its properties the other way round: yes/no first, then text.
			var target = new Project();
			Requirement other = target.AddRequirement("Logout");
			target.Run(new AddBooleanPropertyDefinitionAction(target));
			target.Run(new AddTextPropertyDefinitionAction(target));
			Requirement copy = Paste(target, image);
			Assert.NotEqual(other.Id, copy.Id);
			Assert.False(copy.HasCustomProperty(target.CustomPropertyDefinitions[0]));
			Assert.False(copy.HasCustomProperty(target.CustomPropertyDefinitions[1]));
			Save(target);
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
