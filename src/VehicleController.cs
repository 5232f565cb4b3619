/*
 * Switches a car between AI and keyboard control through the race phases and handles its
 * elimination. Init treats the car as an opponent when it lacks PlayerKeyboardInputs or
 * VehiclePhysics; for the player car it also removes the OpponentInteface under the parent. The
 * phases run through DriveDownRamp, then OnInitRace, which locks the player in place in manual
 * first gear, then OnStartRace, which frees every car. Each phase sets speed caps and stuck timing
 * on the AI components. raceInitialized, set by the last two phases, gates SetAIEnabled, which
 * trap-camera messages and Die use to hand the player's car to the AI.
 */
using UnityEngine;

public class VehicleController : MonoBehaviour {
	public GameObject pilotGo;
	
	protected DD_GameManager gameManager;
	protected DD_SoundsManager soundsManager;
	protected VehiclePhysics vehiclePhysics;
	protected DD_VehicleAiBase aiBase;
	protected DD_VehicleAi aiRace;
	protected PlayerKeyboardInputs playerKeyboardInputs;
	protected bool isOpponent;
	protected bool isEliminated;
	protected bool raceInitialized;
	protected bool raceStarted;
	
	
	
	public bool IsEliminated {
		get {
			return isEliminated;
		}
	}
	
	public void Init () {
		isOpponent = false;
		vehiclePhysics = gameObject.GetComponent<VehiclePhysics>();
		playerKeyboardInputs = gameObject.GetComponent<PlayerKeyboardInputs>();
		if(null == playerKeyboardInputs || null == vehiclePhysics) {
			isOpponent = true;
		}
		else {
			playerKeyboardInputs = gameObject.GetComponent<PlayerKeyboardInputs>();
			playerKeyboardInputs.enabled = false;
			
			OpponentInteface opp = transform.parent.gameObject.GetComponentInChildren<OpponentInteface>();
			// DestroyImmediate removes the object at once rather than at the end of the frame.
			GameObject.DestroyImmediate(opp.gameObject);
		}
		
		aiBase = gameObject.GetComponent<DD_VehicleAiBase>();
		aiRace = gameObject.GetComponent<DD_VehicleAi>();
		
		isEliminated = false;
		
    	raceInitialized = false;
    	raceStarted = false;
	}
	
	void Start () {
		Init();
	}
	
	void OnLevelStarted()
	{
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_GameManager>();
		soundsManager = GameObject.FindGameObjectWithTag("GameSoundManager").GetComponent<DD_SoundsManager>();
    	
    	if (!isOpponent) {
    		// Hack for sound => car engines
    		StartWallTriggerHandler startWallTriggerHandler = gameObject.GetComponent<StartWallTriggerHandler>();
    		startWallTriggerHandler.OnRamp = true;
		}
	}
	
	public void EnteredIntoArena()
	{
		if (!isOpponent) {
    		// Entering the arena
    		LevelRoot.Instance.BroadcastMessage("PlayerReachedArena");
    	}
    	else {
    		// Entering the arena
    		LevelRoot.Instance.BroadcastMessage("OpponentReachedArena", transform.parent.gameObject);
    	}
	}
	
	public void DriveDownRamp() {
		
		// Drive down ramp
		aiRace.initialState = DD_VehicleAi.States.StartRamp;

    	// Clears all constraints, including the player lock set by OnInitRace.
    	rigidbody.constraints = RigidbodyConstraints.None;		
    	
    	aiBase.ResetStuck();
    	
    	vehiclePhysics.AutoShiftEnabled = true;
    	
		aiBase.enabled = true;
		aiRace.enabled = true;
		if (!isOpponent) {
			playerKeyboardInputs.enabled = false;
		}
		
		// The player and the opponents both descend under AI, capped at 100 scaled by
		// VehicleUtils.ToMetersPerSecs, with a stuck delay of 2.0.
		aiRace.limitSpeed = 100 * VehicleUtils.ToMetersPerSecs;
		
		aiBase.timeToStartStuck = 2.0f;
		aiBase.timeInRearAfterStuck = 1.5f;
	}
	
	public void OnInitRace() {
    	if (isOpponent) {
    		aiBase.enabled = true;
			aiRace.enabled = true;
		}
    	else {
    		// Locking
    		rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY;
    		
			aiBase.enabled = false;
			aiRace.enabled = false;
			playerKeyboardInputs.enabled = true;
			
	    	vehiclePhysics.AutoShiftEnabled = false;
			
			// Cambio la marcha a primera al mismo tiempo que el conductor pulsa el botón longboard
			vehiclePhysics.GearBox.ChangeGear(0);
    	}
		// From here on, SetAIEnabled acts instead of returning early.
		raceInitialized = true;
	}
	
    public void OnStartRace() {
    	// Drive the vehicles
    	rigidbody.constraints = RigidbodyConstraints.None;
		aiBase.ResetStuck();
    	
    	vehiclePhysics.AutoShiftEnabled = true;
    	
		if (isOpponent) {
    		aiBase.enabled = true;
			aiRace.enabled = true;
    		aiRace.limitSpeed = 200 * VehicleUtils.ToMetersPerSecs;
    		
    		aiBase.timeToStartStuck = 1.2f;
    		aiBase.timeInRearAfterStuck = 1.5f;
    	}
    	else {
    		playerKeyboardInputs.enabled = true;
        	aiRace.enabled = false;
        	aiBase.enabled = false;
    	}
    	
    	raceInitialized = true;
    	raceStarted = true;
    }
    
	void OnTrapActivated() {
		// Trampa activada sólo el jugador
		if (!isOpponent) {
			Debug.Log("******************* OnTrapActivated");
    		LevelRoot.Instance.BroadcastMessage("OnTrapActivationByPlayer", SendMessageOptions.DontRequireReceiver);
		}
    }
    
	/// <summary>
	/// Only the player's trap damage is relayed, and data is not read.
	/// </summary>
	void OnTrapDamage(TrapData data) {
		// Trampa estoy dentro de la activación de la trampa y me caigo => Llega false
		if (!isOpponent) {
    		LevelRoot.Instance.BroadcastMessage("OnPlayerTrapDamage", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void Die() {
		isEliminated = true;
		
		// Player die: Enable IA
		if (!isOpponent) {
			// Runs through SendMessage while aiRace still exists, and isEliminated is already
			// true, so SetAIEnabled enables the AI with a zero speed cap. The next lines then
			// destroy both AI components.
			gameObject.SendMessage("SetAIEnabled", true);
		}
		
		aiRace.limitSpeed = 0;
		aiBase.ResetStuck();
		
		// Destroy Ias
		GameObject.DestroyImmediate(aiBase);
		GameObject.DestroyImmediate(aiRace);
		
		vehiclePhysics.RefreshInputs();
		
		vehiclePhysics.resetWheels();
		vehiclePhysics.ResetInputs();
		
		vehiclePhysics.enablePhysics = false;
		
		// Explosion sound
		AudioSource explosionSource = gameObject.AddComponent<AudioSource>();
		explosionSource.clip = soundsManager.GetRandomExplosion();
		explosionSource.playOnAwake = false;
		explosionSource.minDistance = 0;
		explosionSource.maxDistance = 100;
		explosionSource.rolloffMode = AudioRolloffMode.Linear;
		SoundsManager.Instance.PlaySource(explosionSource);
		
		// Pilot off
		if (isOpponent) {
    		pilotGo.SetActiveRecursively(false);
    	}
	}
	
	void SwitchToTrapCamera() {
		if (!isOpponent) {
			// Active IA
			SetAIEnabled(true);
			// The state is set even when SetAIEnabled returned early because the race was not yet
			// initialized.
			aiRace.State = (int)DD_VehicleAi.States.RunAwayFromTrap;
		}
	}
	
	void OnBackToFollowCamera() {
		if (!isOpponent) {
			// Active IA
			SetAIEnabled(false);
		}
	}
	
	public void SetAIEnabled(bool flag) {
		
		// Requests before OnInitRace or OnStartRace are ignored, and opponents are never affected.
		if (!raceInitialized) {
			return;
		}
		
		// Player driving
		if (!isOpponent) {
			if (flag) {
				if (aiRace != null) {
					aiRace.enabled = true;
					// The player's AI runs at 90 scaled by ToMetersPerSecs, or 0 once eliminated.
					// Its stuck delay of 200 compares with the 1.2 to 2.0 set elsewhere.
					aiRace.limitSpeed = 90 * VehicleUtils.ToMetersPerSecs;
					
					if (isEliminated) {
						aiRace.limitSpeed = 0;
					}
					
					aiBase.enabled = true;
					aiBase.ResetStuck();
					aiBase.timeToStartStuck = 200;
				}
				
				// Disabled OR Enabled Player
				playerKeyboardInputs.enabled = false;
			}
			else {
				if(aiRace != null) {
					aiRace.enabled = false; // Disabled IA
					aiBase.enabled = false;
				}
				
				playerKeyboardInputs.enabled = true;
			}
		}
	}
}
