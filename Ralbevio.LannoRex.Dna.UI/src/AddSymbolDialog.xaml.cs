/*
 * Lists the characters a chosen font can render and lets the user pick one, either to insert into
 * the active document through the InsertSymbol command or to hand back to a modal caller. When a
 * font is selected, GDI and Uniscribe are asked which characters that font covers. Those
 * characters fill the main list, and the characters are then grouped into named Unicode blocks for
 * the subset combo. The main list and the recently used list keep mutually exclusive selections,
 * and every selection change rewrites the code text box in the current code format. Typing a code
 * into that box moves the selection back to the matching character.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Input;

using Ralbevio.LannoRex.Dna.UI.Properties;

using System.Runtime.InteropServices;
using SDG = System.Drawing;
using Font = System.Drawing.Font;
using FontFamily = System.Drawing.FontFamily;
using FontStyle = System.Drawing.FontStyle;
using Graphics = System.Drawing.Graphics;
using GraphicsUnit = System.Drawing.GraphicsUnit;

#endregion Using Directives

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// The AddSymbolDialog is a modal or modeless dialog presenting character selection.
	/// </summary>
	internal partial class AddSymbolDialog : Window
	{
		/// <summary>
		/// Gives access to the project's Normal style, the active content pane and the global
		/// command scope.
		/// </summary>
		private ApplicationContext mContext;

		/// <summary>
		/// Built once in the constructor and never changed afterwards; maps code points to block
		/// names and block names back to their ranges.
		/// </summary>
		private RangeTable mUnicodeRangeTable;
		/// <summary>
		/// Rebuilt for each font by getRangeList: the first listed character of each block present
		/// in the font, used when the user jumps to a subset.
		/// </summary>
		private Dictionary<Range, int> mCurrentRangeStarts;

		/// <summary>
		/// Initializes a new instance of the AddSymbolDialog class.
		/// Creates a new instance of the <see cref="AddSymbolDialog"/> class.
		/// </summary>
		/// <param name="context">The application context.</param>
		/// <param name="asModal">Specifies whether this dialog will be presented as a modal dialog or not.</param>
		public AddSymbolDialog(ApplicationContext context, bool asModal)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			mContext = context;
			// The range table is created before InitializeComponent, so it already exists if any
			// XAML selection handler fires while the window loads.
			initRanges();

			WindowUtility.HideIcon(this);

			InitializeComponent();

			// Modal use swaps the Insert button, which runs the document command, for an OK button
			// that only closes the dialog with a true result.
			if (asModal)
			{
				btnInsert.Visibility = Visibility.Collapsed;
				btnOK.Visibility = Visibility.Visible;
			}

			// The picker opens on the font family of the project's Normal style.
			string defaultTypeface = context.Project.GetStandardStyle(StandardStyleId.Normal).CharacterFormatting.FontFamily;

			// The font handler is attached after InitializeComponent, so only the selection made
			// in Initialize (and later user changes) rebuilds the character list.
			cboFont.SelectionChanged += cboFont_SelectionChanged;
			Initialize(defaultTypeface, null);
		}

		/// <summary>
		/// Fills the font combo, selects the named typeface, and then selects the given character
		/// if the rebuilt list contains it. A null typeface name skips the font step entirely, so
		/// only the character is applied.
		/// </summary>
		internal void Initialize(string typefaceName, char? character)
		{
			if (typefaceName != null)
			{
				NamedTypeface selectedTypeface = null;
				// Every system typeface is appended on each call with a non-null name; a matching
				// display name is remembered, and when several match, the last one wins.
				foreach (NamedTypeface typeface in FontItemsCollection.Instance.SystemTypefaces)
				{
					cboFont.Items.Add(typeface);
					if (typeface.DisplayName == typefaceName)
					{
						selectedTypeface = typeface;
					}
				}
				// An unknown name falls back to the first installed typeface; assigning
				// SelectedItem fires cboFont_SelectionChanged, which fills the list before the
				// character check below.
				if (selectedTypeface == null && cboFont.Items.Count > 0)
				{
					selectedTypeface = (NamedTypeface)cboFont.Items[0];
				}
				cboFont.SelectedItem = selectedTypeface;
			}
			if (character != null && list.Items.Contains(character.Value))
			{
				list.SelectedItem = character.Value;
			}
		}

		/// <summary>
		/// Returns the chosen character; the main list wins, and the recent list is only consulted
		/// when the main list has no selection.
		/// </summary>
		internal char? SelectedItem
		{
			get
			{
				if (list.SelectedItem != null)
				{
					return (char)list.SelectedItem;
				}
				else if (lstRecent.SelectedItem != null)
				{
					return ((SymbolInfo)lstRecent.SelectedItem).Character;
				}
				else
				{
					return null;
				}
			}
		}

		internal string SelectedTypefaceName
		{
			get
			{
				// Main-list characters come from the font combo, while a recent symbol carries its
				// own typeface, so the two sources can name different fonts.
				if (list.SelectedItem != null)
				{
					return ((NamedTypeface)cboFont.SelectedItem).DisplayName;
				}
				else if (lstRecent.SelectedItem != null)
				{
					return ((SymbolInfo)lstRecent.SelectedItem).TypefaceName;
				}
				return null;
			}
		}

		private void cboFont_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			resetCharacterList();
		}

		/// <summary>
		/// Rebuilds both the character list and the subset combo for the current font and code
		/// format. The range starts must be recomputed along with the combo items, because
		/// cboRange_SelectionChanged looks them up by block.
		/// </summary>
		private void resetCharacterList()
		{
			NamedTypeface selectedTypeface = (NamedTypeface)cboFont.SelectedItem;

			if (selectedTypeface != null)
			{
				// Any selection other than Unicode (hex) restricts the list to code points up to
				// 0xFF.
				List<char> charList = getSupportedCharacters(selectedTypeface, cboCharacterSet.SelectedIndex != 0);
				cboRange.ItemsSource = getRangeList(charList);
				list.ItemsSource = charList;

				// When nothing is selected after the list is replaced, the first supported
				// character is chosen, or else the first recent symbol if the font supports none.
				if (list.SelectedItem == null && lstRecent.SelectedItem == null)
				{
					if (charList.Count > 0)
					{
						list.SelectedItem = charList[0];
					}
					else if (lstRecent.Items.Count > 0)
					{
						lstRecent.SelectedItem = lstRecent.Items[0];
					}
				}
			}
		}

		/// <summary>
		/// Returns one block name per block that has at least one supported character, in the order
		/// of first appearance. It records that first character in mCurrentRangeStarts; characters
		/// outside every table range get no entry.
		/// </summary>
		private IEnumerable getRangeList(List<char> charList)
		{
			mCurrentRangeStarts = new Dictionary<Range, int>();
			HashSet<string> values = new HashSet<string>();
			string item;
			Range range;
			foreach (char value in charList)
			{
				if (mUnicodeRangeTable.TryGetValue(value, out item))
				{
					// HashSet.Add is false for a block already seen, so later characters of the
					// same block neither add a duplicate name nor overwrite its start.
					if (values.Add(item))
					{
						mUnicodeRangeTable.TryGetRange(item, out range);
						mCurrentRangeStarts.Add(range, value);
					}
				}
			}
			return values.ToArray();
		}

		/// <summary>
		/// Queries GDI for the Unicode ranges the font maps, trims them (to 0x20 and above, and to
		/// 0xFF and below when asciiOnly), then lets translateRangesToChars drop code points
		/// without a real glyph. The nested try/finally blocks release the buffer, reselect the
		/// previous font, delete the HFONT and release the HDC, in reverse order of acquisition,
		/// even when a call throws.
		/// </summary>
		private static List<char> getSupportedCharacters(NamedTypeface typeface, bool asciiOnly)
		{
			using (var font = getFont(typeface))
			{

				// A Graphics from a null window handle supplies a screen device context into which
				// the font can be selected.
				using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
				{
					IntPtr hdc = IntPtr.Zero;
					try
					{
						hdc = graphics.GetHdc();
						IntPtr hfont = IntPtr.Zero;
						try
						{
							hfont = font.ToHfont();
							IntPtr hfontPrevious = IntPtr.Zero;
							try
							{
								hfontPrevious = NativeMethods.SelectObject(hdc, hfont);
								// Called first with a null buffer, GetFontUnicodeRanges returns
								// the number of bytes the glyph-set data needs; the second call
								// fills the allocated buffer and returns 0 on failure, which
								// yields an empty list.
								uint dataSize = NativeMethods.GetFontUnicodeRanges(hdc, IntPtr.Zero);
								IntPtr data = IntPtr.Zero;
								try
								{
									data = Marshal.AllocHGlobal((int)dataSize);
									if (NativeMethods.GetFontUnicodeRanges(hdc, data) != 0)
									{
										// The header is read at fixed byte offsets: a flag at 4 (1
										// selects one-byte low values), the supported glyph count
										// at 8, and the range count at 12.
										bool useByteStruct = (Marshal.ReadInt32(data, 4) == 1);
										int structSize = useByteStruct ? 1 : 2;
										uint glyphCount = (uint)Marshal.ReadInt32(data, 8);
										int rangeCount = Marshal.ReadInt32(data, 12);
										List<NativeMethods.WCRANGE> ranges = new List<NativeMethods.WCRANGE>(rangeCount);
										for (int rangeIndex = 0; rangeIndex < rangeCount; rangeIndex++)
										{
											NativeMethods.WCRANGE range = new NativeMethods.WCRANGE();
											// Entries start at byte 16 and each takes 2 +
											// structSize bytes; with two-byte low values, entry 3
											// starts at 16 + 4 * 3 = 28.
											int rangeOffset = 16 + (2 + structSize) * rangeIndex;
											if (useByteStruct)
											{
												range.wcLow = Marshal.ReadByte(data, rangeOffset);
											}
											else
											{
												range.wcLow = (ushort)Marshal.ReadInt16(data, rangeOffset);
											}
											// In ASCII mode, ranges starting above 0xFF are
											// skipped without reading their glyph count.
											if (!asciiOnly || range.wcLow <= 0x00FF)
											{
												range.cGlyphs = (ushort)Marshal.ReadInt16(data, rangeOffset + structSize);
												// Ranges ending below 0x20 hold only control
												// characters and are dropped; a range of 0x00 with
												// 0x20 glyphs passes here but is trimmed to zero
												// below and never added.
												if (range.wcLow + range.cGlyphs >= 0x0020)
												{
													if (asciiOnly)
													{
														// If we only want ASCII range characters, make sure we don't create
														// a range that overflows above the range.
														if (range.wcLow + range.cGlyphs > 0x100)
														{
															// Example: a low value of 0xF0 with 0x30 glyphs ends
															// at 0x120, so the count becomes 0x10, covering 0xF0
															// to 0xFF.
															range.cGlyphs = (ushort)(0x100 - range.wcLow);
														}
													}
													if (range.wcLow < 0x0020)
													{
														// The Windows API will not convert control characters, so bump
														// the range to non-control characters if it overlaps.
														range.cGlyphs = (ushort)(range.cGlyphs - (0x0020 - range.wcLow));
														range.wcLow = 0x0020;
													}
													// Example: a low value of 0x00 with 0x80 glyphs
													// becomes 0x20 with 0x60 glyphs, covering 0x20 to
													// 0x7F; a trimmed range with no glyphs left is
													// dropped.
													if (range.cGlyphs > 0)
													{
														ranges.Add(range);
													}
												}
											}
										}
										return translateRangesToChars(ranges, glyphCount, hdc);
									}
									else
									{
										return new List<char>();
									}
								}
								finally
								{
									if (data != IntPtr.Zero)
									{
										Marshal.FreeHGlobal(data);
									}
								}
							}
							finally
							{
								if (hfontPrevious != IntPtr.Zero)
								{
									NativeMethods.SelectObject(hdc, hfontPrevious);
								}
							}
						}
						finally
						{
							if (hfont != IntPtr.Zero)
							{
								NativeMethods.DeleteObject(hfont);
							}
						}
					}
					finally
					{
						if (hdc != IntPtr.Zero)
						{
							graphics.ReleaseHdc(hdc);
						}
					}
				}
			}
		}

		/// <summary>
		/// Expands each range into its characters and asks Uniscribe's ScriptGetCMap for their
		/// glyph indices. S_OK (0) means every character maps, so the whole range is kept; S_FALSE
		/// (1) means some characters are missing, so each one is checked. Any other result drops
		/// the range. The script cache is shared across ranges and freed once at the end.
		/// </summary>
		private static List<char> translateRangesToChars(List<NativeMethods.WCRANGE> ranges, uint totalGlyphs, IntPtr hdc)
		{
			// The GDI supported-glyph count is only a capacity hint; the list can end up shorter.
			List<char> chars = new List<char>((int)totalGlyphs);

			IntPtr scriptCache = IntPtr.Zero;
			try
			{
				NativeMethods.TEXTMETRIC textMetric;
				// If the text metrics cannot be read, nothing is known about the first and default
				// characters, so the result is an empty list.
				if (NativeMethods.GetTextMetrics(hdc, out textMetric) == 0)
				{
					return chars;
				}
				ushort defaultChar = textMetric.tmDefaultChar;

				foreach (NativeMethods.WCRANGE range in ranges)
				{
					ushort[] indices = new ushort[(int)range.cGlyphs];
					char[] rangeChars = new char[(int)range.cGlyphs];
					for (int i = 0; i < rangeChars.Length; i++)
					{
						rangeChars[i] = (char)(range.wcLow + i);
					}
					string s = new string(rangeChars);
					uint result = NativeMethods.ScriptGetCMap(hdc, ref scriptCache, s, s.Length, 0, indices);
					// The whole range is accepted only if it starts at or above the font's first
					// character; a range starting lower can only reach the per-character filter
					// through the S_FALSE branch.
					if (result == 0x00000000 && rangeChars.Length > 0 && rangeChars[0] >= textMetric.tmFirstChar)
					{
						for (int i = 0; i < rangeChars.Length; i++)
						{
							chars.Add(rangeChars[i]);
						}
					}
					else if (result == 0x00000001)
					{
						for (int i = 0; i < indices.Length; i++)
						{
							// A character is kept only if it is not below tmFirstChar and its
							// glyph index differs from the tmDefaultChar value.
							if (rangeChars[i] >= textMetric.tmFirstChar && indices[i] != defaultChar)
							{
								chars.Add(rangeChars[i]);
							}
						}
					}
				}
			}
			finally
			{
				if (scriptCache != IntPtr.Zero)
				{
					NativeMethods.ScriptFreeCache(ref scriptCache);
				}
			}
			return chars;
		}

		/// <summary>
		/// Builds a 10-pixel System.Drawing font for the typeface's family and style. The caller
		/// owns the returned font and disposes it.
		/// </summary>
		private static Font getFont(NamedTypeface typeface)
		{
			using (var family = new FontFamily(typeface.DisplayName))
			{
				FontStyle style = getStyle(typeface);
				// If the family lacks the exact style, the alternatives are tried in a fixed
				// order; for Italic that order is Bold|Italic, then Regular, then Bold.
				if (family.IsStyleAvailable(style))
				{
					return new Font(typeface.DisplayName, 10, style, GraphicsUnit.Pixel);
				}
				else
				{
					FontStyle[] nextStyles;
					if (style == SDG.FontStyle.Regular)
					{
						nextStyles = new FontStyle[]
						{
							SDG.FontStyle.Bold,
							SDG.FontStyle.Italic,
							SDG.FontStyle.Bold | SDG.FontStyle.Italic
						};
					}
					else if (style == SDG.FontStyle.Bold)
					{
						nextStyles = new FontStyle[]
						{
							SDG.FontStyle.Regular,
							SDG.FontStyle.Italic,
							SDG.FontStyle.Bold | SDG.FontStyle.Italic
						};
					}
					else if (style == SDG.FontStyle.Italic)
					{
						nextStyles = new FontStyle[]
						{
							SDG.FontStyle.Bold | SDG.FontStyle.Italic,
							SDG.FontStyle.Regular,
							SDG.FontStyle.Bold
						};
					}
					else if (style == (SDG.FontStyle.Bold | SDG.FontStyle.Italic))
					{
						nextStyles = new FontStyle[]
						{
							SDG.FontStyle.Bold,
							SDG.FontStyle.Italic,
							SDG.FontStyle.Regular
						};
					}
					else
					{
						nextStyles = new FontStyle[]
						{
							SDG.FontStyle.Regular,
							SDG.FontStyle.Bold,
							SDG.FontStyle.Italic,
							SDG.FontStyle.Bold | SDG.FontStyle.Italic
						};
					}
					foreach (FontStyle nextStyle in nextStyles)
					{
						if (family.IsStyleAvailable(nextStyle))
						{
							return new Font(typeface.DisplayName, 10, nextStyle, GraphicsUnit.Pixel);
						}
					}
					// The shared system default font is cloned, so the caller's using block
					// disposes only its own copy.
					return (Font)SDG.SystemFonts.DefaultFont.Clone();
				}
			}
		}

		/// <summary>
		/// Maps WPF typeface attributes to a GDI+ style: any non-Normal style (italic or oblique)
		/// adds Italic, and any weight above Normal, such as SemiBold, adds Bold.
		/// </summary>
		private static FontStyle getStyle(NamedTypeface typeface)
		{
			FontStyle style = SDG.FontStyle.Regular;
			if (typeface.Style != FontStyles.Normal)
			{
				style |= SDG.FontStyle.Italic;
			}
			if (typeface.Weight > FontWeights.Normal)
			{
				style |= SDG.FontStyle.Bold;
			}
			return style;
		}

		/// <summary>
		/// Keeps the view, the subset combo and the code box in step with the main list, and clears
		/// the recent list so the two selections stay exclusive.
		/// </summary>
		private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (list.SelectedItem != null)
			{
				// The item container may not be generated yet; in that case ScrollIntoView scrolls
				// by item instead.
				var container = list.ItemContainerGenerator.ContainerFromIndex(list.SelectedIndex) as Control;
				if (container != null)
				{
					container.BringIntoView();
				}
				else
				{
					list.ScrollIntoView(list.SelectedItem);
				}
				lstRecent.SelectedItem = null;
				char value = (char)list.SelectedItem;
				string rangeName;
				// Setting the subset combo here fires cboRange_SelectionChanged, which leaves this
				// selection alone because the character already lies in that block.
				if (mUnicodeRangeTable.TryGetValue(value, out rangeName))
				{
					cboRange.SelectedItem = rangeName;
				}
				// A box that already stands for this character (as while typing "20AC") is left
				// alone, so the caret stays where the user is typing.
				int code;
				if (!tryParseCharacterCode(out code) || code != value)
				{
					showCharacterCode(value);
				}
			}
		}

		private void lstRecent_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (lstRecent.SelectedItem != null)
			{
				list.SelectedItem = null;
				showCharacterCode(((SymbolInfo)lstRecent.SelectedItem).Character);
			}
		}

		/// <summary>
		/// Formats the code for the current mode; for 'A' (0x41) the three modes give "0041", "65"
		/// and "41". X2 is a minimum width, so 0x20AC still shows as "20AC".
		/// </summary>
		private void showCharacterCode(char selectedCharacter)
		{
			if (cboCharacterSet.SelectedIndex == 0)
			{
				txtCharCode.Text = ((int)selectedCharacter).ToString("X4", CultureInfo.CurrentCulture);
			}
			else if (cboCharacterSet.SelectedIndex == 1)
			{
				txtCharCode.Text = ((int)selectedCharacter).ToString("D", CultureInfo.CurrentCulture);
			}
			else if (cboCharacterSet.SelectedIndex == 2)
			{
				txtCharCode.Text = ((int)selectedCharacter).ToString("X2", CultureInfo.CurrentCulture);
			}
		}

		/// <summary>
		/// Jumps to the first supported character of the chosen block, but only when the current
		/// character lies outside it. The combo's names all come from getRangeList, so the start
		/// dictionary holds every one of them.
		/// </summary>
		private void cboRange_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (cboRange.SelectedItem != null)
			{
				string item = (string)cboRange.SelectedItem;
				Range range;
				if (mUnicodeRangeTable.TryGetRange(item, out range))
				{
					if (list.SelectedItem == null)
					{
						list.SelectedItem = (char)mCurrentRangeStarts[range];
					}
					else
					{
						char character = (char)list.SelectedItem;
						if (character < range.Min || character > range.Max)
						{
							list.SelectedItem = (char)mCurrentRangeStarts[range];
						}
					}
				}
			}
		}

		/// <summary>
		/// Parses the code box as hex in both hex modes and as a decimal integer otherwise, so
		/// "41" means 65 in hex modes and 41 in decimal mode.
		/// </summary>
		private bool tryParseCharacterCode(out int result)
		{
			if (cboCharacterSet.SelectedIndex == 0 || cboCharacterSet.SelectedIndex == 2)
			{
				return int.TryParse(txtCharCode.Text, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out result);
			}
			return int.TryParse(txtCharCode.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out result);
		}

		/// <summary>
		/// Text that does not parse, or values outside 0 to 65535, leave the selection unchanged.
		/// </summary>
		private void txtCharCode_TextChanged(object sender, TextChangedEventArgs e)
		{
			int result;
			if (!tryParseCharacterCode(out result))
			{
				return;
			}
			if (result >= 0 && result <= ushort.MaxValue && list.Items.Contains((char)result))
			{
				list.SelectedItem = (char)result;
			}
		}

		/// <summary>
		/// Hides the subset picker in both ASCII modes, shows the current selection in the new
		/// format, and then rebuilds the list with the ASCII restriction switched on or off.
		/// </summary>
		private void cboCharacterSet_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			pnlUnicodeRange.Visibility = cboCharacterSet.SelectedIndex == 0 ? Visibility.Visible : Visibility.Hidden;
			// The char? is compared as an int? so the check is a plain null test on the selection.
			if ((int?)SelectedItem != null)
			{
				showCharacterCode(SelectedItem.Value);
			}
			resetCharacterList();
		}

		/// <summary>
		/// Commands go to the active content pane; when no pane is active, the application's global
		/// scope handles them.
		/// </summary>
		private IInterfaceScope getScope()
		{
			IInterfaceScope scope = mContext.ContentPaneManager.ActivePane;
			if (scope == null)
			{
				scope = mContext.GlobalScope;
			}
			return scope;
		}

		/// <summary>
		/// With nothing selected the parameter is null; otherwise it commits the character with the
		/// typeface it came from.
		/// </summary>
		private SymbolValueCommandParameter createParameter()
		{
			if ((int?)SelectedItem != null)
			{
				return new SymbolValueCommandParameter()
				{
					Action = ValueCommandParameterAction.Commit,
					Value = new SymbolInfo(SelectedItem.Value, SelectedTypefaceName)
				};
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Marking the event handled keeps the CanExecute query from routing further up the element
		/// tree.
		/// </summary>
		private void insertSymbol_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (getScope().CanExecuteCommand(e.Command, createParameter()))
			{
				e.CanExecute = true;
			}
			else
			{
				e.CanExecute = false;
			}
			e.Handled = true;
		}

		private void insertSymbol_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			if (getScope().ExecuteCommand(e.Command, createParameter()))
			{
				// After a successful insert the dialog stays open, and the Cancel button is
				// relabelled with the Dialog_Close resource text.
				btnClose.Content = Properties.Resources.Dialog_Close;
				e.Handled         = true;
			}
		}

		/// <summary>
		/// Shown only in modal mode; WPF allows DialogResult to be set only on a window opened with
		/// ShowDialog.
		/// </summary>
		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Registers the named blocks with localized names. The order of Add calls doesn't matter,
		/// because RangeTable keeps the ranges sorted by lower bound. Each name and each range must
		/// be unique, because both dictionaries use Add.
		/// </summary>
		private void initRanges()
		{
			mUnicodeRangeTable = new RangeTable();
			mUnicodeRangeTable.Add(new Range(0x0000, 0x007F), Properties.Resources.UnicodeRange_BasicLatin);
			mUnicodeRangeTable.Add(new Range(0x0080, 0x00FF), Properties.Resources.UnicodeRange_Latin1Supplement);
			mUnicodeRangeTable.Add(new Range(0x0100, 0x017F), Properties.Resources.UnicodeRange_LatinExtendedA);
			mUnicodeRangeTable.Add(new Range(0x0180, 0x024F), Properties.Resources.UnicodeRange_LatinExtendedB);
			mUnicodeRangeTable.Add(new Range(0x0250, 0x02AF), Properties.Resources.UnicodeRange_IPAExtensions);
			mUnicodeRangeTable.Add(new Range(0x1D00, 0x1D7F), Properties.Resources.UnicodeRange_PhoneticExtensions);
			mUnicodeRangeTable.Add(new Range(0x1D80, 0x1DBF), Properties.Resources.UnicodeRange_PhoneticExtensionsSupplement);
			mUnicodeRangeTable.Add(new Range(0x02B0, 0x02FF), Properties.Resources.UnicodeRange_SpacingModifierLetters);
			mUnicodeRangeTable.Add(new Range(0xA700, 0xA71F), Properties.Resources.UnicodeRange_ModifierToneLetters);
			mUnicodeRangeTable.Add(new Range(0x0300, 0x036F), Properties.Resources.UnicodeRange_CombiningDiacriticalMarks);
			mUnicodeRangeTable.Add(new Range(0x1DC0, 0x1DFF), Properties.Resources.UnicodeRange_CombiningDiacriticalMarksSupplement);
			mUnicodeRangeTable.Add(new Range(0x0370, 0x03FF), Properties.Resources.UnicodeRange_GreekAndCoptic);
			mUnicodeRangeTable.Add(new Range(0x2C80, 0x2CFF), Properties.Resources.UnicodeRange_Coptic);
			mUnicodeRangeTable.Add(new Range(0x0400, 0x04FF), Properties.Resources.UnicodeRange_Cyrillic);
			mUnicodeRangeTable.Add(new Range(0x0500, 0x052F), Properties.Resources.UnicodeRange_CyrillicSupplementary);
			mUnicodeRangeTable.Add(new Range(0x0530, 0x058F), Properties.Resources.UnicodeRange_Armenian);
			mUnicodeRangeTable.Add(new Range(0x0590, 0x05FF), Properties.Resources.UnicodeRange_Hebrew);
			mUnicodeRangeTable.Add(new Range(0x0600, 0x06FF), Properties.Resources.UnicodeRange_Arabic);
			mUnicodeRangeTable.Add(new Range(0x0750, 0x077F), Properties.Resources.UnicodeRange_ArabicSupplement);
			mUnicodeRangeTable.Add(new Range(0x07C0, 0x07FF), Properties.Resources.UnicodeRange_NKo);
			mUnicodeRangeTable.Add(new Range(0x0900, 0x097F), Properties.Resources.UnicodeRange_Devanagari);
			mUnicodeRangeTable.Add(new Range(0x0980, 0x09FF), Properties.Resources.UnicodeRange_Bengali);
			mUnicodeRangeTable.Add(new Range(0x0A00, 0x0A7F), Properties.Resources.UnicodeRange_Gurmukhi);
			mUnicodeRangeTable.Add(new Range(0x0A80, 0x0AFF), Properties.Resources.UnicodeRange_Gujarati);
			mUnicodeRangeTable.Add(new Range(0x0B00, 0x0B7F), Properties.Resources.UnicodeRange_Oriya);
			mUnicodeRangeTable.Add(new Range(0x0B80, 0x0BFF), Properties.Resources.UnicodeRange_Tamil);
			mUnicodeRangeTable.Add(new Range(0x0C00, 0x0C7F), Properties.Resources.UnicodeRange_Telugu);
			mUnicodeRangeTable.Add(new Range(0x0C80, 0x0CFF), Properties.Resources.UnicodeRange_Kannada);
			mUnicodeRangeTable.Add(new Range(0x0D00, 0x0D7F), Properties.Resources.UnicodeRange_Malayalam);
			mUnicodeRangeTable.Add(new Range(0x0E00, 0x0E7F), Properties.Resources.UnicodeRange_Thai);
			mUnicodeRangeTable.Add(new Range(0x0E80, 0x0EFF), Properties.Resources.UnicodeRange_Lao);
			mUnicodeRangeTable.Add(new Range(0x10A0, 0x10FF), Properties.Resources.UnicodeRange_Georgian);
			mUnicodeRangeTable.Add(new Range(0x2D00, 0x2D2F), Properties.Resources.UnicodeRange_GeorgianSupplement);
			mUnicodeRangeTable.Add(new Range(0x1B00, 0x1B7F), Properties.Resources.UnicodeRange_Balinese);
			mUnicodeRangeTable.Add(new Range(0x1100, 0x11FF), Properties.Resources.UnicodeRange_HangulJamo);
			mUnicodeRangeTable.Add(new Range(0x1E00, 0x1EFF), Properties.Resources.UnicodeRange_LatinExtendedAdditional);
			mUnicodeRangeTable.Add(new Range(0x2C60, 0x2C7F), Properties.Resources.UnicodeRange_LatinExtendedC);
			mUnicodeRangeTable.Add(new Range(0xA720, 0xA7FF), Properties.Resources.UnicodeRange_LatinExtendedD);
			mUnicodeRangeTable.Add(new Range(0x1F00, 0x1FFF), Properties.Resources.UnicodeRange_GreekExtended);
			mUnicodeRangeTable.Add(new Range(0x2000, 0x206F), Properties.Resources.UnicodeRange_GeneralPunctuation);
			mUnicodeRangeTable.Add(new Range(0x2E00, 0x2E7F), Properties.Resources.UnicodeRange_SupplementalPunctuation);
			mUnicodeRangeTable.Add(new Range(0x2070, 0x209F), Properties.Resources.UnicodeRange_SuperscriptsAndSubscripts);
			mUnicodeRangeTable.Add(new Range(0x20A0, 0x20CF), Properties.Resources.UnicodeRange_CurrencySymbols);
			mUnicodeRangeTable.Add(new Range(0x20D0, 0x20FF), Properties.Resources.UnicodeRange_CombiningDiacriticalMarksForSymbols);
			mUnicodeRangeTable.Add(new Range(0x2100, 0x214F), Properties.Resources.UnicodeRange_LetterlikeSymbols);
			mUnicodeRangeTable.Add(new Range(0x2150, 0x218F), Properties.Resources.UnicodeRange_NumberForms);
			mUnicodeRangeTable.Add(new Range(0x2190, 0x21FF), Properties.Resources.UnicodeRange_Arrows);
			mUnicodeRangeTable.Add(new Range(0x27F0, 0x27FF), Properties.Resources.UnicodeRange_SupplementalArrowsA);
			mUnicodeRangeTable.Add(new Range(0x2900, 0x297F), Properties.Resources.UnicodeRange_SupplementalArrowsB);
			mUnicodeRangeTable.Add(new Range(0x2B00, 0x2BFF), Properties.Resources.UnicodeRange_MiscellaneousSymbolsAndArrows);
			mUnicodeRangeTable.Add(new Range(0x2200, 0x22FF), Properties.Resources.UnicodeRange_MathematicalOperators);
			mUnicodeRangeTable.Add(new Range(0x27C0, 0x27EF), Properties.Resources.UnicodeRange_MiscellaneousMathematicalSymbolsA);
			mUnicodeRangeTable.Add(new Range(0x2980, 0x29FF), Properties.Resources.UnicodeRange_MiscellaneousMathematicalSymbolsB);
			mUnicodeRangeTable.Add(new Range(0x2A00, 0x2AFF), Properties.Resources.UnicodeRange_SupplementalMathematicalOperators);
			mUnicodeRangeTable.Add(new Range(0x2300, 0x23FF), Properties.Resources.UnicodeRange_MiscellaneousTechnical);
			mUnicodeRangeTable.Add(new Range(0x2400, 0x243F), Properties.Resources.UnicodeRange_ControlPictures);
			mUnicodeRangeTable.Add(new Range(0x2440, 0x245F), Properties.Resources.UnicodeRange_OpticalCharacterRecognition);
			mUnicodeRangeTable.Add(new Range(0x2460, 0x24FF), Properties.Resources.UnicodeRange_EnclosedAlphanumerics);
			mUnicodeRangeTable.Add(new Range(0x2500, 0x257F), Properties.Resources.UnicodeRange_BoxDrawing);
			mUnicodeRangeTable.Add(new Range(0x2580, 0x259F), Properties.Resources.UnicodeRange_BlockElements);
			mUnicodeRangeTable.Add(new Range(0x25A0, 0x25FF), Properties.Resources.UnicodeRange_GeometricShapes);
			mUnicodeRangeTable.Add(new Range(0x2600, 0x26FF), Properties.Resources.UnicodeRange_MiscellaneousSymbols);
			mUnicodeRangeTable.Add(new Range(0x2700, 0x27BF), Properties.Resources.UnicodeRange_Dingbats);
			mUnicodeRangeTable.Add(new Range(0x3000, 0x303F), Properties.Resources.UnicodeRange_CjkSymbolsAndPunctuation);
			mUnicodeRangeTable.Add(new Range(0x3040, 0x309F), Properties.Resources.UnicodeRange_Hiragana);
			mUnicodeRangeTable.Add(new Range(0x30A0, 0x30FF), Properties.Resources.UnicodeRange_Katakana);
			mUnicodeRangeTable.Add(new Range(0x31F0, 0x31FF), Properties.Resources.UnicodeRange_KatakanaPhoneticExtensions);
			mUnicodeRangeTable.Add(new Range(0x3100, 0x312F), Properties.Resources.UnicodeRange_Bopomofo);
			mUnicodeRangeTable.Add(new Range(0x31A0, 0x31BF), Properties.Resources.UnicodeRange_BopomofoExtended);
			mUnicodeRangeTable.Add(new Range(0x3130, 0x318F), Properties.Resources.UnicodeRange_HangulCompatibilityJamo);
			mUnicodeRangeTable.Add(new Range(0xA840, 0xA87F), Properties.Resources.UnicodeRange_PhagsPa);
			mUnicodeRangeTable.Add(new Range(0x3200, 0x32FF), Properties.Resources.UnicodeRange_EnclosedCjkLettersAndMonths);
			mUnicodeRangeTable.Add(new Range(0x3300, 0x33FF), Properties.Resources.UnicodeRange_CjkCompatibility);
			mUnicodeRangeTable.Add(new Range(0xAC00, 0xD7A3), Properties.Resources.UnicodeRange_HangulSyllables);
			mUnicodeRangeTable.Add(new Range(0xD800, 0xDFFF), Properties.Resources.UnicodeRange_Surrogates);
			mUnicodeRangeTable.Add(new Range(0x10900, 0x1091F), Properties.Resources.UnicodeRange_Phoenician);
			mUnicodeRangeTable.Add(new Range(0x2E80, 0x2EFF), Properties.Resources.UnicodeRange_CjkRadicalsSupplement);
			mUnicodeRangeTable.Add(new Range(0x2F00, 0x2FDF), Properties.Resources.UnicodeRange_KangxiRadicals);
			mUnicodeRangeTable.Add(new Range(0x2FF0, 0x2FFF), Properties.Resources.UnicodeRange_IdeographicDescriptionCharacters);
			mUnicodeRangeTable.Add(new Range(0x3190, 0x319F), Properties.Resources.UnicodeRange_Kanbun);
			mUnicodeRangeTable.Add(new Range(0x3400, 0x4DBF), Properties.Resources.UnicodeRange_CjkUnifiedIdeographsExtensionA);
			mUnicodeRangeTable.Add(new Range(0x4E00, 0x9FFF), Properties.Resources.UnicodeRange_CjkUnifiedIdeographs);
			mUnicodeRangeTable.Add(new Range(0x20000, 0x2A6DF), Properties.Resources.UnicodeRange_CjkUnifiedIdeographsExtensionB);
			mUnicodeRangeTable.Add(new Range(0xE000, 0xF8FF), Properties.Resources.UnicodeRange_PrivateUsePlane0);
			mUnicodeRangeTable.Add(new Range(0x31C0, 0x31EF), Properties.Resources.UnicodeRange_CjkStrokes);
			mUnicodeRangeTable.Add(new Range(0xF900, 0xFAFF), Properties.Resources.UnicodeRange_CjkCompatibilityIdeographs);
			mUnicodeRangeTable.Add(new Range(0x2F800, 0x2FA1F), Properties.Resources.UnicodeRange_CjkCompatibilityIdeographsSupplement);
			mUnicodeRangeTable.Add(new Range(0xFB00, 0xFB4F), Properties.Resources.UnicodeRange_AlphabeticPresentationForms);
			mUnicodeRangeTable.Add(new Range(0xFB50, 0xFDFF), Properties.Resources.UnicodeRange_ArabicPresentationFormsA);
			mUnicodeRangeTable.Add(new Range(0xFE20, 0xFE2F), Properties.Resources.UnicodeRange_CombiningHalfMarks);
			mUnicodeRangeTable.Add(new Range(0xFE10, 0xFE1F), Properties.Resources.UnicodeRange_VerticalForms);
			mUnicodeRangeTable.Add(new Range(0xFE30, 0xFE4F), Properties.Resources.UnicodeRange_CjkCompatibilityForms);
			mUnicodeRangeTable.Add(new Range(0xFE50, 0xFE6F), Properties.Resources.UnicodeRange_SmallFormVariants);
			mUnicodeRangeTable.Add(new Range(0xFE70, 0xFEFE), Properties.Resources.UnicodeRange_ArabicPresentationFormsB);
			mUnicodeRangeTable.Add(new Range(0xFF00, 0xFFEF), Properties.Resources.UnicodeRange_HalfwidthAndFullwidthForms);
			mUnicodeRangeTable.Add(new Range(0xFFF0, 0xFFFF), Properties.Resources.UnicodeRange_Specials);
			mUnicodeRangeTable.Add(new Range(0x0F00, 0x0FFF), Properties.Resources.UnicodeRange_Tibetan);
			mUnicodeRangeTable.Add(new Range(0x0700, 0x074F), Properties.Resources.UnicodeRange_Syriac);
			mUnicodeRangeTable.Add(new Range(0x0780, 0x07BF), Properties.Resources.UnicodeRange_Thaana);
			mUnicodeRangeTable.Add(new Range(0x0D80, 0x0DFF), Properties.Resources.UnicodeRange_Sinhala);
			mUnicodeRangeTable.Add(new Range(0x1000, 0x109F), Properties.Resources.UnicodeRange_Myanmar);
			mUnicodeRangeTable.Add(new Range(0x1200, 0x137F), Properties.Resources.UnicodeRange_Ethiopic);
			mUnicodeRangeTable.Add(new Range(0x1380, 0x139F), Properties.Resources.UnicodeRange_EthiopicSupplement);
			mUnicodeRangeTable.Add(new Range(0x2D80, 0x2DDF), Properties.Resources.UnicodeRange_EthiopicExtended);
			mUnicodeRangeTable.Add(new Range(0x13A0, 0x13FF), Properties.Resources.UnicodeRange_Cherokee);
			mUnicodeRangeTable.Add(new Range(0x1400, 0x167F), Properties.Resources.UnicodeRange_UnifiedCanadianAboriginalSyllabics);
			mUnicodeRangeTable.Add(new Range(0x1680, 0x169F), Properties.Resources.UnicodeRange_Ogham);
			mUnicodeRangeTable.Add(new Range(0x16A0, 0x16FF), Properties.Resources.UnicodeRange_Runic);
			mUnicodeRangeTable.Add(new Range(0x1780, 0x17FF), Properties.Resources.UnicodeRange_Khmer);
			mUnicodeRangeTable.Add(new Range(0x19E0, 0x19FF), Properties.Resources.UnicodeRange_KhmerSymbols);
			mUnicodeRangeTable.Add(new Range(0x1800, 0x18AF), Properties.Resources.UnicodeRange_Mongolian);
			mUnicodeRangeTable.Add(new Range(0x2800, 0x28FF), Properties.Resources.UnicodeRange_BraillePatterns);
			mUnicodeRangeTable.Add(new Range(0xA000, 0xA48F), Properties.Resources.UnicodeRange_YiSyllables);
			mUnicodeRangeTable.Add(new Range(0xA490, 0xA4CF), Properties.Resources.UnicodeRange_YiRadicals);
			mUnicodeRangeTable.Add(new Range(0x1700, 0x171F), Properties.Resources.UnicodeRange_Tagalog);
			mUnicodeRangeTable.Add(new Range(0x1720, 0x173F), Properties.Resources.UnicodeRange_Hanunoo);
			mUnicodeRangeTable.Add(new Range(0x1740, 0x175F), Properties.Resources.UnicodeRange_Buhid);
			mUnicodeRangeTable.Add(new Range(0x1760, 0x177F), Properties.Resources.UnicodeRange_Tagbanwa);
			mUnicodeRangeTable.Add(new Range(0x10300, 0x1032F), Properties.Resources.UnicodeRange_OldItalic);
			mUnicodeRangeTable.Add(new Range(0x10330, 0x1034F), Properties.Resources.UnicodeRange_Gothic);
			mUnicodeRangeTable.Add(new Range(0x10400, 0x1044F), Properties.Resources.UnicodeRange_Deseret);
			mUnicodeRangeTable.Add(new Range(0x1D000, 0x1D0FF), Properties.Resources.UnicodeRange_ByzantineMusicalSymbols);
			mUnicodeRangeTable.Add(new Range(0x1D100, 0x1D1FF), Properties.Resources.UnicodeRange_MusicalSymbols);
			mUnicodeRangeTable.Add(new Range(0x1D200, 0x1D24F), Properties.Resources.UnicodeRange_AncientGreekMusicalNotation);
			mUnicodeRangeTable.Add(new Range(0x1D400, 0x1D7FF), Properties.Resources.UnicodeRange_MathematicalAlphanumericSymbols);
			mUnicodeRangeTable.Add(new Range(0xFF000, 0xFFFFD), Properties.Resources.UnicodeRange_PrivateUsePlane15);
			mUnicodeRangeTable.Add(new Range(0x100000, 0x10FFFD), Properties.Resources.UnicodeRange_PrivateUsePlane16);
			mUnicodeRangeTable.Add(new Range(0xFE00, 0xFE0F), Properties.Resources.UnicodeRange_VariationSelectors);
			mUnicodeRangeTable.Add(new Range(0xE0100, 0xE01EF), Properties.Resources.UnicodeRange_VariationSelectorsSupplement);
			mUnicodeRangeTable.Add(new Range(0xE0000, 0xE007F), Properties.Resources.UnicodeRange_Tags);
			mUnicodeRangeTable.Add(new Range(0x1900, 0x194F), Properties.Resources.UnicodeRange_Limbu);
			mUnicodeRangeTable.Add(new Range(0x1950, 0x197F), Properties.Resources.UnicodeRange_TaiLe);
			mUnicodeRangeTable.Add(new Range(0x1980, 0x19DF), Properties.Resources.UnicodeRange_NewTaiLue);
			mUnicodeRangeTable.Add(new Range(0x1A00, 0x1A1F), Properties.Resources.UnicodeRange_Buginese);
			mUnicodeRangeTable.Add(new Range(0x2C00, 0x2C5F), Properties.Resources.UnicodeRange_Glagolitic);
			mUnicodeRangeTable.Add(new Range(0x2D30, 0x2D7F), Properties.Resources.UnicodeRange_Tifinagh);
			mUnicodeRangeTable.Add(new Range(0x4DC0, 0x4DFF), Properties.Resources.UnicodeRange_YijingHexagramSymbols);
			mUnicodeRangeTable.Add(new Range(0xA800, 0xA82F), Properties.Resources.UnicodeRange_SylotiNagri);
			mUnicodeRangeTable.Add(new Range(0x10000, 0x1007F), Properties.Resources.UnicodeRange_LinearBSyllabary);
			mUnicodeRangeTable.Add(new Range(0x10080, 0x100FF), Properties.Resources.UnicodeRange_LinearBIdeograms);
			mUnicodeRangeTable.Add(new Range(0x10100, 0x1013F), Properties.Resources.UnicodeRange_AegeanNumbers);
			mUnicodeRangeTable.Add(new Range(0x10140, 0x1018F), Properties.Resources.UnicodeRange_AncientGreekNumbers);
			mUnicodeRangeTable.Add(new Range(0x10380, 0x1039F), Properties.Resources.UnicodeRange_Ugaritic);
			mUnicodeRangeTable.Add(new Range(0x103A0, 0x103DF), Properties.Resources.UnicodeRange_OldPersian);
			mUnicodeRangeTable.Add(new Range(0x10450, 0x1047F), Properties.Resources.UnicodeRange_Shavian);
			mUnicodeRangeTable.Add(new Range(0x10480, 0x104AF), Properties.Resources.UnicodeRange_Osmanya);
			mUnicodeRangeTable.Add(new Range(0x10800, 0x1083F), Properties.Resources.UnicodeRange_CypriotSyllabary);
			mUnicodeRangeTable.Add(new Range(0x10A00, 0x10A5F), Properties.Resources.UnicodeRange_Kharoshthi);
			mUnicodeRangeTable.Add(new Range(0x1D300, 0x1D35F), Properties.Resources.UnicodeRange_TaiXuanJingSymbols);
			mUnicodeRangeTable.Add(new Range(0x12000, 0x123FF), Properties.Resources.UnicodeRange_Cuneiform);
			mUnicodeRangeTable.Add(new Range(0x12400, 0x1247F), Properties.Resources.UnicodeRange_CuneiformNumbersAndPunctuation);
			mUnicodeRangeTable.Add(new Range(0x1D360, 0x1D37F), Properties.Resources.UnicodeRange_CountingRodNumerals);
		}

		/// <summary>
		/// An inclusive code-point interval. Equality compares both bounds, while ordering compares
		/// only Min, which is what binary searches over the sorted list rely on.
		/// </summary>
		private struct Range : IEquatable<Range>, IComparable<Range>
		{
			private int mMin;
			private int mMax;

			public Range(int min, int max)
			{
				mMin = min;
				mMax = max;
			}

			public int Min
			{
				get
				{
					return mMin;
				}
			}

			public int Max
			{
				get
				{
					return mMax;
				}
			}

			public override int GetHashCode()
			{
				return (mMin.GetHashCode() ^ mMax.GetHashCode()) << 0x10;
			}

			public override bool Equals(object obj)
			{
				return (obj is Range) && Equals((Range)obj);
			}

			public bool Equals(Range other)
			{
				return mMin == other.mMin && mMax == other.mMax;
			}

			public static bool operator ==(Range x, Range y)
			{
				return x.Equals(y);
			}

			public static bool operator !=(Range x, Range y)
			{
				return !x.Equals(y);
			}

			public int CompareTo(Range other)
			{
				return mMin.CompareTo(other.mMin);
			}

			/// <summary>
			/// Both ends are inclusive, so Range(0x80, 0xFF) contains 0x80 and 0xFF.
			/// </summary>
			public bool Contains(int value)
			{
				return mMin <= value && value <= mMax;
			}
		}

		/// <summary>
		/// Holds the ranges sorted by lower bound, with lookups in both directions: code point to
		/// block name through the sorted list, and block name to range without regard to case.
		/// </summary>
		private class RangeTable
		{
			private List<Range> mList;
			private Dictionary<Range, string> mNameTable;
			private Dictionary<string, Range> mRangeTable;

			public RangeTable()
			{
				mList = new List<Range>();
				mNameTable = new Dictionary<Range, string>();
				mRangeTable = new Dictionary<string, Range>(StringComparer.CurrentCultureIgnoreCase);
			}

			/// <summary>
			/// Inserts at the binary-search position so mList stays ordered by Min; a duplicate
			/// range or name makes Dictionary.Add throw.
			/// </summary>
			public void Add(Range range, string value)
			{
				int index = mList.BinarySearch(range);
				if (index < 0)
				{
					index = ~index;
				}
				mList.Insert(index, range);
				mNameTable.Add(range, value);
				mRangeTable.Add(value, range);
			}

			/// <summary>
			/// Searches for the first range whose Min is not below the value, then walks backwards
			/// until a range contains the value or one ends below it. Example: 0xE9 lands on
			/// Range(0x100, 0x17F), which does not contain it, then steps back to Range(0x80,
			/// 0xFF), which does.
			/// </summary>
			public bool TryGetValue(int value, out string name)
			{
				int index = mList.BinarySearch(new Range(value, value));
				if (index < 0)
				{
					index = ~index;
				}
				for (int i = index; i >= 0; i--)
				{
					if (mList[i].Contains(value))
					{
						name = mNameTable[mList[i]];
						return true;
					}
					else if (mList[i].Max < value)
					{
						break;
					}
				}
				name = null;
				return false;
			}

			/// <summary>
			/// Name lookup ignores case under the current culture.
			/// </summary>
			public bool TryGetRange(string name, out Range value)
			{
				return mRangeTable.TryGetValue(name, out value);
			}
		}
	}
}
