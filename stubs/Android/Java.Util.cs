// Stand-in for the Android platform: java.util (Calendar, Date, TimeZone over System.DateTime and
// TimeZoneInfo with Java's numbering; UUID; Timer and TimerTask).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Java.Util
{
    public enum CalendarField
    {
        Year = 1,
        Month = 2,
        WeekOfYear = 3,
        DayOfMonth = 5,
        DayOfYear = 6,
        DayOfWeek = 7,
        HourOfDay = 11,
        Minute = 12,
        Second = 13
    }

    // A Gregorian calendar in a time zone, lenient like Java's: Set only records the field and the
    // date is worked out on the next read. Month counts from 0, DayOfWeek from 1 (Sunday), and a
    // week starts on Sunday.
    public class Calendar : Java.Lang.Object
    {
        readonly TimeZone zone;
        DateTime wall;
        readonly List<(CalendarField Field, int Value)> pending = new List<(CalendarField, int)>();

        Calendar(TimeZone zone, long millis)
        {
            this.zone = zone;
            wall = zone.ToWall(millis);
        }

        public static Calendar Instance => new Calendar(TimeZone.Default, JavaClock.Now);

        public long TimeInMillis
        {
            get
            {
                Complete();
                return zone.ToMillis(wall);
            }
            set
            {
                pending.Clear();
                wall = zone.ToWall(value);
            }
        }

        public Date Time
        {
            get => new Date(TimeInMillis);
            set => TimeInMillis = value.Time;
        }

        public TimeZone TimeZone => zone;

        public int Get(CalendarField field)
        {
            Complete();
            switch (field)
            {
                case CalendarField.Year: return wall.Year;
                case CalendarField.Month: return wall.Month - 1;
                case CalendarField.DayOfMonth: return wall.Day;
                case CalendarField.DayOfYear: return wall.DayOfYear;
                case CalendarField.DayOfWeek: return (int)wall.DayOfWeek + 1;
                case CalendarField.HourOfDay: return wall.Hour;
                case CalendarField.Minute: return wall.Minute;
                case CalendarField.Second: return wall.Second;
                // WeekOfYear and any other field outside the cases above throw here, unlike Java's
                // Calendar.get, which answers for every calendar field.
                default: throw new Java.Lang.IllegalArgumentException("field " + field);
            }
        }

        public void Set(CalendarField field, int value) => pending.Add((field, value));

        // Days, weeks, months and years keep the wall-clock time; hours and less move the instant.
        public void Add(CalendarField field, int amount)
        {
            Complete();
            switch (field)
            {
                case CalendarField.Year: wall = wall.AddYears(amount); break;
                case CalendarField.Month: wall = wall.AddMonths(amount); break;
                case CalendarField.WeekOfYear: wall = wall.AddDays(7.0 * amount); break;
                case CalendarField.DayOfMonth:
                case CalendarField.DayOfYear:
                case CalendarField.DayOfWeek: wall = wall.AddDays(amount); break;
                case CalendarField.HourOfDay: TimeInMillis += 3600000L * amount; break;
                case CalendarField.Minute: TimeInMillis += 60000L * amount; break;
                case CalendarField.Second: TimeInMillis += 1000L * amount; break;
                default: throw new Java.Lang.IllegalArgumentException("field " + field);
            }
        }

        // As in Java, worked out on a copy: the fields set stay as they are (a month set on the 31st
        // reads the length of the month it overflows into, yet a day set next stays in that month).
        public int GetActualMaximum(CalendarField field)
        {
            var copy = new Calendar(zone, 0) { wall = wall };
            copy.pending.AddRange(pending);
            copy.Complete();
            // Only DayOfMonth is answered; Java's getActualMaximum gives a maximum for every
            // field.
            return field == CalendarField.DayOfMonth ? DateTime.DaysInMonth(copy.wall.Year, copy.wall.Month) : throw new Java.Lang.IllegalArgumentException("field " + field);
        }

        public bool Before(Java.Lang.Object when) => when is Calendar other && TimeInMillis < other.TimeInMillis;

        public bool After(Java.Lang.Object when) => when is Calendar other && TimeInMillis > other.TimeInMillis;

        public Java.Lang.Object Clone()
        {
            Complete();
            var copy = new Calendar(zone, 0);
            copy.wall = wall;
            return copy;
        }

        // Works out the pending field values in the order they were set, leniently (overflow carries).
        void Complete()
        {
            if (pending.Count == 0)
            {
                return;
            }
            int year = wall.Year, month = wall.Month - 1, day = wall.Day, hour = wall.Hour;
            int minute = wall.Minute, second = wall.Second, millis = wall.Millisecond;
            int? dayOfWeek = null, dayOfYear = null;
            foreach (var (field, value) in pending)
            {
                switch (field)
                {
                    case CalendarField.Year: year = value; break;
                    case CalendarField.Month: month = value; break;
                    case CalendarField.DayOfMonth: day = value; dayOfWeek = null; dayOfYear = null; break;
                    case CalendarField.DayOfYear: dayOfYear = value; dayOfWeek = null; break;
                    case CalendarField.DayOfWeek: dayOfWeek = value; break;
                    case CalendarField.HourOfDay: hour = value; break;
                    case CalendarField.Minute: minute = value; break;
                    case CalendarField.Second: second = value; break;
                    // Setting WeekOfYear throws once the date is worked out, unlike Java, which
                    // accepts a set of any field.
                    default: throw new Java.Lang.IllegalArgumentException("set of field " + field);
                }
            }
            pending.Clear();
            // Years outside 1 to 9999 throw ArgumentOutOfRangeException from DateTime, where
            // Java's lenient calendar accepts them.
            var date = new DateTime(year, 1, 1);
            date = dayOfYear.HasValue ? date.AddDays(dayOfYear.Value - 1) : date.AddMonths(month).AddDays(day - 1);
            if (dayOfWeek.HasValue)
            {
                date = date.AddDays(dayOfWeek.Value - ((int)date.DayOfWeek + 1));
            }
            wall = date.AddHours(hour).AddMinutes(minute).AddSeconds(second).AddMilliseconds(millis);
        }
    }

    // An instant in milliseconds since 1970 UTC.
    public class Date : Java.Lang.Object
    {
        public Date(long millis)
        {
            Time = millis;
        }

        public long Time { get; set; }

        public int CompareTo(Date other) => Time.CompareTo(other.Time);

        // Java's form, e.g. "Tue Jan 02 07:00:00 GMT+10:00 2024".
        public override string ToString() => new Java.Text.SimpleDateFormat("EEE MMM dd HH:mm:ss zzz yyyy").Format(this);
    }

    internal static class JavaClock
    {
        public static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public class TimeZone : Java.Lang.Object
    {
        readonly TimeZoneInfo info;

        TimeZone(TimeZoneInfo info, string id)
        {
            this.info = info;
            ID = id;
        }

        public static TimeZone Default
        {
            get
            {
                var local = TimeZoneInfo.Local;
                string id = local.HasIanaId ? local.Id : TimeZoneInfo.TryConvertWindowsIdToIanaId(local.Id, out var iana) ? iana : local.Id;
                return new TimeZone(local, id == "Local" ? "GMT" : id);
            }
        }

        public string ID { get; }

        public int GetOffset(long millis) => (int)info.GetUtcOffset(DateTimeOffset.FromUnixTimeMilliseconds(millis)).TotalMilliseconds;

        internal DateTime ToWall(long millis) => DateTime.SpecifyKind(TimeZoneInfo.ConvertTimeFromUtc(DateTime.UnixEpoch.AddMilliseconds(millis), info), DateTimeKind.Unspecified);

        // A wall time skipped by a clock change counts with the offset before the change, as in Java.
        internal long ToMillis(DateTime wall)
        {
            var offset = info.IsInvalidTime(wall) ? info.GetUtcOffset(wall.AddHours(-3)) : info.GetUtcOffset(wall);
            return (long)(wall - offset - DateTime.UnixEpoch).TotalMilliseconds;
        }
    }

    public sealed class UUID : Java.Lang.Object
    {
        readonly string text;

        UUID(byte[] bytes)
        {
            var hex = Convert.ToHexString(bytes).ToLowerInvariant();
            text = $"{hex.Substring(0, 8)}-{hex.Substring(8, 4)}-{hex.Substring(12, 4)}-{hex.Substring(16, 4)}-{hex.Substring(20)}";
        }

        public static UUID FromString(string name)
        {
            // Only the canonical 8-4-4-4-12 form is accepted, unlike Java's UUID.fromString, which
            // also takes shorter hex groups between the dashes.
            if (name == null || !Guid.TryParseExact(name, "D", out _))
            {
                throw new Java.Lang.IllegalArgumentException("Invalid UUID string: " + name);
            }
            return new UUID(Convert.FromHexString(name.Replace("-", "")));
        }

        // Version 3 (MD5 of the name), as Java makes it.
        public static UUID NameUUIDFromBytes(byte[] name)
        {
            var md5 = MD5.HashData(name);
            md5[6] = (byte)((md5[6] & 0x0f) | 0x30);
            md5[8] = (byte)((md5[8] & 0x3f) | 0x80);
            return new UUID(md5);
        }

        public static UUID RandomUUID()
        {
            var bytes = RandomNumberGenerator.GetBytes(16);
            bytes[6] = (byte)((bytes[6] & 0x0f) | 0x40);
            bytes[8] = (byte)((bytes[8] & 0x3f) | 0x80);
            return new UUID(bytes);
        }

        public override string ToString() => text;
    }

    public abstract class TimerTask : Java.Lang.Object, Java.Lang.IRunnable
    {
        public abstract void Run();
    }

    // Runs its tasks one at a time on a background thread, as Java's Timer does.
    public class Timer : Java.Lang.Object
    {
        readonly object gate = new object();

        public void Schedule(TimerTask task, long delay)
        {
            // Java throws IllegalArgumentException for a negative delay. Here
            // TimeSpan.FromMilliseconds(-1) makes Task.Delay wait forever, and other negative
            // delays throw ArgumentOutOfRangeException from Task.Delay. An exception from Run ends
            // only its own continuation, whereas in Java it stops the timer thread and later
            // schedules fail.
            System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(delay)).ContinueWith(_ =>
            {
                lock (gate)
                {
                    task.Run();
                }
            });
        }
    }
}
