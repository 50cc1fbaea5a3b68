/*
 * Marks a property with the number of decimal places that DoubleConverter uses to format it,
 * overriding the converter's own setting.
 */
using System;

namespace GNSS
{
    public class DecimalPlaces : Attribute
    {
        private int count;

        public DecimalPlaces(int count)
        {
            this.count = count;
        }

        public int Count
        {
            get
            {
                return count;
            }
            set
            {
                count = value;
            }
        }
    }
}
