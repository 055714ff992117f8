/// <summary>
/// Holds a settable simulated clock: Init sets it, and AdvanceTime adds seconds truncated to whole
/// milliseconds, so 1.5 adds 1500 ms.
/// </summary>
public static class TimeHack
{
	public static bool active = false;

	private static System.DateTime simulatedNow;

	public static System.DateTime SimulatedNow
	{
		get
		{
			return simulatedNow;
		}
	}

	public static void Init(System.DateTime initialTime)
	{
		simulatedNow = initialTime;
	}

	public static void AdvanceTime(float seconds)
	{
		System.TimeSpan step = new System.TimeSpan(0, 0, 0, 0, (int)(seconds * 1000f));
		simulatedNow += step;
	}
}
