/*
 * Maps a style's bold and italic flags to the entry of the font style list, which holds, in this
 * order, those of Regular, Bold, Italic and Bold Italic that the chosen Typeface has installed
 * (all four without a typeface). A combination the typeface lacks gives -1; reading back turns the
 * chosen entry into its two flags.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class CharacterStyleToStyleListIndexConverter : IMultiValueConverter
	{
		private NamedTypeface mTypeface;

		/// <summary>
		/// The typeface whose style variants make up the list.
		/// </summary>
		public NamedTypeface Typeface
		{
			get { return mTypeface; }
			set { mTypeface = value; }
		}

		/// <summary>
		/// The variants in list order, each as (bold, italic).
		/// </summary>
		private List<bool[]> getVariants()
		{
			List<bool[]> variants = new List<bool[]>(4);
			SystemTypefaceCollection typefaces = mTypeface == null ? null : FontItemsCollection.Instance.SystemTypefaces;
			if (typefaces == null || typefaces.HasRegularVariant(mTypeface))
				variants.Add(new bool[] { false, false });
			if (typefaces == null || typefaces.HasBoldVariant(mTypeface))
				variants.Add(new bool[] { true, false });
			if (typefaces == null || typefaces.HasItalicVariant(mTypeface))
				variants.Add(new bool[] { false, true });
			if (typefaces == null || typefaces.HasBoldItalicVariant(mTypeface))
				variants.Add(new bool[] { true, true });
			return variants;
		}

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			bool bold = values != null && values.Length > 0 && values[0] is bool && (bool)values[0];
			bool italic = values != null && values.Length > 1 && values[1] is bool && (bool)values[1];
			List<bool[]> variants = getVariants();
			for (int i = 0; i < variants.Count; i++)
			{
				if (variants[i][0] == bold && variants[i][1] == italic)
				{
					return i;
				}
			}
			return -1;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			List<bool[]> variants = getVariants();
			if (!(value is int) || (int)value < 0 || (int)value >= variants.Count)
			{
				return new object[] { Binding.DoNothing, Binding.DoNothing };
			}
			bool[] variant = variants[(int)value];
			return new object[] { variant[0], variant[1] };
		}
	}
}
