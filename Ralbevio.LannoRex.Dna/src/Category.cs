/*
 * Models a project category as a node in a tree whose links are held as project references rather
 * than direct object pointers. Each category keeps an ordered list of child references and a
 * single reference to its parent. AddSubcategory and RemoveSubcategory keep both sides in step and
 * register or unregister the references with the project's ReferenceManager. Depth is cached and
 * is recomputed down the subtree whenever a parent changes. The nested reference classes implement
 * unlink and relink so a child can be detached and later put back at its former index, and save
 * and load walk the tree recursively through the Subcategories item.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Represents a single category of a project.
	/// </summary>
	[BindingFacade(true)]
	[DebuggerDisplay("{IdPair}: {CategoryName}")]
	public class Category : ProjectItem, IDnaSerializable, ICategoryInfo, IIdentifiedObject
	{
		private string mName;
		private SubitemCollection mSubcategories;
		private ParentCategoryReference mParentCategory;
		/// <summary>
		/// Cached result of Depth; it is null until the first read and again after resetDepth
		/// clears it.
		/// </summary>
		private Nullable<int> mDepth;
		
		internal Category(Project project, bool creatingNew)
			: base(project)
		{
			if(creatingNew)
			{
				// Loaded categories skip this step and take their id from the stream in Load.
				SetNewId(project.IdProvider);
			}
			this.mSubcategories = new SubitemCollection(project);
		}
		
		public sealed override string IdType
		{
			get
			{
				return "CAT";
			}
		}
		
		[FacadeAccess(FacadeAccess.Both, typeof(CategoryPropertyActions), "CategoryName")]
		public string CategoryName
		{
			get
			{
				return this.mName;
			}
			internal set
			{
				if(value != this.mName)
				{
					this.mName = value;
					this.OnPropertyChanged("CategoryName");
				}
			}
		}
		
		public int Depth
		{
			get
			{
				// Counts parents through ParentCategory, which yields null for an unresolved id,
				// so a category whose parent is missing counts as top level: if A has no parent
				// and B is under A, B's depth is 1.
				if(!this.mDepth.HasValue)
				{
					int depth = 0;
					Category category = this.ParentCategory;
					while(category != null)
					{
						++depth;
						category = category.ParentCategory;
					}
					this.mDepth = depth;
				}

				Debug.Assert(this.mDepth.HasValue);
				return this.mDepth.Value;
			}
		}

		public ReferenceTargetCollection<Category, Category> Subcategories
		{
			get
			{
				return this.mSubcategories;
			}
		}
		
		public Category ParentCategory
		{
			get
			{
				if(this.mParentCategory != null)
				{
					return mParentCategory.GetTarget(this.Project);
				}
				return null;
			}
		}

		internal Category ParentCategoryInternal
		{
			get
			{
				if(this.mParentCategory != null)
				{
					return this.mParentCategory.GetTargetInternal(this.Project);
				}
				return null;
			}
			set
			{
				// Compares against the resolved parent, which falls back to the project's
				// RootCategory when the stored id does not resolve.
				Category oldValue = this.ParentCategoryInternal;
				if(object.ReferenceEquals(oldValue, value))
				{
					return;
				}
				
				
				if(this.mParentCategory != null)
				{
					this.Project.ReferenceManager.UnregisterReference(this.mParentCategory);
				}
				if(value != null)
				{
					this.mParentCategory = new ParentCategoryReference(this, value.Id);
					this.Project.ReferenceManager.RegisterReference(this.mParentCategory);
				}
				else
				{
					this.mParentCategory = null;
				}

				this.OnPropertyChanged("ParentCategory");
				// Runs last, after the new reference is in place, so the recomputed depth follows
				// the new parent.
				this.resetDepth();
			}
		}

		/// <summary>
		/// Returns the ancestors from the top down, ending with bottomCategory: for C under B under
		/// A, Depth is 2, so the array has 3 slots filled from index 2 backwards as C, B, A; a null
		/// input yields an empty array.
		/// </summary>
		internal static Category[] GetCategoryChain(Category bottomCategory)
		{
			Category currentCategory = bottomCategory;
			if(currentCategory != null)
			{
				Category[] chain = new Category[currentCategory.Depth + 1];
				int index = chain.Length - 1;
				while(currentCategory != null)
				{
					chain[index] = currentCategory;
					currentCategory = currentCategory.ParentCategory;
					--index;
				}
				return chain;
			}
			return new Category[0];
		}

		private void resetDepth()
		{
			// Reading Depth first puts the old value in the cache so a change can be detected;
			// children are reset afterwards because each child's depth is counted through this
			// category.
			int depth = this.Depth;
			
			this.mDepth = null;

			int newDepth = this.Depth;
			if(newDepth != depth)
			{
				this.OnPropertyChanged("Depth");
			}
			ReferenceTargetCollection<Category, Category> subitems = this.Subcategories;
			if(subitems != null)
			{
				foreach(Category subitem in subitems)
				{
					subitem.resetDepth();
				}
			}
		}

		internal void AddSubcategory(Category subitem, int index)
		{
			ReferenceTargetCollection<Category, Category> subitems = this.Subcategories;
			if(subitems == null)
			{
				throw new InvalidCastException(Properties.Resources.InvalidOperationException_CategorizedItemHasNoSubitems);
			}
			if(subitem == null)
			{
				throw new ArgumentNullException("subitem");
			}
			
			// Adding a child that is already present does nothing, so no second reference is
			// registered.
			if(subitems.Contains(subitem))
			{
				return;
			}

			ChildItemReference reference = new ChildItemReference(this, subitem.IdPair);
			this.Project.ReferenceManager.RegisterReference(reference);
			this.AddSubcategoryReference(subitem, index, reference);
		}
		
		private void AddSubcategoryReference(Category subitem, int index, ChildItemReference reference)
		{
			Category parent = this;
			
			// A value of -1 appends at the end; ChildItemReference.RelinkCore passes the index it
			// recorded when unlinking.
			if(index == -1)
			{
				index = this.Subcategories.Count;
			}
			
			if(subitem.mParentCategory != null)
			{
				Category oldParent = subitem.mParentCategory.GetTargetInternal(this.Project);
				// A child can have only one parent, so it is first removed from its previous
				// parent, which also unregisters that parent's child reference.
				if(oldParent != null && !object.ReferenceEquals(oldParent, this))
				{
					oldParent.RemoveSubcategory(subitem);
				}
			}

			this.Subcategories.InsertReference(index, reference);
			subitem.ParentCategoryInternal = parent;
		}

		internal void RemoveSubcategory(Category subitem)
		{
			if(this == null)
			{
				throw new InvalidCastException(Properties.Resources.InvalidOperationException_CategorizedItemHasNoSubitems);
			}
			if(subitem == null)
			{
				throw new ArgumentNullException("subitem");
			}
			
			// Finds the child by its resolved target; a category that is not a child leaves
			// everything unchanged.
			ProjectReference<Category, Category> reference = this.Subcategories.GetReferenceToTarget(subitem);
			if(reference != null)
			{
				RemoveSubcategoryReference(subitem, reference);
				this.Project.ReferenceManager.UnregisterReference(reference);
			}
		}

		private void RemoveSubcategoryReference(Category subitem, ProjectReference<Category, Category> reference)
		{
			this.Subcategories.RemoveReference(reference);
			subitem.ParentCategoryInternal = null;
		}

		void IDnaSerializable.Save(IDnaSerializationContext context)
		{
			context.WriteData("Id", this.IdPair);
			context.WriteData("Name", this.mName);
			// Children are written only when a whole project is being saved, so saving a single
			// category writes only its id and name.
			if(context.RootItem is Project)
			{
				context.WriteItem("Subcategories", this.mSubcategories);
			}
		}

		void IDnaSerializable.Load(IDnaDeserializationContext context)
		{
			this.SetSpecificId(context.ReadMappedId("Id", this.Project.IdProvider).Value);
			this.mName = context.ReadString("Name");
			if(context.NextItem() == "Subcategories")
			{
				context.ReadItem(this.mSubcategories);
			}
			else
			{
				// Without a Subcategories item the child list is emptied, so a reloaded category
				// never keeps children from before the load.
				this.mSubcategories.ClearReferences();
			}
			this.OnPropertyChanged(string.Empty);
		}
		
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033")]
		IList<ICategoryInfo> ICategoryInfo.GetSubcategories()
		{
			// Builds a fresh array, a snapshot that later changes to Subcategories do not affect.
			ICategoryInfo[] result = new ICategoryInfo[this.Subcategories.Count];
			for(int i = 0; i < result.Length; ++i)
			{
				result[i] = this.Subcategories[i];
			}
			return result;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033")]
		ICategoryInfo ICategoryInfo.ParentCategory
		{
			get
			{
				return this.ParentCategory;
			}
		}

		private class SubitemCollection : ReferenceTargetCollection<Category, Category>, IDnaSerializable
		{
			public SubitemCollection(Project project)
				: base(project)
			{
				
			}

			public void Save(IDnaSerializationContext context)
			{
				foreach(Category subitem in this)
				{
					context.WriteItem("Category", subitem);
				}
			}

			public void Load(IDnaDeserializationContext context)
			{
				string nextItem;
				
				// Children attach to the category being loaded or, when the context parent is the
				// project itself, to its RootCategory.
				Category owner = context.ParentItem as Category;
				Category parentCategory;
				Project project;
				if(owner != null)
				{
					project = owner.Project;
					parentCategory = owner;
				}
				else
				{
					project = (Project)context.ParentItem;
					parentCategory = project.RootCategory;
				}
				
				// Item names other than Category are skipped.
				while((nextItem = context.NextItem()) != null)
				{
					if(nextItem == "Category")
					{
						// Passes false so the id comes from the stream instead of being allocated.
						Category subitem = new Category(project, false);
						context.ReadItem(subitem);
						// The category must be registered with the project before AddSubcategory,
						// because child references find their targets by id through
						// project.Categories, and an unregistered item would resolve to null.
						project.AddCategory(subitem);
						parentCategory.AddSubcategory(subitem, -1);
					}
				}
			}
		}

		private class ChildItemReference : ProjectReference<Category, Category>
		{
			private IdPair mId;
			private int mIndex;
			
			public ChildItemReference(Category owner, IdPair id)
				: base(owner)
			{
				this.mId = id;
			}

			public override Category GetTarget(Project project)
			{
				if(project == null)
				{
					throw new ArgumentNullException("project");
				}
				
				Category result;
				project.Categories.TryGetById(mId.Value, out result);
				return result;
			}

			protected override void UnlinkCore(Project project, Category target)
			{
				// Records the current position before removal so RelinkCore can reinsert at the
				// same index; mIndex stays 0 until an unlink has run.
				this.mIndex = this.Owner.Subcategories.IndexOfReference(this);
				this.Owner.RemoveSubcategoryReference(target, this);
			}

			protected override void RelinkCore(Project project)
			{
				this.Owner.AddSubcategoryReference(this.GetTarget(project), this.mIndex, this);
			}
		}

		private class ParentCategoryReference : ProjectReference<Category, Category>
		{
			private long mId;

			public ParentCategoryReference(Category owner, long id)
				: base(owner)
			{
				this.mId = id;
			}

			public override Category GetTarget(Project project)
			{
				if(project == null)
				{
					throw new ArgumentNullException("project");
				}
				
				Category result;
				project.Categories.TryGetById(this.mId, out result);
				return result;
			}

			/// <summary>
			/// Unlike GetTarget, falls back to the project's RootCategory when the parent id does
			/// not resolve.
			/// </summary>
			internal Category GetTargetInternal(Project project)
			{
				if(project == null)
				{
					throw new ArgumentNullException("project");
				}
				Category target = this.GetTarget(project);
				if(target != null)
				{
					return target;
				}
				return project.RootCategory;
			}

			protected override void UnlinkCore(Project project, Category target)
			{
				if(project == null)
				{
					throw new ArgumentNullException("project");
				}
				// Unlinking the parent link removes the owning category from the project
				// altogether.
				project.RemoveCategory(this.Owner);
			}

			protected override void RelinkCore(Project project)
			{
				if(project == null)
				{
					throw new ArgumentNullException("project");
				}
				project.AddCategory(this.Owner);
				// Restores this reference object as the owner's parent link directly, bypassing
				// ParentCategoryInternal, so no new reference is created or registered and no
				// ParentCategory change is raised.
				this.Owner.mParentCategory = this;
				this.Owner.resetDepth();
			}
		}
	}
}
