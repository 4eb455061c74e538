/*
 * Defines the character-style kind of document style and how it is written to and read from a
 * project file. Save writes the ID, then either the standard ID or the name plus parent ID, then
 * the formatting item. Load reads them back in the same order, rebuilding the parent link and
 * storing locked formatting.
 */
using System;
using System.Globalization;
using Ralbevio.LannoRex.Dna.Actions;
using Serialization = Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna
{
  /// <summary>
  /// Represents a named character style that can be applied to a paragraph.
  /// </summary>
  [BindingFacade(true)]
  public class CharacterStyle : DocumentStyle, Serialization.IDnaSerializable
  {
    #region Initialization
    /// <summary>
    /// Initializes a new instance with the specified <paramref name="project"/>.
    /// </summary>
    /// <param name="project">The project this belongs to.</param>
    internal CharacterStyle(Project project, bool creatingNew)
      : base(project)
    {
      // Only newly created styles draw a fresh ID; loaded styles get theirs later from Load
      // through SetSpecificId.
      if (creatingNew) SetNewId(project.IdProvider);
    }
    #endregion

    #region IDnaSerializable Members
    void Serialization.IDnaSerializable.Save(Serialization.IDnaSerializationContext context)
    {
      context.WriteData("Id", IdPair);
      // A standard style is stored by its standard ID alone, because its name and parent are
      // implied by that ID.
      if (IsStandardStyle)
      {
        context.WriteData("StandardId", StandardId.Value.ToString());
      }
      else
      {
        context.WriteData("Name", Name);
        // The getter falls back to the Normal standard style, so an implicit Normal parent is also
        // written here as an explicit ID.
        if (ParentStyle != null) context.WriteData("ParentStyleId", ParentStyle.IdPair);
      }
      context.WriteItem("CharacterFormatting", CharacterFormatting);
    }

    void Serialization.IDnaSerializable.Load(Serialization.IDnaDeserializationContext context)
    {
      SetSpecificId(context.ReadMappedId("Id", Project.IdProvider).Value);
      if (context.HasData("StandardId"))
      {
        StandardStyleId standardId = StandardStyleId.Parse(context.ReadString("StandardId"));
        if (!StandardStyleId.IsCharacterStyle(standardId))
        {
          throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
            Properties.Resources.InvalidOperationException_MismatchedStandardStyleCharacter, standardId.Name));
        }
        // ID 0 clears any parent reference, so a loaded standard style keeps no explicit parent
        // link.
        SetParentStyleById(0);
        SetStandardStyleId(standardId);
      }
      else
      {
        // This goes through the validating Name setter, so a stored name that duplicates another
        // style or a standard name throws ArgumentException.
        Name = context.ReadString("Name");
        if (context.HasData("ParentStyleId")) SetParentStyleById(context.ReadMappedId("ParentStyleId", Project.IdProvider).Value);
        else SetParentStyleById(null);
      }

      var formatting = new CharacterStyleInfo();
      // The formatting item is optional; without it the style keeps an empty CharacterStyleInfo.
      if (context.NextItem() == "CharacterFormatting") context.ReadItem(formatting);
      formatting.Lock();
      SetCharacterFormattingDirect(formatting);
    }
    #endregion

    /// <summary>
    /// Character styles accept either character or paragraph styles as parents.
    /// </summary>
    internal override bool IsValidParentStyleCore(DocumentStyle parentStyle)
    {
      return parentStyle is CharacterStyle || parentStyle is ParagraphStyle;
    }
  }
}
