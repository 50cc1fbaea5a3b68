/*
 * Converts angles held as double degrees to and from display text for property grids, choosing the
 * text form from Application.AngularUnit: decimal degrees, degrees with decimal minutes, or
 * degrees, minutes and seconds. ConvertTo splits off the sign, then peels whole degrees and
 * minutes off the fraction, rounds the last part and carries into the larger units when rounding
 * reaches 60. ConvertFrom reads any of these forms back by turning everything except digits, dots
 * and commas into spaces and combining up to three numbers.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;

namespace GNSS
{
    public class AngleConverter : TypeConverter
    {
        // Converts from Angle to String
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if ((destinationType == typeof(string)) && (value is double))
            {
                double angle = (double)value;

                // Check for Angular Units Decimal Degrees.
                if (Application.AngularUnit == AngularUnit.DecimalDegrees)
                {
                    return string.Format("{0:0.000000000}", angle);
                }

                // The sign is kept apart and printed as a "-" prefix because the integer degrees
                // of an angle between -1 and 0 would be 0 and lose it; for example, -0.5 prints as
                // -0° 30' 00.00000".
                int sign = 1;

                if (angle < 0.0)
                {
                    sign = -1;
                    angle = -angle;
                }

                // Get Degrees.
                int degrees = (int)angle;

                // Get Minutes.
                angle = (angle - degrees) * 60.0;

                if (Application.AngularUnit == AngularUnit.DegreesMinnutes)
                {
                    // Minutes are rounded to the seven decimals that get printed, so the carry
                    // check below sees the value that would be shown. Example: 10.99999999999
                    // gives 59.9999999994 minutes, which rounds to 60 and becomes 11° 00.0000000'.
                    angle = ((long)(angle * 10000000 + 0.5)) / 10000000.0;

                    // Check for Edge condition. (Minutes = 60.0)
                    if (angle >= 60)
                    {
                        angle = 0.0;
                        degrees += 1;
                    }

                    return string.Format("{0}{1}° {2:00.0000000}'", sign < 0 ? "-" : "", degrees, angle);
                }

                // Check for Angular Units Degrees Minutes Seconds.
                int minutes = (int)angle;

                // Get Seconds.
                double seconds = (angle - minutes) * 60.0;

                // Seconds are rounded to the five printed decimals. Reaching 60 carries into
                // minutes, and that carry can carry on into degrees. Example: 45.5 gives 45° 30'
                // 00.00000".
                seconds = ((long)(seconds * 100000 + 0.5)) / 100000.0;

                // Check for Edge condition. (Seconds = 60.0).
                if (seconds >= 60)
                {
                    seconds = 0.0;
                    minutes += 1;

                    if (minutes >= 60)
                    {
                        minutes = 0;
                        degrees += 1;
                    }
                }

                return string.Format("{0}{1}° {2:00}' {3:00.00000}\"", sign < 0 ? "-" : "", degrees, minutes, seconds);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        // Converts from String to Angle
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

        // Converts from String to degrees Angle
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Check whether given value is negative.
                int sign = (Regex.IsMatch((string)value, @"[sSwW\-]") ? -1 : 1);

                // Strip out invalid characters from given string to parse.
                string[] st = Regex.Split(Regex.Replace((string)value, @"[^0-9\.\,]", " ").Trim(), " +");

                if (st.Length >= 3)
                {
                    double degrees = Convert.ToDouble(st[0]);
                    double minutes = Convert.ToDouble(st[1]);
                    double seconds = Convert.ToDouble(st[2]);

                    return (degrees + minutes / 60 + seconds / 3600) * sign;
                }
                else if (st.Length >= 2)
                {
                    double degrees = Convert.ToDouble(st[0]);
                    double minutes = Convert.ToDouble(st[1]);

                    return (degrees + minutes / 60) * sign;
                }
                else if (st.Length >= 1)
                {
                    return Convert.ToDouble(st[0]) * sign;
                }

                throw new ArgumentException("Can not convert '" + value + "' to type Angle");
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
