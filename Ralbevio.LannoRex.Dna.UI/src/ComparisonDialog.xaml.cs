/*
 * A modal dialog that lets the user choose what to compare against a baseline and which comparison
 * options apply, then writes the choices back into the context's SpecOptions on OK. The
 * constructor fills the list, chooses the initial selection and copies the current options into
 * the controls. The selection is applied when the list loads. btnOK_Click stores the selected
 * snapshot's Id and the options, then closes the dialog with DialogResult true. forSpec decides
 * which of the two option panels is shown and which options are read and written.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Printing;
using Ralbevio.LannoRex.Dna.UI.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal partial class ComparisonDialog
	{
		#region Private Data Members
		private object mInitialSelection;
		private ApplicationContext mContext;
		private bool mForSpec;
		#endregion

		#region Constructor/Destructor
		public ComparisonDialog(ApplicationContext context, Snapshot baseline, bool forSpec)
		{
			if (context == null) throw new ArgumentNullException("context");

			WindowUtility.HideIcon(this);

			InitializeComponent();

			// Store the current Snapshot
			Snapshot currentSnapshot;
			// Looks up the previously chosen comparison snapshot so that it can be preselected.
			context.Project.Snapshots.TryGetById(context.SpecOptions.ComparisonSnapshotId, out currentSnapshot);

			// When a snapshot is the baseline, the live project becomes a comparison choice. A
			// previous choice equal to the baseline is dropped, so the baseline is never
			// preselected against itself.
			if (baseline != null)
			{
				baselinePresenter.Content = baseline;
				lstComparisons.Items.Add(context.Project);

				if (currentSnapshot == baseline)
				{
					currentSnapshot = null;
				}
			}
			else
			{
				baselinePresenter.Content = context.Project;
			}
			
			foreach (Snapshot snapshot in context.Project.Snapshots.OrderByDescending(s => s.CreationDate))
			{
				if (snapshot != baseline)
				{
					lstComparisons.Items.Add(snapshot);
				}

				if (currentSnapshot == snapshot)
				{
					mInitialSelection = snapshot;
				}
			}

			// Falls back to the first entry: the project when a baseline was given, otherwise the
			// newest snapshot. With an empty list nothing is selected.
			if (mInitialSelection == null && lstComparisons.Items.Count > 0)
			{
				mInitialSelection = lstComparisons.Items[0];
			}

			// Copy in the spec options from the context
			mForSpec = forSpec;
			if (mForSpec)
			{
				if (context.SpecOptions.IncludeOnlyChangesInComparison)
				{
					btnDifferences.IsChecked = true;
				}
				else
				{
					btnFull.IsChecked = true;
				}
				chkShowDeleted.IsChecked = context.SpecOptions.IncludeDeletedTextInComparison;
				chkShowChangedRequirements.IsChecked = context.SpecOptions.IncludeChangedRequirementsInComparison;
			}
			else
			{
				pnlSpecOptions.Visibility = System.Windows.Visibility.Collapsed;
				pnlRequirementOptions.Visibility = System.Windows.Visibility.Visible;
				chkShowDeletedTextForRequirements.IsChecked = context.SpecOptions.IncludeDeletedTextInComparison;
				chkShowDeletedRequirements.IsChecked = context.SpecOptions.IncludeDeletedRequirementsInReport;
			}

			mContext = context;
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// The selection worked out in the constructor is applied only once the list has loaded.
		/// </summary>
		private void lstComparisons_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			lstComparisons.SelectedItem = mInitialSelection;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Null when the selected entry is the project or when nothing is selected.
		/// </summary>
		public Snapshot ComparisonSnapshot
		{
			get
			{
				return lstComparisons.SelectedItem as Snapshot;
			}
		}
		#endregion

		#region OK Button
		private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (mForSpec)
			{
				mContext.SpecOptions.IncludeOnlyChangesInComparison = btnDifferences.IsChecked ?? false;
				mContext.SpecOptions.IncludeDeletedTextInComparison = chkShowDeleted.IsChecked ?? false;
				mContext.SpecOptions.IncludeChangedRequirementsInComparison = chkShowChangedRequirements.IsChecked ?? false;
			}
			else
			{
				mContext.SpecOptions.IncludeDeletedTextInComparison = chkShowDeletedTextForRequirements.IsChecked ?? false;
				mContext.SpecOptions.IncludeDeletedRequirementsInReport = chkShowDeletedRequirements.IsChecked ?? false;
			}

			Snapshot snapshot = lstComparisons.SelectedItem as Snapshot;
			if (snapshot != null)
			{
				mContext.SpecOptions.ComparisonSnapshotId = ((IdentifiedObject)snapshot).Id;
			}
			else
			{
				// Any selection that is not a snapshot, such as the project, is stored as 0.
				mContext.SpecOptions.ComparisonSnapshotId = 0;
			}

			DialogResult = true;
		}
		#endregion

		#region Changing Options
		private void btnFull_Checked(object sender, System.Windows.RoutedEventArgs e)
		{
			btnDifferences.IsChecked = false;
		}

		private void btnDifferences_Checked(object sender, System.Windows.RoutedEventArgs e)
		{
			btnFull.IsChecked = false;
		}

		/// <summary>
		/// Clicking a checked ToggleButton unchecks it, so both Click handlers set IsChecked back
		/// to true. Together with the Checked handlers, this keeps exactly one of the two buttons
		/// checked.
		/// </summary>
		private void btnFull_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			btnFull.IsChecked = true;
		}

		private void btnDifferences_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			btnDifferences.IsChecked = true;
		}
		#endregion

	}
}
