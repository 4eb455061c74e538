/*
 * Shares one newest-first wrapper of a project's online reviews per project. GetProjectList looks
 * in a static table under a lock and creates a wrapper only when that project has none. Each
 * wrapper holds its project only through a weak reference, and entries whose project has been
 * collected are dropped whenever the table is searched.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Wraps an instance of a <see cref="Project.OnlineReviews"/> so it is sorted by publish date.
	/// </summary>
	internal class SortedOnlineReviewCollection : SortedWrapperList<Dna.Ors.OnlineReview>
	{
		/// <summary>
		/// Gets a sorted wrapper sharing the given project.
		/// </summary>
		/// <param name="project">The project to access.</param>
		/// <returns>The sorted online review list.</returns>
		public static SortedOnlineReviewCollection GetProjectList(Project project)
		{
			if (project == null)
				throw new ArgumentNullException("project");

			// Locking the table lets callers on different threads share one wrapper and update the
			// table without conflict.
			lock (mInstanceTable)
			{
				// First, flush any projects that have been deleted
				SortedOnlineReviewCollection result = null;
				// Walking backwards lets RemoveAt drop entries without skipping the one after each
				// removal.
				for (int i = mInstanceTable.Count - 1; i >= 0; --i)
				{
					Project serTarget = (Project)mInstanceTable[i].mProject.Target;
					if (serTarget == null)
						mInstanceTable.RemoveAt(i); // Project has been deleted
					else if (serTarget == project)
						result = mInstanceTable[i];
				}

				// Created only when no live entry matches, so repeated calls for one project
				// return the same instance.
				if (result == null)
				{
					result = new SortedOnlineReviewCollection(project);
					mInstanceTable.Add(result);
				}

				return result;
			}
		}

		private static List<SortedOnlineReviewCollection> mInstanceTable = new List<SortedOnlineReviewCollection>();

		private SortedOnlineReviewCollection(Project project)
			: base(project.OnlineReviews)
		{
			// Holding the project weakly means this reference alone does not keep a closed project
			// alive.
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
		protected override int CompareItems(Dna.Ors.OnlineReview a, Dna.Ors.OnlineReview b)
		{
			// The sign is flipped, so a later publish date compares as smaller and the newest
			// review comes first.
			return -a.PublishDate.CompareTo(b.PublishDate);
		}
		private WeakReference mProject;
	}
}
