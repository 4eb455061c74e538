/*
 * Stands in for Actipro's PixelSnapper (ActiproSoftware.Windows.Controls): a decorator that lays
 * its child out on whole device pixels, here through WPF's own layout rounding.
 */
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls
{
	/// <summary>Decorator that keeps its child on whole pixels.</summary>
	public class PixelSnapper : Decorator
	{
		public PixelSnapper()
		{
			this.UseLayoutRounding = true;
			this.SnapsToDevicePixels = true;
		}
	}
}
