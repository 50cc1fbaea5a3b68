/*
 * Formats doubles for display with a fixed number of decimals and parses them back. The digit
 * count comes from a DecimalPlaces attribute on the property being converted when one is present,
 * and otherwise from the count given to the constructor. With neither, the value is shown with its
 * default ToString text.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Globalization;

namespace GNSS
{
    public class DoubleConverter : TypeConverter
    {
        /// <summary>
        /// Fallback digit count; null means no fixed formatting.
        /// </summary>
        private int? decimalPlaces;

        public DoubleConverter(int? decimalPlaces)
        {
            this.decimalPlaces = decimalPlaces;
        }

        public int? DecimalPlaces
        {
            get
            {
                return decimalPlaces;
            }
            set
            {
                decimalPlaces = value;
            }
        }

        // Converts from Double to String
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if ((destinationType == typeof(string)) && value is double)
            {
                // Determine decimal places from attributes, if applicable...
                int? decimalPlaces = null;

                if (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.Attributes != null)
                {
                    // If several DecimalPlaces attributes are present, the last one found wins.
                    foreach (Attribute attr in context.PropertyDescriptor.Attributes)
                    {
                        if (attr is DecimalPlaces)
                        {
                            decimalPlaces = (attr as DecimalPlaces).Count;
                        }
                    }
                }

                if (!decimalPlaces.HasValue)
                {
                    decimalPlaces = DecimalPlaces;
                }

                if (decimalPlaces.HasValue)
                {
                    // Math.Round uses banker's rounding by default, so a midpoint goes to the even
                    // digit before formatting. Example: with 3 places, 2.34567 rounds to 2.346,
                    // the format string becomes {0:0.000}, and the result is 2.346.
                    double roundedValue = Math.Round((double)value, decimalPlaces.Value);
                    return string.Format(string.Format("{{0:0.{0}}}", new string('0', decimalPlaces.Value)), roundedValue);
                }

                return value.ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        // Converts from String to Double
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            else
            {
                return base.CanConvertFrom(context, sourceType);
            }
        }

        // Converts from String to Double
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Parses with the thread's current culture rather than the culture argument; text
                // that is not a number makes double.Parse throw.
                return double.Parse(value as string);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
