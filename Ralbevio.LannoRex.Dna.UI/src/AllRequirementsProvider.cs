/*
 * Lists every requirement of the project and allows both adding and deleting without limits.
 * Adding builds an add action, names the new requirement from a resource format and the action's
 * Id, executes the action through the controller and then looks the result up by that Id. Deleting
 * turns the selection into one remove action per requirement and executes them one after another.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media;
using
 Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal class AllRequirementsProvider
		: RequirementProvider
	{
        private ApplicationContext mContext;

        /// <summary>
        /// context.Project goes to the base constructor, which throws when it is null; the context
        /// is kept for later use.
        /// </summary>
        public AllRequirementsProvider(ApplicationContext context)
            : base(context.Project)
		{
            mContext = context;
		}

        public override bool UseAlternateAddAndRemove
        {
            get
            {
                return false;
            }
        }

        public override bool SupportsGridViews
        {
            get
            {
                return true;
            }
        }

        public override string Title
        {
            get
            {
                return Resources.AllRequirementsProvider_Title;
            }
        }

        public override string Description
        {
            get
            {
                return Resources.AllRequirementsProvider_Description;
            }
        }

        public override ImageSource ImageSource
        {
            get
            {
                return Images.Requirements;
            }
        }
        protected override IList< Requirement> CreateListCore(Project project)
        {
            // The project's own collection is returned, so the grid shows that collection itself
            // and not a snapshot of it.
            return project.Requirements;
        }

        protected override bool CanAddRequirementCore(ApplicationContext context)
        {
            return true;
        }

        protected override Requirement AddRequirementCore(ApplicationContext context)
        {
            AddRequirementAction action = new AddRequirementAction(context.Project);
            // The name is set before execution, so the executed action already carries the
            // numbered default name built from the Id the action assigned.
            FacadeSpecifier.RealFacade(action.Facade).Name = string.Format(CultureInfo.CurrentCulture, Resources.CategorizedGridPane_NewRequirementName, action.Facade.Id);
            context.Controller.Execute(action);
            // The requirement is looked up by the same Id after execution, returning the project's
            // instance rather than the action's facade.
            return context.Project.Requirements.GetById(action.Facade.Id);
        }

        protected override bool CanDeleteRequirementsCore(ApplicationContext context, IList< Requirement> requirements)
        {
            return true;
        }

        protected override void DeleteRequirementsCore(ApplicationContext context, IList< Requirement> requirements)
        {
            // Ids are captured in a first pass before any removal runs. If requirements is a view
            // that shrinks as items are removed, executing the removals then cannot disturb its
            // enumeration.
            List<ISystemAction> actions = new List<ISystemAction>();
            foreach (Requirement requirement in requirements)
            {
                long id = requirement.Id;
                RemoveRequirementAction action = new RemoveRequirementAction();
                action.Id = id;
                actions.Add(action);
            }

            foreach (ISystemAction action in actions)
            {
                context.Controller.Execute(action);
            }
        }
	}
}
