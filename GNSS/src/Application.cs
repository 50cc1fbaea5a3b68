/*
 * Holds settings shared across the program in static members: the man-machine interface that
 * supplies localized strings and images, and the unit settings that choose the coordinate system,
 * linear and angular units and confidence level. Each unit getter falls back to a fixed default
 * while Units is null, so converters and display code can read them before any settings are
 * assigned. Derived values such as the error multiplier, meters per unit and unit symbol are
 * recomputed from the current settings on every read. Display names and descriptions pass property
 * names through a contextual mapping and then a two-step resource lookup.
 */
using System;
using System.Drawing;

namespace GNSS
{
    public class Application
    {
        /// <summary>
        /// Null until a host assigns MMI; until then the string lookup below returns its key and
        /// the image lookup returns null.
        /// </summary>
        private static IManMachineInterface mmi;
        /// <summary>
        /// Protected so derived classes can reach the settings directly; while it is null, every
        /// unit getter returns its default.
        /// </summary>
        protected static IUnitSettings units;

        public static IManMachineInterface MMI
        {
            get
            {
                return mmi;
            }
            set
            {
                mmi = value;
            }
        }

        public static IUnitSettings Units
        {
            get
            {
                return units;
            }
            set
            {
                units = value;
            }
        }

        /// <summary>
        /// Defaults to Geographic, which makes GetDistanceInMeters treat X and Y as degrees.
        /// </summary>
        public static SystemType SystemType
        {
            get
            {
                if (units == null)
                {
                    return SystemType.Geographic;
                }
                return units.SystemType;
            }
        }

        public static LinearUnit LinearUnit
        {
            get
            {
                if (units == null)
                {
                    return LinearUnit.Meters;
                }
                return units.LinearUnit;
            }
        }

        public static AngularUnit AngularUnit
        {
            get
            {
                if (units == null)
                {
                    // With no settings, angles are shown as degrees, minutes and seconds, the last
                    // form AngleConverter handles.
                    return AngularUnit.DegreesMinutesSeconds;
                }
                return units.AngularUnit;
            }
        }

        public static ConfidenceLevel ConfidenceLevel
        {
            get
            {
                if (units == null)
                {
                    return ConfidenceLevel.NinetyFivePercent;
                }
                return units.ConfidenceLevel;
            }
        }

        /// <summary>
        /// Multiplier that turns one standard deviation into an error at the chosen confidence:
        /// 1.960 and 2.580 are the two-sided normal-distribution factors for 95% and 99%, and any
        /// other level stays at one sigma.
        /// </summary>
        public static double ErrorPerSigmaRatio(ConfidenceLevel level)
        {
            switch (level)
            {
                case ConfidenceLevel.NinetyFivePercent:
                    {
                        return 1.960;
                    }
                case ConfidenceLevel.NinetyNinePercent:
                    {
                        return 2.580;
                    }
                default:
                    {
                        return 1.0;
                    }
            }
        }

        public static double ErrorPerSigma
        {
            get
            {
                return ErrorPerSigmaRatio(ConfidenceLevel);
            }
        }

        /// <summary>
        /// Meters in one unit: 0.3048 for the international foot, 0.304800609601219 (1200/3937) for
        /// the US survey foot, and 1.0 for meters or any other value.
        /// </summary>
        public static double MetersPerUnitRatio(LinearUnit unit)
        {
            switch (unit)
            {
                case LinearUnit.Feet:
                    {
                        return 0.3048;
                    }
                case LinearUnit.SurveyFeet:
                    {
                        return 0.304800609601219;
                    }
                default:
                    {
                        return 1.0;
                    }
            }
        }

        public static double MetersPerUnit
        {
            get
            {
                return MetersPerUnitRatio(LinearUnit);
            }
        }

        public static string DistanceFormat
        {
            get
            {
                return "{0:0.000}";
            }
        }

        /// <summary>
        /// Unit symbols go through localization, and an unrecognized unit gives an empty symbol.
        /// </summary>
        public static string LinearUnitSymbol
        {
            get
            {
                switch (LinearUnit)
                {
                    case LinearUnit.Feet:
                        {
                            return GetLocalizedString("ft");
                        }
                    case LinearUnit.Meters:
                        {
                            return GetLocalizedString("m");
                        }
                    case LinearUnit.SurveyFeet:
                        {
                            return GetLocalizedString("USft");
                        }
                    default:
                        {
                            return String.Empty;
                        }
                }
            }
        }

        /// <summary>
        /// Returns the straight-line distance between two points in meters. In geographic mode X
        /// and Y are degrees of longitude and latitude: one degree counts as 60 nautical miles of
        /// 1852 m (111120 m), and a longitude change is shortened by the cosine of the mean
        /// latitude. Example: 0.001 degrees of longitude at latitude 60 gives 111.12 × 0.5 = 55.56
        /// m. Other systems scale X and Y by MetersPerUnit.
        /// </summary>
        public static double GetDistanceInMeters(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            double deltaX, deltaY;

            if (SystemType == SystemType.Geographic)
            {
                deltaX = (x2 - x1) * 1852.0 * 60.0 * Math.Cos(((y1 + y2) / 2.0) * Math.PI / 180);
                deltaY = (y2 - y1) * 1852.0 * 60.0;
            }
            else
            {
                deltaX = (x2 - x1) * MetersPerUnit;
                deltaY = (y2 - y1) * MetersPerUnit;
            }

            // Height is always scaled by MetersPerUnit, in geographic mode too, so Z is read as
            // being in the linear unit.
            double deltaZ = (z2 - z1) * MetersPerUnit;

            return Math.Sqrt(deltaX * deltaX + deltaY * deltaY + deltaZ * deltaZ);
        }

        // Method to get localized resource string.
        public static string GetLocalizedString(string value)
        {
            // Without an interface the key itself is returned, so display text falls back to the
            // raw resource name.
            if (mmi == null)
            {
                return value;
            }
            return mmi.GetLocalizedString(value);
        }

        // Method to get image resource.
        public static Image GetImage(string value)
        {
            if (mmi == null)
            {
                return null;
            }
            return mmi.GetImage(value);
        }

        // Method to get contextual property name
        private static string GetContextualName(string propertyName)
        {
            // Maps a generic coordinate name to the label for the current system. X becomes
            // Longitude in geographic mode and Easting in any other system that is not geocentric.
            // All error names collapse to one name per confidence level, for example
            // NinetyFivePercentError.
            switch (propertyName)
            {
                case "X":
                    {
                        switch (SystemType)
                        {
                            case SystemType.Geocentric:
                                return "X";
                            case SystemType.Geographic:
                                return "Longitude";
                            default:
                                return "Easting";
                        }
                    }
                case "Y":
                    {
                        switch (SystemType)
                        {
                            case SystemType.Geocentric:
                                return "Y";
                            case SystemType.Geographic:
                                return "Latitude";
                            default:
                                return "Northing";
                        }
                    }
                case "Z":
                    {
                        switch (SystemType)
                        {
                            case SystemType.Geocentric:
                                return "Z";
                            default:
                                return "Height";
                        }
                    }
                case "Error":
                case "XError":
                case "YError":
                case "ZError":
                case "DXError":
                case "DYError":
                case "DZError":
                case "LengthError":
                    {
                        return ConfidenceLevel.ToString() + "Error";
                    }
                default:
                    {
                        return propertyName;
                    }
            }
        }

        // Method to get property display name from resource.
        public static string GetDisplayName(string typeName, string propertyName)
        {
            // The contextual name is used for both lookups and for the missing-resource text, so
            // the raw name passed in is never looked up itself.
            propertyName = GetContextualName(propertyName);

            // The type-specific key (type name joined to the property name) is tried first, then
            // the shared property key. While MMI is null, GetLocalizedString returns its non-null
            // input, so this first lookup always answers.
            string result = GetLocalizedString(typeName + propertyName);

            if (result != null)
            {
                return result;
            }

            result = GetLocalizedString(propertyName);

            if (result != null)
            {
                return result;
            }

            return "Missing Resource '" + propertyName + "'";
        }

        // Method to get property description from resource.
        public static string GetDescription(string typeName, string propertyName)
        {
            propertyName = GetContextualName(propertyName);

            // Uses the same order as GetDisplayName with a Description suffix, but has no final
            // placeholder: the result of the second lookup is returned as it is.
            string result = GetLocalizedString(typeName + propertyName + "Description");

            if (result != null)
            {
                return result;
            }

            return GetLocalizedString(propertyName + "Description");
        }
    }
}
