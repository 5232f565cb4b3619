// Stand-in for the studio framework's FiniteStateMachine: a MonoBehaviour holding a state machine with int state ids.
using UnityEngine;

/// <summary>
/// A behaviour driven by a state machine (fsmObject) whose handlers get the master game time.
/// The machine ticks in Update, or in FixedUpdate once manualUpdate is set; ForceUpdate ticks it at once.
/// A subclass that declares its own Update or FixedUpdate replaces the base one (the engine calls the most
/// derived method of that name) and ticks the machine itself.
/// </summary>
public class FiniteStateMachine : MonoBehaviour
{
	/// <summary>
	/// The state machine of a FiniteStateMachine: int state ids, handlers get the master TotalTime.
	/// </summary>
	public class FSMObject : DALTETEC.Core.FSM.Object<FSMObject, int>
	{
		protected override float CurrentTime
		{
			get
			{
				TimeManager timeManager = TimeManager.Instance;
				return timeManager != null ? timeManager.MasterSource.TotalTime : 0.0f;
			}
		}
	}

	// Made with the behaviour, so subclasses can add states from Awake or Start or later.
	protected FSMObject machine = new FSMObject();

	/// <summary>When set, the machine ticks in FixedUpdate instead of Update.</summary>
	public bool manualUpdate;

	public FSMObject fsmObject
	{
		get { return machine; }
	}

	/// <summary>The machine's state; setting it runs the old state's exit and the new one's enter.</summary>
	public int State
	{
		get { return machine.State; }
		set { machine.State = value; }
	}

	/// <summary>
	/// Runs the current state's exec at once.
	/// </summary>
	public void ForceUpdate()
	{
		machine.Update();
	}

	protected void Update()
	{
		if (!manualUpdate)
		{
			machine.Update();
		}
	}

	protected void FixedUpdate()
	{
		if (manualUpdate)
		{
			machine.Update();
		}
	}
}
