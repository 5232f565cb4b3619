/*
 * Runs one timed round in which the player's vehicle must eliminate a per-level number of
 * opponents. It also awards score for collisions and bonuses, and plays the start and end
 * sequences. Start and garage messages arrive by name through SendMessage or BroadcastMessage.
 * They are deferred through wait flags until the Start coroutine sets assetsLoaded. Update is the
 * single driver. While startGameplayTime is -1 it steps the initial sequence (tutorial, Ready,
 * ramp). Once PlayerReachedArena starts the clock and enters Race, it counts gameplayTime down.
 * Any gameOverType other than None or Quit becomes an EndGood or EndBad state, and levelEndTimer
 * then runs the blur, the fade-out and the final GoToOffgame broadcast.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LibUniSWF;
using UnityEngine;

/// <summary>
/// Most handlers here are private and are reached only by Unity's name-based SendMessage and
/// BroadcastMessage, so renaming one silently disconnects its sender.
/// </summary>
public class DD_GameManager : MonoBehaviour
{
	/// <summary>
	/// Why the round ended; None means it is still running. Update turns Eliminated and Timeout
	/// into EndBad and Finished into EndGood, while Quit matches neither branch and leaves the
	/// state as OnQuit set it.
	/// </summary>
	public enum GameOverTypes
	{
		None,
		Eliminated,
		Timeout,
		Finished,
		Quit
	}
	
	/// <summary>
	/// While the state is WaitStart, Update stops after the load and first-frame checks. Race is
	/// required by the elimination and collision handlers and enables the camera keys. EndGood and
	/// EndBad are entered once and start the end timer.
	/// </summary>
	public enum GameStates
	{
		WaitStart,
		Show,
		Race,
		EndGood,
		EndBad
	}
	
	/// <summary>
	/// Length in seconds of the end sequence measured by levelEndTimer; crossing it broadcasts
	/// GoToOffgame.
	/// </summary>
	protected const float ENDING_TIME = 2.0f;
	
	protected const float GOOD_END_FADE_OUT_TIME = 0.5f;
	
	protected const float BAD_END_FADE_OUT_TIME = 0.5f;
	
	protected GameCamera			gameCamera;
	
	protected DD_Interface			interfaces;
	
	protected AssetBundle			assetBundle;
	
	protected GameObject			playerRef;
	
	protected VehicleTrackData		playerTrackData;
	
	protected VehicleRaceData 		playerVehicleRaceData;
	
	protected VehiclePhysics		vehiclePhysics;

	
	protected GameStates			gameState;
	
	/// <summary>
	/// Stays at -1 until StartGameplay stores the clock time; Update counts down only while this is
	/// above zero and otherwise runs the initial sequence.
	/// </summary>
	protected float					startGameplayTime = -1.0f;
	
	/// <summary>
	/// Remaining seconds, not elapsed time: InitializeSession sets it, Update subtracts delta time
	/// and OnBonusTime adds 10.
	/// </summary>
	protected float					gameplayTime;
	
	protected int					destructionTarget;
	
	protected int 					destructionCount;
	
	protected bool					destructionTargetReached;
	
	/// <summary>
	/// A value of -1 means no end sequence is running; it is set to 0 on entering an end state and
	/// advanced each frame until it crosses ENDING_TIME.
	/// </summary>
	protected float					levelEndTimer = -1.0f;
	
	protected GameOverTypes			gameOverType = GameOverTypes.None;
	
	/// <summary>
	/// Score snapshot taken in InitializeSession; OnRestart restores it so points earned during the
	/// restarted level are dropped.
	/// </summary>
	protected int					scoreAtStart;
	
	protected int					score;
	
	protected int 					levelId;
	
	protected DD_SoundsManager		soundsManager;
	
	protected SpeakerSounds			speakerSounds;
	
	/// <summary>
	/// Time of the last scored collision, used to ignore non-lethal hits less than 0.5 s apart.
	/// </summary>
	protected float					lastCollisionScoreTime;
	
	protected bool					levelEndFeedbackShowed;
	
	/// <summary>
	/// Clock time at which the initial sequence began; the Ready flyer is timed at +4 s and the
	/// ramp drive at +6 s from here.
	/// </summary>
	protected float					startCountDownTime = -1.0f;
	
	protected bool					isInInitialSequence = false;
	protected bool					initialSequenceIsShowingTutorial;
	protected float					initialSequenceIsShowingTutorialTime;
	protected bool					readyShowed;
	protected bool					driveDownRampStarted;
	
	protected bool					hurryUpPlayed;
	
	/// <summary>
	/// With ENDING_TIME 2 and a fade of 0.5, the fade-out starts at 1.5 s into the end sequence and
	/// finishes at 2 s.
	/// </summary>
	protected float					fadeOutTime = GOOD_END_FADE_OUT_TIME;
	
	protected bool firstFrame = true;
	
	protected bool assetsLoaded;
	
	/// <summary>
	/// This flag and garageWaitToStart hold a start message that arrived before assetsLoaded;
	/// Update replays it and does nothing else until then.
	/// </summary>
	protected bool levelWaitToStart;
	
	protected bool garageWaitToStart;
	
	// budget message
	protected bool message30seconds;
	/// <summary>
	/// Each flag lets its spoken countdown warning play once; OnLevelStarted clears all four.
	/// </summary>
	protected bool message20seconds;
	protected bool message10seconds;
	protected bool message05seconds;

	// Properties
	public GameStates GameState { 
		get {
			return this.gameState;
		}
	}

	public float GameplayTime { 
		get {
			return gameplayTime;
		}
	}

	public int DestructionTarget { 
		get {
			return destructionTarget;
		}
	}

	public int DestructionCount { 
		get {
			return destructionCount;
		}
	}
  
	public GameOverTypes GameOverType { 
		get {
			return gameOverType;
		}
		set {
			gameOverType = value;
		}
	}

	public int LevelId {
		get {
			return levelId;
		}
		set {
			levelId = value;
		}
	}
  
	public int Score {
		get {
			return score;
		}
		set {
			score = value;
		}
	}
  
	public float StartGameplayTime {
		get {
			return startGameplayTime;
		}
	}
  
	protected DepthOfFieldController.DepthOfFieldEffectData depthOfFieldEffectData;
	
	/// <summary>
	/// Update returns immediately while this is false; Start sets it from the host check.
	/// </summary>
	public bool canProcede = false;
	
  	public void OnTurbo() {
	}
	
	/// <summary>
	/// Adds the points, shows a "+N" points flyer (300 shows "+300") and refreshes the score
	/// display; AddToScore does the same without the flyer.
	/// </summary>
	public void AddScore(int scoreToAdd) {
		
		score += scoreToAdd;
		
		interfaces.SendMessage("CreateFlyier", new DD_Interface.FlyiersOptions(DD_Interface.FlyiersOptions.FlyierType.Points, ("+" + scoreToAdd.ToString()), -40, 0));
		interfaces.SendMessage("UpdateScore", score);
	}
	
  	public void AddToScore(int scoreToAdd) {
		score += scoreToAdd;
		interfaces.SendMessage("UpdateScore", score);
	}
	
	/// <summary>
	/// Acts only while no end reason is set, so a second death, or one after a timeout, does
	/// nothing. Setting Eliminated lets the next Update enter EndBad.
	/// </summary>
	public void PlayerDied() {
		
		if(gameOverType == GameOverTypes.None) {
			GameCamera.ShakeData shake = new GameCamera.ShakeData(TimeManager.Instance.MasterSource.TotalTime, 3.0f, 6.0f, true);
			GameCamera.Instance.StartShake(shake);
			
			gameOverType = GameOverTypes.Eliminated;
			interfaces.SendMessage("CreateDynamicFlyer", new DD_Interface.FlyiersOptions(DD_Interface.FlyiersOptions.FlyierType.BadEnd, "{flyer_enemydestroyed}", (int)(Screen.width * 0.5f), -120));
			speakerSounds.SendMessage("CarDestroyed");
			playerRef.GetComponentInChildren<DD_VehicleSounds>().SendMessage("PlayerDied");
		}
	}
	
	/// <summary>
	/// Setting WaitStart makes Update stop before the timer and end logic, so no end sequence runs
	/// for a quit.
	/// </summary>
	private void OnQuit() {
		gameOverType = GameOverTypes.Quit;
		gameState = GameStates.WaitStart;
		gameplayTime = 0;
		
	}
	
	/// <summary>
	/// Returns to WaitStart with no end reason and clears the start and end timers, so the next run
	/// repeats the initial sequence from the beginning.
	/// </summary>
	private void OnReset() {
		gameState = GameStates.WaitStart;
		gameOverType = GameOverTypes.None;
		
		hurryUpPlayed = false;
		
		SoundsManager.Instance.SendMessage("StopMusicSource");
		gameCamera.State = (int)GameCamera.States.FollowVehicle;
		startGameplayTime = -1.0f;
		gameplayTime = 0;
		levelEndTimer = -1.0f;
		levelEndFeedbackShowed = false;
	}
	
	private void Freeze() {
		gameState = GameStates.WaitStart;
	}
	
	/// <summary>
	/// Does nothing without a LevelRoot; if assets are not loaded yet, the OnGarageStarted
	/// broadcast is left for Update through garageWaitToStart.
	/// </summary>
	private void OnGarageStarted_Managers() {
		
		if(LevelRoot.Instance != null) {
			LevelRoot.Instance.Initialize();
			
			Debug.Log("############### DD_GameManager OnGarageStarted_Managers " + assetsLoaded);
			
			if(assetsLoaded) {
				LevelRoot.Instance.gameObject.BroadcastMessage("OnGarageStarted");
				interfaces.ShowInterface();
			} else {
				garageWaitToStart = true;
			}
			soundsManager = GameObject.FindGameObjectWithTag("GameSoundManager").GetComponent<DD_SoundsManager>();
		}
		
	}

	/// <summary>
	/// Resets the round flags before anything else, so an end sequence or countdown from a previous
	/// level cannot carry over.
	/// </summary>
	private void OnLevelStarted_Managers(DD_Interface.StartLevelMessage message) {
		
		Debug.Log("********************* DD_GameManager --- OnLevelStarted_Managers");
		
		
		gameState = GameStates.WaitStart;
		gameOverType = GameOverTypes.None;
		
		isInInitialSequence = false;
		startGameplayTime = -1.0f;
		levelEndTimer = -1.0f;
		
		if(LevelRoot.Instance != null) {
			Debug.Log("GAME MAnAGER ONLEVEL STARTED goToStartPage " + message.goToStartPage + " interfaces " + assetsLoaded);
			LevelRoot.Instance.Initialize();
			
			// Requires a Player-tagged object with a child named veh_chassis_rb; its
			// VehiclePhysics is what OnVehicleElimination compares killers against.
			this.playerRef = GameObject.FindGameObjectWithTag("Player").transform.Find("veh_chassis_rb").gameObject;			
			vehiclePhysics = playerRef.GetComponent<VehiclePhysics>();
			soundsManager = GameObject.FindGameObjectWithTag("GameSoundManager").GetComponent<DD_SoundsManager>();
			
			if(assetsLoaded) {
				LevelRoot.Instance.gameObject.BroadcastMessage("OnLevelStarted");
				interfaces.ShowInterface();
			} else {
				Debug.Log("################################################# assetsLoaded NOT YET");
				levelWaitToStart = true;
			}
		}
	}
	
	/// <summary>
	/// Clears the four spoken warnings and fetches the speaker, which later handlers use without a
	/// null check.
	/// </summary>
	private void OnLevelStarted() {
		
		message05seconds = false;
		message10seconds = false;
		message20seconds = false;
		message30seconds = false;
		
		speakerSounds = GameObject.FindGameObjectWithTag("Speaker").GetComponent<SpeakerSounds>();
	}
	
	
	/// <summary>
	/// Ignored outside Race. For an opponent, the kill counts either when trap damage killed it and
	/// the trap controller credits the player, or otherwise when the car's recorded killer is the
	/// player's VehiclePhysics.
	/// </summary>
	public void OnVehicleElimination(GameObject carGo) {
		
		Debug.Log("GAMEMANAGER OnVehicleElimination " + carGo.name);
		
		if(gameState != GameStates.Race)
			return;
		
		if(carGo.CompareTag("Player")) {
			PlayerDied();
		} else {
			
			bool eliminationTrue = false;
			bool trapActivate = false;

			// Trap?
			TrapDamageController trapController = carGo.GetComponentInChildren<TrapDamageController>();
			VehicleCollisionHandler killerVehCollHandler = carGo.GetComponentInChildren<VehicleCollisionHandler>();
			
			if(trapController.IsUnderTrapDamage() && trapController.DeadForTrap()) {
				eliminationTrue = trapController.TrapActivateByPlayer();	// only for player
				trapActivate = true;
			} else {
				eliminationTrue = killerVehCollHandler.KillerOpponent == vehiclePhysics;
			}
			
			if(eliminationTrue) {
				destructionCount ++;
				// The flag makes DestructionTargetReached broadcast only once while the count
				// keeps rising; with a target of 5 it fires on the fifth kill and not on the
				// sixth.
				if(!destructionTargetReached && destructionCount >= destructionTarget) {
					destructionTargetReached = true;
						
					LevelRoot.Instance.BroadcastMessage("DestructionTargetReached");
				}
				
				if(!trapActivate) {
					// Collision kills with killer damage above 8 get the crash line and a
					// spectacular-crash broadcast, while trap kills play the explosion line and
					// crowd sounds instead.
					if(killerVehCollHandler.KillerDamage > 8) {
						speakerSounds.SendMessage("CarDestroyed");
						LevelRoot.Instance.BroadcastMessage("OnSpectacularCrash", carGo);
					}
				} else {
					if(eliminationTrue) {
						speakerSounds.SendMessage("CarExploded");
					}
					soundsManager.SendMessage("PlayCrowd");
					soundsManager.SendMessage("CrowdOoh");
				}
						
			}
		}
	}
	
	
	/// <summary>
	/// Storing a positive clock time here is what switches Update from the initial sequence to the
	/// countdown.
	/// </summary>
	private void StartGameplay() {
		startGameplayTime = TimeManager.Instance.MasterSource.TotalTime;
		
		LevelRoot.Instance.BroadcastMessage("OnStartRace", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Resets the kill counters and sets time and target from the scene name. For any other name
	/// both stay 0, so the first counted frame ends the round as Finished, because 0 kills meets a
	/// target of 0.
	/// </summary>
	private void InitializeSession() {
		destructionCount = 0;
		destructionTargetReached = false;
		gameplayTime = 0;
		destructionTarget = 0;
		lastCollisionScoreTime = -1;

		switch (Application.loadedLevelName) {
		case "level_1":
			gameplayTime = 180.0f;
			destructionTarget = 5;
			break;
		case "level_2":
			gameplayTime = 180.0f;
			destructionTarget = 9;
			break;
		case "level_3":
			gameplayTime = 180.0f;
			destructionTarget = 11;
			break;
		case "level_4":
			gameplayTime = 180.0f;
			destructionTarget = 12;
			break;
		case "level_5":
			gameplayTime = 180.0f;
			destructionTarget = 13;
			break;
		case "level_6":
			gameplayTime = 180.0f;
			destructionTarget = 14;
			break;
		case "level_7":
			gameplayTime = 180.0f;
			destructionTarget = 15;
			break;
			
		}
		
		hurryUpPlayed = false;
		
		// Taken after the counters are reset so OnRestart can return to exactly this score.
		scoreAtStart = score;
		
		LevelRoot.Instance.BroadcastMessage("OnInitRace");
	}
		
	/// <summary>
	/// Setting Show, any state other than WaitStart, is what lets Update start the initial sequence
	/// on its next frame.
	/// </summary>
	private void NewSession() {
		
		InitializeSession();
		
		gameCamera = GameCamera.Instance;
		Debug.Log("OTR_GameManager NewSession " + gameCamera);
	
		gameCamera.State = (int)GameCamera.States.FollowVehicle;
		
		gameState = GameStates.Show;
	}
	
	private void Awake() {
		
		// Looked up in Awake so interfaces exists before any start message or Update uses it.
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<DD_Interface>();
		assetsLoaded = false;
		levelWaitToStart = false;
		garageWaitToStart = false;
		
	}
	
	
	/// <summary>
	/// As a coroutine it waits until the end of the first frame before setting assetsLoaded, so
	/// start messages received earlier are deferred through the wait flags.
	/// </summary>
	private IEnumerator Start() {

		if(NorronorAPIManager.IsOnNorronor()) {
			canProcede = false;
		} else {
			canProcede = true;
		}

		yield return new WaitForEndOfFrame();
		
		assetsLoaded = true;
		
		Debug.Log("DD_GameManagers *********** Start DONE ");
	

	}
	
	public GameObject LoadAsset(string assetId) {
		// The instance is placed at (0, -100, 0) with no rotation; callers are left to move it.
		GameObject goAssetPrefab = assetBundle.Load(assetId, typeof(GameObject)) as GameObject;
		
		GameObject goAssetInstance = GameObject.Instantiate(goAssetPrefab
		                                                 , new Vector3(0, -100, 0)
		                                                 , Quaternion.identity) as GameObject;
	
		return goAssetInstance;
	}
	
	void OnApplicationQuit() {
		if(assetBundle != null) {
			// Unload(false) releases the bundle but keeps objects already loaded from it.
			assetBundle.Unload(false);
		}
	}
	
	private void Update() {
		
		// 	if budget is out do nothing
		if(!canProcede)
			return;
		
		float now = TimeManager.Instance.MasterSource.TotalTime;
		
		// if level is loaded we initialize game
		if(levelWaitToStart) {
			// Both wait branches return, so the camera, timer and end logic stay idle until the
			// deferred start has been delivered.
			Debug.Log("*** levelWaitToStart assetsLoaded " + assetsLoaded);
			if(assetsLoaded) {
				
				levelWaitToStart = false;
				
				LevelRoot.Instance.gameObject.BroadcastMessage("OnLevelStarted");
				interfaces.ShowInterface();
			}
			return;
		} else if(garageWaitToStart) {
			if(assetsLoaded) {
				garageWaitToStart = false;
				
				LevelRoot.Instance.gameObject.BroadcastMessage("OnGarageStarted");
				interfaces.ShowInterface();
			}
			return;	
		}
		
		// Runs once, and only after any deferred level or garage start has completed.
		if(firstFrame) {
			GameObject.FindGameObjectWithTag("Interface").SendMessage("StartInterface");
			interfaces.ShowInterface();
			firstFrame = false;
		}
		
		if(gameState == GameStates.WaitStart)
			return;
		
		if(gameState == GameStates.Race) {
			// V ends the back camera and switches the setup by -1; C shows the back camera while
			// held and ends it on release.
			if (Input.GetKeyDown(KeyCode.V)) {
				gameCamera.EndBackCam();
				gameCamera.ChangeCamSetup(-1);
			} else if (gameCamera.BackCamOn) {
				if (Input.GetKeyUp(KeyCode.C)) {
					gameCamera.EndBackCam();
				}
			} else if (Input.GetKeyDown(KeyCode.C)) {
				gameCamera.StartBackCam();
			}
		}
		
		if(gameOverType == GameOverTypes.None) {	
			
			// Before PlayerReachedArena sets the start time, each frame drives the initial
			// sequence instead of the countdown.
			if(startGameplayTime > 0) {
				gameplayTime -= TimeManager.Instance.MasterSource.DeltaTime;
				
				// calculate final time
				if(gameplayTime <= 0) {
					Debug.Log("TIME OUT!! destructionCount " + destructionCount + " destructionTarget " + destructionTarget);
					// At zero the kill count decides the result: 5 kills against a target of 5
					// gives Finished, while 4 gives Timeout.
					if(destructionCount >= destructionTarget) {
						gameOverType = GameOverTypes.Finished;
					} else {
						gameOverType = GameOverTypes.Timeout;
					}
						
					
				}
				
				// play hurry up
				if(gameplayTime <= 16 && !hurryUpPlayed) {
					// Plays at most once per session, because hurryUpPlayed is cleared only in
					// InitializeSession and OnReset.
					Debug.Log("HURRY UP!");
					interfaces.ChangeTimeColor();
					soundsManager.SendMessage("PlayGeneralGameSound", DD_SoundsManager.GeneralGameSounds.HurryUp);
					interfaces.CreateDynamicFlyer(new DD_Interface.FlyiersOptions(DD_Interface.FlyiersOptions.FlyierType.HurryUp
					                                                              , "{flyer_hurryup}"
					                                                              , (int)(Screen.width * 0.5f)
					                                                              , (int)(Screen.height * 0.39f)));
					hurryUpPlayed = true;
				}
				
				
				// Each warning tests with <= plus a flag, so a long frame still plays every passed
				// threshold once: a drop from 31 to 19 plays both the 30 and the 20 warning in the
				// same frame.
				if(gameplayTime <= 30 && !message30seconds) {
					Debug.Log("HURRY UP!");
					speakerSounds.SendMessage("HurryUp", 30);
					message30seconds = true;
				}
				
				if(gameplayTime <= 20 && !message20seconds) {
					speakerSounds.SendMessage("HurryUp", 20);
					message20seconds = true;
				}
				
				if(gameplayTime <= 10 && !message10seconds) {
					speakerSounds.SendMessage("HurryUp", 10);
					message10seconds = true;
				}
				
				if(gameplayTime <= 5 && !message05seconds) {
					speakerSounds.SendMessage("HurryUp", 5);
					message05seconds = true;
				}
				
			} else {
				if(!isInInitialSequence) {
					InitialSequenceStart();
				} else {
					InitialSequenceUpdate(now);
				}
			}
			
		}
		
		if(gameState != GameStates.EndBad && gameState != GameStates.EndGood) {
		
			// cheat quit game
			if(Input.GetKeyDown(KeyCode.K)) {
				gameOverType = GameOverTypes.Finished;
			}
			
			// Converts whichever source set the end reason (PlayerDied, the timeout or the K key)
			// into an end state; later frames skip this block because the state is then EndGood or
			// EndBad.
			if(gameOverType == GameOverTypes.Eliminated || gameOverType == GameOverTypes.Timeout) {
				gameState = GameStates.EndBad;
				fadeOutTime = BAD_END_FADE_OUT_TIME;
			} else if(gameOverType == GameOverTypes.Finished) {
				gameState = GameStates.EndGood;
				fadeOutTime = GOOD_END_FADE_OUT_TIME;
			}
			
			if(gameState == GameStates.EndBad || gameState == GameStates.EndGood) {
				
				// This block runs only on the transition frame: it starts the end timer, gives the
				// player's car to AI, stops sounds and starts the slow-motion broadcast.
				levelEndTimer = 0.0f;
				
				levelEndFeedbackShowed = false;

				
				LevelRoot.Instance.gameObject.BroadcastMessage("OnLevelEnd");
				
				playerRef.SendMessage("SetAIEnabled", true);
				soundsManager.SendMessage("StopAllSources");
				soundsManager.SendMessage("StopAmbientSounds");
				LevelRoot.Instance.BroadcastMessage("BeginRallenty", new RallentyManager.RallentyData(0.25f, 0.0f), SendMessageOptions.DontRequireReceiver);
			}
			
		}
		
		if(levelEndTimer != -1.0f) {
			
			// Comparing the previous and new timer values finds the frame on which each threshold
			// is crossed, independent of frame rate.
			float prevTimer = levelEndTimer;
			
			levelEndTimer += TimeManager.Instance.MasterSource.DeltaTime;
			
			// The first end frame normally already has a positive timer, so the result flyer, the
			// jingle and the depth-of-field start happen together on that frame.
			if(!levelEndFeedbackShowed) {
				
				if(levelEndTimer > 0) {
					if(gameOverType == GameOverTypes.Finished){
						interfaces.SendMessage("CreateDynamicFlyer", new DD_Interface.FlyiersOptions(DD_Interface.FlyiersOptions.FlyierType.GoodEnd, "{flyer_win}", (int)(Screen.width * 0.5f), -40));
						soundsManager.SendMessage("PlayPosJingle");
					}else if(gameOverType == GameOverTypes.Eliminated){
						interfaces.SendMessage("CreateDynamicFlyer", new DD_Interface.FlyiersOptions(DD_Interface.FlyiersOptions.FlyierType.BadEnd, "{flyer_lose}", (int)(Screen.width * 0.5f), -40));
						soundsManager.SendMessage("PlayNegJingle");
					}else if(gameOverType == GameOverTypes.Timeout){
						interfaces.SendMessage("CreateDynamicFlyer", new DD_Interface.FlyiersOptions(DD_Interface.FlyiersOptions.FlyierType.TimesUp, "{flyer_timesup}", (int)(Screen.width * 0.5f), -40));
						soundsManager.SendMessage("PlayNegJingle");
					}
					
					levelEndFeedbackShowed = true;
				}
				
				depthOfFieldEffectData = new DepthOfFieldController.DepthOfFieldEffectData();
				depthOfFieldEffectData.startTime = TimeManager.Instance.MasterSource.TotalTime;
				depthOfFieldEffectData.duration = ENDING_TIME;
				depthOfFieldEffectData.intensity = 0;
				
				GameCamera.Instance.gameObject.GetComponent<DepthOfFieldController>().StartDepthOfFieldEffect(depthOfFieldEffectData);
			}
			
			// Blur intensity grows by 1.8 per second from 0, reaching about 3.6 at the 2 s end.
			depthOfFieldEffectData.intensity += TimeManager.Instance.MasterSource.DeltaTime * 1.8f;
			
			GameCamera.Instance.gameObject.GetComponent<DepthOfFieldController>().UpdateDepthOfFieldEffect(depthOfFieldEffectData.intensity);
			
			// With the good-end values this fires when the timer crosses 1.5 s, giving the 0.5 s
			// fade exactly the remaining time.
			if(prevTimer <= (ENDING_TIME - fadeOutTime) && levelEndTimer >= (ENDING_TIME - fadeOutTime))
			{
				interfaces.StartFadeOut(fadeOutTime);
			}
			else if(prevTimer <= ENDING_TIME && levelEndTimer >= ENDING_TIME)
			{
				levelEndTimer = -1.0f;
				
				LevelRoot.Instance.BroadcastMessage("GoToOffgame");
			}
			
			// Once the previous timer exceeds 2 - 0.5 * 0.85 = 1.575 s, StopRallenty is broadcast
			// on every remaining frame.
			if(prevTimer > (ENDING_TIME - fadeOutTime * 0.85f))
			{
				LevelRoot.Instance.BroadcastMessage("StopRallenty", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	
	/// <summary>
	/// Called once per start, since isInInitialSequence routes later frames to
	/// InitialSequenceUpdate; it turns off AI control, hides the in-game HUD and starts the
	/// countdown clock.
	/// </summary>
	private void InitialSequenceStart() {
		Debug.Log ("InitialSequenceStart");
		isInInitialSequence = true;
		
		playerRef.SendMessage("SetAIEnabled", false);
		interfaces.HideShowIngame(false);
		
		ShowTutorialPopupIfNeverSeen();
		startCountDownTime = TimeManager.Instance.MasterSource.TotalTime;
		readyShowed = false;
		driveDownRampStarted = false;
		
		speakerSounds.SendMessage("IsSlideshow");
	}
	
	/// <summary>
	/// Shows the tutorial only while the player data says it has never been seen; the flag and
	/// timestamp let the update hide it after 4 s.
	/// </summary>
	private void ShowTutorialPopupIfNeverSeen() {
		if(interfaces.PlayerData.TutorialHasBeenShown)
			return;
		interfaces.ShowPopup("tutorial");
		initialSequenceIsShowingTutorial = true;
		initialSequenceIsShowingTutorialTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	/// <summary>
	/// Timeline from the countdown start: the tutorial closes after 4 s, Ready and the HUD appear
	/// at 4 s, and the check flag and ramp drive start at 6 s. Each step is guarded by its flag.
	/// </summary>
	private void InitialSequenceUpdate(float now) {
		if(!isInInitialSequence)
			return;

		if(initialSequenceIsShowingTutorial && now - initialSequenceIsShowingTutorialTime > 4.0f) {
				HideTutorialPopupIfVisible();
		}
		
		if(startCountDownTime > 0) {
			if(!readyShowed) {
				if(now - startCountDownTime >= 4.0f) {
					interfaces.SendMessage("CreateDynamicFlyer", new DD_Interface.FlyiersOptions(DD_Interface.FlyiersOptions.FlyierType.ReadyGo, "{ingame_ready}", (int)(Screen.width * 0.5f), -80));
					soundsManager.SendMessage("PlayGeneralGameSound", DD_SoundsManager.GeneralGameSounds.Ready);
					readyShowed = true;
					
					LevelRoot.Instance.BroadcastMessage("OnReady");
					interfaces.HideShowIngame(true);
				}
			} else if(!driveDownRampStarted) {
				if(now - startCountDownTime >= 6.0f) {
					
					interfaces.SendMessage("CreateFlyier", new DD_Interface.FlyiersOptions(DD_Interface.FlyiersOptions.FlyierType.CheckFlag, string.Empty, (int)(Screen.width * 0.5f), -80));
					driveDownRampStarted = true;
					playerRef.BroadcastMessage("DriveDownRamp");
					
				}
			}

		}
	}
	
	public void PlayerReachedArena() {
		// The rain object, if present, is moved 8 units back along z when the arena is reached.
		GameObject rain = GameObject.FindGameObjectWithTag("Rain"); 
		if(rain != null) {
			GameObject.FindGameObjectWithTag("Rain").transform.position -= new Vector3(0, 0, 8);
		}
		interfaces.CreateDynamicFlyer(new DD_Interface.FlyiersOptions(DD_Interface.FlyiersOptions.FlyierType.ReadyGo, "{ingame_go}", (int)(Screen.width * 0.5f), -80));
		
		// The order matters: StartGameplay makes startGameplayTime positive, so from the next
		// frame Update counts down instead of calling the initial sequence.
		InitialSequenceEnd();
		StartGameplay();
		gameState = GameStates.Race;
	}
		
	private void OnCollisionWithPlayer(VehicleCollisionHandler.CollisionWithPlayerData data) {
		
		if(gameState != GameStates.Race)
			return;
		
		// Damage is floored and then tiered: 5 or less scores nothing, 6 to 9 scores 200, 10 to 19
		// scores 300 and 20 or more scores 400, so 12.7 becomes 12 and scores 300.
		int damage = Mathf.FloorToInt(data.damage);
		
		int scoreToAdd = 0;
		
		if(damage <= 5) {
			return;
		} else if(damage < 10) {
			
			scoreToAdd = 200;
			interfaces.CreateCollisionFlyer(new DD_Interface.FlyiersOptions(DD_Interface.FlyiersOptions.FlyierType.WeakCollision, "{flyer_weakhit}", (int)(Screen.width * 0.5f), -130));
		} else if(damage >= 10 && damage < 20) {
			
			scoreToAdd = 300;
			interfaces.CreateCollisionFlyer(new DD_Interface.FlyiersOptions(DD_Interface.FlyiersOptions.FlyierType.GoodCollision, "{flyer_goodhit}", (int)(Screen.width * 0.5f), -130));
		} else {
			
			scoreToAdd = 400;
			interfaces.CreateCollisionFlyer(new DD_Interface.FlyiersOptions(DD_Interface.FlyiersOptions.FlyierType.EpicCollision, "{flyer_epichit}", (int)(Screen.width * 0.5f), -130));
		}
		
		// point more
		if(data.dead) {
			// A lethal hit replaces the tier score with 1000 and is never held back by the 0.5 s
			// limit below.
			scoreToAdd = 1000;
		}
		
		float now = TimeManager.Instance.MasterSource.TotalTime;
		
		// A non-lethal hit within 0.5 s of the last scored one adds no points and plays no speaker
		// line.
		if(!data.dead && now - lastCollisionScoreTime < 0.5f) {
			return;
		}
		
		speakerSounds.SendMessage("CrashSpeakerSound");
		
		AddScore(scoreToAdd);
		
		lastCollisionScoreTime = now;
	}
	
	private void OnPlayerHitted(float damage)
	{
		speakerSounds.SendMessage("PlayerHit");
	}
	
	private void OnBonusScore() {
		AddScore(100);
	}
	
	private void OnBonusTime() {
		// Extends the remaining time, so 20 s left becomes 30 s; the flyer x position is 680 when
		// the language is "ru" and 735 otherwise.
		gameplayTime += 10.0f;
		
		int posX = Localizations.Instance.currentLanguage.Equals("ru") ? 680 : 735;
		
		interfaces.SendMessage("CreateDynamicFlyer", new DD_Interface.FlyiersOptions(DD_Interface.FlyiersOptions.FlyierType.Bonus, "{flyer_time_bonus}", posX, (int)(Screen.height * 0.5f)));
	}
	
	private void OnBonusTurbo() {
		
		interfaces.SendMessage("CreateDynamicFlyer", new DD_Interface.FlyiersOptions(DD_Interface.FlyiersOptions.FlyierType.Bonus, "{flyer_turbo_bonus}", 735, (int)(Screen.height * 0.5f)));
	}
	
	private void OnBonusEnergy() {
		interfaces.CreateDynamicFlyer(new DD_Interface.FlyiersOptions(DD_Interface.FlyiersOptions.FlyierType.Text, "{flyer_life_bonus}", 735, (int)(Screen.height * 0.5f)));
	}
	
	
	private void InitialSequenceEnd() {
		Debug.Log ("*** InitialSequenceEnd ***");
		// Clearing the flag keeps InitialSequenceUpdate inert even if it is called again after the
		// race starts.
		isInInitialSequence = false;
		playerRef.SendMessage("SetAIEnabled", false);
		
		HideTutorialPopupIfVisible();
	}
	
	private void HideTutorialPopupIfVisible() {
		// The tutorial is marked as seen only if it was actually displayed, whether it closed by
		// timeout or at race start.
		if(initialSequenceIsShowingTutorial) {
			interfaces.RemovePopup();
			interfaces.PlayerData.TutorialHasBeenShown = true;
		}
		initialSequenceIsShowingTutorial = false;
	}

	private void OnRestart() {
		// Pairs with the snapshot in InitializeSession to drop the points earned during the level
		// being restarted.
		Score = scoreAtStart;
	}
}
