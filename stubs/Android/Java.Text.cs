// Stand-in for the Android platform: java.text (DateFormat, SimpleDateFormat, ParseException).
using System;
using System.Globalization;
using System.Text;
using Java.Util;
using TimeZone = Java.Util.TimeZone;

namespace Java.Text
{
    public class ParseException : Java.Lang.Exception
    {
        public ParseException(string message, int errorOffset) : base(message + " at offset " + errorOffset)
        {
        }

        /// <summary>
        /// This is never set and reads 0 here, whereas Java returns the offset given to the
        /// constructor; the message also gets " at offset N" appended, which Java's does not.
        /// </summary>
        public int ErrorOffset { get; }
    }

    public abstract class DateFormat : Java.Lang.Object
    {
        public TimeZone TimeZone { get; } = TimeZone.Default;

        public abstract string Format(Date date);

        public abstract Date Parse(string source);
    }

    // Java patterns (y M d E H h m s S a z Z, 'quoted' text) done with .NET's formatting in English.
    public class SimpleDateFormat : DateFormat
    {
        readonly string pattern;
        readonly string format;

        public SimpleDateFormat(string pattern)
        {
            this.pattern = pattern;
            format = ToNetFormat(pattern);
        }

        public override string Format(Date date)
        {
            var wall = TimeZone.ToWall(date.Time);
            int offset = TimeZone.GetOffset(date.Time) / 60000;
            string sign = offset < 0 ? "-" : "+";
            offset = Math.Abs(offset);
            return wall.ToString(format, CultureInfo.InvariantCulture)
                .Replace("\u0001", $"GMT{sign}{offset / 60:00}:{offset % 60:00}")
                .Replace("\u0002", $"{sign}{offset / 60:00}{offset % 60:00}");
        }

        // Like Java, reads the longest start of the text that fits; the rest is ignored.
        public override Date Parse(string source)
        {
            var single = ToNetFormat(pattern, parsing: true);
            for (int length = source?.Length ?? 0; length > 0; length--)
            {
                if (DateTime.TryParseExact(source.Substring(0, length), single, CultureInfo.InvariantCulture, DateTimeStyles.AllowInnerWhite, out var wall))
                {
                    return new Date(TimeZone.ToMillis(wall));
                }
            }
            throw new ParseException("Unparseable date: \"" + source + "\"", 0);
        }

        static string ToNetFormat(string pattern, bool parsing = false)
        {
            var net = new StringBuilder();
            for (int i = 0; i < pattern.Length;)
            {
                char c = pattern[i];
                int n = 1;
                while (i + n < pattern.Length && pattern[i + n] == c)
                {
                    n++;
                }
                if (c == '\'')
                {
                    int end = pattern.IndexOf('\'', i + 1);
                    if (end == i + 1 || end < 0)
                    {
                        net.Append("\\'");
                        i += end == i + 1 ? 2 : 1;
                        continue;
                    }
                    foreach (char q in pattern.Substring(i + 1, end - i - 1))
                    {
                        net.Append('\\').Append(q);
                    }
                    i = end + 1;
                    continue;
                }
                i += n;
                switch (c)
                {
                    case 'y': net.Append(n == 2 ? "yy" : n < 4 ? "yyyy" : new string('y', n)); break;
                    case 'M':
                    case 'd':
                    case 'H':
                    case 'h':
                    case 'm':
                    case 's': net.Append(parsing && n <= 2 ? c.ToString() : new string(c, Math.Min(n, c == 'M' ? 4 : 2))); break;
                    case 'S': net.Append(new string('f', Math.Min(n, 7))); break;
                    case 'E': net.Append(n >= 4 ? "dddd" : "ddd"); break;
                    case 'a': net.Append("tt"); break;
                    // Java prints z as the zone's name, such as a short abbreviation, where it has
                    // one; this stub always prints GMT with the offset.
                    case 'z': net.Append(parsing ? "zzz" : "\u0001"); break;
                    case 'Z':
                    // Java's X writes Z at a zero offset, and its form changes with the letter
                    // count; here both Z and X always give +hhmm.
                    case 'X': net.Append(parsing ? "zzz" : "\u0002"); break;
                    default:
                        for (int k = 0; k < n; k++)
                        {
                            net.Append(char.IsLetter(c) ? c.ToString() : "\\" + c);
                        }
                        break;
                }
            }
            return net.Length == 1 ? "%" + net : net.ToString();
        }
    }
}
