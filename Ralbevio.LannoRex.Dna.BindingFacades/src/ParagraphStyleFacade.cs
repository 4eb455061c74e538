/*
 * Wraps a ParagraphStyle and exposes its paragraph and character formatting, following style,
 * parent style and standard-style flags. Each writable property in the base facade runs
 * CheckReadOnly, builds the matching DocumentStylePropertyActions action, checks it with
 * CheckCreatedAction and executes it on the controller for TargetItem.Project, so one assignment
 * becomes one action. The direct subclass reads through the same getters but writes with
 * SetPropertyDirect, keyed by the property's name. The Create methods and IsValidParentStyle
 * forward to the style without change.
 */
using System;
using Ralbevio.LannoRex.Dna;
using Ralbevio.LannoRex.Dna.Actions;

namespace Ralbevio.LannoRex.Dna
{
	public class ParagraphStyleFacade : BindingFacade<ParagraphStyle>
	{
		public ParagraphStyleFacade(ParagraphStyle target) : base(target)
		{
		}
		public override bool IsDirectFacade
		{
			get
			{
				return false;
			}
		}
		#region ---- Properties - Wrapped ----
		public virtual ParagraphStyleInfo ParagraphFormatting
		{
			get
			{
				return TargetItem.ParagraphFormatting;
			}
			set
			{
				CheckReadOnly();
				var action = DocumentStylePropertyActions.ParagraphFormatting(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		/// <summary>
		/// FollowingStyle is typed as ParagraphStyle, whereas ParentStyle accepts any
		/// DocumentStyle.
		/// </summary>
		public virtual ParagraphStyle FollowingStyle
		{
			get
			{
				return TargetItem.FollowingStyle;
			}
			set
			{
				CheckReadOnly();
				var action = DocumentStylePropertyActions.FollowingStyle(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		public virtual bool IsStandardStyle
		{
			get
			{
				return TargetItem.IsStandardStyle;
			}
		}
		public virtual bool IsInProject
		{
			get
			{
				return TargetItem.IsInProject;
			}
		}
		public virtual StandardStyleId? StandardId
		{
			get
			{
				return TargetItem.StandardId;
			}
		}
		public virtual string Name
		{
			get
			{
				return TargetItem.Name;
			}
			set
			{
				CheckReadOnly();
				var action = DocumentStylePropertyActions.Name(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		public virtual DocumentStyle ParentStyle
		{
			get
			{
				return TargetItem.ParentStyle;
			}
			set
			{
				// The setter does not call IsValidParentStyle, so a caller that wants that check
				// must run it before assigning.
				CheckReadOnly();
				var action = DocumentStylePropertyActions.ParentStyle(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		public virtual CharacterStyleInfo CharacterFormatting
		{
			get
			{
				return TargetItem.CharacterFormatting;
			}
			set
			{
				CheckReadOnly();
				var action = DocumentStylePropertyActions.CharacterFormatting(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		#endregion
		#region ---- Events - Wrapped ----
		#endregion
		#region ---- Methods - Wrapped ----
		public override String ToString()
		{
			return TargetItem.ToString();
		}
		/// <summary>
		/// The facade neither caches nor changes the combined formatting, so each call asks the
		/// target again.
		/// </summary>
		public ParagraphStyleInfo CreateCombinedParagraphFormatting()
		{
			return TargetItem.CreateCombinedParagraphFormatting();
		}
		public CharacterStyleInfo CreateCombinedCharacterFormatting()
		{
			return TargetItem.CreateCombinedCharacterFormatting();
		}
		public bool IsValidParentStyle(DocumentStyle style)
		{
			return TargetItem.IsValidParentStyle(style);
		}
		#endregion
	}
	/// <summary>
	/// Overrides every writable property of the base facade, including the shared style members
	/// Name, ParentStyle and CharacterFormatting, so none of this class's setters builds an action.
	/// </summary>
	public sealed class ParagraphStyleDirectFacade : ParagraphStyleFacade
	{
		public ParagraphStyleDirectFacade(ParagraphStyle target) : base(target)
		{
		}
		public override bool IsDirectFacade
		{
			get
			{
				return true;
			}
		}
		public sealed override ParagraphStyleInfo ParagraphFormatting
		{
			get
			{
				return base.ParagraphFormatting;
			}
			set
			{
				CheckReadOnly();
				// The name is a string literal, so renaming ParagraphFormatting does not change it
				// and the two must be kept in step by hand.
				SetPropertyDirect("ParagraphFormatting", value);
			}
		}
		public sealed override ParagraphStyle FollowingStyle
		{
			get
			{
				return base.FollowingStyle;
			}
			set
			{
				CheckReadOnly();
				SetPropertyDirect("FollowingStyle", value);
			}
		}
		public sealed override string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				CheckReadOnly();
				SetPropertyDirect("Name", value);
			}
		}
		public sealed override DocumentStyle ParentStyle
		{
			get
			{
				return base.ParentStyle;
			}
			set
			{
				CheckReadOnly();
				SetPropertyDirect("ParentStyle", value);
			}
		}
		public sealed override CharacterStyleInfo CharacterFormatting
		{
			get
			{
				return base.CharacterFormatting;
			}
			set
			{
				CheckReadOnly();
				SetPropertyDirect("CharacterFormatting", value);
			}
		}
	}
}
