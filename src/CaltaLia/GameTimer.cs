/*
 * Measures elapsed play time with Time.realtimeSinceStartup, so time scale does not affect it.
 * Each running stretch is added into an accumulated total when the timer stops. The state moves
 * from reset to running and between running and paused. Once the total passes 3599.99 seconds it
 * latches at hitlimit with the total clamped, and StartTimer then does nothing until ResetTimer.
 * Reads through GetTime can trigger that clamp too, so a query may change the state.
 */
namespace CaltaLia
{
	using UnityEngine;

	public class GameTimer
	{
		private TimerState sessionTimerState = TimerState.reset;
		private float sessionTimeKeep = 0f;
		private float sessionTimeStart = 0f;
		private float gameTimeLimit = 3599.99f; // one hour

		public void ResetTimer()
		{
			sessionTimerState = TimerState.reset;
			sessionTimeKeep = 0f;
			sessionTimeStart = 0f;
		}

		public void StartTimer()
		{
			if(sessionTimerState == TimerState.reset || sessionTimerState == TimerState.paused)
			{
				sessionTimerState = TimerState.running;
				// Only the start of the current running stretch is stored; earlier stretches are
				// already in sessionTimeKeep.
				sessionTimeStart = Time.realtimeSinceStartup;
			}
		}

		public void Debug_StopAndSetTime(float time) {
			StopTimer();
			// If the timer was never started, the state stays reset, so IsStarted reports false
			// even with this time set. A value above the limit is clamped on the next GetTime.
			sessionTimeKeep = time;
		}

		public void StopTimer()
		{
			if(sessionTimerState == TimerState.running)
			{
				sessionTimerState = TimerState.paused;
				// For example, a total of 10 s, started at 100 s and stopped at 105 s, becomes 15
				// s.
				sessionTimeKeep = sessionTimeKeep + Time.realtimeSinceStartup - sessionTimeStart;

				if(sessionTimeKeep > gameTimeLimit)
				{
					sessionTimerState = TimerState.hitlimit;
					sessionTimeKeep = gameTimeLimit;
				}
			}
		}

		public bool IsRunning()
		{
			return (sessionTimerState == TimerState.running);
		}

		public bool IsStarted()
		{
			if (sessionTimerState == TimerState.reset)
			{
				return false;
			}
			return true;
		}
		
		public int GetTime()
		{
			float time = GetTime(decimals: 3);
			// Truncates the seconds, already rounded to three decimals, to whole milliseconds; for
			// example, 1.5 s gives 1500.
			int milliseconds = (int)(time * 1000);
			return milliseconds;
		}
		
		public float GetTime(int decimals = 3)
		{
			float currentSessionTime = sessionTimeKeep;
			// While running, the live stretch is added on top of the stored total without storing
			// it.
			if(sessionTimerState == TimerState.running)
			{
				currentSessionTime = currentSessionTime + (Time.realtimeSinceStartup - sessionTimeStart);
			}

			if (currentSessionTime > gameTimeLimit)
			{
				sessionTimerState = TimerState.hitlimit;
				sessionTimeKeep = gameTimeLimit;
				currentSessionTime = gameTimeLimit;
			}

			currentSessionTime = currentSessionTime.Round_(decimals);
			return currentSessionTime;
		}

		private void GetTime(out int minutes, out int seconds, out int hundreds)
		{
			float currentSessionTime = GetTime(decimals: 3);
			TimeUtils.SplitSeconds(currentSessionTime, out minutes, out seconds, out hundreds);
		}

		public override string ToString()
		{
			int m, s, h;
			GetTime(out m, out s, out h);
			return m.ToString("00") + ":" + s.ToString("00") + "." + h.ToString("00");
		}

		enum TimerState
		{
			reset = 0,
			running = 1,
			paused = 2,
			hitlimit = -1
		}
	}
}
