/*
 * Serves as the base for undoable actions that create one new project item and insert it, with
 * subclasses doing the actual insertion and removal in AddItemToProject and RemoveItemFromProject.
 * The item is created by CreateItem on the first call to getItem, whether that call comes from
 * Facade, GetEffects, Execute or Undo. The same instance is reused afterwards, so a redo after
 * Undo inserts again the very item that was removed. Before the action runs, a caller can edit the
 * pending item through Facade, and Execute turns any live facade read-only. The project reference
 * and the created item share one storage slot, so the project is only available until the item
 * exists.
 */
using System;
using System.Collections.Generic;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
    /// <summary>
    /// Provides a simple way to implement an action that inserts a new
    /// item into a project.
    /// </summary>
    /// <typeparam name="T">The type of the item to add.</typeparam>
    public abstract class AddItemAction<T> : ISystemAction
        where T : ProjectItem
    {
        /// <summary>
        /// Bit flags packed into one byte. HasItem marks that CreateItem has run and the shared
        /// slot now holds the item. Executed marks that Execute has completed at least once.
        /// Nothing in this class clears either flag, so Undo leaves Executed set.
        /// </summary>
        [Flags]
        private enum States : byte
        {
            None = 0,
            HasItem = (1 << 0),
            Executed = (1 << 1),
        }

        /// <summary>
        /// Holds the project until the item is created and the item afterwards; HasItem tells which
        /// of the two it currently contains.
        /// </summary>
        private ProjectOrItem mProjectOrItem;
        /// <summary>
        /// A weak reference, so the action alone does not keep a facade alive; once the facade is
        /// collected, Facade builds a new one.
        /// </summary>
        private WeakReference mFacade;
        private States mState;

        #region Public Members

        /// <summary>
        /// Gets a short description of the action (e.g. "Delete Chapter").
        /// </summary>
        public abstract string Description
        {
            get;
        }

        /// <summary>
        /// Creates the item to add to the project.
        /// </summary>
        /// <param name="project">The project that the item will be added to.</param>
        /// <returns>The item to add to the project.</returns>
        protected abstract T CreateItem(Project project);

        #endregion

        #region Protected Members

        /// <summary>
        /// Adds the item to the project.
        /// </summary>
        /// <param name="context">The action context.</param>
        /// <param name="item">The item to add to the project.</param>
        protected abstract void AddItemToProject(ActionContext context, T item);

        /// <summary>
        /// Removes the item from the project.
        /// </summary>
        /// <param name="context">The action context.</param>
        /// <param name="item">The item to remove from the project.</param>
        protected abstract void RemoveItemFromProject(ActionContext context, T item);

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="project">The project holding the item to add to.</param>
        protected AddItemAction(Project project)
        {
            // Stored in the shared slot, where it is read once by getItem and then overwritten
            // with the new item.
            this.mProjectOrItem.Project = project;
        }

        #endregion

        #region Private Members

        /// <summary>
        /// True once the shared slot holds the created item instead of the project.
        /// </summary>
        private bool HasItem
        {
            get { return (this.mState & States.HasItem) == States.HasItem; }
            set
            {
                if (value)
                    this.mState |= States.HasItem;
                else
                    this.mState &= ~States.HasItem;
            }
        }

        /// <summary>
        /// Creates the item on first use and caches it; later calls return the same instance
        /// without calling CreateItem again.
        /// </summary>
        private T getItem()
        {
            if (!this.HasItem)
            {
                Project project = this.mProjectOrItem.Project;
                T item = this.CreateItem(project);
                // A null result is rejected before the slot is overwritten, so the slot still
                // holds the project when this throws.
                if (item == null)
                    throw new InvalidOperationException(Resources.InvalidOperationException_NewItemActionNoNewItemCreated);

                this.mProjectOrItem.Item = item;
                this.HasItem = true;
            }

            return this.mProjectOrItem.Item;
        }

        #endregion

        #region ISystemAction Members

        /// <summary>
        /// Gets whether or not the action has been executed.
        /// </summary>
        public bool HasExecuted
        {
            get { return (this.mState & States.Executed) == States.Executed; }
            private set
            {
                if (value)
                    this.mState |= States.Executed;
                else
                    this.mState &= ~States.Executed;
            }
        }

        /// <summary>
        /// Gets the facade that can be used to view or edit
        /// the object that will be added.
        /// </summary>
        public BindingFacade<T> Facade
        {
            get
            {
                BindingFacade<T> target = null;

                
                // The weak target may already have been collected, in which case IsAlive is false
                // or Target is null; both cases lead to building a fresh facade below.
                if( mFacade != null && mFacade.IsAlive )
                    target = mFacade.Target as BindingFacade<T>;
                else
                    target = null;
                    

                if (target == null)
                {
                    target = FacadeBuilder.GetDirectBindingFacade(this.getItem());
                    // A facade rebuilt after execution must match the read-only state that Execute
                    // gave the earlier one.
                    if (this.HasExecuted)
                        target.IsReadOnly = true;

                    this.mFacade = new WeakReference(target);
                }

                return target;
            }
        }

        /// <summary>
        /// Gets a set of ActionEffects that describe what items
        /// have been changed by the action in the project, and will be
        /// changed by the action.
        /// </summary>
        /// <param name="context">
        /// The context in which the action would be executed.
        /// </param>
        /// <returns>
        /// A set of ActionEffects that describe what items have been changed
        /// by the action in the project, and will be changed by the action.
        /// Cannot be null, an empty list is returned if the action has no
        /// effect.
        /// </returns>
        public IEnumerable<ActionEffect> GetEffects(ActionContext context)
        {
            // Calling this before Execute still creates the item, because its IdPair is needed to
            // describe the effect.
            yield return new ActionEffect(ActionEffectType.Add, this.getItem().IdPair);
        }

        /// <summary>
        /// Executes the action in the specified context.
        /// </summary>
        /// <param name="context">The context in which to execute the action.</param>
        public void Execute(ActionContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            this.AddItemToProject(context, this.getItem());
            // Only a facade that is still alive needs locking here; a collected one will be
            // rebuilt read-only by Facade.
            if (mFacade != null && mFacade.IsAlive)
            {
                BindingFacade<T> facade = mFacade.Target as BindingFacade<T>;
                if (facade != null)
                    facade.IsReadOnly = true;
            }
            // Set only after the add returns, so an exception from AddItemToProject leaves the
            // action marked as not executed.
            this.HasExecuted = true;
        }

        /// <summary>
        /// Undoes the action in the specified context.
        /// </summary>
        /// <param name="context">The context in which to undo the action.</param>
        public void Undo(ActionContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            if (!this.HasExecuted)
                throw new InvalidOperationException(Resources.InvalidOperationException_UndoBeforeExecute);

            // Removes the same instance that Execute added. HasExecuted stays true, so a following
            // Execute adds it again and the facade stays read-only.
            this.RemoveItemFromProject(context, this.getItem());
        }

        #endregion

        #region Private Structure

        /// <summary>
        /// A single object field used for two purposes: it is cast to Project before the item
        /// exists and to T afterwards. Reading the property that does not match the current content
        /// throws an invalid cast.
        /// </summary>
        private struct ProjectOrItem
        {
            private object mData;

            public Project Project
            {
                get { return (Project)this.mData; }
                set { this.mData = value; }
            }

            public T Item
            {
                get { return (T)this.mData; }
                set { this.mData = value; }
            }
        }

        #endregion
    }
}
