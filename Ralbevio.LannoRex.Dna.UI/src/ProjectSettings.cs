/*
 * Holds per-project settings stored as XML, with simple values as attributes and the importer,
 * grid and diagram settings as child elements. The public constructor leaves the grid setup empty,
 * and LastGridSetup then creates the default one on first read; the internal constructor with
 * useDefaults creates it at once. Both give flowcharts default diagram settings and give mockups
 * settings that snap to the grid with the grid hidden.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel.Design.Serialization;
using System.IO;
using Ralbevio.LannoRex.Dna.UI.Importing;

namespace Ralbevio.LannoRex.Dna.UI {
	public class ProjectSettings : NotifyPropertyChanged {
		private Guid mId;
		private string mPath;
		private long mLastDefinedRequirementId;
		private Importer mImporter;
		private bool mUseImporterAutomatically;
		private GridSetup mLastGridSetup;
		private Ralbevio.LannoRex.Dna.UI.Diagram.ProjectDiagramSettings mFlowchartSettings;
		private Ralbevio.LannoRex.Dna.UI.Diagram.ProjectDiagramSettings mMockupSettings;

		/// <summary>
		/// Initializes a new instance of the ProjectSettings class.
		/// </summary>
		public ProjectSettings()
			: this(false) {
		}

		internal ProjectSettings(bool useDefaults) {
			if (useDefaults)
				mLastGridSetup = GridSetup.CreateNewDefaultSetup();
			mFlowchartSettings = new Ralbevio.LannoRex.Dna.UI.Diagram.ProjectDiagramSettings();
			// These defaults hold only until the setters replace them, as happens when stored
			// settings contain these elements.
			mMockupSettings = new Ralbevio.LannoRex.Dna.UI.Diagram.ProjectDiagramSettings() {
				SnapMode = Ralbevio.LannoRex.Dna.Diagram.DiagramSnapMode.SnapToGrid,
				ShowGrid = false,
			};
		}

		[XmlAttribute]
		public Guid Id {
			get { return mId; }
			set { mId = value; }
		}

		[XmlAttribute]
		public string Path {
			get { return mPath; }
			set { mPath = value; }
		}

		[XmlAttribute]
		public long LastDefinedRequirementId {
			get { return mLastDefinedRequirementId; }
			set { mLastDefinedRequirementId = value; }
		}

		[XmlElement]
		public Importer Importer {
			get { return mImporter; }
			set { mImporter = value; }
		}

		[XmlAttribute]
		public bool UseImporterAutomatically {
			get { return mUseImporterAutomatically; }
			set { mUseImporterAutomatically = value; }
		}

		[XmlElement]
		public GridSetup LastGridSetup {
			get {
				// Because of this the getter never returns null, even after null was assigned or
				// the element was missing from the loaded XML.
				if (mLastGridSetup == null)
					mLastGridSetup = GridSetup.CreateNewDefaultSetup();
				return mLastGridSetup;
			}
			set { mLastGridSetup = value; }
		}

		[XmlElement]
		public Ralbevio.LannoRex.Dna.UI.Diagram.ProjectDiagramSettings FlowchartSettings {
			get { return mFlowchartSettings; }
			set { mFlowchartSettings = value; }
		}

		[XmlElement]
		public Ralbevio.LannoRex.Dna.UI.Diagram.ProjectDiagramSettings MockupSettings {
			get { return mMockupSettings; }
			set { mMockupSettings = value; }
		}
	}
}
