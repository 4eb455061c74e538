/*
 * Wraps a Category for binding. Only CategoryName is writable; depth, parent and subcategories are
 * read straight from the target. The base facade renames through a CategoryPropertyActions action
 * on the project controller after the read-only and created-action checks, while the direct
 * subclass writes with SetPropertyDirect.
 */
using System;
using System.ComponentModel;
using Ralbevio.LannoRex.Dna;
using Ralbevio.LannoRex.Dna.Actions;

namespace Ralbevio.LannoRex.Dna
{
	public class CategoryFacade : BindingFacade<Category>
	{
		public CategoryFacade(Category target) : base(target)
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
		public virtual string CategoryName
		{
			get
			{
				return TargetItem.CategoryName;
			}
			set
			{
				CheckReadOnly();
				var action = CategoryPropertyActions.CategoryName(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		public virtual int Depth
		{
			get
			{
				return TargetItem.Depth;
			}
		}
		/// <summary>
		/// The target's collection is returned as is, with no facade wrapper, so no facade-level
		/// read-only check covers changes made through it.
		/// </summary>
		public virtual ReferenceTargetCollection<Category, Category> Subcategories
		{
			get
			{
				return TargetItem.Subcategories;
			}
		}
		public virtual Category ParentCategory
		{
			get
			{
				return TargetItem.ParentCategory;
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
		#endregion
	}
	public sealed class CategoryDirectFacade : CategoryFacade
	{
		public CategoryDirectFacade(Category target) : base(target)
		{
		}
		public override bool IsDirectFacade
		{
			get
			{
				return true;
			}
		}
		public sealed override string CategoryName
		{
			get
			{
				return base.CategoryName;
			}
			set
			{
				CheckReadOnly();
				SetPropertyDirect("CategoryName", value);
			}
		}
	}
}
