/*
 * Captures an embedded document image together with its position, scale and change type. The
 * pixels are redrawn into a 32bpp ARGB bitmap at 96 DPI and stored as PNG bytes, so images from
 * different documents can be compared byte for byte. MatchesContent checks the SHA-1 hash of those
 * bytes before comparing every byte. CreateImage rebuilds an Image from the stored bytes.
 */
using System.Security.Cryptography;

namespace Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis
{
	internal class ImageChangeInfo
	{
		public ImageChangeInfo(DevExpress.XtraRichEdit.API.Native.DocumentImage image, int position, ChangeType changeType)
		{
			if (image == null) throw new System.ArgumentNullException("image");

			mChangeType = changeType;
			mPosition = position;
			mScaleX = image.ScaleX;
			mScaleY = image.ScaleY;

			if (image.Image != null && image.Image.NativeImage != null)
			{
				System.Drawing.Image native = image.Image.NativeImage;
				using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(native.Width, native.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
				{
					// A fixed resolution and pixel format mean identical pixels yield identical
					// PNG bytes, whatever the source image's DPI or format.
					bitmap.SetResolution(96, 96);
					using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
						g.DrawImage(native, 0, 0, bitmap.Width, bitmap.Height);

					using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
					{
						bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
						mData = stream.ToArray();
					}
				}
			}

			if (mData != null)
			{
				using (SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider())
					mHash = sha1.ComputeHash(mData);
			}
		}

		public float ScaleX { get { return mScaleX; } }
		public float ScaleY { get { return mScaleY; } }
		public int Position { get { return mPosition; } }
		public ChangeType ChangeType { get { return mChangeType; } }

		/// <summary>
		/// The only member that changes state after construction.
		/// </summary>
		internal void ResetChangeType(ChangeType value)
		{
			mChangeType = value;
		}

		public bool MatchesContent(ImageChangeInfo other)
		{
			// An image without data never matches, not even another image without data. Differing
			// hash or data lengths fail at once.
			if (this.mData == null || other.mData == null || mHash.Length != other.mHash.Length || mData.Length != other.mData.Length)
				return false;

			for (int i = 0; i < mHash.Length; i++)
			{
				if (mHash[i] != other.mHash[i])
					return false;
			}

			for (int i = 0; i < mData.Length; i++)
			{
				if (mData[i] != other.mData[i])
					return false;
			}

			return true;
		}

		public System.Drawing.Image CreateImage()
		{
			if (mData != null)
			{
				// GDI+ needs the stream to stay open for the lifetime of the image.
				System.IO.MemoryStream stream = new System.IO.MemoryStream(mData);
				return System.Drawing.Image.FromStream(stream);
			}

			return new System.Drawing.Bitmap(1, 1);
		}

		private byte[] mHash;
		private byte[] mData;
		private float mScaleX;
		private float mScaleY;
		private int mPosition;
		private ChangeType mChangeType;
	}
}
