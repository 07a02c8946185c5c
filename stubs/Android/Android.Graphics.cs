// Stand-in for the Android platform: android.graphics (Color, Bitmap, BitmapFactory, Canvas, Matrix,
// Paint, Rect, Typeface, PorterDuff). Bitmaps and drawing hand on to SkiaSharp.
using System;
using System.IO;
using Android.Content.Res;
using SkiaSharp;

namespace Android.Graphics
{
    /// <summary>
    /// Imitates android.graphics on top of SkiaSharp: Color packs ARGB into one int, Bitmap wraps
    /// an SKBitmap that BitmapFactory decodes and Canvas draws into, Matrix holds an SKMatrix that
    /// bitmap creation and drawing apply, and Paint carries an SKPaint for colour and style plus an
    /// SKFont for text.
    /// </summary>
    public struct Color
    {
        readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;

        public static Color Transparent => new Color(0);
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Gray => new Color(unchecked((int)0xFF888888));
        public static Color Blue => new Color(unchecked((int)0xFF0000FF));

        public int ToArgb() => argb;

        public static implicit operator int(Color color) => color.argb;

        public override string ToString() => "#" + argb.ToString("X8");

        public static Color Rgb(int red, int green, int blue) => Argb(255, red, green, blue);

        public static Color Argb(int alpha, int red, int green, int blue)
        {
            return new Color((alpha & 255) << 24 | (red & 255) << 16 | (green & 255) << 8 | (blue & 255));
        }

        // #RRGGBB or #AARRGGBB, as Android parses them.
        public static Color ParseColor(string colorString)
        {
            // Colour names such as "red" or "gray" throw here, unlike Android, which also accepts
            // a set of names.
            var hex = colorString?.Length > 0 && colorString[0] == '#' ? colorString.Substring(1) : null;
            if ((hex?.Length == 6 || hex?.Length == 8) && uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out uint value))
            {
                return new Color((int)(hex.Length == 6 ? value | 0xFF000000 : value));
            }
            throw new Java.Lang.IllegalArgumentException("Unknown color");
        }

        public static int GetAlphaComponent(int color) => (color >> 24) & 255;
        public static int GetRedComponent(int color) => (color >> 16) & 255;
        public static int GetGreenComponent(int color) => (color >> 8) & 255;
        public static int GetBlueComponent(int color) => color & 255;

        public static void ColorToHSV(Color color, float[] hsv)
        {
            float r = color.R / 255f, g = color.G / 255f, b = color.B / 255f;
            float max = Math.Max(r, Math.Max(g, b)), delta = max - Math.Min(r, Math.Min(g, b));
            float h = delta == 0 ? 0 : max == r ? (g - b) / delta : max == g ? 2 + (b - r) / delta : 4 + (r - g) / delta;
            h *= 60;
            hsv[0] = h < 0 ? h + 360 : h;
            hsv[1] = max == 0 ? 0 : delta / max;
            hsv[2] = max;
        }

        public static Color HSVToColor(float[] hsv)
        {
            float h = hsv[0] < 0 || hsv[0] >= 360 ? 0 : hsv[0] / 60;
            float s = Math.Clamp(hsv[1], 0, 1), v = Math.Clamp(hsv[2], 0, 1);
            int w = (int)Math.Floor(h);
            float f = h - w, p = v * (1 - s), q = v * (1 - s * f), t = v * (1 - s * (1 - f));
            var (r, g, b) = w switch { 0 => (v, t, p), 1 => (q, v, p), 2 => (p, v, t), 3 => (p, q, v), 4 => (t, p, v), _ => (v, p, q) };
            return Rgb(To255(r), To255(g), To255(b));
        }

        static int To255(float x) => (int)Math.Round(x * 255);
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        internal Bitmap(SKBitmap sk)
        {
            Sk = sk;
        }

        internal SKBitmap Sk { get; }

        public enum Config
        {
            Argb8888
        }

        public enum CompressFormat
        {
            Jpeg,
            Png
        }

        public int Width => Sk.Width;
        public int Height => Sk.Height;

        public int GetPixel(int x, int y) => (int)(uint)Sk.GetPixel(x, y);

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            return Sk.Encode(stream, format == CompressFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, quality);
        }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            var sk = new SKBitmap(width, height);
            sk.Erase(SKColors.Transparent);
            return new Bitmap(sk);
        }

        // The part of source, transformed by m, in a bitmap just big enough to hold it.
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var matrix = m?.M ?? SKMatrix.Identity;
            var bounds = matrix.MapRect(new SKRect(0, 0, width, height));
            var result = CreateBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height), Config.Argb8888);
            using (var canvas = new SKCanvas(result.Sk))
            using (var paint = new SKPaint { IsAntialias = filter })
            {
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(matrix);
                canvas.DrawBitmap(source.Sk, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height), paint);
            }
            return result;
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            var m = new Matrix();
            m.PostScale((float)dstWidth / src.Width, (float)dstHeight / src.Height);
            return CreateBitmap(src, 0, 0, src.Width, src.Height, m, filter);
        }
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public int InSampleSize { get; set; }
        }

        public static Bitmap DecodeStream(Stream stream) => Decode(stream, null);

        public static Bitmap DecodeFile(string pathName)
        {
            using (var stream = File.OpenRead(pathName))
            {
                return Decode(stream, null);
            }
        }

        public static Bitmap DecodeResource(Resources res, int id, Options opts = null)
        {
            using (var stream = res.OpenRawResource(id))
            {
                return Decode(stream, opts);
            }
        }

        // InSampleSize shrinks by the largest power of two not above it; undecodable data gives null.
        static Bitmap Decode(Stream stream, Options opts)
        {
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            // SKBitmap.Decode throws on data no codec takes; Android answers null.
            using var codec = SKCodec.Create(new SKMemoryStream(bytes.ToArray()));
            var sk = codec == null ? null : SKBitmap.Decode(codec);
            if (sk == null)
            {
                return null;
            }
            int sample = 1;
            while (sample * 2 <= (opts?.InSampleSize ?? 1))
            {
                sample *= 2;
            }
            var bitmap = new Bitmap(sk);
            return sample == 1 ? bitmap : Bitmap.CreateScaledBitmap(bitmap, Math.Max(1, sk.Width / sample), Math.Max(1, sk.Height / sample), true);
        }
    }

    public class Canvas : Java.Lang.Object
    {
        readonly SKCanvas sk;

        public Canvas(Bitmap bitmap)
        {
            sk = new SKCanvas(bitmap.Sk);
        }

        public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint)
        {
            sk.Save();
            sk.Concat(matrix.M);
            sk.DrawBitmap(bitmap.Sk, 0, 0, paint?.Sk);
            sk.Restore();
            sk.Flush();
        }

        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
            sk.DrawBitmap(bitmap.Sk, src.Sk, dst.Sk, paint?.Sk);
            sk.Flush();
        }

        public void DrawText(string text, float x, float y, Paint paint)
        {
            sk.DrawText(text, x, y, paint.Font, paint.Sk);
            sk.Flush();
        }
    }

    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix M = SKMatrix.Identity;

        public enum ScaleToFit
        {
            Fill,
            Start,
            Center,
            End
        }

        public bool SetRectToRect(RectF src, RectF dst, ScaleToFit stf)
        {
            float sw = src.Right - src.Left, sh = src.Bottom - src.Top, dw = dst.Right - dst.Left, dh = dst.Bottom - dst.Top;
            if (sw <= 0 || sh <= 0)
            {
                M = SKMatrix.Empty;
                return false;
            }
            float sx = dw / sw, sy = dh / sh, dx = 0, dy = 0;
            if (stf != ScaleToFit.Fill)
            {
                sx = sy = Math.Min(sx, sy);
                float share = stf == ScaleToFit.Start ? 0 : stf == ScaleToFit.Center ? 0.5f : 1;
                dx = (dw - sw * sx) * share;
                dy = (dh - sh * sy) * share;
            }
            M = new SKMatrix(sx, 0, dst.Left - src.Left * sx + dx, 0, sy, dst.Top - src.Top * sy + dy, 0, 0, 1);
            return true;
        }

        public bool PostScale(float sx, float sy)
        {
            M = SKMatrix.Concat(SKMatrix.CreateScale(sx, sy), M);
            return true;
        }

        public bool PostRotate(float degrees)
        {
            M = SKMatrix.Concat(SKMatrix.CreateRotationDegrees(degrees), M);
            return true;
        }
    }

    public class Paint : Java.Lang.Object
    {
        internal readonly SKPaint Sk = new SKPaint();
        internal readonly SKFont Font = new SKFont();

        public enum Style
        {
            Fill,
            Stroke,
            FillAndStroke
        }

        public bool AntiAlias
        {
            get => Sk.IsAntialias;
            set => Sk.IsAntialias = value;
        }

        public bool Dither { get; set; }
        /// <summary>
        /// Dither and FilterBitmap are only stored in this stub and never reach the SkiaSharp
        /// paint, so drawing ignores them, unlike Android, where FilterBitmap smooths scaled
        /// bitmaps.
        /// </summary>
        public bool FilterBitmap { get; set; }

        public Color Color
        {
            get => new Color((int)(uint)Sk.Color);
            set => Sk.Color = new SKColor((uint)value.ToArgb());
        }

        public float TextSize
        {
            get => Font.Size;
            set => Font.Size = value;
        }

        public float FontSpacing => Font.Spacing;

        public Typeface SetTypeface(Typeface typeface)
        {
            Font.Typeface = typeface?.Sk;
            return typeface;
        }

        public void SetStyle(Style style) => Sk.Style = (SKPaintStyle)style;

        public float MeasureText(string text) => Font.MeasureText(text);

        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            Font.MeasureText(text.Substring(start, end - start), out var r);
            bounds.Left = (int)Math.Floor(r.Left);
            bounds.Top = (int)Math.Floor(r.Top);
            bounds.Right = (int)Math.Ceiling(r.Right);
            bounds.Bottom = (int)Math.Ceiling(r.Bottom);
        }
    }

    public class Rect : Java.Lang.Object
    {
        public int Left, Top, Right, Bottom;

        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        internal SKRect Sk => new SKRect(Left, Top, Right, Bottom);

        public void Offset(int dx, int dy)
        {
            Left += dx;
            Right += dx;
            Top += dy;
            Bottom += dy;
        }
    }

    public class RectF : Java.Lang.Object
    {
        public float Left, Top, Right, Bottom;

        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    public class Typeface : Java.Lang.Object
    {
        Typeface(SKTypeface sk)
        {
            Sk = sk;
        }

        internal SKTypeface Sk { get; }

        public static Typeface DefaultBold { get; } = new Typeface(SKTypeface.FromFamilyName(null, SKFontStyle.Bold));
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            SrcIn = 5
        }
    }
}
