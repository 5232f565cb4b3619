// Stand-in for the studio framework's DALTETEC.Core.TimeSource: a game clock that can be slowed and paused.
namespace DALTETEC.Core
{
	/// <summary>
	/// A game clock. Its owner advances it by engine time; each advance is scaled by TimeMultiplier.
	/// While paused, TotalTime stands still and DeltaTime is 0. Pauses nest: each Resume undoes one Pause.
	/// </summary>
	public class TimeSource
	{
		protected float totalTime;
		protected float deltaTime;
		protected float timeMultiplier = 1.0f;
		protected int pauseCount;

		/// <summary>Game time in seconds since the clock was made.</summary>
		public float TotalTime
		{
			get { return totalTime; }
		}

		/// <summary>Game time of the last advance, in seconds.</summary>
		public float DeltaTime
		{
			get { return deltaTime; }
		}

		/// <summary>Game seconds per engine second (1 normal, below 1 slow motion).</summary>
		public float TimeMultiplier
		{
			get { return timeMultiplier; }
			set { timeMultiplier = value; }
		}

		public bool IsPaused
		{
			get { return pauseCount > 0; }
		}

		public void Pause()
		{
			pauseCount++;
			deltaTime = 0.0f;
		}

		public void Resume()
		{
			if (pauseCount > 0)
			{
				pauseCount--;
			}
		}

		/// <summary>
		/// Advances the clock by engineDeltaTime seconds of engine time.
		/// </summary>
		public void Advance(float engineDeltaTime)
		{
			deltaTime = IsPaused ? 0.0f : engineDeltaTime * timeMultiplier;
			totalTime += deltaTime;
		}

		/// <summary>The clock as the host's inspect shows it.</summary>
		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "TotalTime {0:0.00}, TimeMultiplier {1}{2}", totalTime, timeMultiplier, IsPaused ? ", paused" : "");
		}
	}
}
