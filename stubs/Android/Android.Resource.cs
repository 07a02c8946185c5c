// Stand-in for the Android platform: the framework's own resource ids (android.R) that the app uses.
namespace Android
{
    public class Resource
    {
        public class Attribute
        {
            public const int ProgressBarStyleHorizontal = 0x01010078;
        }

        public class Color
        {
            public const int Transparent = 0x0106000d;
        }

        public class Id
        {
            public const int Message = 0x0102000b;
        }
    }
}
