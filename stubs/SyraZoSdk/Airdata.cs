// Stand-in for the vendor watch SDK (Com.Dordario.Syrazo.Airdata.*): air data (the city and DST table, the
// leap-second table, downloadable watch software, maps and firmware), CEP and course files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.Content;
using Com.Dordario.Syrazo.Airdata.Dstinfo;
using Com.Dordario.Syrazo.Application;
using Com.Dordario.Syrazo.Ble.Client;
using Com.Dordario.Syrazo.Util;

namespace Com.Dordario.Syrazo.Airdata
{
    public class AirData
    {
        public enum Type { DstInfo, LeapSecond, WatchSoft, Map, SonyFirm, DordarioFirm, BleFirm, BatteryAlarm, SolarStateAlarm, FloatingCoinAlarm, MountingMarginAlarm, AlarmExtend }

        public DstInfo DstInfo { get; } = new DstInfo();

        internal static string VersionOf(Type type) =>
            type == Type.DstInfo ? DstInfo.Version.DisplayVersion : type == Type.LeapSecond ? Dstinfo.LeapSecondVersion.Preset.DisplayVersion : null;

        // Versions read as numbers, part by part (2026.10 is newer than 2026.9).
        internal static bool IsNewer(string version, string than) => System.Version.Parse(version) > System.Version.Parse(than);
    }

    public interface IAirDataVersion
    {
        string FileName { get; }
        string DisplayVersion { get; }
    }

    // A version of one kind of air data: bundled with the SDK (preset) or downloaded into the app's files.
    public class AirDataVersion : IAirDataVersion
    {
        public string FileName { get; internal set; }
        public string DisplayVersion { get; internal set; }
        public bool IsUsePreset { get; internal set; }
    }

    public class AirDataSetting
    {
        public bool IsEnable { get; internal set; }
    }

    // Downloaded air data lives in files/airdata/<kind>/<device type>[/<data protect>]/.
    internal static class AirDataFiles
    {
        internal static string Dir(Context context, string kind, object deviceType, int dataProtect = -1) =>
            Path.Combine(context.FilesDir.AbsolutePath, "airdata", kind, deviceType?.ToString() ?? "", dataProtect < 0 ? "" : dataProtect.ToString());

        internal static T Version<T>(Context context, string kind, object deviceType, int dataProtect = -1) where T : AirDataVersion, new()
        {
            var dir = Dir(context, kind, deviceType, dataProtect);
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f).LastOrDefault() : null;
            return file == null ? null : new T { FileName = Path.GetFileName(file), DisplayVersion = Path.GetFileNameWithoutExtension(file) };
        }

        internal static T Setting<T>(Context context, string kind, object deviceType, int dataProtect = -1) where T : AirDataSetting, new() =>
            new T { IsEnable = Version<AirDataVersion>(context, kind, deviceType, dataProtect) != null };
    }

    public static class AirDataConfig
    {
        public static class WatchSoftFiles
        {
            public static class WatchSoft
            {
                public static IEnumerable<int> GetHasDataProtectVersions(Context context, SyraZoUtil.DeviceType deviceType)
                {
                    var dir = AirDataFiles.Dir(context, "WatchSoft", deviceType);
                    return Directory.Exists(dir) ? Directory.GetDirectories(dir).Select(d => int.TryParse(Path.GetFileName(d), out var n) ? n : -1).Where(n => n >= 0).ToList() : new List<int>();
                }
            }
        }
    }

    // Downloads air data from the air-data server: a folder on this machine that the host names
    // (--airdata-server). Without one, or without the server's dst_version.txt, every download fails as
    // without network. A DST table version there newer than the phone's is downloaded.
    public static class FileUploader
    {
        public enum Result { SuccessUpdate, SuccessNoUpdate, ErrorNetwork }

        public static string ServerFolder { get; set; }

        public interface IOnFileUploadedListener
        {
            void OnFileUploaded(Result result, bool updateDstRule);
        }

        public static void UploadForceAsync(Context context, ICollection<AirData.Type> types, IOnFileUploadedListener listener)
        {
            SyraZoPrefs.SetAirDataServerNextAccessTime(context, Gts.TimeCorrectInfo.Instance.CurrentTimeMillis() + 24 * 3600 * 1000L);
            GattClientService.Later(100, () =>
            {
                var file = ServerFolder == null ? null : Path.Combine(ServerFolder, DstInfo.Preset.FileName);
                if (file == null || !File.Exists(file)) { listener.OnFileUploaded(Result.ErrorNetwork, false); return; }
                var update = types.Contains(AirData.Type.DstInfo) && AirData.IsNewer(File.ReadAllText(file).Trim(), DstInfo.Version.DisplayVersion);
                if (update)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(DstInfo.DownloadedFile));
                    File.Copy(file, DstInfo.DownloadedFile, true);
                }
                listener.OnFileUploaded(update ? Result.SuccessUpdate : Result.SuccessNoUpdate, update);
            });
        }

        public static void DeleteDownloadData(Context context, AirData.Type type, SyraZoUtil.DeviceType deviceType)
        {
            var dir = AirDataFiles.Dir(context, type.ToString(), deviceType);
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }
    }
}

namespace Com.Dordario.Syrazo.Airdata.Dstinfo
{
    // The city and DST table. Offsets are minutes from UTC; DST rules: 1 EU, 2 US, 3 AU (one hour each).
    // Its version is the preset's until one is downloaded into files/airdata/DstInfo/.
    public class DstInfo
    {
        internal static readonly AirDataVersion Preset = new AirDataVersion { FileName = "dst_version.txt", DisplayVersion = "2026.1", IsUsePreset = true };
        internal static string DownloadedFile => Path.Combine(Android.Content.Context.DataFolder, "files", "airdata", "DstInfo", Preset.FileName);

        internal static AirDataVersion Version => File.Exists(DownloadedFile)
            ? new AirDataVersion { FileName = Preset.FileName, DisplayVersion = File.ReadAllText(DownloadedFile).Trim() } : Preset;

        static readonly CityInfo[] WorldCities =
        {
            new CityInfo(0, "UTC", "", "UTC", 0, 0, 0, 0, "Etc/UTC", 0),
            new CityInfo(122, "London", "United Kingdom", "LONDON", 51.5074, -0.1278, 0, 1, "Europe/London", 1),
            new CityInfo(160, "Paris", "France", "PARIS", 48.8566, 2.3522, 60, 1, "Europe/Paris", 2),
            new CityInfo(170, "Dubai", "United Arab Emirates", "DUBAI", 25.2048, 55.2708, 240, 0, "Asia/Dubai", 3),
            new CityInfo(175, "Delhi", "India", "DELHI", 28.6139, 77.2090, 330, 0, "Asia/Kolkata", 4),
            new CityInfo(190, "Los_Angeles", "United States", "LOS ANGELES", 34.0522, -118.2437, -480, 2, "America/Los_Angeles", 5),
            new CityInfo(202, "New_York", "United States", "NEW YORK", 40.7128, -74.0060, -300, 2, "America/New_York", 6),
            new CityInfo(220, "Hong_Kong", "Hong Kong", "HONG KONG", 22.3193, 114.1694, 480, 0, "Asia/Hong_Kong", 7),
            new CityInfo(241, "Sydney", "Australia", "SYDNEY", -33.8688, 151.2093, 600, 3, "Australia/Sydney", 8),
            new CityInfo(281, "Tokyo", "Japan", "TOKYO", 35.6762, 139.6503, 540, 0, "Asia/Tokyo", 9),
        };

        // Home-time twins of the world cities, numbered in the home-time block (20000 + world number).
        internal readonly List<CityInfo> HomeCities = WorldCities.Skip(1).Select(c => c.Renumbered(20000 + c.CityNo)).ToList();

        public IEnumerable<CityInfo> CityInfoList => WorldCities.Concat(HomeCities);
        public DstRules DstRules { get; } = new DstRules();
        public IAirDataVersion DstVersion => Version;
        public CityInfo UtcCityInfo => WorldCities[0];

        internal CityInfo Find(int cityNo) => CityInfoList.FirstOrDefault(c => c.CityNo == cityNo);

        internal CityInfo Nearest(double latitude, double longitude) =>
            HomeCities.OrderBy(c => Math.Pow(c.Latitude - latitude, 2) + Math.Pow((c.Longitude - longitude + 540) % 360 - 180, 2)).First();
    }

    public class CityInfo
    {
        public enum CityType { WtApp, WtAppVirtual, Preset, Ht, Unknown }

        readonly int timeZone, dstRule;

        internal CityInfo(int no, string city, string country, string display, double lat, double lon, int timeZone, int dstRule, string timeZoneId, int group)
        {
            CityNo = no; City = city; Country = country; DisplayCity = display; Latitude = lat; Longitude = lon;
            this.timeZone = timeZone; this.dstRule = dstRule; TimeZoneId = timeZoneId; Group = group;
            IconFileName = country.Length == 0 ? null : "flag_" + country.ToLowerInvariant().Replace(' ', '_') + ".png";
        }

        internal CityInfo Renumbered(int no) => new CityInfo(no, City, Country, DisplayCity, Latitude, Longitude, timeZone, dstRule, TimeZoneId, Group);

        public int CityNo { get; }
        public string City { get; }
        public string Country { get; }
        public string DisplayCity { get; }
        public double Latitude { get; }
        public double Longitude { get; }
        public int Group { get; }
        public string IconFileName { get; }
        public string TimeZoneId { get; }

        // The watch's name for the city: UTF-8, zero-padded to 18 bytes.
        public byte[] GetCityNameBinary()
        {
            var b = new byte[18];
            var name = Encoding.UTF8.GetBytes(DisplayCity);
            Array.Copy(name, b, Math.Min(name.Length, 17));
            return b;
        }

        public int GetTimeZone(object unused) => timeZone;
        public int GetDstDiff(object unused) => dstRule == 0 ? 0 : 60;
        public int GetDstRule(object unused) => dstRule;
        public bool IsSummerTime(long millis, object unused) => DstRules.InDst(this, millis);

        public bool InvokeIsSummerTimeOnAndroidTimeZone(long millis)
        {
            try { return TimeZoneInfo.FindSystemTimeZoneById(TimeZoneId).IsDaylightSavingTime(DateTimeOffset.FromUnixTimeMilliseconds(millis)); }
            catch (Exception) { return false; }
        }

        public CityType GetCityType()
        {
            var block = CityNo / 10000;
            return block == 0 ? (CityNo < 9000 ? CityType.WtApp : CityType.WtAppVirtual) : block == 1 ? CityType.Preset : block <= 3 ? CityType.Ht : CityType.Unknown;
        }

        internal int OffsetAt(long millis) => timeZone + (IsSummerTime(millis, null) ? GetDstDiff(null) : 0);

        // A city that is not in the table (0xFFFD): the watch's name for it, at the given place, in the
        // zone of the nearest table city.
        public static CityInfo CreateCityInfoFromTzLib(byte[] nameBinary, double latitude, double longitude, DstIdData dstIdData)
        {
            var near = Application.SyraZo.Instance.AirData.DstInfo.Nearest(latitude, longitude);
            var name = nameBinary == null ? near.DisplayCity : Encoding.UTF8.GetString(nameBinary).TrimEnd('\0');
            return new CityInfo(0xFFFD, name, near.Country, name, latitude, longitude, near.timeZone, near.dstRule, near.TimeZoneId, near.Group);
        }

        public override string ToString() => CityNo + " " + City;
    }

    public class DstRules
    {
        const long Hour = 3600 * 1000L;

        // The DST period of the current year ({begin, end} in UTC millis; for the southern rule the one
        // running now or the next one), or null for a city without DST.
        public long[] GetDstRule(CityInfo city, object unused)
        {
            var rule = city.GetDstRule(null);
            if (rule == 0) return null;
            var now = Gts.TimeCorrectInfo.Instance.CurrentTimeMillis();
            var year = DateTimeOffset.FromUnixTimeMilliseconds(now).UtcDateTime.Year;
            var p = Period(rule, city.GetTimeZone(null), year - (rule == 3 ? 1 : 0));
            return rule == 3 && now >= p[1] ? Period(rule, city.GetTimeZone(null), year) : p;
        }

        public bool IsSummerTime(CityInfo city, object unused, long millis) => InDst(city, millis);

        internal static bool InDst(CityInfo city, long millis)
        {
            var rule = city.GetDstRule(null);
            if (rule == 0) return false;
            var year = DateTimeOffset.FromUnixTimeMilliseconds(millis).UtcDateTime.Year;
            return new[] { year - 1, year }.Any(y => { var p = Period(rule, city.GetTimeZone(null), y); return p[0] <= millis && millis < p[1]; });
        }

        // EU: last Sunday of March 01:00 UTC to last Sunday of October 01:00 UTC. US: second Sunday of
        // March 02:00 standard time to first Sunday of November 02:00 daylight time. AU: first Sunday of
        // October 02:00 standard time to first Sunday of April (next year) 03:00 daylight time.
        static long[] Period(int rule, int offsetMinutes, int year)
        {
            long Utc(DateTime day, int hour, int offset) => new DateTimeOffset(day.AddHours(hour), TimeSpan.Zero).ToUnixTimeMilliseconds() - offset * 60000L;
            switch (rule)
            {
                case 1: return new[] { Utc(LastSunday(year, 3), 1, 0), Utc(LastSunday(year, 10), 1, 0) };
                case 2: return new[] { Utc(NthSunday(year, 3, 2), 2, offsetMinutes), Utc(NthSunday(year, 11, 1), 2, offsetMinutes + 60) };
                default: return new[] { Utc(NthSunday(year, 10, 1), 2, offsetMinutes), Utc(NthSunday(year + 1, 4, 1), 3, offsetMinutes + 60) };
            }
        }

        static DateTime NthSunday(int year, int month, int n)
        {
            var d = new DateTime(year, month, 1);
            return d.AddDays(((7 - (int)d.DayOfWeek) % 7) + 7 * (n - 1));
        }

        static DateTime LastSunday(int year, int month)
        {
            var d = new DateTime(year, month, 1).AddMonths(1).AddDays(-1);
            return d.AddDays(-(int)d.DayOfWeek);
        }
    }

    // The table that gives each place its DST rule; bundled with the SDK.
    public class DstIdData
    {
        public static DstIdData Load(Context context, SyraZoUtil.DeviceType deviceType) => new DstIdData();
    }

    // Changes between versions of the city table; this table has had none.
    public class DstHistory
    {
        readonly List<string[]> rows = new List<string[]>();
        public static DstHistory LoadDstHistory(Context context) => new DstHistory();
        public int Size => rows.Count;
        public string[] GetData(int index) => rows[index];
    }

    public class DstIdVersion : AirDataVersion
    {
        public static DstIdVersion Load(Context context, SyraZoUtil.DeviceType deviceType) =>
            AirDataFiles.Version<DstIdVersion>(context, "DstInfo", deviceType) ?? new DstIdVersion { FileName = DstInfo.Preset.FileName, DisplayVersion = DstInfo.Preset.DisplayVersion, IsUsePreset = true };
    }

    public class DstIdSetting : AirDataSetting
    {
        public static DstIdSetting Load(Context context, bool isUsePreset, SyraZoUtil.DeviceType deviceType) =>
            isUsePreset ? new DstIdSetting { IsEnable = true } : AirDataFiles.Setting<DstIdSetting>(context, "DstInfo", deviceType);
    }

    // The leap-second table bundled with the SDK (the last leap second: end of 2016).
    public class LeapSecondVersion : AirDataVersion
    {
        internal static readonly LeapSecondVersion Preset = new LeapSecondVersion { FileName = "leap_second", DisplayVersion = "2017.1", IsUsePreset = true };
        public static LeapSecondVersion Load(Context context) => AirDataFiles.Version<LeapSecondVersion>(context, "LeapSecond", null) ?? Preset;
    }
}

namespace Com.Dordario.Syrazo.Airdata.Watchsoft
{
    public class WatchSoftVersion : AirDataVersion
    {
        public static WatchSoftVersion Load(Context c, SyraZoUtil.DeviceType d, int dataProtect) => AirDataFiles.Version<WatchSoftVersion>(c, "WatchSoft", d, dataProtect);
    }

    public class WatchSoftSetting : AirDataSetting
    {
        public static WatchSoftSetting Load(Context c, bool isUsePreset, SyraZoUtil.DeviceType d, int dataProtect) => AirDataFiles.Setting<WatchSoftSetting>(c, "WatchSoft", d, dataProtect);
    }
}

namespace Com.Dordario.Syrazo.Airdata.Gpsmap
{
    public class MapVersion : AirDataVersion
    {
        public static MapVersion Load(Context c, SyraZoUtil.DeviceType d) => AirDataFiles.Version<MapVersion>(c, "Map", d);
    }

    public class MapSetting : AirDataSetting
    {
        public static MapSetting Load(Context c, bool isUsePreset, SyraZoUtil.DeviceType d) => AirDataFiles.Setting<MapSetting>(c, "Map", d);
    }
}

namespace Com.Dordario.Syrazo.Airdata.Gpsfirmware
{
    public class SonyFirmVersion : AirDataVersion
    {
        public static SonyFirmVersion Load(Context c, SyraZoUtil.DeviceType d) => AirDataFiles.Version<SonyFirmVersion>(c, "SonyFirm", d);
    }

    public class SonyFirmSetting : AirDataSetting
    {
        public static SonyFirmSetting Load(Context c, bool isUsePreset, SyraZoUtil.DeviceType d) => AirDataFiles.Setting<SonyFirmSetting>(c, "SonyFirm", d);
    }

    public class DordarioFirmVersion : AirDataVersion
    {
        public static DordarioFirmVersion Load(Context c, SyraZoUtil.DeviceType d) => AirDataFiles.Version<DordarioFirmVersion>(c, "DordarioFirm", d);
    }

    public class DordarioFirmSetting : AirDataSetting
    {
        public static DordarioFirmSetting Load(Context c, bool isUsePreset, SyraZoUtil.DeviceType d) => AirDataFiles.Setting<DordarioFirmSetting>(c, "DordarioFirm", d);
    }
}

namespace Com.Dordario.Syrazo.Airdata.Blefirmware
{
    public class BleFirmVersion : AirDataVersion
    {
        public static BleFirmVersion Load(Context c, SyraZoUtil.DeviceType d) => AirDataFiles.Version<BleFirmVersion>(c, "BleFirm", d);
    }

    public class BleFirmSetting : AirDataSetting
    {
        public static BleFirmSetting Load(Context c, bool isUsePreset, SyraZoUtil.DeviceType d) => AirDataFiles.Setting<BleFirmSetting>(c, "BleFirm", d);
    }
}

namespace Com.Dordario.Syrazo.Airdata.Cep
{
    // CEP files downloaded into files/cep; there is no network here, so no download succeeds.
    public static class CEPData
    {
        internal static IEnumerable<string> Files(Context context)
        {
            var dir = Path.Combine(context.FilesDir.AbsolutePath, "cep");
            return Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f).ToList() : new List<string>();
        }

        public static IEnumerable<string> GetCEPFileNames(Context context) => Files(context).Select(Path.GetFileName).ToList();
        public static void DeleteAllData(Context context) { foreach (var f in Files(context)) File.Delete(f); }
    }

    public static class CEPFileUploader
    {
        public interface IOnFileUploadedListener
        {
            void OnFileUploaded(bool success);
        }

        public static void UploadForceAsync(Context context, IOnFileUploadedListener listener) =>
            GattClientService.Later(100, () => listener.OnFileUploaded(false));
    }
}

namespace Com.Dordario.Syrazo.Airdata.Course
{
    // Course and POI files in files/course/<group>/.
    public static class CourseData
    {
        public static Java.IO.File Dir => new Java.IO.File(Directory.CreateDirectory(Path.Combine(Application.SyraZo.Instance.Context.FilesDir.AbsolutePath, "course")).FullName);

        public static IEnumerable<Java.IO.File> GetCourseAndPOIFiles(string group)
        {
            var dir = Path.Combine(Dir.AbsolutePath, group ?? "");
            return Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f).Select(f => new Java.IO.File(f)).ToList() : new List<Java.IO.File>();
        }

        public static void DeleteData(Java.IO.File file) { if (File.Exists(file.AbsolutePath)) File.Delete(file.AbsolutePath); }
        public static void DeleteAllData(string group) { foreach (var f in GetCourseAndPOIFiles(group)) DeleteData(f); }
        public static IEnumerable<string> GroupList => Directory.GetDirectories(Dir.AbsolutePath).Select(Path.GetFileName).OrderBy(g => g).ToList();
    }
}
