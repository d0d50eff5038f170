using System.Globalization;

namespace Zaltanix.Core.Game.Utils.ExtensionMethods {
public static class IntExtensions {
	private static readonly NumberFormatInfo DOT_SEPARATED = new NumberFormatInfo { NumberGroupSeparator = ".", NumberDecimalSeparator = "," };
	private static readonly int[] UNIT_SECONDS = { 86400, 3600, 60, 1 };
	private static readonly string[] UNIT_NAMES = { "d", "h", "m", "s" };

	// 1234567.ToDotSeparated("N0") -> "1.234.567"
	public static string ToDotSeparated(this int value, string format) {
		return value.ToString(format, DOT_SEPARATED);
	}

	// Seconds as the largest unit and the next one when it is not zero: 5400 -> "1h 30m", 3600 -> "1h", 45 -> "45s"
	public static string ToShortReadableTime(this int seconds) {
		for(int i=0; i<UNIT_SECONDS.Length-1; i++) {
			if(seconds >= UNIT_SECONDS[i]) {
				string result = (seconds / UNIT_SECONDS[i]) + UNIT_NAMES[i];
				// The remainder after the largest unit, counted in the next smaller one: 90061
				// gives 1d and a remainder of 3661, so 1h, for "1d 1h", and the rest is dropped.
				// Values below 60, including 0 and negatives, fall through to plain seconds.
				int next = (seconds % UNIT_SECONDS[i]) / UNIT_SECONDS[i+1];
				return next > 0 ? result + " " + next + UNIT_NAMES[i+1] : result;
			}
		}
		return seconds + UNIT_NAMES[UNIT_SECONDS.Length-1];
	}
} }
