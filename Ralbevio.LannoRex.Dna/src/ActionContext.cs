/*
 * Carries the controller and the project handed to a system action when it is executed or undone.
 * Both values are set once by the internal constructor and are never changed afterwards.
 */
namespace Ralbevio.LannoRex.Dna
{
    /// <summary>Provides information about the app components and data needed for a system
    /// action to execute.</summary>
    /// <threadsafety>All members are thread safe.</threadsafety>
    public sealed class ActionContext
    {
        /// <summary>
        /// Only code in this assembly builds instances, such as ActionController.createContext,
        /// which makes a new one for each operation.
        /// </summary>
        internal ActionContext(ActionController controller, Project project)
        {
            Controller = controller;
            Project = project;
        }

        /// <summary>Gets the action controller that invoked the action.</summary>
        public ActionController Controller { get; private set; }
        /// <summary>Gets the project to execute the action on.</summary>
        public Project Project { get; private set; }
    }
}
