/*
 * Presents the inclusive integer range minValue..maxValue as wheel items, with index 0 mapping to
 * minValue and optional .NET format text; the shorter constructors default to 0..9 with no format.
 */
using System;
using Android.Content;
using Java.Lang;

namespace JalnoTec.Droid.Kankan.Wheel.Widget.Adapters
{
    public class NumericWheelAdapter: AbstractWheelTextAdapter
    {
        /** The default max value */
        public const int DEFAULT_MAX_VALUE = 9;
        /** The default min value */
        private const int DEFAULT_MIN_VALUE = 0;

        // Values
        private int minValue;
        private int maxValue;

        // format
        private string format;

        public NumericWheelAdapter(Context context) : this(context, DEFAULT_MIN_VALUE,DEFAULT_MAX_VALUE)
        {
        }

        public NumericWheelAdapter(Context context, int minValue, int maxValue) : this(context, minValue, maxValue, null)
        {
        }

        public NumericWheelAdapter(Context context, int minValue, int maxValue, string format) : base(context)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.format = format;
        }

        public override int GetItemsCount() 
        {
            // The range is inclusive, so min 5 and max 10 give 6 items; if maxValue is below
            // minValue the count is zero or negative.
            return maxValue - minValue + 1;
        }

        public override ICharSequence GetItemText(int index) 
        {
            if (index >= 0 && index < GetItemsCount()) {
                int value = minValue + index;

                // With format "{0:00}" and value 7 this yields "07"; a null or empty format uses
                // plain ToString.
                return (string.IsNullOrEmpty(format)) ?
                    new Java.Lang.String(value.ToString()) :
                    new Java.Lang.String(string.Format(format, value));
            }
            // Indexes outside the range return null.
            return null;
        }
    }
}
