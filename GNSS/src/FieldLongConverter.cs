/*
 * Converts longitude in signed decimal degrees to and from hemisphere text such as 122° 15'
 * 00.00000"W. Output is degrees, minutes and seconds with five decimals and rounding overflow
 * carried upward, with W replacing the minus sign. Input is split on the degree, minute and second
 * marks, so the number of parts decides which units are present, and the last part carries E or W.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Globalization;

namespace GNSS
{
    public class FieldLongConverter : TypeConverter
    {
        // Converts from Angle to String
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if ((destinationType == typeof(string)) && value is double)
            {
                double angle = (double)value;
                // A negative value is west, and only the magnitude is split into units.
                bool isWest = false;

                if (angle < 0.0)
                {
                    isWest = true;
                    angle = -angle;
                }

                // Get Degrees.
                int degrees = (int)angle;

                // Get Minutes.
                angle = (angle - degrees) * 60;

                // Get Seconds.
                int minutes = (int)angle;
                double seconds = (angle - minutes) * 60;

                // Seconds are rounded to the five printed decimals, and a 60 carries into minutes
                // and then degrees. Example: -122.25 gives 122° 15' 00.00000"W.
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

                // Degrees are padded to three digits, so 7.5 prints as 007° 30' 00.00000"E; no
                // space comes before the hemisphere letter.
                string degreesString = string.Format("{0:000}", degrees);
                string minutesString = string.Format("{0:00}", minutes);
                string secondsString = string.Format("{0:00.00000}", seconds);
                string ewString = "E";

                if (isWest)
                {
                    ewString = "W";
                }

                return string.Format("{0}° {1}' {2}\"{3}", degreesString, minutesString, secondsString, ewString);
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
                // Strip out invalid characters from given string to parse.
                string[] st = ((string)value).Split(new char[] { '°', '\'', '"' });

                if (st.Length == 4)
                {
                    double degrees = Convert.ToDouble(st[0]);
                    double minutes = Convert.ToDouble(st[1]);
                    double seconds = Convert.ToDouble(st[2]);
                    bool isWest = false;

                    // Only an uppercase W makes the result negative; E, lowercase letters or empty
                    // text mean east.
                    if (st[3].Contains("W"))
                    {
                        isWest = true;
                    }

                    degrees += minutes / 60.0 + seconds / 3600.0;
                    
                    if (isWest)
                    {
                        degrees = -degrees;
                    }

                    return degrees;
                }

                // Degrees and decimal minutes: for example, 122° 15.5' W gives -122.258333….
                if (st.Length == 3)
                {
                    double degrees = Convert.ToDouble(st[0]);
                    double minutes = Convert.ToDouble(st[1]);
                    bool isWest = false;

                    if (st[2].Contains("W"))
                    {
                        isWest = true;
                    }

                    degrees += minutes / 60.0;

                    if (isWest)
                    {
                        degrees = -degrees;
                    }

                    return degrees;
                }
                
                // Degrees alone with a mark: for example, 122.25° W gives -122.25.
                if (st.Length == 2)
                {
                    double degrees = Convert.ToDouble(st[0]);

                    if (st[1].Contains("W"))
                    {
                        degrees = -degrees;
                    }

                    return degrees;
                }

                // Without any mark, the number's own sign decides east or west. Other part counts
                // go to the base TypeConverter, which throws for strings.
                if (st.Length == 1)
                {
                    return Convert.ToDouble(st[0]);
                }
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
