/*
 * Counts for a category's screen tip in the project tree: the requirements of the whole project,
 * and for the category's branch (the category and everything under it) the categories, the
 * requirements and how many of those are completed. A null category stands for the project's
 * root, so the branch is every category and every requirement. The counts are taken once, when the
 * object is made; Dispose lets the caller scope it with using.
 */
using System;
using System.Collections.Generic;

namespace Ralbevio.LannoRex.Dna.UI {
	internal sealed class CategorySummaryInfo : IDisposable {
		private Project mProject;
		private Category mCategory;
		private int mBranchCategoryCount;
		private int mBranchRequirementCount;
		private int mBranchCompletedRequirementCount;

		public CategorySummaryInfo(Project project, Category category) {
			if (project == null) throw new ArgumentNullException("project");

			mProject = project;
			mCategory = category;

			HashSet<Category> branch = new HashSet<Category>();
			foreach (Category candidate in project.Categories) {
				if (isInBranch(candidate)) branch.Add(candidate);
			}
			mBranchCategoryCount = branch.Count + ((category == null) ? 0 : (branch.Contains(category) ? 0 : 1));

			foreach (Requirement requirement in project.Requirements) {
				if (category == null || (requirement.Category != null && branch.Contains(requirement.Category))) {
					mBranchRequirementCount++;
					if (requirement.Status == RequirementStatus.Completed) mBranchCompletedRequirementCount++;
				}
			}
		}

		private bool isInBranch(Category candidate) {
			if (mCategory == null) return true;
			for (Category current = candidate; current != null; current = current.ParentCategory) {
				if (current == mCategory) return true;
			}
			return false;
		}

		public Project Project {
			get { return mProject; }
		}

		public Category Category {
			get { return mCategory; }
		}

		public int ProjectRequirementCount {
			get { return mProject.Requirements.Count; }
		}

		/// <summary>
		/// Counts the category itself, which is why the tree subtracts one for its subcategories.
		/// </summary>
		public int BranchCategoryCount {
			get { return mBranchCategoryCount; }
		}

		public int BranchRequirementCount {
			get { return mBranchRequirementCount; }
		}

		public int BranchCompletedRequirementCount {
			get { return mBranchCompletedRequirementCount; }
		}

		/// <summary>
		/// Whole percent of the branch's requirements that are completed; 0 for an empty branch.
		/// </summary>
		public int BranchCompletedRequirementPercent {
			get { return (mBranchRequirementCount == 0) ? 0 : (int)Math.Round(100.0 * mBranchCompletedRequirementCount / mBranchRequirementCount); }
		}

		public void Dispose() {
			mProject = null;
		}
	}
}
