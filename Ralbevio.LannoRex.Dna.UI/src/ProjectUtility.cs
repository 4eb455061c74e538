/*
 * Saves a dated project snapshot before sharing and picks a display name for a project. A snapshot
 * is made only when the project's direct settings ask for one on sharing and either no snapshot
 * exists or the newest one reports changes. Its name is the current time put through a resource
 * format string, with an empty second argument.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using System.Globalization;
using System.IO;
using Ralbevio.LannoRex.Dna.Serialization;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
    static class ProjectUtility
    {
        public static void CreateAutoSnapshotIfNeeded(ApplicationContext context)
        {
            if (context != null && context.Project != null && context.DirectProjectSettings != null &&
                context.DirectProjectSettings.SaveSnapshotWhenSharing)
            {
                if (context.Project.Snapshots.Count == 0)
                    createSnapshot(context.Project);
                else
                {
                    // get the most recent snapshot
                    Snapshot latestSnapshot = null;
                    // The newest snapshot is found by CreationDate; because the comparison is
                    // strict, the first one found wins when dates are equal.
                    foreach (var snapshot in context.Project.Snapshots)
                    {
                        if (latestSnapshot == null || snapshot.CreationDate > latestSnapshot.CreationDate)
                            latestSnapshot = snapshot;
                    }

                    // If the newest snapshot has no changes, nothing is created.
                    if (latestSnapshot == null || latestSnapshot.HasChanges)
                        createSnapshot(context.Project);
                }
            }
        }

        private static void createSnapshot(Project project)
        {
            project.CreateSnapshot(
                string.Format(CultureInfo.CurrentCulture, Resources.Document_AutoSnapshotNameFormat, DateTimeOffset.Now),
                string.Empty);
        }

        
        /// <summary>
        /// Falls back from project name to storage file name without extension (for example
        /// "Specs.dna" gives "Specs") to the new-project resource name; a null project gives an
        /// empty string.
        /// </summary>
        public static string GetUserVisibleProjectName(Project project, ProjectStorage storage)
        {
            if (project != null)
            {
                if (!string.IsNullOrEmpty(project.Name))
                    return project.Name;

                if (storage != null)
                {
                    var filename = Path.GetFileNameWithoutExtension(storage.Name);
                    if (!string.IsNullOrEmpty(filename))
                        return filename;
                }

                return Resources.Project_NewProjectDocumentName;
            }

            return string.Empty;
        }
    }
}
