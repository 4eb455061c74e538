/*
 * Describes an image by ID or file name, pixel size and resolution, together with its raw
 * attachment bytes. The four constructors differ in whether an ID or size data is known and
 * whether the bytes arrive now or later. A reference built with a true hasAttachment flag, or
 * without a byte array, starts waiting for bytes, and SetAttachmentData fills them in exactly
 * once.
 */
using System;
using Ralbevio.LannoRex.Dna.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;

namespace Ralbevio.LannoRex.Dna.Documents
{
	internal struct DataImageReference
	{
		/// <summary>
		/// A shared empty array marking attachment data as expected but not yet set. It differs
		/// from null, which means the image has no attachment.
		/// </summary>
		private static readonly byte[] mUnsetAttachment = new byte[0];

		private long mImageId;
		private string mInternalFileName;
		private int mWidth;
		private int mHeight;
		private float mDpiX;
		private float mDpiY;
		private byte[] mAttachmentData;
		private bool mExpectsAttachmentData;

		public DataImageReference(long imageId, string internalFileName, byte[] attachmentData)
		{
			mImageId = imageId;
			mInternalFileName = internalFileName;
			mAttachmentData = attachmentData;

			mWidth = 0;
			mHeight = 0;
			mDpiX = 0;
			mDpiY = 0;

			mExpectsAttachmentData = false;
		}

		public DataImageReference(string fileName, byte[] attachmentData, int width, int height, float dpiX, float dpiY)
		{
			mImageId = 0;
			mInternalFileName = fileName;
			mAttachmentData = attachmentData;
			mWidth = width;
			mHeight = height;
			mDpiX = dpiX;
			mDpiY = dpiY;

			mExpectsAttachmentData = false;
		}

		/// <summary>
		/// When hasAttachment is false the data is null and SetAttachmentData throws. When it is
		/// true the data starts as the shared empty array until SetAttachmentData is called.
		/// </summary>
		public DataImageReference(long imageId, string fileName, bool hasAttachment)
		{
			mImageId = imageId;
			mInternalFileName = fileName;
			mAttachmentData = hasAttachment ? mUnsetAttachment : null;

			mWidth = 0;
			mHeight = 0;
			mDpiX = 0;
			mDpiY = 0;

			mExpectsAttachmentData = hasAttachment;
		}

		/// <summary>
		/// Always expects attachment data later, and leaves the ID at 0 because the file name and
		/// size identify the image.
		/// </summary>
		public DataImageReference(string fileName, int width, int height, float dpiX, float dpiY)
		{
			mImageId = 0;
			mInternalFileName = fileName;
			mAttachmentData = mUnsetAttachment;

			mWidth = width;
			mHeight = height;
			mDpiX = dpiX;
			mDpiY = dpiY;

			mExpectsAttachmentData = true;
		}

		public long ImageId
		{
			get { return mImageId; }
		}

		public string InternalFileName
		{
			get { return mInternalFileName; }
		}

		public byte[] AttachmentData
		{
			get { return mAttachmentData; }
		}

		public int Width
		{
			get { return mWidth; }
		}

		public int Height
		{
			get { return mHeight; }
		}

		public float DpiX
		{
			get { return mDpiX; }
		}

		public float DpiY
		{
			get { return mDpiY; }
		}

		/// <summary>
		/// Accepts bytes only once, and only on a reference that was waiting for them; a second
		/// call throws InvalidOperationException. Because this is a struct, the change applies only
		/// to the variable the method is called on, not to copies of it.
		/// </summary>
		internal void SetAttachmentData(byte[] attachmentData)
		{
			if (!mExpectsAttachmentData)
				throw new InvalidOperationException();

			mAttachmentData = attachmentData;
			mExpectsAttachmentData = false;
		}
	}
}
