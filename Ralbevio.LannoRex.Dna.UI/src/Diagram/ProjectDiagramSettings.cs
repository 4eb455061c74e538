/*
 * Stores a project's diagram grid size, grid visibility, snap mode and auto-styling flag as XML
 * attributes and copies them to or from a DiagramInfo. ReadFrom captures the diagram's current
 * values and Apply pushes the stored ones back.
 */
using Ralbevio.LannoRex.Dna.Diagram;
using System.Xml.Serialization;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	/// <summary>
	/// Represents one configuration option that relates to a project.
	/// </summary>
	public sealed class ProjectDiagramSettings
	{
		private int mGridSize;
		private bool mShowGrid;
		private DiagramSnapMode mSnapMode;
		private bool mEnableAutoStyling;

		public ProjectDiagramSettings()
		{
			// These are the values kept when XmlSerializer finds no attribute for a property,
			// since it creates the object with this constructor first.
			mGridSize = 8;
			mShowGrid = true;
			mSnapMode = DiagramSnapMode.SnapToGrid;
			mEnableAutoStyling = true;
		}

		[XmlAttribute]
		public int GridSize
		{
			get { return mGridSize; }
			set { mGridSize = value; }
		}
		
		[XmlAttribute]
		public bool ShowGrid
		{
			get { return mShowGrid; }
			set { mShowGrid = value; }
		}
		
		[XmlAttribute]
		public DiagramSnapMode SnapMode
		{
			get { return mSnapMode; }
			set { mSnapMode = value; }
		}
		
		[XmlAttribute]
		public bool EnableAutoStyling
		{
			get { return mEnableAutoStyling; }
			set { mEnableAutoStyling = value; }
		}
		
		internal void ReadFrom(DiagramInfo info)
		{
			// Values are copied as they are, with no range checks, so a grid size of 0 passes
			// straight through.
			mGridSize = info.GridSize;
			mShowGrid = info.ShowGrid;
			mSnapMode = info.SnapMode;
			mEnableAutoStyling = info.EnableAutoStyling;
		}

		internal void Apply(DiagramInfo info)
		{
			info.GridSize = mGridSize;
			info.ShowGrid = mShowGrid;
			info.SnapMode = mSnapMode;
			info.EnableAutoStyling = mEnableAutoStyling;
		}
	}
}
