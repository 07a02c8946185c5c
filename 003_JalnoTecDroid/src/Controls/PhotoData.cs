/*
 * Carries a photo path, an authentication token and a done flag through Android Parcels.
 * WriteToParcel and the Parcel constructor must use the same field order, and ParcelableCustom
 * calls that constructor to read the fields back.
 */
using System;
using Android.OS;
using Android.Runtime;
using Java.Lang;

namespace JalnoTec.Droid.Controls
{
    internal class PhotoData : Java.Lang.Object, IParcelable
    {

        //
        // MEMBERS
        //

        public static readonly ParcelableCustom CREATOR = new ParcelableCustom();

        // Java finds the creator through the CREATOR field that this exports.
        [Java.Interop.ExportField("CREATOR")]
        public static ParcelableCustom InitializeCreator()
        {
            return CREATOR;
        }

		public string mCurrentPhotoPath { get; set; }

		public string mPhotoAuthenticationToken { get; set; }

		public bool isDone{ get; set;}

        //
        // METHODS
        //

        public PhotoData()
        {
        }

        public PhotoData(Android.OS.Parcel parcel)
        {
            mCurrentPhotoPath = parcel.ReadString ();
            mPhotoAuthenticationToken = parcel.ReadString ();
            // The flag travels as an int: it is written as 1 or 0, and any value other than 1
            // reads back as false.
            isDone = parcel.ReadInt()==1;
        }

        public int DescribeContents()
        {
            // Zero declares that the parcel holds no file descriptors.
            return 0;
        }

        public void WriteToParcel(Android.OS.Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
        {
            dest.WriteString(mCurrentPhotoPath);
            dest.WriteString(mPhotoAuthenticationToken);
            dest.WriteInt(isDone?1:0);

        }
    }
}
