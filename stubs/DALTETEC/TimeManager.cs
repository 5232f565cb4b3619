// Stand-in for the studio framework's TimeManager: the singleton that owns the master game clock.
using UnityEngine;
using DALTETEC.Core;

/// <summary>
/// Singleton on the persistent root. MasterSource, the game clock, advances every frame by the engine's
/// frame time times its TimeMultiplier (nothing while it is paused). When the clock becomes paused, or runs
/// again, it tells the persistent root's objects once, by the messages OnPause and OnResume.
/// </summary>
public class TimeManager : MonoBehaviour
{
	protected static TimeManager instance;

	protected TimeSource masterSource = new TimeSource();
	protected bool paused;

	public static TimeManager Instance
	{
		get { return instance; }
	}

	public TimeSource MasterSource
	{
		get { return masterSource; }
	}

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		masterSource.Advance(Time.deltaTime);
		if (masterSource.IsPaused != paused)
		{
			paused = masterSource.IsPaused;
			BroadcastMessage(paused ? "OnPause" : "OnResume", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
