using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace GNSS
{
    /// <summary>
    /// Value kind decoded from a field code; Unknown marks a code that none of the patterns
    /// recognizes.
    /// </summary>
    public enum ExchangeFormatValueTypeEnum
    {
        Unknown,
        Float,
        FloatArray,
        Integer,
        IntegerArray,
        ASCII,
        Undefined,
        Double
    }

    public class ExchangeFormatRecord
    {
        /// <summary>
        /// Optional enum tag passed through unchanged so callers can tell record layouts apart; it
        /// is null when the one-argument constructor is used.
        /// </summary>
        private System.Enum item;
        private string line = string.Empty;
        private List<ExchangeFormatField> fields;

        public ExchangeFormatRecord(string format) :
            this(null, format)
        { }

        public ExchangeFormatRecord(System.Enum item, string format)
        {
            this.item = item;
            Initialize(format);
        }

        public string Line
        {
            get
            {
                return line;
            }
        }

        public System.Enum Item
        {
            get
            {
                return item;
            }
        }

        public List<ExchangeFormatField> Fields
        {
            get
            {
                return fields;
            }
        }

        /// <summary>
        /// Must be called before ReadValues, because each field reads its own copy of the line,
        /// which starts out empty.
        /// </summary>
        public void SetLine(string line)
        {
            this.line = line;

            foreach (ExchangeFormatField field in Fields)
                field.SetLine(line);
        }

        /// <summary>
        /// Values are read in field order, and reading stops at the first failure, leaving later
        /// entries null; the array is always sized to the field count.
        /// </summary>
        public bool ReadValues(out object[] values)
        {
            values = new object[fields.Count];

            for (int i = 0; i < fields.Count; i++)
            {
                if (!fields[i].ReadValue(out values[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Example: A4,2X,F8.3 gives fields at columns 0, 4 and 6 with lengths 4, 2 and 8, so the
        /// line "ABCD  1234.567" reads as ABCD, an empty string and 1234.567. Codes are not
        /// trimmed, so they must contain no spaces to match.
        /// </summary>
        private void Initialize(string format)
        {
            string[] fieldFormats = format.Split(',');
            fields = new List<ExchangeFormatField>(fieldFormats.Length);

            int startIndex = 0;

            foreach (string fieldFormat in fieldFormats)
            {
                ExchangeFormatField field = new ExchangeFormatField(startIndex, fieldFormat);
                fields.Add(field);
                // An unrecognized code has length 0 and does not shift later fields.
                startIndex += field.Length;
            }
        }
    }

    public class ExchangeFormatField
    {
        /// <summary>
        /// Each pattern captures the numbers in a code: for F and D the width and a second number,
        /// and for arrays the count and the column width.
        /// </summary>
        private static Regex floatRegex = new Regex(@"^F(\d+).(\d+)$");
        private static Regex floatArrayRegex = new Regex(@"^(\d+)F(\d+).(\d+)$");
        private static Regex integerRegex = new Regex(@"^I(\d+)$");
        private static Regex integerArrayRegex = new Regex(@"^(\d+)I(\d+)$");
        private static Regex asciiRegex = new Regex(@"^A(\d+)$");
        private static Regex undefinedRegex = new Regex(@"^(\d+)X$");
        private static Regex doubleRegex = new Regex(@"^D(\d+).(\d+)$");

        private int startIndex;
        private int length;
        private ExchangeFormatValueTypeEnum valueType;
        private int arraySize;
        private int arrayColumnLength;
        private string line = string.Empty;

        public ExchangeFormatField(int startIndex, string format)
        {
            this.startIndex = startIndex;
            Initialize(format);
        }

        public string Line
        {
            get
            {
                return line;
            }
        }

        public int StartIndex
        {
            get
            {
                return startIndex;
            }
        }

        public int Length
        {
            get
            {
                return length;
            }
        }

        public ExchangeFormatValueTypeEnum ValueType
        {
            get
            {
                return valueType;
            }
        }

        public int ArraySize
        {
            get
            {
                return arraySize;
            }
        }

        public int ArrayColumnLength
        {
            get
            {
                return arrayColumnLength;
            }
        }

        public void SetLine(string line)
        {
            this.line = line;
        }

        public bool ReadValue(out object value)
        {
            value = null;
            int stringIndex = 0;

            try
            {
                // Substring throws when the line ends before this field does, and the catch turns
                // that, like any parse error, into a false result; value may then hold a partly
                // filled array.
                string valueString = line.Substring(startIndex, length);

                switch (valueType)
                {
                    case ExchangeFormatValueTypeEnum.Float:
                        // Reals parse with the invariant culture, so a dot is always the decimal
                        // separator. Only the total width is used: the decimals count in the code
                        // is ignored, and the text's own decimal point decides.
                        value = double.Parse(valueString.Trim(), CultureInfo.InvariantCulture);
                        break;

                    case ExchangeFormatValueTypeEnum.FloatArray:
                        value = new double[arraySize];
                        stringIndex = 0;

                        // Each element takes the next arrayColumnLength columns. Example: 3F10.3
                        // reads three 10-column numbers from a 30-column field.
                        for (int i = 0; i < arraySize; i++)
                        {
                            string stringValue = valueString.Substring(stringIndex, arrayColumnLength);
                            ((double[])value)[i] = double.Parse(stringValue.Trim(), CultureInfo.InvariantCulture);
                            stringIndex += arrayColumnLength;
                        }
                        break;

                    case ExchangeFormatValueTypeEnum.Integer:
                        // Integers, unlike reals, parse with the current culture.
                        value = int.Parse(valueString.Trim());
                        break;

                    case ExchangeFormatValueTypeEnum.IntegerArray:
                        value = new int[arraySize];
                        stringIndex = 0;

                        for (int i = 0; i < arraySize; i++)
                        {
                            string stringValue = valueString.Substring(stringIndex, arrayColumnLength);
                            ((int[])value)[i] = int.Parse(stringValue.Trim());
                            stringIndex += arrayColumnLength;
                        }
                        break;

                    case ExchangeFormatValueTypeEnum.ASCII:
                    case ExchangeFormatValueTypeEnum.Undefined:
                        // Text fields and skipped fields both return the trimmed column text, so X
                        // fields still produce an entry in the values array.
                        value = valueString.Trim();
                        break;

                    case ExchangeFormatValueTypeEnum.Double:
                        // Fortran double-precision exponents use D, as in 1.5D+03, which
                        // double.Parse only accepts when written as 1.5E+03.
                        valueString = valueString.Replace('D', 'E');
                        value = double.Parse(valueString.Trim(), CultureInfo.InvariantCulture);
                        break;

                    default:
                        return false;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Codes are tried in a fixed order, and the first match sets the type and widths. A code
        /// that matches none stays Unknown with length 0, and ReadValue then always returns false
        /// for it.
        /// </summary>
        private void Initialize(string format)
        {
            valueType = ExchangeFormatValueTypeEnum.Unknown;
            arraySize = 0;
            arrayColumnLength = 0;
            length = 0;

            if (floatRegex.IsMatch(format))
            {
                valueType = ExchangeFormatValueTypeEnum.Float;
                length = int.Parse(floatRegex.Replace(format, "$1"));
            }
            else if (floatArrayRegex.IsMatch(format))
            {
                valueType = ExchangeFormatValueTypeEnum.FloatArray;
                arraySize = int.Parse(floatArrayRegex.Replace(format, "$1"));
                arrayColumnLength = int.Parse(floatArrayRegex.Replace(format, "$2"));
                // An array field spans count × column width characters.
                length = arraySize * arrayColumnLength;
            }
            else if (integerRegex.IsMatch(format))
            {
                valueType = ExchangeFormatValueTypeEnum.Integer;
                length = int.Parse(integerRegex.Replace(format, "$1"));
            }
            else if (integerArrayRegex.IsMatch(format))
            {
                valueType = ExchangeFormatValueTypeEnum.IntegerArray;
                arraySize = int.Parse(integerArrayRegex.Replace(format, "$1"));
                arrayColumnLength = int.Parse(integerArrayRegex.Replace(format, "$2"));
                length = arraySize * arrayColumnLength;
            }
            else if (asciiRegex.IsMatch(format))
            {
                valueType = ExchangeFormatValueTypeEnum.ASCII;
                length = int.Parse(asciiRegex.Replace(format, "$1"));
            }
            else if (undefinedRegex.IsMatch(format))
            {
                valueType = ExchangeFormatValueTypeEnum.Undefined;
                length = int.Parse(undefinedRegex.Replace(format, "$1"));
            }
            else if (doubleRegex.IsMatch(format))
            {
                valueType = ExchangeFormatValueTypeEnum.Double;
                // For D codes only the total width is kept, as for F.
                length = int.Parse(doubleRegex.Replace(format, "$1"));
            }
        }
    }
}
