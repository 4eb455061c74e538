/*
 * An image stored once per project and shared by the section bodies and captured documents that
 * contain it. DocumentData.CompactDocument takes the images out of a document and files each one
 * here, matched by the SHA-256 hash of its bytes, so the same picture in several documents is
 * kept once. The project XML holds each image's id and hash; the bytes live in their own storage
 * slot (named by the id pair) and are loaded on demand. DocumentImageManager keeps the list of
 * documents that refer to an image and removes the image once none does.
 * DocumentImageCollection is the project's table of images, saved as the DocumentImages item.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Documents
{
	/// <summary>
	/// An image shared by the documents of a project.
	/// </summary>
	internal class DocumentImage : ProjectItem, IDnaSerializable
	{
		/// <summary>
		/// The id type of document images.
		/// </summary>
		internal const string ImageIdType = "IMG";

		private byte[] mData;
		private string mHash;
		private HashSet<IdPair> mReferencers = new HashSet<IdPair>();

		/// <summary>
		/// Creates an image to be read from saved data.
		/// </summary>
		internal DocumentImage(Project project)
			: base(project)
		{
		}

		/// <summary>
		/// Creates a new image holding the specified bytes, with a new id.
		/// </summary>
		internal DocumentImage(Project project, byte[] data)
			: base(project)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			SetNewId(project.IdProvider);
			mData = data;
			mHash = ComputeHash(data);
		}

		public override string IdType
		{
			get { return ImageIdType; }
		}

		/// <summary>
		/// Gets the hash of the image bytes.
		/// </summary>
		internal string Hash
		{
			get { return mHash; }
		}

		/// <summary>
		/// Gets a value indicating whether the image bytes are in memory.
		/// </summary>
		internal bool IsDataLoaded
		{
			get { return mData != null; }
		}

		/// <summary>
		/// Gets the image bytes, or <c>null</c> if they are not loaded.
		/// </summary>
		internal byte[] Data
		{
			get { return mData; }
		}

		/// <summary>
		/// Gets a value indicating whether any document refers to the image.
		/// </summary>
		internal bool HasReferences
		{
			get { return mReferencers.Count > 0; }
		}

		internal void AddReferencer(IdPair referencerId)
		{
			mReferencers.Add(referencerId);
		}

		internal void RemoveReferencer(IdPair referencerId)
		{
			mReferencers.Remove(referencerId);
		}

		/// <summary>
		/// Loads the image bytes from the specified storage, unless they are loaded already.
		/// </summary>
		internal void LoadData(ProjectStorage storage)
		{
			if (storage == null)
				throw new ArgumentNullException("storage");
			if (mData == null)
				mData = storage.LoadDocumentImage(this);
		}

		/// <summary>
		/// Writes the image bytes.
		/// </summary>
		internal void WriteData(IDataWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");
			writer.WriteData(mData);
		}

		/// <summary>
		/// Returns the hexadecimal SHA-256 hash of the specified bytes.
		/// </summary>
		internal static string ComputeHash(byte[] data)
		{
			byte[] hash;
			using (SHA256 sha = SHA256.Create())
				hash = sha.ComputeHash(data);

			StringBuilder builder = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
				builder.Append(b.ToString("x2"));
			return builder.ToString();
		}

		#region IDnaSerializable Members

		void IDnaSerializable.Save(IDnaSerializationContext context)
		{
			context.WriteData("Id", IdPair);
			context.WriteData("Hash", mHash);
		}

		void IDnaSerializable.Load(IDnaDeserializationContext context)
		{
			SetSpecificId(context.ReadMappedId("Id", Project.IdProvider).Value);
			mHash = context.HasData("Hash") ? context.ReadString("Hash") : null;
		}

		#endregion
	}

	/// <summary>
	/// The images of a project.
	/// </summary>
	internal class DocumentImageCollection : ObservableCollectionTable<DocumentImage>, IDnaSerializable
	{
		#region IDnaSerializable Members

		void IDnaSerializable.Save(IDnaSerializationContext context)
		{
			foreach (DocumentImage image in this)
				context.WriteItem("Image", image);
		}

		/// <summary>
		/// The context's parent item is the project being loaded. Reading stops at the first item
		/// not named Image.
		/// </summary>
		void IDnaSerializable.Load(IDnaDeserializationContext context)
		{
			Project project = (Project)context.ParentItem;
			while (context.NextItem() == "Image")
			{
				DocumentImage image = new DocumentImage(project);
				context.ReadItem(image);
				Add(image);
			}
		}

		#endregion
	}
}
