/*
 * Turns the engine's throttle into IsAccelerating and IsBraking messages, broadcast to this object
 * and its children only when a state changes. Nothing happens until OnInitRace. After that, Update
 * looks up the child VehiclePhysics and its Engine each frame until both exist, and only the
 * frames after that send signals.
 */
using UnityEngine;
using DALTETEC.Racing;
using DALTETEC.Racing.Input;

public class VehicleInputSignaler : MonoBehaviour {
	protected Engine engine;
	protected VehiclePhysics vehiclePhysics;
	
	protected bool isAccelerating;
	protected bool isBraking;
	
	protected bool initialized;
	protected bool isEnabled;
	
	protected bool isBoosting;

	void Awake () {
		initialized = false;
		isEnabled = false;
		isAccelerating = false;
		isBraking = false;
		isBoosting = false;
	}
	
	void Update () {
		
		// Wait for start
		if (!isEnabled) {
			return;
		}
		
		// Initialization
		if(!initialized) {
			vehiclePhysics = GetComponentInChildren<VehiclePhysics>();
			if(vehiclePhysics != null) {
				engine = vehiclePhysics.gameObject.GetComponent<VehiclePhysics>().Engine;
				if(engine != null) {
					initialized = true;
				}
			}
			// The frame that completes setup sends nothing.
			return;
		}
		
		// Accel signal
		if (engine.Throttle > 0.5f) {
			if (!isAccelerating) {
				gameObject.BroadcastMessage("IsAccelerating", true, SendMessageOptions.DontRequireReceiver);
				isAccelerating = true;
			}
		}
		else if (isAccelerating) {
			gameObject.BroadcastMessage("IsAccelerating", false, SendMessageOptions.DontRequireReceiver);
			isAccelerating = false;
		}

		// Brake signal
		if (engine.Throttle < -0.5f) {
			if (!isBraking) {
				gameObject.BroadcastMessage("IsBraking", true, SendMessageOptions.DontRequireReceiver);
				isBraking = true;
			}
		}
		else if (isBraking) {
			gameObject.BroadcastMessage("IsBraking", false, SendMessageOptions.DontRequireReceiver);
			isBraking = false;
		}
	}
	
	public void OnInitRace() {
		isEnabled = true;
	}
}
