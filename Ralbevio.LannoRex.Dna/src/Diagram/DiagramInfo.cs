/*
 * Holds one diagram's settings and its item and line tables, and carries them through saving,
 * loading, undo and image regeneration. Every setter goes through ChangeProperty, which raises
 * PropertyChanged with a ModelChangedEventArgs holding both the old and the new value;
 * ChangeDataValue later writes either value back for undo or redo. The nested id provider keeps
 * one counter per id type and is shared by the items and lines that draw ids from it. It is saved
 * with the diagram, so numbering resumes after a load. Loading runs on the image library's
 * dispatcher thread, keeps saved ids unchanged, replaces both tables as a whole and then fixes up
 * group and line references.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Documents;
using Ralbevio.LannoRex.Dna.Serialization;
using Northwoods.GoXam.Model;

namespace Ralbevio.LannoRex.Dna.Diagram
{
	/// <summary>
	/// Image attachment that can always rebuild its picture from the diagram data, through the
	/// static ReconstructionNeeded event.
	/// </summary>
	[AttachmentType(1)]
	public sealed class DiagramInfo : ImageAttachment, INotifyPropertyChanged, IChangeDataValue, ICloneable
	{
		#region Reconstruction

		/// <summary>
		/// Static, so one subscriber serves every diagram. The handler receives the diagram and the
		/// requested size and resolution in the args, and ReconstructImage returns whatever Image
		/// the handler left there.
		/// </summary>
		public static event EventHandler<ReconstructionEventArgs<DiagramInfo>> ReconstructionNeeded;

		static void OnReconstructionNeeded(ReconstructionEventArgs<DiagramInfo> e)
		{
			// Raised with a null sender; the diagram travels in the args instead.
			if (ReconstructionNeeded != null)
				ReconstructionNeeded(null, e);
		}

		#endregion

		#region Construction and Destruction

		/// <summary>
		/// A new diagram starts with a white background, an 8-unit grid that is shown, snapping to
		/// the grid and auto styling on; DiagramType keeps its enum default.
		/// </summary>
		public DiagramInfo()
		{
			mIdProvider = new DiagramIdProvider();
			mItems = new IndexingObservableCollectionTable<DiagramItem>(true);
			mLines = new IndexingObservableCollectionTable<DiagramLine>(true);

			mBackgroundColor = Colors.White;
			mGridSize = 8;
			mShowGrid = true;
			mSnapMode = DiagramSnapMode.SnapToGrid;
			mEnableAutoStyling = true;
		}

		#endregion

		#region Accessors and Mutators

		/// <summary>
		/// Internal, so this diagram's items and lines draw their ids from the same counters. The
		/// provider is created only here and is never replaced; a load refills it.
		/// </summary>
		internal IIdentifierProvider IdProvider
		{
			get { return mIdProvider; }
		}

		public override bool CanReconstructImage
		{
			get { return true; }
		}

		public override System.Drawing.Image ReconstructImage(int width, int height, float dpiX, float dpiY)
		{
			var e = new ReconstructionEventArgs<DiagramInfo>(this, width, height, dpiX, dpiY);
			OnReconstructionNeeded(e);
			return e.Image;
		}

		public DiagramType DiagramType
		{
			get { return mDiagramType; }
			set { ChangeProperty("DiagramType", ref mDiagramType, value); }
		}

		public Color BackgroundColor
		{
			get { return mBackgroundColor; }
			set { ChangeProperty("BackgroundColor", ref mBackgroundColor, value); }
		}

		public int GridSize
		{
			get { return mGridSize; }
			// Clamped to 1..100 before the comparison, so 0 is stored as 1, 250 as 100 and 8 stays
			// 8.
			set { ChangeProperty("GridSize", ref mGridSize, Math.Min(100, Math.Max(1, value))); }
		}

		public bool ShowGrid
		{
			get { return mShowGrid; }
			set { ChangeProperty("ShowGrid", ref mShowGrid, value); }
		}

		public DiagramSnapMode SnapMode
		{
			get { return mSnapMode; }
			set { ChangeProperty("SnapMode", ref mSnapMode, value); }
		}

		public bool EnableAutoStyling
		{
			get { return mEnableAutoStyling; }
			set { ChangeProperty("EnableAutoStyling", ref mEnableAutoStyling, value); }
		}

		public IndexingObservableCollectionTable<DiagramItem> Items
		{
			get { return mItems; }
		}

		public IndexingObservableCollectionTable<DiagramLine> Lines
		{
			get { return mLines; }
		}

		#endregion

		#region Interface Implementations

		void IChangeDataValue.ChangeDataValue(ModelChangedEventArgs e, bool undo)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			// Only property changes are replayed; e supplies the old value when undo is true and
			// the new value otherwise, and the name, value and parameter go to
			// ModelObject.ChangePropertyValue.
			if (e.Change == ModelChange.Property)
				ModelObject.ChangePropertyValue(this, e.PropertyName, e.GetValue(undo), e.GetParam(undo), undo);
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		#endregion

		#region Event Raising

		[SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId="1#")]
		void ChangeProperty<T>(string propertyName, ref T property, T newValue)
		{
			// Equal values raise no event, so assigning the current value leaves nothing to undo.
			if (!EqualityComparer<T>.Default.Equals(property, newValue))
			{
				// The old value is kept so the event carries both sides: undo writes back the old
				// value and redo the new one.
				var oldValue = property;
				property = newValue;
				OnPropertyChanged(propertyName, oldValue, newValue);
			}
		}

		void OnPropertyChanged(string propertyName, object oldValue, object newValue)
		{
			OnPropertyChanged(new ModelChangedEventArgs(propertyName, this, oldValue, newValue));
		}

		void OnPropertyChanged(ModelChangedEventArgs e)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, e);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region IDnaSerializable Members

		/// <summary>
		/// Settings are written as named data first, then the id counters, then the item and line
		/// lists; LoadCore reads the settings by name and the lists in whatever order they arrive.
		/// </summary>
		internal override void SaveCore(IDnaSerializationContext context)
		{
			context.WriteData("DiagramType", mDiagramType.ToString());
			context.WriteData("BackgroundColor", ColorHelper.ToXmlString(mBackgroundColor));
			context.WriteData("GridSize", mGridSize);
			context.WriteData("ShowGrid", mShowGrid);
			context.WriteData("SnapMode", mSnapMode.ToString());
			context.WriteData("EnableAutoStyling", mEnableAutoStyling);

			// Saving the counters lets items and lines created after a load keep numbering above
			// the saved ones instead of starting again at 1.
			context.WriteItem("IdState", mIdProvider);
			SerializationHelper.WriteItemList(context, mItems, "Items");
			SerializationHelper.WriteLineList(context, mLines, "Lines");
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			// Invoke blocks until the load has finished on the dispatcher thread, so a caller on
			// another thread returns only after the diagram is loaded. The early return keeps the
			// body from running twice.
			if (ImageLibrary.Dispatcher.Thread != Thread.CurrentThread)
			{
				ImageLibrary.Dispatcher.Invoke((Action<IDnaDeserializationContext>)LoadCore, context);
				return;
			}

			// Assigning through the setters raises a change event for each setting and passes
			// GridSize through its 1..100 clamp.
			DiagramType = (DiagramType)Enum.Parse(typeof(DiagramType), context.ReadString("DiagramType"));
			BackgroundColor = ColorHelper.FromXmlString(context.ReadString("BackgroundColor"));
			GridSize = context.ReadInt32("GridSize");
			ShowGrid = context.ReadBoolean("ShowGrid");
			SnapMode = (DiagramSnapMode)Enum.Parse(typeof(DiagramSnapMode), context.ReadString("SnapMode"));
			EnableAutoStyling = context.ReadBoolean("EnableAutoStyling");

			IList<DiagramItem> items = null;
			IList<DiagramLine> lines = null;

			try
			{
				// While the lists are read, every id mapping requested through the context keeps
				// its saved number, so lines still point at the right items. The finally removes
				// the handler even when reading throws.
				context.MappingId += context_MappingId;

				string item;
				// Entries with any other name are skipped; a missing Items or Lines entry leaves
				// its list null, and that table ends up empty.
				while ((item = context.NextItem()) != null)
				{
					switch (item)
					{
						case "IdState":
							context.ReadItem(mIdProvider);
							break;
						case "Items":
							items = SerializationHelper.ReadItemList(context, this);
							break;
						case "Lines":
							lines = SerializationHelper.ReadLineList(context, this);
							break;
					}
				}
			}
			finally
			{
				context.MappingId -= context_MappingId;
			}

			// The tables are cleared and refilled only after reading has finished, so an exception
			// while reading leaves their old contents in place.
			mItems.Clear();
			if (items != null)
				foreach (var changeInfo in items)
					mItems.Add(changeInfo);

			mLines.Clear();
			if (lines != null)
				foreach (var changeInfo in lines)
					mLines.Add(changeInfo);

			// Groups are resolved after both tables are filled; the lookup returns null for an id
			// that is not in the item table.
			SerializationHelper.FixupGroups(mItems, id =>
			{
				DiagramItem value;
				return mItems.TryGetById(id, out value) ? value : null;
			});

			// Lines are checked against the item ids just loaded; the predicate tells whether an
			// item with that id exists.
			SerializationHelper.FixupLines(mLines, id => mItems.ContainsId(id));
		}

		/// <summary>
		/// Keeps the original number and marks the mapping handled, so a saved item pair with
		/// number 7 stays 7 instead of drawing a fresh id.
		/// </summary>
		void context_MappingId(object sender, MappingIdEventArgs e)
		{
			e.NewId = e.OriginalIdPair.Value;
			e.Handled = true;
		}

		#endregion

		#region Fields

		DiagramType mDiagramType;
		Color mBackgroundColor;
		int mGridSize;
		bool mShowGrid;
		DiagramSnapMode mSnapMode;
		bool mEnableAutoStyling;
		IndexingObservableCollectionTable<DiagramItem> mItems;
		IndexingObservableCollectionTable<DiagramLine> mLines;
		DiagramIdProvider mIdProvider;

		#endregion

		#region Private Types

		/// <summary>
		/// Hands out ids from one increasing counter per id type. Every access locks the
		/// dictionary, so concurrent callers never receive the same number for a type.
		/// </summary>
		class DiagramIdProvider : IIdentifierProvider, IDnaSerializable
		{
			#region Construction and Destruction

			public DiagramIdProvider()
			{
				mLastIdTable = new Dictionary<string, long>();
			}

			#endregion

			#region IIdentifierProvider Members

			/// <summary>
			/// The stored value is the last id issued, so the first call for a type returns 1.
			/// Calling NewId("DGL") twice gives 1 and then 2, while a following NewId("DGI") gives
			/// 1; a null type shares the empty-string counter.
			/// </summary>
			public long NewId(string idType)
			{
				long last;
				lock (mLastIdTable)
				{
					if (idType == null)
						idType = string.Empty;

					if (!mLastIdTable.TryGetValue(idType, out last))
						last = 0;

					last++;
					mLastIdTable[idType] = last;

					return last;
				}
			}

			#endregion

			#region IDnaSerializable Members

			/// <summary>
			/// Writes one TypeState entry per type, holding the type name and its last issued id.
			/// </summary>
			public void Save(IDnaSerializationContext context)
			{
				lock (mLastIdTable)
				{
					foreach (var item in mLastIdTable)
						context.WriteItem("TypeState", new IdStateContainer { Pair = item });
				}
			}

			/// <summary>
			/// Clears the table and then reads consecutive TypeState entries until another name or
			/// the end is reached. A loaded DGL value of 5 makes the next NewId("DGL") return 6; a
			/// repeated type name makes Add throw.
			/// </summary>
			public void Load(IDnaDeserializationContext context)
			{
				lock (mLastIdTable)
				{
					mLastIdTable.Clear();
					// One container is reused for every entry, and each read replaces its Pair.
					var container = new IdStateContainer();

					while (context.NextItem() == "TypeState")
					{
						context.ReadItem(container);
						mLastIdTable.Add(container.Pair.Key, container.Pair.Value);
					}
				}
			}

			#endregion

			#region Fields

			Dictionary<string, long> mLastIdTable;

			#endregion

			#region Private Types

			private class IdStateContainer : IDnaSerializable
			{
				public KeyValuePair<string, long> Pair;

				public void Save(IDnaSerializationContext context)
				{
					context.WriteData("Type", Pair.Key);
					context.WriteData("Last", Pair.Value);
				}

				public void Load(IDnaDeserializationContext context)
				{
					Pair = new KeyValuePair<string, long>(context.ReadString("Type"), context.ReadInt64("Last"));
				}
			}

			#endregion
		}

		#endregion
	}
}
