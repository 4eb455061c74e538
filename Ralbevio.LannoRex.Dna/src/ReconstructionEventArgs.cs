/*
 * Carries a request to rebuild the picture of an image attachment at a given pixel size and
 * resolution, and carries the answer back. The constructor fixes the attachment, width, height and
 * both resolutions, and they are read-only, so every handler sees the same request. Image is the
 * only writable member, and a handler uses it to hand the rebuilt System.Drawing.Image back to the
 * code that raised the event.
 */
using System;
using System.Drawing;

namespace Ralbevio.LannoRex.Dna
{
  /// <summary>
  /// Represents the data for the diagram <see cref="System.Drawing.Image"/> reconstruction events.
  /// </summary>
  /// <typeparam name="T">The type of the diagram image.</typeparam>
  public class ReconstructionEventArgs<T> : EventArgs where T : ImageAttachment
  {
    private T mAttachment;
    /// <summary>
    /// Stays null unless a handler assigns it.
    /// </summary>
    private Image mImage;
    /// <summary>
    /// Width and height are in pixels and the resolutions in dots per inch; the constructor does
    /// not validate them, so zero or negative values reach handlers unchanged.
    /// </summary>
    private int mWidth;
    private int mHeight;
    private float mDpiX;
    private float mDpiY;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReconstructionEventArgs{T}"/> class.
    /// </summary>
    /// <param name="attachment">The attachment to reconstruct.</param>
    /// <param name="width">The width of the image to reconstruct.</param>
    /// <param name="height">The height of the image to reconstruct.</param>
    /// <param name="dpiX">The horizontal resolution, in dots per inch, of the image to reconstruct.</param>
    /// <param name="dpiY">The vertical resolution, in dots per inch, of the image to reconstruct.</param>
    public ReconstructionEventArgs( T attachment, int width, int height, float dpiX, float dpiY )
    {
      // The attachment is stored as passed, including null, because no check is made.
      mAttachment = attachment;
      mWidth = width;
      mHeight = height;
      mDpiX = dpiX;
      mDpiY = dpiY;
    }

    /// <summary>
    /// Gets the attachment to reconstruct.
    /// </summary>
    /// <value>
    /// A <see cref="ImageAttachment"/> instance.
    /// </value>
    public T Attachment
    {
      get { return mAttachment; }
    }

    /// <summary>
    /// Gets the width of the image to reconstruct.
    /// </summary>
    /// <value>
    /// An <see cref="Int32"/> value that represents the width, in pixels, to create the reconstructed image.
    /// </value>
    public int Width
    {
      get { return mWidth; }
    }

    /// <summary>
    /// Gets the height of the image to reconstruct.
    /// </summary>
    /// <value>
    /// An <see cref="Int32"/> value that represents the height, in pixels, to create the reconstructed image.
    /// </value>
    public int Height
    {
      get { return mHeight; }
    }

    /// <summary>
    /// Gets the horizontal resolution of the image to reconstruct.
    /// </summary>
    /// <value>
    /// An <see cref="Single"/> value that represents the horizontal resolution, in dots per inch,
    /// to create the reconstructed image.
    /// </value>
    public float DpiX
    {
      get { return mDpiX; }
    }

    /// <summary>
    /// Gets the vertical resolution of the image to reconstruct.
    /// </summary>
    /// <value>
    /// An <see cref="Single"/> value that represents the vertical resolution, in dots per inch,
    /// to create the reconstructed image.
    /// </value>
    public float DpiY
    {
      get { return mDpiY; }
    }

    /// <summary>
    /// Gets or sets the reconstructed image of the attachment specified by the
    /// <see cref="ReconstructionEventArgs{T}.Attachment"/> property.
    /// </summary>
    public Image Image
    {
      get { return mImage; }
      // A plain setter with no notification, so a later handler of the same event can overwrite an
      // image set by an earlier one.
      set { mImage = value; }
    }
  }
}
