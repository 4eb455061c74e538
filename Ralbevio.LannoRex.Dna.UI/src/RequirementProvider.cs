/*
 * Supplies requirements to a grid: subclasses give the title, description, icon and the list
 * itself, and enable adding or deleting by overriding the Core hooks. Each public Can/Add/Delete
 * method first checks the context. It gives a negative result when no project is open, and only
 * then calls its protected Core counterpart, whose default refuses or does nothing. The list is
 * built lazily from the project passed to the constructor and is cached after the first non-null
 * result. Events let listeners hear of termination or title changes, and let them supply a facade
 * for a requirement before a default one is made.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna;
using Ralbevio.LannoRex.Dna.Actions;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal abstract class RequirementProvider
        : NotifyPropertyChanged
	{
        /// <summary>
        /// Cached result of CreateListCore; null until List is first read, and it stays null if
        /// CreateListCore returned null.
        /// </summary>
        protected IList< Requirement> mList;
        private Project mProject;

		/// <summary>
		/// Rejecting a null project here means CreateListCore always receives a non-null project.
		/// </summary>
		protected RequirementProvider(Project project)
		{
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }
			mProject = project;
		}

        public abstract string Title { get; }
        public abstract string Description { get; }
        public abstract ImageSource ImageSource { get; }

        public abstract bool UseAlternateAddAndRemove { get; }

        public virtual bool SupportsGridViews
        {
            get
            {
                return false;
            }
        }

        public virtual long? NewItemCategoryId
        {
            get
            {
                return null;
            }
        }

        public virtual Category SourceCategory
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// A null context throws, but a context with no open project gives false whatever the
        /// subclass would allow.
        /// </summary>
        public bool CanAddRequirement(ApplicationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (context.Project == null)
            {
                return false;
            }

            return CanAddRequirementCore(context);
        }

        public bool CanDeleteRequirements(ApplicationContext context, IList< Requirement> requirements)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (context.Project == null)
            {
                return false;
            }

            // A null or empty selection is refused before the subclass sees it, so Core overrides
            // can assume at least one requirement.
            if (requirements == null || requirements.Count == 0)
            {
                return false;
            }

            return CanDeleteRequirementsCore(context, requirements);
        }

        public Requirement AddRequirement(ApplicationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Returns null rather than throwing when no project is open, so callers must handle
            // null, which the default AddRequirementCore also returns.
            if (context.Project == null)
            {
                return null;
            }

            return AddRequirementCore(context);
        }

        public void DeleteRequirements(ApplicationContext context, IList< Requirement> requirements)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (context.Project == null)
            {
                return;
            }

            if (requirements == null || requirements.Count == 0)
            {
                return;
            }

            DeleteRequirementsCore(context, requirements);
        }

        /// <summary>
        /// Adding is refused by default; a provider that allows it overrides both this hook and
        /// AddRequirementCore.
        /// </summary>
        protected virtual bool CanAddRequirementCore(ApplicationContext context)
        {
            return false;
        }

        protected virtual bool CanDeleteRequirementsCore(ApplicationContext context, IList< Requirement> requirements)
        {
            return false;
        }

        protected virtual Requirement AddRequirementCore(ApplicationContext context)
        {
            return null;
        }

        protected virtual void DeleteRequirementsCore(ApplicationContext context, IList< Requirement> requirements)
        {
        }

        public virtual bool HasAnnotation(RequirementAnnotation annotation)
        {
            return false;
        }

        public virtual void Activate(ApplicationContext context)
        {
        }

        public virtual void Deactivate(ApplicationContext context)
        {
        }

        /// <summary>
        /// WPF's marker for "no value", which is distinct from an annotation whose value is really
        /// null.
        /// </summary>
        public virtual object GetAnnotation(RequirementAnnotation annotation, Requirement requirement)
        {
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Raises FacadeRequested so a listener can hand back an existing facade. It is used only
        /// if its Id matches: a handler returning the facade of requirement 7 for requirement 9 is
        /// ignored, and a new facade bound to this provider is created.
        /// </summary>
        protected GridRequirementFacade GetFacade(Requirement requirement)
        {
            GridRequirementFacadeEventArgs e = new GridRequirementFacadeEventArgs(requirement);
            OnFacadeRequested(e);
            if (e.Facade != null && (e.Facade).Id == requirement.Id)
            {
                return e.Facade;
            }
            return new GridRequirementFacade(requirement, this);
        }

        public IList< Requirement> List
        {
            get
            {
                if (mList == null)
                {
                    mList = CreateListCore(mProject);
                }
                // The empty array is not cached, so the next read calls CreateListCore again.
                return mList ?? new Requirement[0];
            }
        }
        /// <summary>
        /// Called on each read of List until it returns non-null; that list is then kept and never
        /// rebuilt.
        /// </summary>
        protected abstract IList< Requirement> CreateListCore(Project project);



        public event EventHandler Terminated;

        protected virtual void OnTerminated(EventArgs e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            EventHandler handler = Terminated;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler TitleChanged;

        protected virtual void OnTitleChanged(EventArgs e)
        {
            EventHandler handler = TitleChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        
        /// <summary>
        /// Handlers may set Facade on the event args; GetFacade decides whether that facade is
        /// used.
        /// </summary>
        public event EventHandler< GridRequirementFacadeEventArgs> FacadeRequested;

        protected virtual void OnFacadeRequested(GridRequirementFacadeEventArgs e)
        {
            EventHandler< GridRequirementFacadeEventArgs> handler = FacadeRequested;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
