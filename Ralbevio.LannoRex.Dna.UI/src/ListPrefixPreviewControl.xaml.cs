/*
 * Renders the prefix of one level of a multilevel list as styled preview text. The constructor
 * wires three bindings in order. The first picks the level matching LevelIndex out of ListStyle
 * into InternalLevel, and that property's change handler copies it to the read-only Level. The
 * other two read Level and feed the child previewer a merged character style and the prefix text.
 * Every converter returns Binding.DoNothing on incomplete input, so its target keeps its last
 * value instead of being cleared.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using DevExpress.Xpf.RichEdit;
using DevExpress.XtraRichEdit.Utils.NumberConverters;

namespace Ralbevio.LannoRex.Dna.UI {
	internal partial class ListPrefixPreviewControl : Border {
		#region ListStyle dependency property

		public static DependencyProperty ListStyleProperty = DependencyProperty.Register("ListStyle", typeof(ListStyleInfo), typeof(ListPrefixPreviewControl), new FrameworkPropertyMetadata(null));

		public ListStyleInfo ListStyle {
			get { return (ListStyleInfo)GetValue(ListStyleProperty); }
			set { SetValue(ListStyleProperty, value); }
		}

		#endregion

		#region LevelIndex dependency property

		public static DependencyProperty LevelIndexProperty = DependencyProperty.Register("LevelIndex", typeof(int), typeof(ListPrefixPreviewControl), new FrameworkPropertyMetadata(0, null, new CoerceValueCallback(CoerceLevelIndex)));

		/// <summary>
		/// Clamps to the nine level slots, so -3 becomes 0 and 12 becomes 8; LevelConverter relies
		/// on this when it reads values[levelIndex + 1] from its ten values.
		/// </summary>
		private static object CoerceLevelIndex(DependencyObject d, object value) {
			int index = (int)value;
			return Math.Max(0, Math.Min(8, index));
		}

		public int LevelIndex {
			get { return (int)GetValue(LevelIndexProperty); }
			set { SetValue(LevelIndexProperty, value); }
		}

		#endregion

		#region AddedAmount dependency property

		/// <summary>
		/// Offset added to the previewed level's first number when the prefix text is built;
		/// FirstNumber 1 with AddedAmount 2 shows the number 3.
		/// </summary>
		public static DependencyProperty AddedAmountProperty = DependencyProperty.Register("AddedAmount", typeof(int), typeof(ListPrefixPreviewControl), new FrameworkPropertyMetadata(0));

		public int AddedAmount {
			get { return (int)GetValue(AddedAmountProperty); }
			set { SetValue(AddedAmountProperty, value); }
		}

		#endregion

		#region Level dependency property (read-only)

		/// <summary>
		/// Callers can only read Level; it is written through the InternalLevel change handler,
		/// because a binding needs a writable property as its target.
		/// </summary>
		private static DependencyPropertyKey LevelPropertyKey = DependencyProperty.RegisterReadOnly("Level", typeof(ListLevelInfo), typeof(ListPrefixPreviewControl), new FrameworkPropertyMetadata(null));

		public static DependencyProperty LevelProperty = LevelPropertyKey.DependencyProperty;

		public ListLevelInfo Level {
			get { return (ListLevelInfo)GetValue(LevelProperty); }
			private set { SetValue(LevelPropertyKey, value); }
		}

		#endregion

		#region InternalLevel dependency property

		private static DependencyProperty InternalLevelProperty = DependencyProperty.Register("InternalLevel", typeof(ListLevelInfo), typeof(ListPrefixPreviewControl), new FrameworkPropertyMetadata(null, OnInternalLevelChanged));

		/// <summary>
		/// Copies every new InternalLevel value into the read-only Level, which the two previewer
		/// bindings below read from.
		/// </summary>
		private static void OnInternalLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			d.SetValue(LevelPropertyKey, e.NewValue);
		}

		private ListLevelInfo InternalLevel {
			get { return (ListLevelInfo)GetValue(InternalLevelProperty); }
			set { SetValue(InternalLevelProperty, value); }
		}

		#endregion

		#region Constructor

		public ListPrefixPreviewControl() {
			this.InitializeComponent();

			{
				// Binds all nine level paths, not only the selected one, so the selection is
				// recomputed when LevelIndex or any level object changes.
				MultiBinding binding = new MultiBinding();
				binding.Converter = new LevelConverter();
				binding.Bindings.Add(new Binding("LevelIndex") { Source = this });
				binding.Bindings.Add(new Binding("ListStyle.Level0") { Source = this });
				binding.Bindings.Add(new Binding("ListStyle.Level1") { Source = this });
				binding.Bindings.Add(new Binding("ListStyle.Level2") { Source = this });
				binding.Bindings.Add(new Binding("ListStyle.Level3") { Source = this });
				binding.Bindings.Add(new Binding("ListStyle.Level4") { Source = this });
				binding.Bindings.Add(new Binding("ListStyle.Level5") { Source = this });
				binding.Bindings.Add(new Binding("ListStyle.Level6") { Source = this });
				binding.Bindings.Add(new Binding("ListStyle.Level7") { Source = this });
				binding.Bindings.Add(new Binding("ListStyle.Level8") { Source = this });
				this.SetBinding(InternalLevelProperty, binding);
			}

			// Here we have to create a merged formatting that represents all parameters to the list.
			previewer.SetBinding(CharacterStylePreviewControl.PreviewStyleProperty, new MultiBinding() {
				Converter = new MergedCharacterStyleConverter(),
				Bindings = {
					new Binding("Level.BulletNumberFormat") { Source = this },
					new Binding() { Source = this, BindsDirectlyToSource = true },
					new Binding("Level.Type") { Source = this },
					new Binding("Level.BulletFontName") { Source = this }
				}
			});

			// This creates the primary text for the preview by putting together all necessary formatting.
			previewer.SetBinding(CharacterStylePreviewControl.PreviewTextProperty, new MultiBinding() {
				Converter = new ListLevelPrefixConverter(),
				Bindings = {
					new Binding("LevelIndex") { Source = this },
					new Binding("Level.Type") { Source = this },
					new Binding("Level.Bullet") { Source = this },
					new Binding("Level.NumberingStyle") { Source = this },
					new Binding("Level.FormatString") { Source = this },
					new Binding("Level.Separator") { Source = this },
					new Binding("AddedAmount") { Source = this },
					new Binding("ListStyle.Level0.FirstNumber") { Source = this },
					new Binding("ListStyle.Level1.FirstNumber") { Source = this },
					new Binding("ListStyle.Level2.FirstNumber") { Source = this },
					new Binding("ListStyle.Level3.FirstNumber") { Source = this },
					new Binding("ListStyle.Level4.FirstNumber") { Source = this },
					new Binding("ListStyle.Level5.FirstNumber") { Source = this },
					new Binding("ListStyle.Level6.FirstNumber") { Source = this },
					new Binding("ListStyle.Level7.FirstNumber") { Source = this },
					new Binding("ListStyle.Level8.FirstNumber") { Source = this }
				}
			});
		}

		#endregion

		#region LevelConverter

		/// <summary>
		/// Expects LevelIndex followed by Level0 through Level8. For index 2 it returns values[3],
		/// the Level2 object; when that slot is not a ListLevelInfo, as while ListStyle is null,
		/// InternalLevel keeps its previous value.
		/// </summary>
		private class LevelConverter : IMultiValueConverter {
			public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
				if (values != null && values.Length == 10) {
					if (values[0] is int) {
						// 0 thru 8
						int levelIndex = (int)values[0];

						if (levelIndex >= 0 && levelIndex < 9) {
							ListLevelInfo level = (values[levelIndex + 1] as ListLevelInfo);
							if (level != null) {
								return level;
							}
						}
					}
				}
				return Binding.DoNothing;
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
				throw new NotSupportedException();
			}
		}

		#endregion

		#region MergedCharacterStyleConverter

		/// <summary>
		/// Builds a base style from the control's own inherited text properties, then combines it
		/// with the level's BulletNumberFormat.
		/// </summary>
		private class MergedCharacterStyleConverter : IMultiValueConverter {
			public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {

				if (values != null && values.Length == 4 && values[2] is ListLevelType) {
					ListLevelType levelType = (ListLevelType)values[2];
					string bulletFontName = values[3] as string;
					CharacterStyleInfo style = values[0] as CharacterStyleInfo;
					// The control itself arrives as values[1], bound directly to the source, which
					// gives access to Background and the TextElement attached values.
					ListPrefixPreviewControl control = values[1] as ListPrefixPreviewControl;
					if (style != null && control != null) {
						CharacterStyleInfo backStyle = new CharacterStyleInfo();
						backStyle.BackgroundColor = getColor(control.Background, Colors.Transparent);
						var fontFamilyValue = TextElement.GetFontFamily(control);
						if (fontFamilyValue != null) {
							backStyle.FontFamily = fontFamilyValue.Source;
						}
						else {
							backStyle.FontFamily = CharacterStyleInfo.Default.FontFamily;
						}
						// Converts device-independent pixels to 1/1440-inch units at 96 pixels per
						// inch: 16 px becomes 16 / 96 * 1440 = 240.
						backStyle.FontSize = (float)(TextElement.GetFontSize(control) / 96 * DocumentUtility.TwipsPerInch);
						// Caps, hidden, subscript, superscript, strikethrough and underline are
						// switched off here, so the base style contributes none of them.
						backStyle.IsAllCaps = false;
						backStyle.IsBold = (TextElement.GetFontWeight(control) > FontWeights.Normal);
						backStyle.IsHidden = false;
						backStyle.IsItalic = (TextElement.GetFontStyle(control) != System.Windows.FontStyles.Normal);
						backStyle.IsSubscript = false;
						backStyle.IsSuperscript = false;
						backStyle.StrikethroughStyle = StrikethroughStyle.None;
						backStyle.TextColor = getColor(TextElement.GetForeground(control), SystemColors.ControlTextColor);
						backStyle.UnderlineStyle = UnderlineStyle.None;
						backStyle.UnderlineColor = CharacterStyleInfo.Default.UnderlineColor;

						CharacterStyleInfo finalValue = CharacterStyleInfo.CreateCombinedFormatting(backStyle, style);
						// A bullet level's font name replaces the merged font family, so the
						// bullet glyph shows in its own font; numbered levels keep the merged
						// family.
						if (levelType == ListLevelType.BulletList && bulletFontName != null) {
							finalValue.FontFamily = bulletFontName;
						}
						return finalValue;
					}
				}
				return Binding.DoNothing;
			}

			/// <summary>
			/// Only a SolidColorBrush yields its color; gradient, image or null brushes fall back
			/// to defaultColor.
			/// </summary>
			private ColorInfo getColor(Brush brush, Color defaultColor) {
				SolidColorBrush solidBrush = brush as SolidColorBrush;
				if (solidBrush != null) {
					return DocumentUtility.ToColorInfo(solidBrush.Color);
				}
				return DocumentUtility.ToColorInfo(defaultColor);
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
				throw new NotSupportedException();
			}
		}

		#endregion

		#region ListLevelPrefixConverter

		/// <summary>
		/// Builds the prefix string. The values are the level index, type, bullet char, numbering
		/// style, format string, separator and added amount, then either one first number (8
		/// values) or the nine levels' first numbers (16 values). The index and the numbers may
		/// arrive as an int or as a numeric string.
		/// </summary>
		internal class ListLevelPrefixConverter : IMultiValueConverter {
			public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {

				if (values != null && (values.Length == 8 || values.Length == 16)) {
					if (values[0] is int || values[0] is string) {
						if (values[1] is ListLevelType && values[5] is char) {
							int? levelIndex = getInt(values[0]);
							if (!levelIndex.HasValue)
								return Binding.DoNothing;
							ListLevelType levelType = (ListLevelType)values[1];
							char separator = (char)values[5];
							string result;
							if (levelType == ListLevelType.BulletList) {
								if (!(values[2] is char))
									return Binding.DoNothing;
								result = ((char)values[2]).ToString();
							}
							else {
								if (!(values[3] is ListNumberStyle))
									return Binding.DoNothing;
								ListNumberStyle numberStyle = (ListNumberStyle)values[3];
								string formatString = (string)values[4];
								if (formatString == null)
									return Binding.DoNothing;

								int? offsetFrom1 = getInt(values[6]);
								if (!offsetFrom1.HasValue)
									return Binding.DoNothing;

								// One number per level slot, because the format string may refer
								// to any level.
								int[] numberIndexes = new int[9];
								// In the short form only the previewed level's first number is
								// known, so the other levels show 1; with levelIndex 1, first
								// number 1 and offset 2 the slots hold 1, 3, 1, 1, 1, 1, 1, 1, 1.
								if (values.Length == 8) {
									int? previousFirstNumber = getInt(values[7]);
									if (!previousFirstNumber.HasValue)
										return Binding.DoNothing;

									for (int i = 0; i < numberIndexes.Length; i++) {
										if (i != levelIndex) {
											numberIndexes[i] = 1;
										}
										else {
											numberIndexes[i] = previousFirstNumber.Value + offsetFrom1.Value;
										}
									}
								}
								else {
									// In the full form every level shows its own first number and
									// only the previewed level adds the offset; Level0.FirstNumber
									// 5 and Level1.FirstNumber 1 with levelIndex 1 and offset 2
									// give 5 and 3.
									for (int i = 0; i < numberIndexes.Length; i++) {
										int? firstNumber = getInt(values[7 + i]);
										if (!firstNumber.HasValue)
											return Binding.DoNothing;

										numberIndexes[i] = firstNumber.Value;
										if (i == levelIndex)
											numberIndexes[i] += offsetFrom1.Value;
									}
								}

								// A single converter, built from the previewed level's numbering
								// style and English language rules, renders the number of every
								// level.
								OrdinalBasedNumberConverter converter = OrdinalBasedNumberConverter.CreateConverter(numberStyle, DevExpress.XtraRichEdit.Utils.LanguageId.English);
								// The delegate receives a level index from the format string and
								// returns that level's number as text.
								result = ListLevelInfo.TransformFormatString(formatString, null, delegate(int x) {
									return converter.ConvertNumber(numberIndexes[x]);
								});
							}
							// Control characters are not appended: a tab separator (code 9) is
							// below the space and is left out, while '.' or ' ' is added.
							if (separator >= ' ') {
								result += separator.ToString();
							}
							return result;
						}
					}
				}
				return Binding.DoNothing;
			}

			/// <summary>
			/// Accepts a boxed int or a string parsed with the current culture; anything else,
			/// including null, yields null and makes Convert return Binding.DoNothing.
			/// </summary>
			private int? getInt(object parameter) {
				if (parameter is int)
					return (int)parameter;
				else {
					string intString = parameter as string;
					int value;
					if (intString != null && int.TryParse(intString, NumberStyles.Integer, CultureInfo.CurrentCulture, out value))
						return value;
					else
						return null;
				}
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
				throw new NotSupportedException();
			}
		}

		#endregion
	}
}
