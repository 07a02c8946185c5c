/*
 * Draws its text as a single line clipped to the parent's measured width, dropping characters from
 * the end until the paint measures within that width and, if enabled, cutting five more and
 * appending "...". The paint takes size and typeface from the view and is filled with the view's
 * shadow color.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace JalnoTec.Droid.Controls
{
    public class LimitingTextView : TextView
    {
        private bool useEllipsis = false;

        public bool GetUseEllipsis()
        {
            return useEllipsis;
        }
        public bool SetUseEllipsis()
        {
            return useEllipsis;
        }
        public void SetUseEllipsis(bool useEllipsis)
        {
            this.useEllipsis = useEllipsis;
        }


        /// <summary>
        /// Reused on every draw; size, typeface, style and color are set again on each OnDraw.
        /// </summary>
        Paint m_paint = new Paint();
        Rect m_bounds = new Rect();
        public LimitingTextView(Context context)
            : base(context)
        {
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (!(Text.GetType() == typeof(string)))
                return;

            string workingText = Text;

            m_paint.TextSize = TextSize;
            m_paint.SetTypeface(Typeface);
            m_paint.GetTextBounds(workingText, 0, workingText.Length, m_bounds);
            m_paint.AntiAlias = true;
            m_bounds.Offset(0, -m_bounds.Top);

            m_paint.SetStyle(Paint.Style.Fill);
            m_paint.Color = ShadowColor;

            float calcBounds = m_paint.MeasureText(workingText);
            // Measures with unspecified specs before the parent's measured width is read as the
            // limit.
            Measure(0, 0);

            int viewableWidth = ((View)Parent).MeasuredWidth;

            if (calcBounds > viewableWidth && workingText.Length > 0)
            {
                // Drops one character per pass and ends at the latest with the empty string, whose
                // measured width is 0.
                while (m_paint.MeasureText(workingText) > viewableWidth)
                {
                    workingText = workingText.Substring(0, (workingText.Length - 1));
                }

                if (GetUseEllipsis())
                {
                    // For example, a fitted "Amoxicillin 5" keeps its first 8 characters as
                    // "Amoxicil", is trimmed and becomes "Amoxicil..."; Math.Max stops a fitted
                    // text shorter than five characters from giving a negative length.
                    workingText = workingText.Substring(0, System.Math.Max(0, workingText.Length - 5));
                    workingText = workingText.Trim();
                    workingText += "...";
                }
            }

            // Drawn at x 0 with the baseline at 0.88 of the font spacing, so the glyphs sit inside
            // the top line of the view.
            canvas.DrawText(workingText, 0, (float)(m_paint.FontSpacing * 0.88), m_paint);
        }
    }
}
