/*
 * Shares one newest-first wrapper of a project's snapshot list per project. GetProjectList
 * searches a locked static table, drops entries whose weakly held project has been collected, and
 * returns the live entry for the project or creates and stores a new one. Sorting comes from the
 * base class; this class only reverses the order of creation dates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Wraps an instance of a <see cref="Project.Snapshots"/> so it is sorted by creation date.
	/// </summary>
	internal class SortedSnapshotCollection : SortedWrapperList<Snapshot>
	{
		/// <summary>
		/// Gets a sorted wrapper sharing the given project.
		/// </summary>
		/// <param name="project">The project to access.</param>
		/// <returns>The sorted snapshot list.</returns>
		public static SortedSnapshotCollection GetProjectList(Project project)
		{
			if (project == null)
				throw new ArgumentNullException("project");

			// The lock covers both the cleanup pass and the insert, so two callers cannot each add
			// a wrapper for the same project.
			lock (mInstanceTable)
			{
				// First, flush any projects that have been deleted
				SortedSnapshotCollection result = null;
				// The backwards index keeps RemoveAt from shifting entries that have not been
				// checked yet.
				for (int i = mInstanceTable.Count - 1; i >= 0; --i)
				{
					Project serTarget = (Project)mInstanceTable[i].mProject.Target;
					if (serTarget == null)
						mInstanceTable.RemoveAt(i); // Project has been deleted
					else if (serTarget == project)
						result = mInstanceTable[i];
				}

				if (result == null)
				{
					// The base constructor sorts the project's snapshots at once and starts
					// listening for changes.
					result = new SortedSnapshotCollection(project);
					mInstanceTable.Add(result);
				}

				return result;
			}
		}

		private static List<SortedSnapshotCollection> mInstanceTable = new List<SortedSnapshotCollection>();

		private SortedSnapshotCollection(Project project)
			: base(project.Snapshots)
		{
			// Set after the base constructor, which is why CompareItems must not use this field
			// during the first sort.
			mProject = new WeakReference(project);
		}

		/// <summary>
		/// Compares two items for sorting.
		/// </summary>
		/// <param name="a">The first item to compare.</param>
		/// <param name="b">The second item to compare</param>
		/// <returns>Zero if <paramref name="a"/> and <paramref name="b"/> are equal; a value greater
		/// than zero if <paramref name="a"/> comes after <paramref name="b"/>; or a value less than
		/// zero if <paramref name="a"/> comes before <paramref name="b"/>.</returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
		protected override int CompareItems(Snapshot a, Snapshot b)
		{
			// Negating the comparison puts the snapshot with the later creation date first; two
			// equal dates give 0.
			return -a.CreationDate.CompareTo(b.CreationDate);
		}

		private WeakReference mProject;
	}
}
