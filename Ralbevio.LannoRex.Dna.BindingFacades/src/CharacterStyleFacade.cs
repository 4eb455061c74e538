/*
 * Wraps a CharacterStyle so the binding layer can read its name, parent, formatting and
 * standard-style flags, and change the editable ones. In the base facade every setter runs
 * CheckReadOnly, builds a DocumentStylePropertyActions action for the target, passes it to
 * CheckCreatedAction and executes it on the controller returned for the target's own project. The
 * direct subclass keeps the same getters but sends each write to SetPropertyDirect by property
 * name instead of building an action.
 */
using System;
using Ralbevio.LannoRex.Dna;
using Ralbevio.LannoRex.Dna.Actions;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// IsDirectFacade returns false here because writes go through actions; the direct subclass
	/// overrides it to return true.
	/// </summary>
	public class CharacterStyleFacade : BindingFacade<CharacterStyle>
	{
		public CharacterStyleFacade(CharacterStyle target) : base(target)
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
				// The read-only check comes first, so a rejected write stops before any action is
				// created or executed.
				CheckReadOnly();
				var action = DocumentStylePropertyActions.Name(TargetItem, value);
				CheckCreatedAction(action);
				// The controller is looked up from TargetItem.Project on every write, so the edit
				// goes to whichever project owns the style at that moment.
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
	public sealed class CharacterStyleDirectFacade : CharacterStyleFacade
	{
		public CharacterStyleDirectFacade(CharacterStyle target) : base(target)
		{
		}
		public override bool IsDirectFacade
		{
			get
			{
				return true;
			}
		}
		/// <summary>
		/// The property name is passed as a string literal rather than through nameof, so renaming
		/// the property does not update the string.
		/// </summary>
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
