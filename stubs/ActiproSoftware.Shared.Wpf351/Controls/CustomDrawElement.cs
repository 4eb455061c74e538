/*
 * Stands in for Actipro's CustomDrawElement (ActiproSoftware.Windows.Controls): a plain
 * FrameworkElement whose rendering is handed to CustomDraw handlers with the drawing context.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls
{
	/// <summary>An element drawn by its CustomDraw handlers.</summary>
	public class CustomDrawElement : FrameworkElement
	{
		public CustomDrawElement() { }

		/// <summary>Raised on each render with the element's drawing context.</summary>
		public event EventHandler<CustomDrawElementCustomDrawEventArgs> CustomDraw;

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
			EventHandler<CustomDrawElementCustomDrawEventArgs> handler = this.CustomDraw;
			if (handler != null)
				handler(this, new CustomDrawElementCustomDrawEventArgs(this, drawingContext));
		}
	}

	/// <summary>Drawing data for a custom-drawn element of type T.</summary>
	public class CustomDrawEventArgs<T> : EventArgs where T : UIElement
	{
		public CustomDrawEventArgs(T element, DrawingContext drawingContext)
		{
			this.Element = element;
			this.DrawingContext = drawingContext;
		}

		public T Element { get; private set; }

		public DrawingContext DrawingContext { get; private set; }

		/// <summary>Set by a handler that has done the drawing.</summary>
		public bool Handled { get; set; }
	}

	/// <summary>Drawing data for a CustomDrawElement.</summary>
	public class CustomDrawElementCustomDrawEventArgs : CustomDrawEventArgs<CustomDrawElement>
	{
		public CustomDrawElementCustomDrawEventArgs(CustomDrawElement element, DrawingContext drawingContext) : base(element, drawingContext) { }
	}
}
