/*
 * Builds a printable document from a single section source. It writes the title as a Heading1
 * paragraph into the main editor, then loads the source's stored OpenXml content into a temporary
 * editor. Page setup and diagram DPI are applied there, and the result is appended to the main
 * editor. Progress advances by fractions of progressAmount (0.01, 0.4, 0.2, 0.39) that add up to
 * exactly 1.0 when the run is not canceled. CreateClone makes a copy that shares the same source
 * and settings but uses a different storage.
 */
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal class SectionDocumentGenerator : DocumentGenerator
	{
		public SectionDocumentGenerator(Project project, ProjectStorage storage, IDocumentSource source, DirectProjectSettings options2)
			: base(project, storage)
		{
			if (source == null) throw new System.ArgumentNullException("source");
			if (options2 == null) throw new System.ArgumentNullException("options2");

			mSource = source;
			mOptions2 = options2;
		}

		protected override string DocumentTitle { get { return mSource.Title; } }
		protected override bool IncludeTitlePage { get { return false; } }
		protected override bool IsComparisonDocument { get { return false; } }
		protected override string SourceDocumentName { get { return mSource.Title; } }
		protected override string SourceSnapshotName { get { return string.Empty; } }
		protected override string ComparisonDocumentName { get { return null; } }

		protected override DocumentGenerator CreateClone(ProjectStorage newStorage)
		{
			return new SectionDocumentGenerator(this.Project, newStorage, mSource, mOptions2);
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected override void AppendDocumentCore(double progressAmount)
		{
			try
			{
				mWorkingEditor = new Ralbevio.LannoRex.Dna.UI.RichEditorPlus();
				CreateNewDocument(mWorkingEditor);
				// Headers and footers go on the main editor's first section, using the page number
				// format from the settings object.
				CreateHeadersAndFooters(this.Editor.Document.Sections[0], mOptions2.FooterPageNumberFormat);

				string s = DocumentTitle + NewLine;
				AppendFormattedLine(s, null, delegate(DevExpress.XtraRichEdit.API.Native.ParagraphProperties props)
				{
					props.Style = GetStandardParagraphStyle(StandardStyleId.Heading1);
				});
				Progress += progressAmount * 0.01;

				if (IsCanceled)
					return;

				// Content is loaded from Storage only when it is not already loaded, so that
				// GetContent below has data to return.
				if (!mSource.IsContentLoaded)
					mSource.LoadContent(this.Storage);

				byte[] content = mSource.GetContent();
				// With no stored content, the temporary editor is reset to an empty document, so
				// only the title ends up in the output.
				if (content == null)
				{
					CreateNewDocument(mWorkingEditor);
				}
				else
				{
					using (System.IO.MemoryStream stream = new System.IO.MemoryStream(content))
					{
						mWorkingEditor.LoadDocument (stream, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
						StyleUtility.UpdateStyles(mWorkingEditor, this.Project, true);
					}
				}
				// Style names are internalized on both paths, whether or not content was loaded.
				mWorkingEditor.InternalizeStyleNames(this.Project);

				Progress += progressAmount * 0.4;

				DocumentUtility.ApplyPageSetup(mWorkingEditor, this.PageSetup, this.Project.DefaultTabSize);
				Progress += progressAmount * 0.2;

				DocumentUtility.EnhanceDiagramDpi(mWorkingEditor);

				// KeepSourceFormatting keeps the styles and page setup prepared in the temporary
				// editor when the content is merged.
				this.Editor.Document.AppendDocumentContent(mWorkingEditor.Document.Range, DevExpress.XtraRichEdit.API.Native.InsertOptions.KeepSourceFormatting);

				if (IsCanceled)
					return;

				Progress += progressAmount * 0.39;
			}
			finally
			{
				// The temporary editor is disposed even on cancel or exception, and the field is
				// cleared so it never holds a disposed instance.
				if (mWorkingEditor != null)
				{
					mWorkingEditor.Dispose();
					mWorkingEditor = null;
				}
			}
		}

		private IDocumentSource mSource;
		private RichEditorPlus mWorkingEditor;
		private DirectProjectSettings mOptions2;
	}
}
