/*
 * A project item holding locked list formatting that can be saved and loaded. A new style gets a
 * fresh id and the default bullet formatting, while one built for loading gets both its id and its
 * formatting from Load. The public setter accepts only complete formatting and stores a locked
 * clone.
 */
using System;
using Ralbevio.LannoRex.Dna.Serialization;
using Ralbevio.LannoRex.Dna.Actions;

namespace Ralbevio.LannoRex.Dna
{
	[System.Diagnostics.DebuggerDisplay("{IdPair} ({StandardId.Value}): {Name}")]
	public class DocumentListStyle : ProjectItem, IDnaSerializable
	{
		internal DocumentListStyle(Project project, bool creatingNew)
			: base(project)
		{
			if (creatingNew)
			{
				SetNewId(project.IdProvider);
				mFormatting = Dna.StyleUtility.CreateDefaultBulletListStyle();
			}
			else
			{
				mFormatting = new ListStyleInfo();
			}
			mFormatting.Lock();
		}

		public override string IdType
		{
			get { return "DLS"; }
		}

		/// <summary>
		/// True only while an item with this Id is in the project's DocumentListStyles.
		/// </summary>
		public bool IsInProject
		{
			get { return Project.DocumentListStyles.ContainsId(Id); }
		}

		private ListStyleInfo mFormatting;
		[FacadeAccess(FacadeAccess.Both, typeof(DocumentStylePropertyActions), "CharacterFormatting")]
		public ListStyleInfo Formatting
		{
			get { return mFormatting; }
			internal set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				if (value.HasAllAttributes == false)
				{
					throw new ArgumentException(Properties.Resources.ArgumentException_CannotSetIncompleteListStyleFormat);
				}

				// The caller's object is never stored: a locked clone replaces the current
				// formatting, and no event is raised when value compares equal to it.
				if (value != mFormatting)
				{
					ListStyleInfo clone = value.Clone();
					clone.Lock();
					mFormatting = clone;

					OnPropertyChanged("Formatting");
				}
			}
		}

		/// <summary>
		/// Unlike the setter, this neither clones nor checks HasAllAttributes, and it locks the
		/// passed instance itself.
		/// </summary>
		protected void SetFormattingDirect(ListStyleInfo formatting)
		{
			if (formatting == null)
			{
				throw new ArgumentNullException("formatting");
			}

			formatting.Lock();
			mFormatting = formatting;
			OnPropertyChanged("Formatting");
		}

		void IDnaSerializable.Save(IDnaSerializationContext context)
		{
			context.WriteData("Id", IdPair);
			context.WriteItem("Formatting", Formatting);
		}

		void IDnaSerializable.Load(IDnaDeserializationContext context)
		{
			SetSpecificId(context.ReadMappedId("Id", Project.IdProvider).Value);

			ListStyleInfo formatting = new ListStyleInfo();
			// If the next item is not named Formatting, an empty ListStyleInfo is stored instead.
			if (context.NextItem() == "Formatting")
			{
				context.ReadItem(formatting);
			}
			formatting.Lock();
			SetFormattingDirect(formatting);
		}
	}
}
