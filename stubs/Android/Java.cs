// Stand-in for Android: the Java.Lang, Java.Util, Java.IO and Java.Interop members the app uses.
using System;
using System.Globalization;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object() { }
        protected Object(IntPtr javaReference, JniHandleOwnership transfer) { }
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public File(File parent, string name) : this(System.IO.Path.Combine(parent.AbsolutePath, name)) { }
        public string AbsolutePath { get; }
        public string Path => AbsolutePath;
        public string Name => System.IO.Path.GetFileName(AbsolutePath);
        public override string ToString() => AbsolutePath;
    }

    public class FileNotFoundException : Exception
    {
        public FileNotFoundException(string message) : base(message) { }
    }
}

namespace Java.Util
{
    public enum CalendarField { Year = 1, Month = 2, DayOfMonth = 5, HourOfDay = 11, Minute = 12, Second = 13, Millisecond = 14 }

    public class TimeZone : Java.Lang.Object
    {
        internal readonly TimeZoneInfo Info;
        TimeZone(TimeZoneInfo info, string id) { Info = info; ID = id; }
        public string ID { get; }
        public static TimeZone Default => new TimeZone(TimeZoneInfo.Local, TimeZoneInfo.Local.Id);

        // The phone's zone, changed as its settings do (an IANA id; an unknown one throws): the process's
        // local zone follows, and DefaultChanged is the system's time-zone-changed broadcast.
        public static event Action DefaultChanged;
        public static void SetDefault(string id)
        {
            TimeZoneInfo.FindSystemTimeZoneById(id);
            Environment.SetEnvironmentVariable("TZ", id);
            TimeZoneInfo.ClearCachedData();
            DefaultChanged?.Invoke();
        }
        public int RawOffset => (int)Info.BaseUtcOffset.TotalMilliseconds;
        public int GetOffset(long millis) => (int)Info.GetUtcOffset(DateTimeOffset.FromUnixTimeMilliseconds(millis)).TotalMilliseconds;

        // Java accepts custom ids "GMT+9", "GMT+09:00"; an unknown id gives GMT.
        public static TimeZone GetTimeZone(string id)
        {
            // A custom id that does not parse ("GMTx", or "GMT+0900" read as 900 hours) throws
            // here, where Java gives GMT; the id is also kept as written, where Java normalizes it
            // to "GMT+09:00".
            if (id.StartsWith("GMT") && id.Length > 3)
            {
                var p = id.Substring(4).Split(':');
                var off = new TimeSpan(int.Parse(p[0]), p.Length > 1 ? int.Parse(p[1]) : 0, 0);
                if (id[3] == '-') off = -off;
                return new TimeZone(TimeZoneInfo.CreateCustomTimeZone(id, off, id, id), id);
            }
            try { return new TimeZone(TimeZoneInfo.FindSystemTimeZoneById(id), id); }
            catch (Exception) { return new TimeZone(TimeZoneInfo.Utc, "GMT"); }
        }
    }

    // Java's lenient calendar: months count from 0, fields out of range roll over.
    public class Calendar : Java.Lang.Object
    {
        public Calendar(TimeZone zone) { TimeZone = zone; TimeInMillis = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
        public static Calendar Instance => new Calendar(TimeZone.Default);
        public static Calendar GetInstance(TimeZone zone) => new Calendar(zone);
        public TimeZone TimeZone { get; set; }
        public long TimeInMillis { get; set; }

        DateTime Wall => TimeZoneInfo.ConvertTimeFromUtc(DateTime.UnixEpoch.AddMilliseconds(TimeInMillis), TimeZone.Info);
        void SetWall(DateTime wall) => TimeInMillis = (long)(wall - TimeZone.Info.GetUtcOffset(wall) - DateTime.UnixEpoch).TotalMilliseconds;

        public int Get(CalendarField field)
        {
            var w = Wall;
            switch (field)
            {
                case CalendarField.Year: return w.Year;
                case CalendarField.Month: return w.Month - 1;
                case CalendarField.DayOfMonth: return w.Day;
                case CalendarField.HourOfDay: return w.Hour;
                case CalendarField.Minute: return w.Minute;
                case CalendarField.Second: return w.Second;
                default: return w.Millisecond;
            }
        }

        public void Set(int year, int month, int date, int hourOfDay, int minute, int second) =>
            SetWall(new DateTime(1, 1, 1).AddYears(year - 1).AddMonths(month).AddDays(date - 1).AddHours(hourOfDay).AddMinutes(minute).AddSeconds(second).AddMilliseconds(Get(CalendarField.Millisecond)));

        public void Set(CalendarField field, int value)
        {
            int[] f = { Get(CalendarField.Year), Get(CalendarField.Month), Get(CalendarField.DayOfMonth), Get(CalendarField.HourOfDay), Get(CalendarField.Minute), Get(CalendarField.Second), Get(CalendarField.Millisecond) };
            f[Array.IndexOf(new[] { CalendarField.Year, CalendarField.Month, CalendarField.DayOfMonth, CalendarField.HourOfDay, CalendarField.Minute, CalendarField.Second, CalendarField.Millisecond }, field)] = value;
            SetWall(new DateTime(1, 1, 1).AddYears(f[0] - 1).AddMonths(f[1]).AddDays(f[2] - 1).AddHours(f[3]).AddMinutes(f[4]).AddSeconds(f[5]).AddMilliseconds(f[6]));
        }

        public void Add(CalendarField field, int amount)
        {
            var w = Wall;
            switch (field)
            {
                case CalendarField.Year: SetWall(w.AddYears(amount)); break;
                case CalendarField.Month: SetWall(w.AddMonths(amount)); break;
                case CalendarField.DayOfMonth: SetWall(w.AddDays(amount)); break;
                case CalendarField.HourOfDay: TimeInMillis += amount * 3600000L; break;
                case CalendarField.Minute: TimeInMillis += amount * 60000L; break;
                case CalendarField.Second: TimeInMillis += amount * 1000L; break;
                default: TimeInMillis += amount; break;
            }
        }
    }

    // The device locale, taken from the current UI culture unless the host sets it.
    public class Locale : Java.Lang.Object
    {
        static Locale deflt;
        public Locale(string language, string country, string script = "") { Language = language; Country = country; Script = script; }
        public string Language { get; }
        public string Country { get; }
        public string Script { get; }

        public static Locale Default
        {
            get => deflt ?? FromCulture(CultureInfo.CurrentUICulture.Name == "" ? "en-US" : CultureInfo.CurrentUICulture.Name);
            set => deflt = value;
        }

        static Locale FromCulture(string name)
        {
            string lang = "", country = "", script = "";
            foreach (var part in name.Split('-'))
            {
                if (lang == "") lang = part;
                else if (part.Length == 4) script = part;
                else if (country == "") country = part.ToUpperInvariant();
            }
            return new Locale(lang, country, script);
        }

        public override string ToString() =>
            Language + (Country != "" || Script != "" ? "_" + Country : "") + (Script != "" ? "_#" + Script : "");
    }
}
