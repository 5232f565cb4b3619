/*
 * Singleton state machine for the scene camera. It registers the void, follow, garage and trap
 * states with handlers from components on the same object, and switches between them on level,
 * garage and trap messages. It keeps a list of camera setups and a back-camera setup. The offsets
 * and field-of-view parameters of the chosen setup are pushed at once into FollowVehicle. Shake
 * requests are sent back to the same object as StartCamShake messages.
 */
using UnityEngine;

using DALTETEC.Core;
using DALTETEC.Math;
using DALTETEC.Core.FSM;

using FSM;
using FSM.Core;

using System;
using System.Collections.Generic;

public class GameCamera : FiniteStateMachine {
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the asserts allow only one instance at a time.
	/// </summary>
	protected static GameCamera instance = null;
	public static GameCamera Instance
	{
		get
		{
			return instance;
		}
	}
	
	public bool BackCamOn
	{
		get
		{
			return this.backCamOn;
		}
	}

	/**
	 * A camera setup
	 */
	[Serializable]
	public class CamSetup
	{
		public Vector3 sourceOffset;
		public Vector3 targetOffset;
		public float fovBase;
		public float fovSpeedMult;
	}
	
	public enum States : int
	{
		VoidState = -1,
		FollowVehicle = 0,
		VeloxCam = 1,
		GarageCam = 2,
		TrapCam = 3,
	}
	
	public CamSetup backCamSetup;
	
	public List<CamSetup> camSetupList;
	
	/// <summary>
	/// Index into camSetupList; FollowVehicle turns off its anti-wall lift while it is 1 or while
	/// the back camera is on.
	/// </summary>
	protected int currentCam = 0;
	
	protected bool backCamOn = false;
	
	/**
	 * The index of the current camera setup
	 */
	public int CurrentCam
	{
		get
		{
			return this.currentCam;
		}
	}
	
	
	/**
	 * To stat a cam shake 
	 */
	public void StartShake(ShakeData shakeData)
	{	
		// Reaches FollowVehicle.StartCamShake on the same GameObject.
		gameObject.SendMessage("StartCamShake", shakeData);
	}
	
	/// <summary>
	/// Called on both level and garage start; it finishes in VoidState until another state is set.
	/// </summary>
	public void OnStart() {
		fsmObject.AddState((int)States.VoidState, OnVoidEnter, OnVoidExec, OnVoidExit);
		// Handlers are fetched with GetComponent, so FollowVehicle, GarageCam and TrapCamera must
		// sit on this object.
		fsmObject.AddState((int)States.FollowVehicle, gameObject.GetComponent<FollowVehicle>().OnFollowVehicleEnter, gameObject.GetComponent<FollowVehicle>().OnFollowVehicleExec, gameObject.GetComponent<FollowVehicle>().OnFollowVehicleExit);
		fsmObject.AddState((int)States.GarageCam, gameObject.GetComponent<GarageCam>().OnGarageCamEnter, gameObject.GetComponent<GarageCam>().OnGarageCamExec, gameObject.GetComponent<GarageCam>().OnGarageCamExit);
		fsmObject.AddState((int)States.TrapCam, gameObject.GetComponent<TrapCamera>().OnTrapCameraEnter, gameObject.GetComponent<TrapCamera>().OnTrapCameraExec, gameObject.GetComponent<TrapCamera>().OnTrapCameraExit);
		State = (int)States.VoidState;
	}
	
	private void OnLevelStarted()
    {
		OnStart();
		
		currentCam = 0;
		// Setup 0 is applied with zero length; Init then records those offsets as the originals.
		ChangeCamSetup(currentCam);
		FollowVehicle follow = gameObject.GetComponent<FollowVehicle>();
		follow.Init();
		
		backCamOn = false;
		
		manualUpdate = true;
	}
	
	private void OnGarageStarted()
    {
		OnStart();
		
		manualUpdate = true;
		State = (int)States.GarageCam;
    }
	
	
	void SwitchToTrapCamera()
	{
		State = (int)States.TrapCam;
	}
	
	void OnBackToFollowCamera()
	{
		State = (int)States.FollowVehicle;
	}
	
	/**
	 * Manage the Singleton State of the Instance
	 */
	void Awake() {
		Asserts.Assert(null == instance);
		instance = this;
	}
	
	/**
	 * Change the camera setup.
	 * @param wantedCam The wanted setup, or -1 to go to the next one.
	 */
	public void ChangeCamSetup(int wantedCam = -1) {
		// Any non-negative index is used as given; a negative one advances and wraps, so with 3
		// setups, 2 goes to 0.
		if(-1 < wantedCam)
		{
			currentCam = wantedCam;
		}
		else
		{
			currentCam++;
			if(currentCam >= camSetupList.Count) {
				currentCam = 0;
			}
		}
		
		float time = TimeManager.Instance.MasterSource.TotalTime;
		
		FollowVehicle follow = gameObject.GetComponent<FollowVehicle>();
		
		// A zero time length makes the new offsets take effect immediately.
		follow.SetupCamInterp(
			camSetupList[currentCam].sourceOffset,
			camSetupList[currentCam].targetOffset,
			time, 0f
		);
		
		follow.fovBase = camSetupList[currentCam].fovBase;
		follow.fovSpeedMult = camSetupList[currentCam].fovSpeedMult;
	}
	
	/**
	 * Start to use the backCam to do effect.
	 */
	public void StartBackCam() {
		// Switches instantly to the back setup; EndBackCam restores the setup at currentCam.
		backCamOn = true;
		
		float time = TimeManager.Instance.MasterSource.TotalTime;
		
		FollowVehicle follow = gameObject.GetComponent<FollowVehicle>();
		
		follow.SetupCamInterp(
			backCamSetup.sourceOffset,
			backCamSetup.targetOffset,
			time, 0f
		);
		
		follow.fovBase = backCamSetup.fovBase;
		follow.fovSpeedMult = backCamSetup.fovSpeedMult;
	}
	
	
	/**
	 * Stop using the backCam and restore the current setup.
	 */
	public void EndBackCam()
	{
		backCamOn = false;
		ChangeCamSetup(currentCam);
	}
	
   	private void OnLevelEnd() {
    	// Restores the current setup when the level ends with the back camera on.
    	if(backCamOn) {
			EndBackCam();
		}
	}

	/**
	 * Unassign the Singleton
	 */
	void OnDestroy() {
		Asserts.Assert(this == instance);
		instance = null;
	}

	/** Void state is only to stay alive... Need this for now **/	
	void OnVoidEnter(FiniteStateMachine.FSMObject self, float time) {
		Debug.Log("Camera OnVoidEnter");
	}
	void OnVoidExec(FiniteStateMachine.FSMObject self, float time) {
	}
	void OnVoidExit(FiniteStateMachine.FSMObject self, float time) {
		Debug.Log("Camera OnVoidExit");
	}
	
    /// <summary>
    /// Shake request: start time, duration, an intensity that bounds each axis of the random noise,
    /// and whether it fades linearly to zero.
    /// </summary>
    public class ShakeData
    {
        public float time; 
		public float duration;
		public float intensity;
		public bool progressive;
		
		public ShakeData(float _time, float _duration, float _intensity, bool _progressive) {
			this.time = _time;
			this.duration = _duration;
			this.intensity = _intensity;
			this.progressive = _progressive;
		}
    }
}
