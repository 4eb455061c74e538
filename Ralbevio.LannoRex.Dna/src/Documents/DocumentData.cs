/*
 * The stored body of a section or captured section. Bodies arrive from the editor as OpenXML
 * packages (zip files). CompactDocument takes every image part (word/media/...) out of the
 * package and files it as a project DocumentImage, so that an image shared by several sections
 * and snapshots is stored once; the part is left in the package holding only a placeholder with
 * the index of the image in this body's image list. ReconstructDocument puts the image bytes
 * back. Content that is not a zip package is kept as it is. The image id list is saved in the
 * project XML (Save/Load), so the image manager knows the references without loading any body;
 * the compacted bytes are written to and read from their own storage slot (WriteData/LoadData).
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Ralbevio.LannoRex.Dna.Properties;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Documents
{
	/// <summary>
	/// The compacted content of a document.
	/// </summary>
	internal class DocumentData : IDnaSerializable
	{
		private const string ImagePartPrefix = "word/media/";
		private const string PlaceholderPrefix = "DNAIMG:";

		private byte[] mData;
		private List<long> mImageIds = new List<long>();
		private bool mIsDataLoaded;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="isNew"><c>true</c> for a new, empty body that counts as loaded;
		/// <c>false</c> for a body whose content is still in storage.</param>
		public DocumentData(bool isNew)
		{
			mIsDataLoaded = isNew;
		}

		/// <summary>
		/// Gets a value indicating whether the content is in memory.
		/// </summary>
		public bool IsDataLoaded
		{
			get { return mIsDataLoaded; }
		}

		/// <summary>
		/// Returns the ids of the project images the document contains.
		/// </summary>
		public IEnumerable<long> GetImageIds()
		{
			return new ReadOnlyCollection<long>(mImageIds);
		}

		/// <summary>
		/// Makes the body empty and loaded.
		/// </summary>
		public void ResetData()
		{
			mData = null;
			mImageIds.Clear();
			mIsDataLoaded = true;
		}

		/// <summary>
		/// Loads the content stored under the specified id, and the images it contains.
		/// </summary>
		/// <exception cref="StorageSlotMissingException">The storage holds no such document.</exception>
		public void LoadData(ProjectStorage storage, Project project, IdPair documentId)
		{
			if (storage == null)
				throw new ArgumentNullException("storage");
			if (project == null)
				throw new ArgumentNullException("project");

			byte[] data = storage.LoadDocument(project, documentId);
			foreach (long imageId in mImageIds)
			{
				DocumentImage image;
				if (project.Images.TryGetById(imageId, out image) && !image.IsDataLoaded)
					image.LoadData(storage);
			}

			mData = data;
			mIsDataLoaded = true;
		}

		/// <summary>
		/// Writes the compacted content.
		/// </summary>
		public void WriteData(IDataWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");
			writer.WriteData(mData ?? new byte[0]);
		}

		/// <summary>
		/// Rebuilds the document as the editor saved it, or returns <c>null</c> for an empty or
		/// unloaded body.
		/// </summary>
		public byte[] ReconstructDocument(Project project)
		{
			if (!mIsDataLoaded || mData == null || mData.Length == 0)
				return null;
			if (mImageIds.Count == 0)
				return (byte[])mData.Clone();

			using (MemoryStream output = new MemoryStream())
			{
				copyPackage(mData, output, delegate(ZipEntry entry, byte[] content)
				{
					int index = getPlaceholderIndex(entry, content);
					if (index < 0 || index >= mImageIds.Count)
						return content;

					DocumentImage image;
					if (project == null || !project.Images.TryGetById(mImageIds[index], out image) || !image.IsDataLoaded)
						throw new InvalidOperationException(Resources.InvalidOperationException_InvalidDocumentFormat);
					return image.Data;
				});
				return output.ToArray();
			}
		}

		/// <summary>
		/// Creates the compacted form of a document, adding its images to the project's images.
		/// </summary>
		/// <param name="project">The project the document belongs to.</param>
		/// <param name="storage">The storage of the project, used to load matching images that are
		/// not in memory; may be <c>null</c>.</param>
		/// <param name="document">The document as saved by the editor.</param>
		public static DocumentData CompactDocument(Project project, ProjectStorage storage, byte[] document)
		{
			if (project == null)
				throw new ArgumentNullException("project");
			if (document == null)
				throw new ArgumentNullException("document");

			DocumentData result = new DocumentData(true);
			if (!isZipPackage(document))
			{
				result.mData = (byte[])document.Clone();
				return result;
			}

			using (MemoryStream output = new MemoryStream())
			{
				copyPackage(document, output, delegate(ZipEntry entry, byte[] content)
				{
					if (!entry.Name.StartsWith(ImagePartPrefix, StringComparison.OrdinalIgnoreCase) || content.Length == 0)
						return content;

					DocumentImage image = findImage(project, storage, DocumentImage.ComputeHash(content));
					if (image == null)
					{
						image = new DocumentImage(project, content);
						project.AddDocumentImage(image);
					}

					int index = result.mImageIds.IndexOf(image.Id);
					if (index < 0)
					{
						index = result.mImageIds.Count;
						result.mImageIds.Add(image.Id);
					}
					return Encoding.ASCII.GetBytes(PlaceholderPrefix + index.ToString(CultureInfo.InvariantCulture));
				});
				result.mData = output.ToArray();
			}
			return result;
		}

		/// <summary>
		/// Returns a project image with the specified hash whose bytes are (or can be) in memory.
		/// </summary>
		private static DocumentImage findImage(Project project, ProjectStorage storage, string hash)
		{
			foreach (DocumentImage image in project.Images)
			{
				if (image.Hash != hash)
					continue;
				if (!image.IsDataLoaded && storage != null)
				{
					try
					{
						image.LoadData(storage);
					}
					catch (StorageSlotMissingException)
					{
					}
				}
				if (image.IsDataLoaded)
					return image;
			}
			return null;
		}

		private static bool isZipPackage(byte[] data)
		{
			return data.Length >= 4 && data[0] == 0x50 && data[1] == 0x4B && data[2] == 0x03 && data[3] == 0x04;
		}

		private static int getPlaceholderIndex(ZipEntry entry, byte[] content)
		{
			if (!entry.Name.StartsWith(ImagePartPrefix, StringComparison.OrdinalIgnoreCase) || content.Length > 32)
				return -1;
			string text = Encoding.ASCII.GetString(content);
			int index;
			if (!text.StartsWith(PlaceholderPrefix, StringComparison.Ordinal) ||
				!int.TryParse(text.Substring(PlaceholderPrefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out index))
				return -1;
			return index;
		}

		/// <summary>
		/// Copies every part of a zip package, letting the converter replace the content of each.
		/// </summary>
		private static void copyPackage(byte[] package, Stream output, Func<ZipEntry, byte[], byte[]> converter)
		{
			using (ZipInputStream input = new ZipInputStream(new MemoryStream(package)))
			using (ZipOutputStream zip = new ZipOutputStream(output))
			{
				zip.IsStreamOwner = false;
				ZipEntry entry;
				while ((entry = input.GetNextEntry()) != null)
				{
					if (!entry.IsFile)
						continue;

					byte[] content;
					using (MemoryStream buffer = new MemoryStream())
					{
						input.CopyTo(buffer);
						content = converter(entry, buffer.ToArray());
					}

					ZipEntry newEntry = new ZipEntry(entry.Name);
					newEntry.DateTime = entry.DateTime;
					newEntry.Size = content.Length;
					zip.PutNextEntry(newEntry);
					zip.Write(content, 0, content.Length);
					zip.CloseEntry();
				}
				zip.Finish();
			}
		}

		#region IDnaSerializable Members

		/// <summary>
		/// Writes the image id list; the content itself goes to its own storage slot.
		/// </summary>
		public void Save(IDnaSerializationContext context)
		{
			context.WriteData("ImageCount", mImageIds.Count);
			for (int i = 0; i < mImageIds.Count; i++)
				context.WriteData("Image" + i.ToString(CultureInfo.InvariantCulture), new IdPair(DocumentImage.ImageIdType, mImageIds[i]));
		}

		/// <summary>
		/// Reads the image id list, mapping the ids like every other id of the project being loaded.
		/// </summary>
		public void Load(IDnaDeserializationContext context)
		{
			mImageIds.Clear();
			int count = context.HasData("ImageCount") ? context.ReadInt32("ImageCount") : 0;
			Project project = context.RootItem as Project;
			for (int i = 0; i < count; i++)
			{
				string name = "Image" + i.ToString(CultureInfo.InvariantCulture);
				IdPair id = project != null ? context.ReadMappedId(name, project.IdProvider) : context.ReadRawId(name);
				mImageIds.Add(id.Value);
			}
		}

		#endregion
	}
}
