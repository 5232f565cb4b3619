/*
 * Produces slow motion by scaling the master clock's TimeMultiplier and Unity's fixedDeltaTime by
 * the same factor. The change happens either at once or as a linear ramp that Update advances.
 */
using UnityEngine;
using DALTETEC.Math;

public class RallentyManager : MonoBehaviour
{
	public class RallentyData
	{
		public float rallentyTo;
		public float rallentyIntTime;
		
		public RallentyData(float _rallentyTo, float _rallentyIntTime = -1)
		{
			rallentyTo = _rallentyTo;
			rallentyIntTime = _rallentyIntTime;
		}
	}
	
	protected float startRallentyTimer;
	protected float rallentyStart;
	protected float rallentyTo;
	protected float rallentyIntT;
	
	/// <summary>
	/// Captured once in Awake, so every scaled value is computed from the original physics step
	/// rather than an already scaled one.
	/// </summary>
	protected float rallentyFixedDeltaTime;
	
	void Awake()
	{
		InitializeRallenty();
	}
	
	void Update()
	{
		// startRallentyTimer stays at -1 while no ramp is running.
		if (startRallentyTimer > 0.0f)
		{
			UpdateRallenty(TimeManager.Instance.MasterSource.TotalTime);
		}
	}
	
	protected void InitializeRallenty()
	{
		startRallentyTimer = -1;	
		rallentyFixedDeltaTime = Time.fixedDeltaTime;
	}
	
	protected void ResetRallenty()
	{
		startRallentyTimer = -1;
		TimeManager.Instance.MasterSource.TimeMultiplier = 1.0f;
		Time.fixedDeltaTime = rallentyFixedDeltaTime;
	}
	
	protected void StartRallenty(float _rallentyTo, float _rallentyIntT = 0.0f)
	{
		// A duration of zero or less sets the target at once. RallentyData's default of -1 takes
		// this path.
		if (_rallentyIntT < DALTETECMath.Epsilon)
		{
			// if deceleration is too small, exit; a ramp still running is cancelled
			startRallentyTimer = -1;
			TimeManager.Instance.MasterSource.TimeMultiplier = _rallentyTo;
			Time.fixedDeltaTime = rallentyFixedDeltaTime * _rallentyTo;
			return;
		}
		
		startRallentyTimer = TimeManager.Instance.MasterSource.TotalTime;
		rallentyStart = TimeManager.Instance.MasterSource.TimeMultiplier;
		rallentyTo = _rallentyTo;
		rallentyIntT = _rallentyIntT;
	}
	
	private void UpdateRallenty(float time)
	{		
		// Example: ramping from 1.0 to 0.25 over 2 seconds, at 1 second progress is 0.5. The
		// multiplier becomes 0.625, and a 0.02 physics step becomes 0.0125.
		float progress = (time - startRallentyTimer) / rallentyIntT;
		if (progress > 1.0f)
		{
			// if deceleration is over, set the final value
			progress = 1.0f;
			
			startRallentyTimer = -1;
			TimeManager.Instance.MasterSource.TimeMultiplier = rallentyTo;
			Time.fixedDeltaTime = rallentyFixedDeltaTime * rallentyTo;
		}
		else
		{
			// if rallenty not over, interpolate the values
			float value = rallentyStart + (rallentyTo - rallentyStart) * progress;
			TimeManager.Instance.MasterSource.TimeMultiplier = value;
			Time.fixedDeltaTime = rallentyFixedDeltaTime * value;
		}
	}
	
	public void BeginRallenty(RallentyData rallentyData)
	{
		StartRallenty(rallentyData.rallentyTo, rallentyData.rallentyIntTime);
	}
	
	public void StopRallenty()
	{
		ResetRallenty();
	}
}
