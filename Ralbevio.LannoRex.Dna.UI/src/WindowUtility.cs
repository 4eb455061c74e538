/*
 * Helpers for the program's dialogs. HideIcon drops the icon from a dialog's title bar: once the
 * window has a handle it sets the WS_EX_DLGMODALFRAME extended style and clears the small and big
 * icons, then asks the frame to redraw.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Ralbevio.LannoRex.Dna.UI {
	internal static class WindowUtility {
		private const int GWL_EXSTYLE = -20;
		private const int WS_EX_DLGMODALFRAME = 0x0001;
		private const uint SWP_NOSIZE = 0x0001;
		private const uint SWP_NOMOVE = 0x0002;
		private const uint SWP_NOZORDER = 0x0004;
		private const uint SWP_FRAMECHANGED = 0x0020;
		private const int WM_SETICON = 0x0080;

		/// <summary>
		/// Works before or after the window is shown: before, it waits for SourceInitialized.
		/// </summary>
		public static void HideIcon(Window window) {
			if (window == null) {
				throw new ArgumentNullException("window");
			}
			IntPtr handle = new WindowInteropHelper(window).Handle;
			if (handle == IntPtr.Zero) {
				window.SourceInitialized += (sender, e) => hideIcon(new WindowInteropHelper((Window)sender).Handle);
			}
			else {
				hideIcon(handle);
			}
		}

		private static void hideIcon(IntPtr handle) {
			int extendedStyle = GetWindowLong(handle, GWL_EXSTYLE);
			SetWindowLong(handle, GWL_EXSTYLE, extendedStyle | WS_EX_DLGMODALFRAME);
			SendMessage(handle, WM_SETICON, new IntPtr(0), IntPtr.Zero);
			SendMessage(handle, WM_SETICON, new IntPtr(1), IntPtr.Zero);
			SetWindowPos(handle, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);
		}

		[DllImport("user32.dll")]
		private static extern int GetWindowLong(IntPtr hwnd, int index);

		[DllImport("user32.dll")]
		private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

		[DllImport("user32.dll")]
		private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

		[DllImport("user32.dll")]
		private static extern IntPtr SendMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);
	}
}
