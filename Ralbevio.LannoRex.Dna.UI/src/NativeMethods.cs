/*
 * The Win32 calls the program makes: window placement (saved and restored by MainWindow, the
 * diagram window and print preview), window styles, the cursor position for drag and drop, GDI
 * font data and Uniscribe character maps for the symbol dialog, HLS colours, HTML Help for the
 * .chm and Simple MAPI for sending mail with an attachment.
 */
using System;
using System.Runtime.InteropServices;

namespace Ralbevio.LannoRex.Dna.UI {
	/// <summary>
	/// Groups the P/Invoke signatures by the native library they come from; each entry point maps
	/// onto a Win32 export of the same name unless an EntryPoint says otherwise.
	/// </summary>
	internal static class NativeMethods {
		#region Window placement and styles

		public enum ShowWindowCommand {
			SW_HIDE = 0,
			SW_SHOWNORMAL = 1,
			SW_SHOWMINIMIZED = 2,
			SW_SHOWMAXIMIZED = 3,
			SW_SHOWNOACTIVATE = 4,
			SW_SHOW = 5,
			SW_MINIMIZE = 6,
			SW_SHOWMINNOACTIVE = 7,
			SW_SHOWNA = 8,
			SW_RESTORE = 9
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct POINT {
			public int X;
			public int Y;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT {
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		/// <summary>
		/// Before GetWindowPlacement is called, length must be set to the structure's size, for
		/// example with Marshal.SizeOf; rcNormalPosition holds the restored bounds even while the
		/// window is minimized or maximized.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct WINDOWPLACEMENT {
			public int length;
			public int flags;
			public ShowWindowCommand showCmd;
			public POINT ptMinPosition;
			public POINT ptMaxPosition;
			public RECT rcNormalPosition;
		}

		public enum WindowLongIndex {
			GWL_STYLE = -16,
			GWL_EXSTYLE = -20
		}

		[Flags]
		public enum WindowStyle : uint {
			WS_MAXIMIZEBOX = 0x00010000,
			WS_MINIMIZEBOX = 0x00020000,
			WS_THICKFRAME = 0x00040000,
			WS_SYSMENU = 0x00080000,
			WS_CAPTION = 0x00C00000
		}

		/// <summary>
		/// SetLastError lets a false result be explained through Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetWindowPlacement(HandleRef hWnd, out WINDOWPLACEMENT lpwndpl);

		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool SetWindowPlacement(HandleRef hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

		[DllImport("user32.dll", SetLastError = true)]
		public static extern int GetWindowLong(HandleRef hWnd, WindowLongIndex nIndex);

		/// <summary>
		/// Takes and returns the whole style word, so a caller changing one bit reads the old value
		/// with GetWindowLong, edits it and writes it back.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true)]
		public static extern int SetWindowLong(HandleRef hWnd, WindowLongIndex nIndex, WindowStyle dwNewLong);

		/// <summary>
		/// The point is in screen coordinates, not relative to any window.
		/// </summary>
		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetCursorPos(out POINT lpPoint);

		[DllImport("user32.dll")]
		public static extern IntPtr GetDesktopWindow();

		#endregion

		#region GDI and Uniscribe

		/// <summary>
		/// Describes a run of cGlyphs consecutive code points starting at wcLow.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct WCRANGE {
			public ushort wcLow;
			public ushort cGlyphs;
		}

		/// <summary>
		/// CharSet.Unicode selects the wide version of the call, whose character fields are 16-bit,
		/// which is why they are declared as ushort.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct TEXTMETRIC {
			public int tmHeight;
			public int tmAscent;
			public int tmDescent;
			public int tmInternalLeading;
			public int tmExternalLeading;
			public int tmAveCharWidth;
			public int tmMaxCharWidth;
			public int tmWeight;
			public int tmOverhang;
			public int tmDigitizedAspectX;
			public int tmDigitizedAspectY;
			public ushort tmFirstChar;
			public ushort tmLastChar;
			public ushort tmDefaultChar;
			public ushort tmBreakChar;
			public byte tmItalic;
			public byte tmUnderlined;
			public byte tmStruckOut;
			public byte tmPitchAndFamily;
			public byte tmCharSet;
		}

		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

		[DllImport("gdi32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool DeleteObject(IntPtr hObject);

		/// <summary>
		/// Called with a null lpgs, it returns the byte size of the range buffer to allocate; a
		/// second call with that buffer fills it.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern uint GetFontUnicodeRanges(IntPtr hdc, IntPtr lpgs);

		[DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
		public static extern int GetTextMetrics(IntPtr hdc, out TEXTMETRIC lptm);

		/// <summary>
		/// The psc cache is created on the first call and reused after; it must be released with
		/// ScriptFreeCache. Characters with no glyph in the font map to glyph 0.
		/// </summary>
		[DllImport("usp10.dll", CharSet = CharSet.Unicode)]
		public static extern uint ScriptGetCMap(IntPtr hdc, ref IntPtr psc, string pwcInChars, int cChars, uint dwFlags, [Out] ushort[] pwOutGlyphs);

		[DllImport("usp10.dll")]
		public static extern uint ScriptFreeCache(ref IntPtr psc);

		/// <summary>
		/// Hue, luminance and saturation each run from 0 to 240; the result is a COLORREF with red
		/// in the low byte.
		/// </summary>
		[DllImport("shlwapi.dll")]
		public static extern int ColorHLSToRGB(int wHue, int wLuminance, int wSaturation);

		#endregion

		#region HTML Help

		public enum HtmlHelpCommand : uint {
			DisplayTopic = 0x0000,
			DisplayTableOfContents = 0x0001,
			DisplayIndex = 0x0002,
			DisplaySearch = 0x0003
		}

		/// <summary>
		/// The W entry point is named explicitly so the Unicode strings are passed unchanged;
		/// dwData carries the topic or search text as a string.
		/// </summary>
		[DllImport("hhctrl.ocx", CharSet = CharSet.Unicode, EntryPoint = "HtmlHelpW")]
		public static extern IntPtr HtmlHelp(IntPtr hwndCaller, string pszFile, HtmlHelpCommand uCommand, string dwData);

		#endregion

		#region Simple MAPI

		[Flags]
		public enum MapiSendMailFlags : uint {
			LogonUI = 0x00000001,
			NewSession = 0x00000002,
			DialogRequired = 0x00000008,
			ModalDialog = 0x00000080
		}

		/// <summary>
		/// Declared as a class so it is passed by reference to MAPISendMail; the string fields are
		/// marshalled as ANSI.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public class MapiMessage {
			public int reserved;
			public string subject;
			public string noteText;
			public string messageType;
			public string dateReceived;
			public string conversationID;
			public int flags;
			public IntPtr originator;
			public int recipCount;
			public IntPtr recips;
			public int fileCount;
			public IntPtr files;
		}

		/// <summary>
		/// A position of -1 means the attachment is not placed inside the note text.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public class MapiFileDesc {
			public int reserved;
			public int flags;
			public int position;
			public string path;
			public string name;
			public IntPtr type;
		}

		/// <summary>
		/// Returns zero on success; any other value is a MAPI error code.
		/// </summary>
		[DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
		public static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, MapiSendMailFlags flags, int reserved);

		#endregion
	}
}
