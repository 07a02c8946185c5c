/*
 * Darkens or lightens a color int by a percentage of HSL lightness: the color goes to Android HSV,
 * is mapped to HSL, has its lightness shifted by amount/100, then is mapped back to HSV and to a
 * color int.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;

namespace JalnoTec.Droid.Utils
{
    public class ColorUtil
    {
        public static int Darken(int baseColor, int amount)
        {
            var hsv = new float[3];
            var color = new Color(baseColor); 
            Color.ColorToHSV(color, hsv);

            var hsl = hsv2hsl(hsv);

            // Amount 20 lowers lightness by 0.2, e.g. 0.5 to 0.3, and the result floors at 0.
            hsl[2] -= amount / 100f;
            if (hsl[2] < 0) 
                hsl[2] = 0;

            hsv = hsl2hsv(hsl);

            return (int)Color.HSVToColor(hsv);
        }

        public static int lighten(int baseColor, int amount)
        {
            var hsv = new float[3];
            var color = new Color(baseColor);
            Color.ColorToHSV(color, hsv);

            var hsl = hsv2hsl(hsv);

            hsl[2] += amount / 100f;
            hsl[2] = Math.Max(0f, Math.Min(hsl[2], 1f));

            hsv = hsl2hsv(hsl);

            return (int)Color.HSVToColor(hsv);
        }

        private static float[] hsv2hsl(float[] hsv)
        {
            float h = hsv[0];
            float s = hsv[1];
            float v = hsv[2];
            // x is twice the HSL lightness; for s=1 and v=1, x=1, so lightness is 0.5, the divisor
            // is 1 and saturation is 1.
            float x = (2f - s) * v;
            float divisor = (x < 1f) ? x : 2f - x;
            // Black and white have no saturation (and a divisor of 0).
            float sl = divisor == 0f ? 0f : s * v / divisor;
            if (sl > 1f)
            {
                sl = 1f;
            }
            float ll = x / 2f;
            return new float[] { h, sl, ll };
        }

        private static float[] hsl2hsv(float[] hsl)
        {
            float h = hsl[0];
            float sl = hsl[1];
            float l = hsl[2];
            // For l=0.5 and sl=1, sl becomes 0.5, so V=1 and S=2*0.5/1=1; when l+sl is 0 (black)
            // saturation is 0.
            sl *= l < .5 ? l : 1 - l;
            return new float[] { h, l + sl == 0f ? 0f : 2 * sl / (l + sl), l + sl };
        }
    }
}
