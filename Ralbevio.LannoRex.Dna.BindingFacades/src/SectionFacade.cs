/*
 * Wraps a Section for binding, so callers can edit its name, visibility, page-break and
 * relation-combining flags, and read its date, depth, parent, child collections and body state.
 * The base facade's setters each run CheckReadOnly, create a SectionPropertyActions action, check
 * it with CheckCreatedAction and execute it on the controller of the section's project. Body
 * access forwards to the section: GetBody returns its bytes, and LoadBody passes a ProjectStorage
 * through. The direct subclass writes the name and the three flags with SetPropertyDirect.
 */
using System;
using Ralbevio.LannoRex.Dna;
using Ralbevio.LannoRex.Dna.Actions;

namespace Ralbevio.LannoRex.Dna
{
	public class SectionFacade : BindingFacade<Section>
	{
		public SectionFacade(Section target) : base(target)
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
		public virtual string Name
		{
			get
			{
				return TargetItem.Name;
			}
			set
			{
				CheckReadOnly();
				var action = SectionPropertyActions.Name(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		public virtual bool IsHidden
		{
			get
			{
				return TargetItem.IsHidden;
			}
			set
			{
				CheckReadOnly();
				var action = SectionPropertyActions.IsHidden(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		public virtual bool StartOnNewPage
		{
			get
			{
				return TargetItem.StartOnNewPage;
			}
			set
			{
				CheckReadOnly();
				var action = SectionPropertyActions.StartOnNewPage(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		public virtual bool CombineChildSectionRelations
		{
			get
			{
				return TargetItem.CombineChildSectionRelations;
			}
			set
			{
				CheckReadOnly();
				var action = SectionPropertyActions.CombineChildSectionRelations(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		public virtual DateTimeOffset CreatedDate
		{
			get
			{
				return TargetItem.CreatedDate;
			}
		}
		/// <summary>
		/// DefinedRequirements and Subsections return the section's own collections with no facade
		/// wrapper, so changes made through them skip this facade's read-only check and actions.
		/// </summary>
		public virtual ReferenceTargetCollection<Section, Requirement> DefinedRequirements
		{
			get
			{
				return TargetItem.DefinedRequirements;
			}
		}
		public virtual ReferenceTargetCollection<Section, Section> Subsections
		{
			get
			{
				return TargetItem.Subsections;
			}
		}
		public virtual int Depth
		{
			get
			{
				return TargetItem.Depth;
			}
		}
		public virtual Section ParentSection
		{
			get
			{
				return TargetItem.ParentSection;
			}
		}
		public virtual bool IsBodyLoaded
		{
			get
			{
				return TargetItem.IsBodyLoaded;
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
		/// The byte array is returned exactly as the section gives it, and the facade does not
		/// consult IsBodyLoaded first.
		/// </summary>
		public Byte[] GetBody()
		{
			return TargetItem.GetBody();
		}
		/// <summary>
		/// The storage argument goes to the section unchanged, and no read-only check runs here,
		/// unlike in the property setters.
		/// </summary>
		public void LoadBody(Ralbevio.LannoRex.Dna.Serialization.ProjectStorage storage)
		{
			TargetItem.LoadBody(storage);
		}
		#endregion
	}
	/// <summary>
	/// Only the four writable properties are overridden; CreatedDate, Depth and the collections
	/// remain inherited read-only getters.
	/// </summary>
	public sealed class SectionDirectFacade : SectionFacade
	{
		public SectionDirectFacade(Section target) : base(target)
		{
		}
		public override bool IsDirectFacade
		{
			get
			{
				return true;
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
		public sealed override bool IsHidden
		{
			get
			{
				return base.IsHidden;
			}
			set
			{
				CheckReadOnly();
				SetPropertyDirect("IsHidden", value);
			}
		}
		public sealed override bool StartOnNewPage
		{
			get
			{
				return base.StartOnNewPage;
			}
			set
			{
				CheckReadOnly();
				SetPropertyDirect("StartOnNewPage", value);
			}
		}
		public sealed override bool CombineChildSectionRelations
		{
			get
			{
				return base.CombineChildSectionRelations;
			}
			set
			{
				CheckReadOnly();
				SetPropertyDirect("CombineChildSectionRelations", value);
			}
		}
	}
}
