/*
 * Lets XAML supply a single char, written either as one literal character or as an escape, through
 * a markup extension whose value is fixed when it is constructed. SimpleExtension<T> stores that
 * value and returns it from ProvideValue, whatever the service provider. CharExtension turns its
 * string argument into a char in parse. CharExtensionConverter lets the extension be created from
 * a string or from a char.
 */
namespace Ralbevio.LannoRex.Dna.UI.MarkupExtensions
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows.Markup;
    public abstract class SimpleExtension<T> : MarkupExtension
    {
        private T mValue;
        protected SimpleExtension(T value)
        {
            mValue = value;
        }
        
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return mValue;
        }
    }
    
    [TypeConverter(typeof(CharExtensionConverter))]
    public class CharExtension : SimpleExtension<char>
    {
        public CharExtension(string value)
            : base(parse(value))
        {
        }

        public CharExtension(char value)
            : base(value)
        {
        }

        private static char parse(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return '\0';
            }

            if (value.Length == 1)
            {
                // Here value has exactly one character, so char.Parse returns it unchanged,
                // including a lone backslash.
                return char.Parse(value);
            }

            if (value[0] == '\\')
            {
                if (value.Length == 2)
                {
                    switch (value[1])
                    {
                        case '0':
                            return '\0';
                        case 'a':
                            return '\u0007';
                        case 'b':
                            return '\u0008';
                        case 'f':
                            return '\u000C';
                        case 'n':
                            return '\n';
                        case 'r':
                            return '\r';
                        case 't':
                            return '\t';
                        case 'v':
                            return '\u000B';
                        case '\\':
                            return '\\';
                        case 'x':
                            {
                                string s = value[1].ToString();
                                int i = int.Parse(s, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
                                return (char)i;
                            }

                        case '\'':
                            return '\'';
                        case '\"':
                            return '\"';
                    }
                }
                else if ((value.Length == 6 && value[0] == '\\' && value[1] == 'u') || (value.Length <= 6 && value[1] == 'x'))
                {
                    int i = int.Parse(value.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
                    return (char)i;
                }
            }

            // Lands here for two-character escapes not covered by the switch, and for strings of
            // other lengths or without a leading backslash.
            throw new FormatException();
        }
    }

    internal class CharExtensionConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || sourceType == typeof(char);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is char)
            {
                return new CharExtension((char)value);
            }
            else
            {
                // Any value that is neither a char nor a string becomes null through as, and parse
                // then yields a NUL character.
                return new CharExtension(value as string);
            }
        }
    }
}
