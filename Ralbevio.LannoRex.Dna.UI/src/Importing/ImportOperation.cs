/*
 * Runs an import as a progress-reporting operation. It can first drive the importer's source to
 * completion while passing on the source's progress, status and cancellation. It then checks that
 * the source's column names match the mapper's columns in order, and finally imports the filtered
 * rows into the project. Reading the source takes the first 40% of progress and processing takes
 * the rest; without reading, processing fills 0 to 100. Cancellation ends with no result, and
 * failures are reported through Error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	class ImportOperation : OperationWithProgress, IWeakEventListener
	{
		private Importer mImporter;
		private bool mReadFromSource;
		private Project mProject;
		private IList<ProcessedRequirement> mResult;

		public ImportOperation(Importer importer, bool readFromSource, Project project)
		{
			if (importer == null)
				throw new ArgumentNullException("importer");

			if (project == null)
				throw new ArgumentNullException("project");

			mImporter = importer;
			mReadFromSource = readFromSource;
			mProject = project;
		}

		public IList<ProcessedRequirement> Result { get { return mResult; } }

		protected override void StartCore()
		{
			double sourceProgressRate;

			mResult = null;
			Progress = 0;

			if (mReadFromSource)
			{
				sourceProgressRate = 0.4;

				try
				{
					HasIndeterminateProgress = mImporter.Source.HasIndeterminateProgress;
					StatusMessage = mImporter.Source.StatusMessage;

					PropertyChangedEventManager.AddListener(mImporter.Source, this, "HasIndeterminateProgress");
					mImporter.Source.StartAsync();
					// Polls every 10 ms. A cancel request is passed on to the source only once,
					// and progress stops updating after that. Example: a source progress of 50
					// gives 50 × 0.4 = 20.
					while (!mImporter.Source.IsFinished)
					{
						Thread.Sleep(10);
						if (IsCanceled && !mImporter.Source.IsCanceled)
						{
							mImporter.Source.Cancel();
						}
						else
						{
							Progress = mImporter.Source.Progress * sourceProgressRate;
						}
					}
				}
				finally
				{
					PropertyChangedEventManager.RemoveListener(mImporter.Source, this, "HasIndeterminateProgress");
				}
				
				if (IsCanceled)
				{
					return;
				}
				else if (mImporter.Source.Error != null)
				{
					Error = mImporter.Source.Error;
					return;
				}
				else
				{
					mImporter.ReadDataFromSource(mImporter.Source);
				}
				
			}
			else
			{
				sourceProgressRate = 0;
			}

			if (mImporter.ColumnNames.Count != mImporter.Mapper.Columns.Count)
			{
				Error = new SourceToMappingColumnMismatchException();
				return;
			}

			for (int i = 0; i < mImporter.ColumnNames.Count; i++)
			{
				// Columns must match position by position, compared ignoring case under the
				// current culture.
				if (String.Compare(mImporter.ColumnNames[i], mImporter.Mapper.Columns[i].SourceColumnName, StringComparison.CurrentCultureIgnoreCase) != 0)
				{
					Error = new SourceToMappingColumnMismatchException();
					return;
				}
			}

			StatusMessage = Properties.Resources.Import_ImportingStatus;

			double baseProgress = sourceProgressRate * 100;
			double processProgress = 100 - baseProgress;
			Progress = baseProgress;
			
			int processed = 0;
			int total = mImporter.FilteredData.Count;

			CancelEventHandler handler = (sender, e) =>
			{
				if (IsCanceled)
				{
					e.Cancel = true;
					return;
				}
				
				processed++;

				// Example: when the source is read, the base is 40 and the span is 60, so after 50
				// of 200 filtered rows progress is 40 + 0.25 × 60 = 55. Setting e.Cancel asks the
				// importer to stop.
				Progress = baseProgress + ((double)processed / total) * processProgress;
			};

			try
			{
				mImporter.ProcessedRequirement += handler;

				mResult = new ReadOnlyCollection<ProcessedRequirement>(mImporter.ImportDataToProject(mProject, true));
			}
			finally
			{
				mImporter.ProcessedRequirement -= handler;
			}
		}

		bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(PropertyChangedEventManager))
			{
				// Copies StatusMessage along with the indeterminate flag, though the listener is
				// registered only for HasIndeterminateProgress changes.
				HasIndeterminateProgress = mImporter.Source.HasIndeterminateProgress;
				StatusMessage = mImporter.Source.StatusMessage;

				return true;
			}

			return false;
		}
	}
}
