/*
 * Runs a short trap camera as a state machine state. On enter it starts slow motion and places
 * itself 30 units from the player's chassis on the side away from the trap, 1.5 up. Each step it
 * rises and looks at the trap. When its timer runs out it broadcasts a return to the follow
 * camera, and exit stops slow motion.
 */
using UnityEngine;

public class TrapCamera : MonoBehaviour {
	
	public float trapCameraDuration = 1.0f;
	public Vector3 sourceOffset;
	
	protected GameObject trapRef;
	protected GameObject playerRef;
	
	protected float currentTrapCameraTime;
	protected float sourcePositionY;
	
	protected Vector3 forwardDir;
	
	void Awake () {
		trapRef = GameObject.FindGameObjectWithTag("Trap");
		playerRef = GameObject.FindGameObjectWithTag("Player").transform.Find("veh_chassis_rb").gameObject;
	}
	
	public void OnTrapCameraEnter(FiniteStateMachine.FSMObject self, float time) {
		Debug.Log ("OnTrapCameraEnter");
		
		LevelRoot.Instance.BroadcastMessage("BeginRallenty", new RallentyManager.RallentyData(0.35f, 0.85f), SendMessageOptions.DontRequireReceiver);
		
		gameObject.transform.position = trapRef.transform.position + sourceOffset;
		
		currentTrapCameraTime = trapCameraDuration;
		
		sourcePositionY = 0.0f;
		
		Vector3 tmpForwardDir = playerRef.transform.position - trapRef.transform.position;
		tmpForwardDir = tmpForwardDir.normalized;
		// Flattened after normalising, so the horizontal offset is under 30 when the player and
		// the trap differ in height.
		tmpForwardDir.y = 0;
		
		gameObject.transform.position = playerRef.transform.position + playerRef.transform.up * 1.5f - tmpForwardDir * 30.0f;
		
		camera.fieldOfView = 52.0f;
	}
	
	public void OnTrapCameraExec(FiniteStateMachine.FSMObject self, float time) {
		float deltaTime = Time.fixedDeltaTime;
		
		gameObject.transform.position += gameObject.transform.up * sourcePositionY;
		
		// The rise accelerates: the per-step climb grows by 0.02 times the fixed step, so one 0.02
		// step gives 0.0004.
		sourcePositionY += deltaTime * 0.02f;
		
		gameObject.transform.LookAt(trapRef.transform.position, DALTETEC.Math.DALTETECVector3.up);
		
		currentTrapCameraTime -= deltaTime;
		// Once below zero, the broadcast repeats on every later call until this state is left.
		if(currentTrapCameraTime < 0.0f){
			LevelRoot.Instance.Root.BroadcastMessage("OnBackToFollowCamera");
		}
	}
	
	public void OnTrapCameraExit(FiniteStateMachine.FSMObject self, float time) {
		LevelRoot.Instance.BroadcastMessage("StopRallenty", SendMessageOptions.DontRequireReceiver);
	}
}
