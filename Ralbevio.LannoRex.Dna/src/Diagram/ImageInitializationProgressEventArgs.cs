/*
 * Event data for image-loading progress. It carries one image with its index and the total count,
 * all fixed at construction and read-only afterwards. The constructor does not check that index
 * lies below count or that either value is non-negative.
 */
using System;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class ImageInitializationProgressEventArgs : EventArgs
	{
		#region Fields (3)

		private ImageSource mImage;
		private int mIndex, mCount;

		#endregion Fields

		#region Constructors (1)

		public ImageInitializationProgressEventArgs(ImageSource image, int index, int count)
		{
			mImage = image;
			mIndex = index;
			mCount = count;
		}

		#endregion Constructors

		#region Properties (3)

		public ImageSource Image
		{
			get
			{
				return mImage;
			}
		}

		public int Index
		{
			get
			{
				return mIndex;
			}
		}

		public int Count
		{
			get
			{
				return mCount;
			}
		}

		#endregion Properties
	}
}
