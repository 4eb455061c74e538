/*
 * Keeps a working copy of a style's name, parent, following style and formatting, so they can be
 * edited without changing the style itself. The copy is taken from an existing DocumentStyle, or
 * filled with defaults for a new style. Setters validate their input and raise PropertyChanged
 * only when the reference changes. Formatting is cloned on the way in and out, so callers never
 * hold the internal instances. Paragraph-only members return null or ignore writes for character
 * styles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Ralbevio.LannoRex.Dna.UI
{
	class EditableStyle : NotifyPropertyChanged
	{
#region Private Members

		Project mProject;
		/// <summary>
		/// Null for a style that does not exist yet; IsReal and IsValidParentStyle branch on this.
		/// </summary>
		DocumentStyle mStyle;
		bool mIsParagraphStyle;
		bool mIsStandardStyle;
		string mName;
		DocumentStyle mParentStyle;
		ParagraphStyle mFollowingStyle;
		CharacterStyleInfo mCharacterFormatting;
		/// <summary>
		/// Stays null when wrapping an existing character style.
		/// </summary>
		ParagraphStyleInfo mParagraphFormatting;

#endregion

#region Public Properties

		public bool IsDefaultStyle
		{
			get
			{
				if (mStyle != null)
				{
					return mStyle.StandardId == StandardStyleId.Normal;
				}
				return false;
			}
		}

		public bool IsParagraphStyle
		{
			get
			{
				return mIsParagraphStyle;
			}
		}

		public bool IsStandardStyle
		{
			get
			{
				return mIsStandardStyle;
			}
		}

		public bool IsReal
		{
			get
			{
				return (mStyle != null);
			}
		}

		public Project Project
		{
			get
			{
				return mProject;
			}
		}

		public string Name
		{
			get
			{
				return mName;
			}
			set
			{
				if (value != mName)
				{
					mName = value;
					OnPropertyChanged("Name");
				}
			}
		}

		public DocumentStyle ParentStyle
		{
			get
			{
				return mParentStyle;
			}
			set
			{
				if (value != mParentStyle)
				{
					// An invalid parent throws before any state changes. For a new style, null is
					// rejected as a parent.
					if (!IsValidParentStyle(value))
					{
						throw new ArgumentException(Ralbevio.LannoRex.Dna.UI.Properties.Resources.ArgumentException_InvalidParentStyle, "value");
					}
					mParentStyle = value;
					OnPropertyChanged("ParentStyle");
				}
			}
		}

		public ParagraphStyle FollowingStyle
		{
			get
			{
				if (!IsParagraphStyle)
					return null;

				return mFollowingStyle;
			}
			set
			{
				if (!IsParagraphStyle)
					return;

				// Null means "follow this style itself". For a new style mStyle is null, so the
				// value stays null.
				if (value == null)
					value = mStyle as ParagraphStyle;
				if (value != mFollowingStyle)
				{
					if ((value != null) && (value.Project != mProject))
					{
						throw new ArgumentException(Ralbevio.LannoRex.Dna.UI.Properties.Resources.ArgumentException_InvalidFollowingStyle, "value");
					}
					mFollowingStyle = value;
					OnPropertyChanged("FollowingStyle");
				}
			}
		}

		public CharacterStyleInfo CharacterFormatting
		{
			get
			{
				return mCharacterFormatting.Clone();
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				// Comparison is by reference, so an equal but distinct instance still counts as a
				// change.
				if (value != mCharacterFormatting)
				{
					CharacterStyleInfo characterFormatting = value.Clone();
					mCharacterFormatting = characterFormatting;
					OnPropertyChanged("CharacterFormatting");
				}
			}
		}

		public ParagraphStyleInfo ParagraphFormatting
		{
			get
			{
				if (!IsParagraphStyle)
					return null;

				return mParagraphFormatting.Clone();
			}
			set
			{
				if (!IsParagraphStyle)
					return;

				if (value == null)
					throw new ArgumentNullException("value");

				if (value != mParagraphFormatting)
				{
					ParagraphStyleInfo paragraphFormatting = value.Clone();
					mParagraphFormatting = paragraphFormatting;

					OnPropertyChanged("ParagraphFormatting");
				}
			}
		}

#endregion

#region Public Methods

		/// <summary>
		/// The style's formatting objects are stored as returned. This class never mutates them,
		/// because getters clone and setters replace.
		/// </summary>
		public EditableStyle(DocumentStyle style)
		{
			if (style == null)
				throw new ArgumentNullException("style");

			mStyle = style;
			mProject = mStyle.Project;
			mIsStandardStyle = style.IsStandardStyle;
			mName = style.Name;
			mParentStyle = style.ParentStyle;

			mCharacterFormatting = style.CharacterFormatting;

			ParagraphStyle paragraphStyle = style as ParagraphStyle;
			if (paragraphStyle != null)
			{
				mIsParagraphStyle = true;
				mFollowingStyle = paragraphStyle.FollowingStyle;
				mParagraphFormatting = paragraphStyle.ParagraphFormatting;
			}
		}

		public EditableStyle(Project project, bool isParagraphStyle)
		{
			if (project == null)
				throw new ArgumentNullException("project");

			mProject = project;
			mIsParagraphStyle = isParagraphStyle;

			// New styles start with the Normal standard style as parent and empty formatting.
			// Paragraph formatting is created even for character styles but is hidden by the
			// getter.
			mParentStyle = project.GetStandardStyle(StandardStyleId.Normal);
			mCharacterFormatting = new CharacterStyleInfo();
			mParagraphFormatting = new ParagraphStyleInfo();

			if (mProject.DocumentStyles != null)
			{
				HashSet<string> styleNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				foreach (DocumentStyle documentStyle in mProject.DocumentStyles)
				{
					styleNames.Add(documentStyle.Name);
				}
				// Picks the first number whose formatted name is not an existing style name,
				// ignoring case. Example: if the names for 1 and 2 are taken, 3 is used. If
				// DocumentStyles is null, mName stays null.
				for (ulong i = 1; i <= ulong.MaxValue; i++)
				{
					mName = String.Format(
						CultureInfo.CurrentCulture,
						Ralbevio.LannoRex.Dna.UI.Properties.Resources.DocumentStyle_NewNameFormat,
						i);
					if (!styleNames.Contains(mName))
						break;
				}
			}
		}

		public CharacterStyleInfo CreateCombinedCharacterFormatting()
		{
			// Merges the own formatting with the current, possibly unsaved, ParentStyle chain.
			return DocumentStyle.AddParentChainCharacterFormatting(mCharacterFormatting, ParentStyle);
		}

		public ParagraphStyleInfo CreateCombinedParagraphFormatting()
		{
			if (!IsParagraphStyle)
				return null;

			return ParagraphStyle.AddParentChainParagraphFormatting(mParagraphFormatting, ParentStyle);
		}

		public bool IsValidParentStyle(DocumentStyle style)
		{
			// Existing styles defer to their own rule. A new style needs a parent from the same
			// project, and a paragraph style needs a paragraph-style parent.
			if (mStyle != null)
			{
				return mStyle.IsValidParentStyle(style);
			}

			if (style == null)
			{
				return false;
			}

			if (IsParagraphStyle && !(style is ParagraphStyle))
			{
				return false;
			}
			if (style.Project != Project)
			{
				return false;
			}

			return true;
		}

#endregion
	}
}
