/*
 * Event data carrying the single image being initialized. The image is set once in the constructor
 * and exposed read-only.
 */
using System;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class ImageInitializingEventArgs : EventArgs
	{
		#region Fields (1)

		private ImageSource mImage;

		#endregion Fields

		#region Constructors (1)

		public ImageInitializingEventArgs(ImageSource image)
		{
			mImage = image;
		}

		#endregion Constructors

		#region Properties (1)

		public ImageSource Image
		{
			get
			{
				return mImage;
			}
		}

		#endregion Properties
	}
}
