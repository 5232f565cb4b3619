/*
 * Drives the garage camera by adding and configuring a CameraOrbit that orbits a separate
 * FakeTarget object rather than the vehicle. State machine callbacks switch the orbit on at enter,
 * placing the fake target 0.7 above the vehicle, and switch it off at exit. A vehicle change runs
 * ChangeVehicle, then StartVehicleChanged, then EndVehicleChanged. The first pins the target and
 * swings the view back, the second blocks input, and the last restores input and re-runs the
 * orbit's Awake. Garage events pull the camera out when the vehicle is unchained and shake the
 * game camera on landing.
 */
using UnityEngine;

public class GarageCam : MonoBehaviour {
	// reference objects
	public GameObject vehicle;
	
	// properties
	protected float changingTimer = -1.0f;
	protected float changedTimer = -1.0f;
	protected int firstInterpFrame;
	protected float baseDistance;
	protected float distBeforeFullscreen;
	protected bool fullscreenMode;
	protected bool changing;
	
	protected float prevTime;
	
	public CameraOrbit camOrbit;
	
	public Vector3 camPrevPivotOffset = Vector3.zero;
	public Vector3 camPrevTargetOffset = Vector3.zero;
	public Vector3 camNextPivotOffset = Vector3.zero;
	public Vector3 camNextTargetOffset = Vector3.zero;
	
	public Vector3 camPosBeforeChange;
	
	public Transform fakeTarget;
	
	protected Garage garage;
	
	// methods
	void Start() {
		// The orbit is created at runtime, so every setting is assigned here, and it stays
		// disabled until OnGarageCamEnter.
		camOrbit = gameObject.AddComponent<CameraOrbit>();
		
		camOrbit.pivotOffset = new Vector3(0, -0.05f, 0.05f);
		camOrbit.targetOffset = new Vector3(0, 0.1f, 0.05f);
		camOrbit.sourceOffset = new Vector3(7, 0.1f, 0);
		camOrbit.minAngle = new Vector2(-180, -80);
		camOrbit.maxAngle = new Vector2(180, 0);

		camOrbit.minDistance = 1;
		camOrbit.maxDistance = 10;
		
		camOrbit.damping = 0.2f;
		
		camOrbit.dragScale = new Vector2(0.2f, 0.2f);
		
		camOrbit.angularVelocityMultiplier = 0.1f;
		camOrbit.maxAngularVelocity = 25.0f;
		
		camOrbit.limits = CameraOrbit.Limits.LimitOnY;
		
		camOrbit.screenArea = new Rect(0, 0, Screen.width, Screen.height);
		// The drag area is the full screen minus its bottom 140 pixels.
		camOrbit.dragArea = new Rect(0, 0, Screen.width, Screen.height - 140);
		
		camOrbit.enabled = false;
		// Snaps the orbit to its starting pose while disabled. ChangeVehicle later interpolates
		// back to these same values.
		camOrbit.InterpolateImmediateTo(5.5f, -9.0f, -80.0f, 1.0f);
		
		camera.fieldOfView = 48.0f;
		
		// Owned by this camera and destroyed in OnDestroy.
		fakeTarget = new GameObject("FakeTarget").transform;
		
		garage = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<Garage>();
		
		prevTime = -1.0f;
	}
	
	void OnDestroy() {
		if (fakeTarget != null) {
			Destroy(fakeTarget.gameObject);
		}
	}
	
	public bool FullscreenMode {
		get {
			return fullscreenMode;
		}
		set {
			fullscreenMode = value;
		}
	}
	
	public void FixedShowEnded() {
	}
	
	// fsm actions
	public void OnGarageCamEnter(FiniteStateMachine.FSMObject self, float time) {
		Debug.Log ("OnGarageCamEnter");
		
		firstInterpFrame = Time.frameCount;
		changedTimer = -1.0f;
		changing = false;
		
		fakeTarget.position = vehicle.transform.position;
		fakeTarget.rotation = vehicle.transform.rotation;
		fakeTarget.position += Vector3.up * 0.7f;
		
		camOrbit.target = fakeTarget;
		camOrbit.enabled = true;
		// Awake is called by hand after the new target is set, and Distance is read only
		// afterwards to store baseDistance.
		camOrbit.Awake();
		baseDistance = camOrbit.Distance;
		
		prevTime = time;
	}
	public void OnGarageCamExec(FiniteStateMachine.FSMObject self, float time) {
	}
	public void OnGarageCamExit(FiniteStateMachine.FSMObject self, float time) {
		Debug.Log ("OnGarageCamExit");
		
		camOrbit.enabled = false;
	}
	
	// event handlers
	void GarageVehicleUnchained() {
		camOrbit.InterpolateTo(5.5f, -19.0f, -45.0f, 0.5f);
	}
	
	void GarageVehicleLanded() {
		GameCamera.ShakeData shakeData = new GameCamera.ShakeData(TimeManager.Instance.MasterSource.TotalTime, 0.75f, 5, true);
		GameCamera.Instance.StartShake(shakeData);
	}
	
	public void ChangeVehicle() {
		changing = true;
		changingTimer = TimeManager.Instance.MasterSource.TotalTime;

		camOrbit.ResetDragging();
		
		// Copies the current target's pose into fakeTarget so the orbit holds still while the
		// vehicle is swapped.
		camPosBeforeChange = camOrbit.target.position;
		fakeTarget.transform.position = camPosBeforeChange;
		fakeTarget.transform.rotation = camOrbit.target.rotation;
		camOrbit.target = fakeTarget;
		
		camOrbit.InterpolateTo(5.5f, -9.0f, -80.0f, 0.9f);
	}
	
	public void StartVehicleChanged() {
		camOrbit.InputEnabled = false;
	}
	
	public void EndVehicleChanged() {
		changing = false;
		changedTimer = TimeManager.Instance.MasterSource.TotalTime;
		
		camOrbit.InputEnabled = true;
		camOrbit.Awake();
	}
}
