/*
 * Serves as the Parcelable creator that Android calls to rebuild PhotoData objects, or arrays of
 * them, from a Parcel.
 */
using System;
using Android.OS;
using Java.Lang;

namespace JalnoTec.Droid.Controls
{
    internal class ParcelableCustom : Java.Lang.Object, IParcelableCreator
    {
        public Java.Lang.Object CreateFromParcel(Android.OS.Parcel source)
        {
            return new PhotoData (source);
        }
        public Java.Lang.Object[] NewArray(int size)
        {
            return new PhotoData[size];
        }
    }
}
