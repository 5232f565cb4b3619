/*
 * Runs the garage showroom, where the player's car is shown, browsed and unlocked as a state
 * machine. Awake builds eight vehicle configurations and restores their unlocked and shown flags,
 * the selected car and a pending unlock from PlayerPrefs. The OnGarageStarted message finds the
 * player, chain, hook and joint objects by tag, registers the states and enters INIT. From then on
 * FixedUpdate steps the machine through SHOWROOM and CHANGEVEHICLE. A car that is locked, or
 * unlocked but not yet shown, hangs from a crane hook, and ChangeVehicle slides the shown car out
 * along the forward axis and the next one in.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Garage : FiniteStateMachine
{
	/// <summary>
	/// VOID has empty callbacks. INIT places the car and moves to SHOWROOM on its first exec.
	/// CHANGEVEHICLE runs the slide animation and returns to SHOWROOM when it finishes.
	/// </summary>
	public enum States
	{
		VOID = -1,
		INIT = 0,
		SHOWROOM = 2,
		CHANGEVEHICLE = 3
	}
	
	public Cubemap showroomEnv;
	
	public GameObject playerGo;
	public GameObject playerRef;
	public GameObject chassisRef;
	public GameObject pilotRef;
	public GameObject[] wheelsRef;
	
	/// <summary>
	/// id is used to build the PlayerPrefs keys. Awake adds ids 0 to 7 in order, so list index and
	/// id match.
	/// </summary>
	public class VehicleConfiguration
	{
		public int id;
		public bool unlocked;
		public bool unlockedShowed;
		
		public VehicleConfiguration(int _id)
		{
			id = _id;
		}
	}
	
	/// <summary>
	/// Reads the config at index currentVehicleId; with the list built in Awake this equals the
	/// index itself.
	/// </summary>
	public int CurrentVehicle
	{
		get { return vehicleConfigurationList[currentVehicleId].id; }
	}

	public int LastUnlockedCar
	{
		get { return lastUnlockedCar; }
	}
	
	/// <summary>
	/// Selecting a car also makes it the shown car and writes every garage key to PlayerPrefs
	/// straight away.
	/// </summary>
	public int CurrentVehicleId
	{
		get { return currentVehicleId; }
		set
		{
			currentVehicleId = value;
			showroomVehicleId = currentVehicleId;
			SaveGarage();
		}
	}

	public int ShowroomVehicleId
	{
		get { return showroomVehicleId; }
	}

	public VehicleConfiguration GetVisualizedVehicleConfiguration()
	{
		return vehicleConfigurationList[showroomVehicleId];
	}
	
	/// <summary>
	/// chainY is the height the chain root is pinned to; vehicleY is the resting height of a car on
	/// the floor.
	/// </summary>
	protected float chainY = 10;
	protected float vehicleY = 0.5607721f;
	
	protected bool started;
	protected DD_GameManager gameManager;
	protected DD_Interface interfaces;
	protected DD_SoundsManager soundsManager;
	
	protected bool initialized;
	
	/// <summary>
	/// showroomVehicleId is the list index on display and currentVehicleId the selected one; they
	/// differ while the player browses.
	/// </summary>
	protected int showroomVehicleId;
	protected int currentVehicleId;
	protected int changeVehicleVersus;
	
	protected List<VehicleConfiguration> vehicleConfigurationList;
	
	/// <summary>
	/// -1 means no unlock is waiting to be shown.
	/// </summary>
	protected int lastUnlockedCar;

	/// <summary>
	/// Holds TimeManager's master TotalTime at state entry; exec callbacks measure elapsed time
	/// from it.
	/// </summary>
	protected float _stateEnterTimer;
	
	/// <summary>
	/// Both timers use -1 as "not running"; otherwise they hold the time the fall or the dust
	/// started.
	/// </summary>
	protected float fallTimer;
	protected float fakeDustTimer;

	protected Vector3 fallStartPos;
	
	// short cuts
	public bool isOnChain;
	protected bool isUnlocked;
	protected DD_WheelGraphics[] wheelGraphicsArray;
	protected Rigidbody chainRoot;
	protected Rigidbody hookRb;
	protected HingeJoint joint;
	
	protected GarageCam garageCam;

	/// <summary>
	/// Registers enter, exec and exit callbacks for all four states, then parks the machine in
	/// VOID. Callers guard it with initialized so it runs once.
	/// </summary>
	private void Init()
	{
		fsmObject.AddState((int)States.VOID,
			new FSMObject.Function(OnVoidEnter),
			new FSMObject.Function(OnVoidExec),
			new FSMObject.Function(OnVoidExit)
		);
		
		fsmObject.AddState((int)States.INIT,
			new FSMObject.Function(OnInitEnter),
			new FSMObject.Function(OnInitExec),
			new FSMObject.Function(OnInitExit)
		);
		
		fsmObject.AddState((int)States.SHOWROOM,
			new FSMObject.Function(OnShowroomEnter),
			new FSMObject.Function(OnShowroomExec),
			new FSMObject.Function(OnShowroomExit)
		);
		
		fsmObject.AddState((int)States.CHANGEVEHICLE,
			new FSMObject.Function(OnChangeVehicleEnter),
			new FSMObject.Function(OnChangeVehicleExec),
			new FSMObject.Function(OnChangeVehicleExit)
		);
		
		State = (int)States.VOID;
	}
	
	private void LoadPlayerPrefs()
	{
		for (int i = 0; i < vehicleConfigurationList.Count; i++)
		{
			// A missing key reads as 0, so a car with no saved data is locked and not shown.
			vehicleConfigurationList[i].unlocked = PlayerPrefs.GetInt("veh_" + vehicleConfigurationList[i].id + "_unlocked", 0) == 1;
			vehicleConfigurationList[i].unlockedShowed = PlayerPrefs.GetInt("veh_" + vehicleConfigurationList[i].id + "_unlockedShowed", 0) == 1;
		}

		currentVehicleId = PlayerPrefs.GetInt("currveh", 0);
		// Car 0 is forced unlocked and shown whatever was saved, so at least one car can always
		// sit on the floor.
		vehicleConfigurationList[0].unlocked = true;
		vehicleConfigurationList[0].unlockedShowed = true;
		lastUnlockedCar = PlayerPrefs.GetInt("lastUnlockedCar", -1);
	}

	/// <summary>
	/// Writes the same keys that LoadPlayerPrefs reads.
	/// </summary>
	public void SaveGarage()
	{
		for (int i = 0; i < vehicleConfigurationList.Count; i++)
		{
			PlayerPrefs.SetInt("veh_" + vehicleConfigurationList[i].id + "_unlocked", vehicleConfigurationList[i].unlocked ? 1 : 0);
			PlayerPrefs.SetInt("veh_" + vehicleConfigurationList[i].id + "_unlockedShowed", vehicleConfigurationList[i].unlockedShowed ? 1 : 0);
		}

		PlayerPrefs.SetInt("currveh", currentVehicleId);
		PlayerPrefs.SetInt("lastUnlockedCar", lastUnlockedCar);
	}
	
	/// <summary>
	/// Binds every wheel graphic under go to the VehiclePhysics found under playerRef. It then
	/// keeps each wheel's "_GFX" child as the mesh to spin by hand. wheelsRef slot i follows the
	/// order of GetComponentsInChildren, not gfx.index, and if several children match, the last one
	/// wins.
	/// </summary>
	protected void InitWheels(GameObject go)
	{	
		VehiclePhysics vp = playerRef.GetComponentInChildren<VehiclePhysics>();

		wheelGraphicsArray = go.GetComponentsInChildren<DD_WheelGraphics>();

		foreach (DD_WheelGraphics gfx in wheelGraphicsArray)
		{
			gfx.vehiclePhysics = vp;
			vp.SetWheelGraphics((int)gfx.index, gfx.transform);
		}

		wheelsRef = new GameObject[4];
		for (int i = 0; i < wheelGraphicsArray.Length; i++)
		{
			for (int j =0 ; j < wheelGraphicsArray[i].transform.childCount; j++)
			{
				if (wheelGraphicsArray[i].transform.GetChild(j).name.Contains("_GFX"))
				{
					wheelsRef[i] =  wheelGraphicsArray[i].transform.GetChild(j).gameObject;
				}
			}
		}
	}
	
	/// <summary>
	/// Applies the graphics for id + 1 and moves the chain above _pos. The chain and floor flags
	/// come from showroomVehicleId, not from id.
	/// </summary>
	private void SetupPlayer(int id, Vector3 _pos)
	{
		playerRef.transform.parent.gameObject.GetComponent<VehicleGfxSetup>().SetupVehicleGfx(id + 1);
		
		chainRoot.transform.position = new Vector3(_pos.x, chainY, _pos.z); // prepare to show
		
		VehiclePhysics vp = playerRef.GetComponentInChildren<VehiclePhysics>();
		vp.ForceUpdateGraphics();

		// Locked gives on chain and not isUnlocked. Unlocked but not shown gives on chain and
		// isUnlocked, so the showroom will drop it. Unlocked and shown leaves it off the chain,
		// resting on the floor at vehicleY.
		isOnChain = !(vehicleConfigurationList[showroomVehicleId].unlocked && vehicleConfigurationList[showroomVehicleId].unlockedShowed);
		isUnlocked = vehicleConfigurationList[showroomVehicleId].unlocked && !vehicleConfigurationList[showroomVehicleId].unlockedShowed;
		if (isOnChain == false)
		{
			playerRef.rigidbody.position = new Vector3(_pos.x, vehicleY, _pos.z); // prepare to show
			playerRef.rigidbody.rotation = new Quaternion();
		}

		// The pilot shows only in unlocked cars, and the hook mesh only while a car hangs from it.
		pilotRef.GetComponent<MeshRenderer>().enabled = vehicleConfigurationList[showroomVehicleId].unlocked;
		pilotRef.GetComponent<MeshRenderer>().enabled = vehicleConfigurationList[showroomVehicleId].unlocked;
		hookRb.gameObject.GetComponent<MeshRenderer>().enabled = isOnChain;

	}
	
	
	/// <summary>
	/// Places the shown car at the origin and records that pose in finalPos, the anchor SHOWROOM
	/// holds the car to. ResetJoint then rebuilds the chain pose there across one physics step.
	/// </summary>
	private void OnInitEnter(FSMObject self, float time)
	{
		Debug.Log("*************************** showroomVehicleId " + showroomVehicleId + " curre " + currentVehicleId);

		isOnChain = false;
		isUnlocked = false;
		
		garageCam = Camera.main.gameObject.GetComponent<GarageCam>();
		
		_stateEnterTimer =  TimeManager.Instance.MasterSource.TotalTime;
		
		SetupPlayer(showroomVehicleId, new Vector3(0, vehicleY, 0));
		finalPos = playerRef.rigidbody.position;

		StartCoroutine(ResetJoint(new Vector3(0, vehicleY, 0)));
		
	}
	
	/// <summary>
	/// Turns off auto shift and leaves for SHOWROOM on the first exec, re-pinning the chain root
	/// above finalPos.
	/// </summary>
	private void OnInitExec(FSMObject self, float time)
	{
		playerRef.GetComponent<VehiclePhysics>().AutoShiftEnabled = false;

		State = (int)States.SHOWROOM;
		chainRoot.transform.position = new Vector3(finalPos.x, chainY, finalPos.z);
	}
	
	/// <summary>
	/// Leaving INIT switches the game camera's state machine to its GarageCam state.
	/// </summary>
	private void OnInitExit(FSMObject self, float time)
	{
		FiniteStateMachine cameraFSM = GameCamera.Instance.GetComponent<FiniteStateMachine>();
		cameraFSM.State = (int)GameCamera.States.GarageCam;
	}
	
	/// <summary>
	/// Clears both slide phases and takes prevPos as the baseline for the wheel spin distance.
	/// </summary>
	private void OnChangeVehicleEnter(FSMObject self, float time)
	{
		Debug.Log("--- OnChangeVehicleEnter");
		
		_stateEnterTimer =  TimeManager.Instance.MasterSource.TotalTime;
		
		shiftedOut = false;
		shiftedIn = false;

		garageCam.StartVehicleChanged();

		interfaces.OnChangeVehicleEnter();
		
		prevPos = playerRef.rigidbody.position;

	}
	protected Vector3 finalPos;
	protected Vector3 prevPos;
	
	protected bool shiftedOut;
	protected bool shiftedIn;
	
	/// <summary>
	/// Runs in two phases. In the out phase the ratio is elapsed time × 1.25, so it finishes at 0.8
	/// s and moves the rig along +forward up to 10 units. The next car is then set up at -10 on
	/// that axis. The in phase uses (elapsed − 1), scaled by 0.75 on the chain. For example, at 2 s
	/// a chained car is at ratio 0.75, and it arrives at 1 + 1/0.75 ≈ 2.33 s.
	/// </summary>
	private void OnChangeVehicleExec(FSMObject self, float time)
	{
		float slideDistance = 10;
		Vector3 axis = Vector3.forward;

		if (!shiftedOut)
		{
			float timeRatio = (time - _stateEnterTimer) * 1.25f;
			if (timeRatio >= 1) 
			{
				timeRatio = 1;
				shiftedOut = true;
			}
				
			Vector3 pos = -DALTETEC.Math.DALTETECEasing.EaseInQuad(timeRatio, 0, slideDistance, 1) * -1 * axis + Vector3.up * playerRef.rigidbody.position.y;
			if (isOnChain == false)
			{
				playerRef.rigidbody.position = new Vector3(pos.x, vehicleY, pos.z);
			}

			chainRoot.transform.position = new Vector3(pos.x, chainY, pos.z);
			
			// Runs once, at the end of the out phase: swaps in the car now at showroomVehicleId,
			// plays the crane or car entry sound and resets the chain at the start point.
			if (shiftedOut)
			{
				SetupPlayer(showroomVehicleId ,-slideDistance * axis);
				prevPos = playerRef.rigidbody.position;
				if (isOnChain)
				{
					soundsManager.SendMessage("PlayChain");
					soundsManager.SendMessage("PlayCraneEnter");
				}
				else
				{
					soundsManager.SendMessage("PlayCarEnter");
				}
				StartCoroutine(ResetJoint(-slideDistance * axis)); // prepare show joint 
			}
		}
		else if (shiftedIn == false)
		{
			// Between 0.8 s and 1 s after entry this ratio is still negative.
			float timeRatio = (time - _stateEnterTimer - 1) * (isOnChain ? 0.75f : 1);
			if (timeRatio >= 1) 
			{
				timeRatio = 1;
				shiftedIn = true;
			}
			Vector3 pos = DALTETEC.Math.DALTETECEasing.EaseOutQuad(timeRatio, slideDistance, -slideDistance, 1) * -1 * axis + Vector3.up * playerRef.rigidbody.position.y;
			if (isOnChain == false)
			{
				playerRef.rigidbody.position = new Vector3(pos.x, vehicleY, pos.z);
			}
				
			chainRoot.transform.position = new Vector3(pos.x, chainY, pos.z);
		}
		
		
		// Both phases done: the chain root's x and z become the new showroom anchor.
		if (shiftedOut && shiftedIn)
		{
			finalPos = chainRoot.transform.position;
			Debug.Log("State = (int)States.SHOWROOM");
			State = (int)States.SHOWROOM;
		}
		
		// On the floor, the wheels turn in proportion to the horizontal distance moved this step.
		// For example, 0.55 units gives 360 × 0.55 / 2.1991148 ≈ 90 degrees. The loop expects four
		// entries in wheelsRef.
		if (isOnChain == false)
		{
			Vector3 delta = playerRef.rigidbody.position - prevPos;
			delta.y = 0;
			float dist = delta.magnitude;

			if (wheelsRef != null)
			{
				for (int i = 0; i < 4; i++)
				{
					Transform wheelT = wheelsRef[i].transform;
					wheelT.RotateAroundLocal(-Vector3.right, 360*dist / 2.1991148f);
				}
			}
			prevPos = playerRef.rigidbody.position;
		}

		
		// Dust is forced on while a floor car slides, and off for a hanging one.
		foreach (DD_WheelGraphics gfx in wheelGraphicsArray)
		{
			gfx.ForceDustParticles = !isOnChain;
		}
		
		
		
		if (isOnChain)
		{
			PlaceVehicleOnChain();
		}
		
		// Zeroing the hook's velocity every step stops the slide from making it swing.
		if (!hookRb.isKinematic)
		{
			hookRb.velocity = new Vector3();
		}
	}
	
	
	
	
	
	private void OnChangeVehicleExit(FSMObject self, float time)
	{
		garageCam.EndVehicleChanged();
		interfaces.OnChangeVehicleExit();
	}
	
	/// <summary>
	/// Puts the car at a fixed point in the hook's local space (0, -7, 0.35) with the hook's
	/// rotation, so it follows the hook.
	/// </summary>
	private void PlaceVehicleOnChain()
	{
		playerRef.rigidbody.position = hookRb.gameObject.transform.TransformPoint(new Vector3(0,-7,0.35f));
		playerRef.rigidbody.rotation = hookRb.gameObject.transform.rotation;
	}
	
	/// <summary>
	/// Freezes and teleports the chain root, the hook (0.7 below chainY) and the joint (6.69 below
	/// the hook in its local space) into an upright, motionless pose above p. After one physics
	/// step the hook stays frozen only in Y and the joint is freed. The chain root stays kinematic
	/// and fully frozen.
	/// </summary>
	private IEnumerator ResetJoint(Vector3 p)
	{
		chainRoot.transform.position = new Vector3(p.x, chainY, p.z);
		chainRoot.transform.rotation = new Quaternion();
		
		hookRb.transform.position = new Vector3(p.x, chainY - 0.7f, p.z);
		hookRb.transform.rotation = new Quaternion();

		hookRb.velocity = new Vector3();
		hookRb.angularVelocity = new Vector3(0,0,0);
		
		joint.transform.position = hookRb.transform.TransformPoint(new Vector3(0, -6.69f, 0));
		joint.transform.rotation = new Quaternion();
		
		joint.rigidbody.velocity = new Vector3();
		joint.rigidbody.angularVelocity = new Vector3();
		
		chainRoot.constraints = RigidbodyConstraints.FreezeAll;
		hookRb.constraints = RigidbodyConstraints.FreezeAll;
		joint.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		
		chainRoot.isKinematic = true;
		hookRb.isKinematic = true;
		joint.rigidbody.isKinematic = true;
		
		// Physics resumes only after this step, so the teleported poses are in place before the
		// bodies move again.
		yield return new WaitForFixedUpdate();

		hookRb.constraints = RigidbodyConstraints.FreezePositionY;
		joint.rigidbody.constraints = RigidbodyConstraints.None;
		
		hookRb.isKinematic = false;
		joint.rigidbody.isKinematic = false;
		
	}
	
	/// <summary>
	/// Resets both timers to -1 and turns off forced dust when the showroom starts.
	/// </summary>
	private void OnShowroomEnter(FSMObject self, float time)
	{
		Debug.Log("GARAGE OnShowroomEnter isOnChain " + isOnChain + " isUnlocked " + isUnlocked);
		
		_stateEnterTimer =  TimeManager.Instance.MasterSource.TotalTime;
		
		fallTimer = -1;
		fakeDustTimer = -1;
		
		foreach (DD_WheelGraphics gfx in wheelGraphicsArray)
		{
			gfx.ForceDustParticles = false;
		}
	}
	
	private void OnShowroomExec(FSMObject self, float time)
	{
		// A chained car that has been unlocked is released one second after entering the showroom,
		// and the level is told it was unchained.
		if (isOnChain && isUnlocked && time - _stateEnterTimer > 1)
		{
			isOnChain = false;
			
			fallStartPos = playerRef.rigidbody.position;
			fallTimer = time;
			
			LevelRoot.Instance.BroadcastMessage("GarageVehicleUnchained");
		}
		
		
		chainRoot.transform.position = new Vector3(finalPos.x, chainY, finalPos.z);
		
		if (isOnChain)
		{
			PlaceVehicleOnChain();
		}
		else
		{
			if (fallTimer > 0)
			{
				// The fall takes 0.2 s (ratio × 5) from the release point to the floor above
				// finalPos. At ratio 1 it broadcasts the landing and starts the dust timer.
				float timeRatio = ((time - fallTimer) * 5);
				if (timeRatio > 1)
				{
					timeRatio = 1;
					fallTimer = -1;
					LevelRoot.Instance.BroadcastMessage("GarageVehicleLanded");
					fakeDustTimer = time;
				}
				
				playerRef.rigidbody.position = Vector3.Slerp(fallStartPos, new Vector3(finalPos.x, vehicleY, finalPos.z), timeRatio);
				playerRef.rigidbody.rotation = Quaternion.Slerp(playerRef.rigidbody.rotation, new Quaternion(), timeRatio);
			}
			else
			{
				// Outside a fall, the car is pinned flat at the anchor every physics step.
				playerRef.rigidbody.position = new Vector3(finalPos.x, vehicleY, finalPos.z);
				playerRef.rigidbody.rotation = new Quaternion();
			}
			
		}
		
		// Dust after a landing lasts 0.75 s.
		if (fakeDustTimer > 0 && time - fakeDustTimer > 0.75f)
		{
			fakeDustTimer = -1;
		}
		
		foreach (DD_WheelGraphics gfx in wheelGraphicsArray)
		{
			gfx.ForceDustParticles = fakeDustTimer > 0;
		}
		
		
	}

	private void OnShowroomExit(FSMObject self, float time)
	{
	}
	
	
	private void OnVoidEnter(FSMObject self, float time)
	{
	}
	
	private void OnVoidExec(FSMObject self, float time)
	{
	}
	
	private void OnVoidExit(FSMObject self, float time)
	{
	}


	/// <summary>
	/// Builds configurations for ids 0 to 7, then overlays saved data and finds the interface by
	/// its "Interface" tag.
	/// </summary>
	void Awake()
	{
		vehicleConfigurationList = new List<VehicleConfiguration>();
		
		VehicleConfiguration vc0 = new VehicleConfiguration(0);
		vehicleConfigurationList.Add(vc0);

		vc0 = new VehicleConfiguration(1);
		vehicleConfigurationList.Add(vc0);

		vc0 = new VehicleConfiguration(2);
		vehicleConfigurationList.Add(vc0);

		vc0 = new VehicleConfiguration(3);
		vehicleConfigurationList.Add(vc0);

		vc0 = new VehicleConfiguration(4);
		vehicleConfigurationList.Add(vc0);

		vc0 = new VehicleConfiguration(5);
		vehicleConfigurationList.Add(vc0);

		vc0 = new VehicleConfiguration(6);
		vehicleConfigurationList.Add(vc0);

		vc0 = new VehicleConfiguration(7);
		vehicleConfigurationList.Add(vc0);

		currentVehicleId = 0;
		LoadPlayerPrefs();
		
		
		started = false;
		initialized = false;
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<DD_Interface>();
	}

	void Update()
	{
		// Does nothing once initialized. Before that it builds the states and enters INIT only
		// after OnGarageStarted has set started.
		if (!initialized)
		{
			if (started)
			{
				Init();
				initialized = true;
				fsmObject.State = (int)States.INIT;
			}
			return;
		}
	}
	
	/// <summary>
	/// Steps the garage machine only while the garage is started and set up, then forces the main
	/// camera's state machine to update right after it.
	/// </summary>
	void FixedUpdate()
	{
		if (!started || !initialized)
		{
			return;
		}
		
		fsmObject.Update();
		
		Camera.main.gameObject.GetComponent<FiniteStateMachine>().ForceUpdate();
	}
	
	
	/// <summary>
	/// Sets up the selected car (currentVehicleId, not the shown one) and its sounds for play, and
	/// requests a material refresh. Clearing started stops FixedUpdate from stepping the garage.
	/// </summary>
	void OnLevelStarted()
	{
		Debug.Log("*** GARAGE OnLevelStarted *** " + currentVehicleId);
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_GameManager>();
		soundsManager = GameObject.FindGameObjectWithTag("GameSoundManager").GetComponent<DD_SoundsManager>();
		
		playerGo = GameObject.FindGameObjectWithTag("Player");
		
		InitPlayerGo();
		
		playerRef.transform.parent.gameObject.GetComponent<VehicleGfxSetup>().SetupVehicleGfx(currentVehicleId + 1);
		
		playerRef.GetComponent<DD_VehicleSounds>().Init();

		playerGo.SendMessage("OnCarMaterialChanged", SendMessageOptions.DontRequireReceiver); // change material

		started = false;
	}
	
	/// <summary>
	/// Parks the machine in VOID, whose callbacks do nothing.
	/// </summary>
	void OnGarageEnd()
	{
		State = (int)States.VOID;
	}
	
	/// <summary>
	/// Searches only the direct children of the player for "veh_chassis" (and its "Pilot" child)
	/// and "veh_chassis_rb". If a name is not found, the field keeps its earlier value.
	/// </summary>
	private void InitPlayerGo()
	{
		int n = playerGo.transform.GetChildCount();
		for(int i=0; i < n; i++)
		{
			if (playerGo.transform.GetChild(i).name.Equals("veh_chassis"))
			{
				chassisRef = playerGo.transform.GetChild(i).gameObject;
				for(int c=0; c < chassisRef.transform.childCount; c++)
				{
					if (chassisRef.transform.GetChild(c).name.Equals("Pilot"))
						pilotRef = chassisRef.transform.GetChild(c).gameObject;
				}
			}
			
			if (playerGo.transform.GetChild(i).name.Equals("veh_chassis_rb"))
				playerRef = playerGo.transform.GetChild(i).gameObject;
		}
		
		InitWheels(playerGo);
	}
	
	/// <summary>
	/// Finds every reference before the states run. Collisions between the car and the chain parts
	/// are ignored, and the car's sounds and keyboard input are turned off.
	/// </summary>
	void OnGarageStarted()
	{
		Debug.Log("*** OnGarageStarted ***");
		
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_GameManager>();
		soundsManager = GameObject.FindGameObjectWithTag("GameSoundManager").GetComponent<DD_SoundsManager>();
		
		playerGo = GameObject.FindGameObjectWithTag("Player");
		
		InitPlayerGo();
		
		playerGo.GetComponentInChildren<PlacerOnGround>().gameObject.GetComponent<MeshRenderer>().enabled = false; // hide placer on ground mesh
		
		GameObject chainGo = GameObject.FindGameObjectWithTag("Chain");
		hookRb = chainGo.GetComponent<Rigidbody>();
		
		GameObject chainRootGo = GameObject.FindGameObjectWithTag("ChainRoot");
		chainRoot = chainRootGo.GetComponent<Rigidbody>();
		
		GameObject jointGo = GameObject.FindGameObjectWithTag("ChainJoint");
		joint = jointGo.GetComponent<HingeJoint>();

		Physics.IgnoreCollision(playerRef.rigidbody.collider, joint.collider, true);
		Physics.IgnoreCollision(playerRef.rigidbody.collider, hookRb.gameObject.collider, true);
		Physics.IgnoreCollision(playerRef.rigidbody.collider, chainRoot.gameObject.collider, true);
		
		playerRef.GetComponent<DD_VehicleSounds>().enabled = false;
		
		playerRef.GetComponent<PlayerKeyboardInputs>().enabled = false;
		

		started = true;
		
		// Every visit opens the showroom on the selected car, or once on the car just unlocked.
		if (!initialized)
		{
			Init();
			initialized = true;
		}
		// Opens on the selected car, unless an unlock is pending. In that case it opens on the
		// unlocked car and clears the pending value, and the cleared value is not saved until the
		// next SaveGarage.
		showroomVehicleId = currentVehicleId;
		if (lastUnlockedCar >= 0)
		{
			showroomVehicleId = lastUnlockedCar;
			lastUnlockedCar = -1;
		}
		
		fsmObject.State = (int)States.INIT;
	}
	
	/// <summary>
	/// Ids past the end of the list are ignored. The car is marked unlocked but not shown and made
	/// the pending unlock, and the garage is saved.
	/// </summary>
	public void UnlockVehicle(int id)
	{
		if (id < vehicleConfigurationList.Count)
		{
			vehicleConfigurationList[id].unlocked = true;
			vehicleConfigurationList[id].unlockedShowed = false;
			lastUnlockedCar = id;

			SaveGarage();

			Debug.Log("UnlockVehicle " + id);
		}
	}
	
	/// <summary>
	/// Refreshes the player references and mutes the car, without touching the chain.
	/// </summary>
	public void PrepareVehicleForGarage()
	{
		playerGo = GameObject.FindGameObjectWithTag("Player");
		
		InitPlayerGo();
		
		playerRef.GetComponent<DD_VehicleSounds>().enabled = false;
	}
	
	/// <summary>
	/// The exit sound depends on whether the car leaving hangs from the chain. The new index wraps
	/// once, so with eight cars 7 + 1 becomes 0 and 0 − 1 becomes 7.
	/// </summary>
	public void ChangeVehicle(int versus)
	{
		Debug.Log("ChangeVehicle " + versus + " showroomVehicleId " + showroomVehicleId);
		
		if (isOnChain)
		{
			soundsManager.SendMessage("StopChain");
			soundsManager.SendMessage("PlayCraneExit");
		}
		else
			soundsManager.SendMessage("PlayCarExit");
		
		showroomVehicleId += versus;
		if (showroomVehicleId > vehicleConfigurationList.Count - 1)
			showroomVehicleId = 0;
		if (showroomVehicleId < 0)
			showroomVehicleId = vehicleConfigurationList.Count - 1;
		
		Debug.Log("ChangeVehicle " + versus + " showroomVehicleId " + showroomVehicleId);
		
		changeVehicleVersus = versus;
		State = (int)States.CHANGEVEHICLE;
	}
}
