/*
 * Provides time helpers based on the world-clock city at index 0, a hex formatter for debug logs,
 * and conversions between decimal integers and packed BCD bytes. Multi-byte BCD values hold two
 * decimal digits per byte, lowest pair first, with optional bitwise inversion.
 */
using System;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace SyraZo {
	public class LibraryUtils {
		public const int MillsPerSecond = 1000;
		public const int SecondsPerMinute = 60;
		public const int MinutesPerHour = 60;

		public static LibraryUtils Instance { get; } = new LibraryUtils();

		private readonly Native.ILibraryUtils mLibraryUtils;

		public static DateTime UTCTime {
			get {
				// UTC time is the time of the city at index 0 in CityData, not the device clock.
				var city = CityData.Instance.GetCity(0);
				return city.CityTimeInfo.DateTime;
			}
		}

		private LibraryUtils() {
			mLibraryUtils = DependencyService.Get<Native.ILibraryUtils>();
		}

		/** UTC基準で、指定の日時が当日かどうか判断する */
		public static bool IsTodayOnUTC(DateTime time) {
			var now = UTCTime;
			// Compares only year and day of year, so 23:59 and 00:01 on different dates count as
			// different days.
			return (now.DayOfYear == time.DayOfYear && now.Year == time.Year);
		}

		/** アプリに通知する伝言 */
		public void NotifyMessage(string msg, Native.NotifyMessageType type) {
			mLibraryUtils.NotifyMessage(msg, type);
		}

		/** デバッグログ用に16進数文字列に変換する */
		public static string ToHaxString(byte[] data, int newLineBytes) {
			if (data == null) {
				return null;
			}
			// A zero or negative width gives one line; an empty array with a positive width gives
			// an empty string.
			if (newLineBytes <= 0) {
				return BitConverter.ToString(data).Replace('-', ' ');
			}
			var str = new StringBuilder();
			for (var i = 0; i < data.Length; i += newLineBytes) {
				if (i > 0) {
					str.Append(Environment.NewLine);
				}
				// Full rows take newLineBytes bytes and the last row takes what remains: 5 bytes
				// at width 2 give "01 02", "03 04" and "05".
				if (i < data.Length - newLineBytes) {
					str.Append(BitConverter.ToString(data, i, newLineBytes));
				} else {
					str.Append(BitConverter.ToString(data, i));
				}
			}
			return str.ToString().Replace('-', ' ');
		}

		/** 10進数の数値をBCDのByteに変換する */
		public static byte ToBCDFromInt(int value) {
			// Tens go in the high nibble: 42 gives 0x42. Only 0 to 99 yield valid BCD.
			var h = value / 10;
			var l = value % 10;
			return (byte)((h << 4) + l);
		}

		/** BCDのByteを10進数の数値に変換する */
		public static int ToIntFromBCD(byte bcd) {
			// Reverses ToBCDFromInt: 0x42 gives 42. Nibbles above 9 give values outside 0 to 99,
			// for example 0xFF gives 165.
			var h = (bcd >> 4) & 0xF;
			var l = bcd & 0xF;
			return h * 10 + l;
		}

		/** byte配列に、10進数値を2桁ずつBCDで複数個設定する */
		public static void SetBCDFromInt(byte[] dst, int offset, int length, int value, bool invertBit = false) {
			var dstLen = dst.Length;
			var div = 1;
			// Each byte takes the next two decimal digits, lowest first: 123456 with length 3
			// writes 0x56, 0x34, 0x12. Indices past the array end are skipped, but div still
			// advances.
			for (var i = 0; i < length; i++) {
				var dstIdx = offset + i;
				if (dstLen > dstIdx) {
					dst[dstIdx] = ToBCDFromInt((value / div) % 100);
					if (invertBit) {
						dst[dstIdx] = (byte)~dst[dstIdx];
					}
				}
				div = div * 100;
			}
		}

		/** byte配列の、BCDの値を10進数値に変換する */
		public static int GetIntFromBCD(byte[] src, int offset, int length, bool invertBit = false) {
			var ret = 0;
			var srcLen = src.Length;
			var mul = 1;
			// Mirrors SetBCDFromInt: bytes 0x56, 0x34, 0x12 rebuild 123456. Bytes past the array
			// end add nothing.
			for (var i = 0; i < length; i++) {
				var srcIdx = offset + i;
				if (srcLen > srcIdx) {
					var value = src[srcIdx];
					if (invertBit) {
						value = (byte)~value;
					}
					ret += ToIntFromBCD(value) * mul;
				}
				mul = mul * 100;
			}
			return ret;
		}
	}
}
