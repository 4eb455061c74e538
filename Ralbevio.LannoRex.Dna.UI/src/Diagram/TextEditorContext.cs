/*
 * Groups what one in-place text edit refers to: the node, the adorned element, the text block
 * being edited, and the part. All are fixed in the constructor and exposed read-only.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Northwoods.GoXam;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal class TextEditorContext
	{
		public TextEditorContext(Node node, System.Windows.FrameworkElement adornedElement, System.Windows.Controls.TextBlock textBlock, Part part)
		{
			mNode = node;
			mAdornedElement = adornedElement;
			mTextBlock = textBlock;
			mPart = part;
		}

		public Node Node
		{
			get
			{
				return mNode;
			}
		}

		public System.Windows.FrameworkElement AdornedElement
		{
			get
			{
				return mAdornedElement;
			}
		}

		public System.Windows.Controls.TextBlock TextBlock
		{
			get
			{
				return mTextBlock;
			}
		}

		public Part Part
		{
			get
			{
				return mPart;
			}
		}

		/// <summary>
		/// Read through the part on each call, so it always reflects the part's current data.
		/// </summary>
		public Object Data
		{
			get
			{
				return mPart.Data;
			}
		}

		private Node mNode;
		private System.Windows.Controls.TextBlock mTextBlock;
		private Part mPart;
		private System.Windows.FrameworkElement mAdornedElement;
	}
}
