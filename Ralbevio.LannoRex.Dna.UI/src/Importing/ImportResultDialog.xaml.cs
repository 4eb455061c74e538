/*
 * Shown after an import finishes: a line counting the requirements imported, updated and skipped,
 * and a list with one row for each processed requirement and what happened to it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	/// <summary>
	/// Interaction logic for ImportResultDialog.xaml
	/// </summary>
	internal partial class ImportResultDialog : Window
	{
		public ImportResultDialog(Importer importer, IList<ProcessedRequirement> result)
		{
			if (importer == null)
				throw new ArgumentNullException("importer");
			if (result == null)
				throw new ArgumentNullException("result");

			WindowUtility.HideIcon(this);
			InitializeComponent();

			if (!String.IsNullOrEmpty(importer.Name))
				Title = importer.Name;
			txtSummary.Text = String.Format(CultureInfo.CurrentCulture, "{0} requirements imported, {1} updated, {2} skipped.",
				result.Count(r => r.ResultType == RequirementProcessingType.Imported),
				result.Count(r => r.ResultType == RequirementProcessingType.Updated),
				result.Count(r => r.ResultType == RequirementProcessingType.Skipped));
			lstResults.ItemsSource = result;
		}
	}
}
