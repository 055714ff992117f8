namespace CaltaLia
{
	using System;

	public static class TimeUtils
	{
		/// <summary>
		/// UTC, so times stored with ToBinary compare the same across time-zone and DST changes.
		/// </summary>
		public static DateTime CurrentTime
		{
			get { return DateTime.UtcNow; }
		}

		public static float GetPassedTimeInSeconds(long binary)
		{
			return (float)(CurrentTime - DateTime.FromBinary(binary)).TotalSeconds;
		}

		public static float GetRemainingTimeInSeconds(long binary)
		{
			return (float)(DateTime.FromBinary(binary) - CurrentTime).TotalSeconds;
		}

		/// <summary>
		/// 83.456 s gives 1 min, 23 s, 45 hundredths (truncated, not rounded).
		/// </summary>
		public static void SplitSeconds(float time, out int minutes, out int seconds, out int hundredths)
		{
			int total = (int)Math.Floor(time * 100d + 0.0001d);
			minutes = total / 6000;
			seconds = total / 100 % 60;
			hundredths = total % 100;
		}
	}
}
