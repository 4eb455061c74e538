/*
 * Holds serialized data in memory as named byte arrays, of which only the "Data" slot is used.
 * SaveRequirements writes the given requirements as indented UTF-8 XML through DnaXmlSerializer
 * under a root item named "Requirements". LoadRequirements reads them back through
 * DnaXmlDeserializer into new Requirement objects for a given project. An image accepts a single
 * save. HasRequirements reads the stored root item name and caches the answer, and the private
 * RequirementWrapper adapts the item list to the IDnaSerializable Save and Load calls that both
 * directions use.
 */
using System;
using System.Xml;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Ralbevio.LannoRex.Dna.Serialization
{
	/// <summary>
	/// Represents an in-memory copy of data that utilizes the dnaml file format on disk. The data represents a categorized
	/// set of items in a single container; currently implemented for requirements only, but could be
	/// extended to any types but would require a change in the file format.
	/// </summary>
	[Serializable]
	public class MemoryDataImage
	{
		const string PrimarySlotName = "Data";

		/// <summary>
		/// Slot name to serialized bytes, compared by ordinal key.
		/// </summary>
		Dictionary<string, byte[]> mDataSlots;
		/// <summary>
		/// Null until HasRequirements first computes it or SaveRequirements sets it.
		/// </summary>
		bool? mHasCategorizedItems;

		/// <summary>
		/// Creates an instance of the MemoryDataImage class.
		/// </summary>
		public MemoryDataImage()
		{
			mDataSlots = new Dictionary<string, byte[]>(StringComparer.Ordinal);
		}

		/// <summary>
		/// Used internally to create a new copy of a given image.
		/// </summary>
		internal MemoryDataImage(Dictionary<string, byte[]> data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			mDataSlots = new Dictionary<string, byte[]>(StringComparer.Ordinal);
			foreach (KeyValuePair<string, byte[]> kvp in data)
			{
				// Each array is cloned, so the new image shares no buffers with the source.
				mDataSlots.Add(kvp.Key, (byte[])kvp.Value.Clone());
			}
		}

		/// <summary>
		/// Gets the internal data slot dictionary being used.
		/// </summary>
		internal Dictionary<string, byte[]> Data
		{
			// Returns the live dictionary, not a copy, so a caller's changes affect this image
			// without updating the cached HasRequirements answer.
			get { return mDataSlots; }
		}

		/// <summary>
		/// Gets whether this data image has any information saved.
		/// </summary>
		public bool HasData
		{
			get { return mDataSlots.ContainsKey(PrimarySlotName); }
		}

		/// <summary>
		/// Gets whether the data held by this image represents requirements items.
		/// </summary>
		public bool HasRequirements
		{
			get
			{
				if (!mHasCategorizedItems.HasValue)
				{
					if (HasData)
					{
						// Parses the stored XML once to read its root item name.
						mHasCategorizedItems = (getRootItemName() == "Requirements");
					}
					else
					{
						mHasCategorizedItems = false;
					}
				}
				return mHasCategorizedItems.Value;
			}

		}

		/// <summary>
		/// Saves the given set of requirements and their children to the image for later retrieval with the LoadRequirements
		/// method. Throws an InvalidOperationException if HasData returns true. Throws an
		/// ArgumentNullException if the given items are null.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public void SaveRequirements(IEnumerable<Requirement> items)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}

			// Runs before any writing, so a second save throws without touching the existing slot.
			checkUnsaved();

			using (MemoryStream outputBuffer = new MemoryStream())
			{
				// The writer is disposed, and so flushed, before ToArray copies the bytes.
				// CloseOutput false leaves the stream for the outer using to dispose.
				using (XmlWriter writer = XmlWriter.Create(outputBuffer,
					new XmlWriterSettings()
					{
						CloseOutput = false,
						Encoding = Encoding.UTF8,
						Indent = true,
						IndentChars = "\t"
					}))
				{
					Guid projectId;
					// The project id comes from the first item only, and an empty sequence stores
					// Guid.Empty. The items are enumerated here and again while they are
					// serialized.
					Requirement first = items.FirstOrDefault();
					if (first != null)
					{
						projectId = first.Project.Id;
					}
					else
					{
						projectId = Guid.Empty;
					}
					DnaXmlSerializer serializer = new DnaXmlSerializer(writer, projectId);
					serializer.WriteItem("Requirements", new RequirementWrapper { ItemsToSave = items });
					// Set only after WriteItem returns without throwing.
					mHasCategorizedItems = true;
				}
				// Dictionary.Add would also throw if the slot already existed.
				mDataSlots.Add(PrimarySlotName, outputBuffer.ToArray());
			}
		}

		/// <summary>
		/// Loads the data in this image for the given project, represented as written by the SaveRequirements method.
		/// Throws an InvalidOperationException if there is no such data saved in this image or the the stored items
		/// are not representative of requirements data.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		internal IList<Requirement> LoadRequirements(Project project)
		{
			// Throws both when nothing is stored and when the root item is not "Requirements".
			if (!HasRequirements)
			{
				throw new InvalidOperationException(Properties.Resources.InvalidOperationException_CannotLoadMissingMemoryData);
			}

			byte[] bytes = mDataSlots[PrimarySlotName];
			using (MemoryStream inputBuffer = new MemoryStream(bytes))
			{
				using (XmlReader reader = XmlReader.Create(inputBuffer, new XmlReaderSettings() { CloseInput = false }))
				{
					DnaXmlDeserializer deserializer = new DnaXmlDeserializer(reader);
					// The wrapper hands Project to each Requirement it creates during Load.
					RequirementWrapper wrapper = new RequirementWrapper { Project = project };
					deserializer.ReadItem(wrapper);
					// The wrapper's Load fills a new list on each call, so repeated loads give
					// separate objects.
					return wrapper.LoadedItems;
				}
			}
		}

		[SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		string getRootItemName()
		{
			// Called only once HasData is true. Without the slot, the indexer throws
			// KeyNotFoundException.
			byte[] bytes = mDataSlots[PrimarySlotName];
			using (MemoryStream inputBuffer = new MemoryStream(bytes))
			{
				using (XmlReader reader = XmlReader.Create(inputBuffer, new XmlReaderSettings() { CloseInput = false }))
				{
					DnaXmlDeserializer deserializer = new DnaXmlDeserializer(reader);
					return deserializer.RootItemName;
				}
			}
		}

		void checkUnsaved()
		{
			if (HasData)
			{
				throw new InvalidOperationException(Properties.Resources.InvalidOperationException_CannotSaveMemoryDataTwice);
			}
		}

		class RequirementWrapper : IDnaSerializable
		{
			public IEnumerable<Requirement> ItemsToSave;
			public IList<Requirement> LoadedItems;
			public Project Project;

			public void Save(IDnaSerializationContext context)
			{
				foreach (Requirement requirement in ItemsToSave)
				{
					context.WriteItem("Requirement", requirement);
				}
			}

			public void Load(IDnaDeserializationContext context)
			{
				List<Requirement> result = new List<Requirement>();
				string item;
				// Reads item names until NextItem returns null, and names other than "Requirement"
				// create nothing.
				while ((item = context.NextItem()) != null)
				{
					switch (item)
					{
						case "Requirement":
							Requirement requirement = new Requirement(Project, false);
							context.ReadItem(requirement);
							result.Add(requirement);
							break;
					}
				}
				LoadedItems = result;
			}
		}
	}
}
