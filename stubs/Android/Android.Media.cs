// Stand-in for the Android platform: android.media (MediaPlayer, AudioManager, ExifInterface). The
// speaker is a line on the screen: "Sound plays: raw/<name>".
using System;
using Android.Content;
using Android.Host;
using Android.Runtime;
using SkiaSharp;

namespace Android.Media
{
    public enum MediaError
    {
        Unknown = 1
    }

    public enum RingerMode
    {
        Silent = 0,
        Vibrate = 1,
        Normal = 2
    }

    public class AudioManager : Java.Lang.Object
    {
        public RingerMode RingerMode => Device.RingerMode;
    }

    public class MediaPlayer : Java.Lang.Object
    {
        string source;

        public interface IOnCompletionListener : IJavaObject
        {
            void OnCompletion(MediaPlayer mp);
        }

        public interface IOnErrorListener : IJavaObject
        {
            bool OnError(MediaPlayer mp, MediaError what, int extra);
        }

        public interface IOnPreparedListener : IJavaObject
        {
            void OnPrepared(MediaPlayer mp);
        }

        public static MediaPlayer Create(Context context, int resid) =>
            new MediaPlayer { source = context.Resources.GetResourceTypeName(resid) + "/" + context.Resources.GetResourceEntryName(resid) };

        public bool IsPlaying { get; private set; }
        public bool Looping { get; set; }

        public void Start()
        {
            if (!IsPlaying)
            {
                IsPlaying = true;
                Os.Show("Sound plays: " + source + (Looping ? " (looping)" : ""));
            }
        }

        public void Stop()
        {
            if (IsPlaying)
            {
                IsPlaying = false;
                Os.Show("Sound stops: " + source);
            }
        }

        /// <summary>
        /// This only stops the sound, so the player can be started again; on Android a released
        /// player cannot be used any more.
        /// </summary>
        public void Release() => Stop();
    }

    public enum Orientation
    {
        Normal = 1,
        Rotate180 = 3,
        Rotate90 = 6,
        Rotate270 = 8
    }

    // Reads the photo's EXIF orientation (through SkiaSharp's codec).
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        readonly string path;

        public ExifInterface(string filename)
        {
            if (!System.IO.File.Exists(filename))
            {
                throw new Java.IO.FileNotFoundException(filename);
            }
            path = filename;
        }

        /// <summary>
        /// Only the orientation tag is read here, and any other tag gives defaultValue; Android
        /// reads that tag from the file.
        /// </summary>
        public int GetAttributeInt(string tag, int defaultValue)
        {
            if (tag != TagOrientation)
            {
                return defaultValue;
            }
            using (var codec = SKCodec.Create(path))
            {
                return codec == null ? defaultValue : (int)codec.EncodedOrigin;
            }
        }
    }

    public sealed class AudioAttributes : Java.Lang.Object
    {
    }
}
