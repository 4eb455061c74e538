/*
 * Extension methods on a content pane manager that open panes by handing it a pane creator. A
 * section can be opened either from the section itself or from an editor already prepared for it,
 * and a requirement search can be opened with a search text. The clicked requirement is passed
 * only as an id, or as null when there is none.
 */
using System;
using Ralbevio.LannoRex.Dna.UI.MarkupExtensions;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Provides helpers for opening navigation panes.
    /// </summary>
    internal static class NavigationUtility
    {
        /// <summary>
        /// Shows the section of the specified requirement.
        /// </summary>
        /// <param name="manager">The manager to show the pane in.</param>
        /// <param name="section">The section of requirement to edit.</param>
        /// <param name="definedRequirement">The defined requirement that was clicked on.</param>
        public static void EditSection(this IContentPaneManager manager, Section section, Requirement definedRequirement)
        {
            if (section == null)
                throw new ArgumentNullException("section");

            // Only the ids are passed on; a null requirement is allowed and becomes a null id.
            manager.ShowPane(new SectionPaneCreator(section.Id, GetIdOrNull(definedRequirement)));
        }

        /// <summary>
        /// Shows the section of the specified requirement.
        /// </summary>
        /// <param name="manager">The manager to show the pane in.</param>
        /// <param name="preparedEditor">The editor that is prepared to edit the section.</param>
        /// <param name="definedRequirement">The defined requirement that was clicked on.</param>
        public static void EditSection(this IContentPaneManager manager, DocumentEditor preparedEditor, Requirement definedRequirement)
        {
            if (preparedEditor == null)
                throw new ArgumentNullException("preparedEditor");

            // The prepared editor is handed to the creator as it is, in place of a section id.
            manager.ShowPane(new SectionPaneCreator(preparedEditor, GetIdOrNull(definedRequirement)));
        }

        /// <summary>
        /// Displays a pane for searching for requirements.
        /// </summary>
        /// <param name="manager">The manager to show the pane in.</param>
        /// <param name="searchText">The text to search for.</param>
        public static void SearchRequirements(this IContentPaneManager manager, string searchText)
        {
            // The search pane is created from LastGridSetup in the project settings together with
            // the search text; the search text is not checked here.
            manager.ShowPane(new SearchPaneCreator(manager.Context.ProjectSettings.LastGridSetup, searchText));
        }

        /// <summary>
        /// Turns an optional item into its id, so callers with no item pass null rather than a
        /// placeholder id.
        /// </summary>
        internal static long? GetIdOrNull(ProjectItem item)
        {
            if (item != null)
                return item.Id;
            else
                return null;
        }
    }
}
