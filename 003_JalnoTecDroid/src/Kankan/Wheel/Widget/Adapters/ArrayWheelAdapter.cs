/*
 * Serves a fixed array to the wheel: the count is the array length, and each in-range index yields
 * the item itself when it is null or already a Java char sequence, else a Java string of its
 * ToString text.
 */
using System;
using Android.Content;
using Java.Lang;

namespace JalnoTec.Droid.Kankan.Wheel.Widget.Adapters
{
    public class ArrayWheelAdapter<T> : AbstractWheelTextAdapter
    {
        // items
        private T[] items;

        public ArrayWheelAdapter(Context context, T[] items) : base(context)
        {
            this.items = items;
        }

        public override int GetItemsCount()
        {
            return items.Length;
        }

        public override ICharSequence GetItemText(int index)
        {
            if (index >= 0 && index < items.Length)
            {
                T item = items[index];
                if (item == null || item is ICharSequence)
                {
                    // Casting through object lets a generic T be cast to ICharSequence.
                    return (ICharSequence)(object)item;
                }
                    
                return new Java.Lang.String(item.ToString());
            }
            return null;
        }
    }
}
