/*
 * Spawns and tracks the opponent cars and limits how many of them attack the player at once.
 * OnLevelStarted runs once per instance. It caches the run-away points, then places carOnStart
 * cars on their start markers. During the race, LateUpdate adds backup cars on the ramp on a
 * timer. It also destroys wrecks when the total number of cars goes over maxVehiclesInWorld. Cars
 * report back by message: OpponentReachedArena adds a car to the live list, OnVehicleElimination
 * moves it to the dead list, and the attack notifications keep attackingPlayerList in step. A
 * static Instance exposes the single manager.
 */
using UnityEngine;
using System.Collections.Generic;

using DALTETEC;
using DALTETEC.Core;
using DALTETEC.Utils;
using DALTETEC.Math;
using DALTETEC.Game;


public class OpponentManager : MonoBehaviour
{
	public GameObject 		carPrefab;
	public int				maxOpponents = 1;
	/// <summary>
	/// A negative value turns off the removal of wrecks in LateUpdate.
	/// </summary>
	public int				maxVehiclesInWorld = -1;
	public int				carOnStart;
	public int				maxPlayerAttackCount = 2;
	
	public float			firstSpawnDeltaTime = 5.0f;
	public float			spawnDeltaTime = 3.0f;
	public List<int>		opponentIdxList;
	
	protected DD_GameManager	gameManager;
	protected DD_SoundsManager	soundsManager;
	
	protected GameObject		cameraGo;
	protected	List<GameObject>	opponentList;
	protected	List<GameObject>	deadOpponentList;
	protected float				removeDeadOpponentTimer = -1;
	protected GameObject[]		carStartPos; 
	protected GameObject		carStartPosOnRamp; 
	protected bool				started = false;
	protected bool				playerReachedArena = false;
	/// <summary>
	/// Set to -1 when no spawn is scheduled. LateUpdate then schedules one at firstSpawnDeltaTime
	/// from the current time.
	/// </summary>
	protected float				nextSpawnTime = -1;
	protected int				spawnIdx = 0; //for vehicle types
	protected int				spawnCount = 0; //for naming
	protected Vector3[]			runAwayPositions;
	protected bool				_aiEnabled;

	protected List<GameObject>  attackingPlayerList;
	
	protected static OpponentManager instance = null;

	public static OpponentManager Instance {
		get { return instance; }
	}
	
	public List<GameObject> OpponentList {
		get { return opponentList; }
	}
	
	protected GameObject trapGo;
	protected bool 		 trapActivating = false;
	protected bool 		 trapTriggerActive = false;

	protected GameObject playerRef;
	
	void OnLevelStarted()
	{
		// The guard makes a second OnLevelStarted message do nothing.
		if (started) return;
		
		playerRef = GameObject.FindGameObjectWithTag("Player").transform.Find("veh_chassis_rb").gameObject;
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_GameManager>();
		started = true;
		
		soundsManager = GameObject.FindGameObjectWithTag("GameSoundManager").GetComponent<DD_SoundsManager>();
		
		cameraGo = GameObject.FindGameObjectWithTag("MainCamera");
		carStartPos = GameObject.FindGameObjectsWithTag("CarStartPos");
		carStartPosOnRamp = GameObject.FindGameObjectWithTag("CarStartPosOnRamp");
		
		GameObject[] runawayObjs = GameObject.FindGameObjectsWithTag("RunAway");
		int size = runawayObjs.Length;
		runAwayPositions = new Vector3[size];
		// Only the marker positions are kept. The marker objects themselves are destroyed.
		for (int i = 0; i < size; i++)
		{
			runAwayPositions[i] = runawayObjs[i].transform.position;
			GameObject.Destroy(runawayObjs[i]);
		}
		
		//start cars
		attackingPlayerList = new List<GameObject>();
		
		// SpawnOpponent increments spawnCount, so car i takes carStartPos[i]. carOnStart must
		// therefore not exceed the number of CarStartPos markers.
		for (int i = 0; i < carOnStart; i++) 
		{
			SpawnOpponent(carPrefab, spawnCount, false);	
		}
		
		trapActivating = false;
		trapTriggerActive = false;
	}
	
	void IsPlayerAiEnabled(bool flag) 
	{
		_aiEnabled = flag;
	}
	
	void TrapActivating(bool value)
	{
		trapActivating = value;
	}
	
	void TrapTriggerActive(bool value)
	{
		trapTriggerActive = value;
	}
	
	public bool isCarDead(GameObject carRef) 
	{
		// Only cars still in deadOpponentList count. A wreck removed by RemoveDeadVehicle is no
		// longer reported as dead.
		if (deadOpponentList.IndexOf(carRef) >= 0) return true; 
		return false;
	}
	
	public bool CanGoOverTrap()
	{
		return trapActivating;
	}
	
	/// <summary>
	/// While the trap is active or activating, Random.Range(0,100) returns 0 to 99. Values 71 to 99
	/// pass, which gives a 29% chance of heading to the trap. Otherwise it returns the run-away
	/// point farthest from p, measured by squared distance. With no points it returns the zero
	/// vector.
	/// </summary>
	public Vector3 GetRunAwayPos(Vector3 p)
	{
		if (trapTriggerActive || trapActivating) 
		{
			int rng = Random.Range(0,100); 
			if (rng > 70) 
			{
				return trapGo.transform.position;	
			}
		}
		int maxIdx = -1;
		float maxD = -1.0f;
		for (int i = 0; i < runAwayPositions.Length; i++) 
		{
			float d = (runAwayPositions[i] - p).sqrMagnitude;
			if (d > maxD) 
			{
				maxD = d;
				maxIdx = i;
			}
		}
		if (maxIdx < 0) return new Vector3();
		return runAwayPositions[maxIdx];
	}
	
	public bool CanAttackPlayer()
	{
		// All three conditions must hold: fewer attackers than the cap, the player has reached the
		// arena, and the game is in the Race state.
		return attackingPlayerList.Count < maxPlayerAttackCount 
			&& playerReachedArena 
			&& gameManager.GameState == DD_GameManager.GameStates.Race;
	}
	
	/// <summary>
	/// When the cap is reached, the attacker farthest from the player is sent StopAttackingPlayer.
	/// The list itself is not shrunk here, and the new car is always added.
	/// </summary>
	public void NotifyAttackPlayerForced(GameObject carGo)
	{
		if (attackingPlayerList.Count >= maxPlayerAttackCount) 
		{
			int maxIdx = -1;
			float maxD = 0.0f;
			float d = 0;
			for (int i = 0; i < attackingPlayerList.Count; i++) 
			{
				d = (playerRef.transform.position - attackingPlayerList[i].GetComponentInChildren<Rigidbody>().transform.position).magnitude;
				if (maxD < d) 
				{
					maxD = d;
					maxIdx = i;
				}
			}
			if (maxIdx >= 0) 
			{
				attackingPlayerList[maxIdx].BroadcastMessage("StopAttackingPlayer", SendMessageOptions.DontRequireReceiver);	
			}
		}
		attackingPlayerList.Add(carGo);
	}
	
	/// <summary>
	/// Unlike the forced version, this does not check maxPlayerAttackCount. A car added twice
	/// appears twice in the list.
	/// </summary>
	public void NotifyAttackPlayer(GameObject carGo)
	{
		attackingPlayerList.Add(carGo);
	}
	
	public void NotifyStopAttackPlayer(GameObject carGo)
	{
		attackingPlayerList.Remove(carGo);
	}
	
	/// <summary>
	/// idx selects the start marker (ground spawns only) and the graphics variant. For example,
	/// with 3 entries in opponentIdxList, idx 4 uses opponentIdxList[1].
	/// </summary>
	protected void SpawnOpponent(GameObject source, int idx, bool onRamp)
	{
		Vector3 pos;
		Quaternion rot;
		
		if (!onRamp) 
		{
			GameObject startPos = carStartPos[idx];
			pos = startPos.transform.position;
			rot = startPos.transform.rotation;
		} 
		else 
		{
			pos = carStartPosOnRamp.transform.position;
			rot = carStartPosOnRamp.transform.rotation;
		}
		
		int gfxIdx = opponentIdxList[idx % opponentIdxList.Count];
		GameObject car = Instantiate(source, pos, rot) as GameObject;
		
		car.tag = "Opponent";

		//remove unnecessary comps
		TurboBoost turboBoost = car.GetComponentInChildren<TurboBoost>();
		// DestroyImmediate is used instead of the deferred Destroy, so these player-only
		// components are already gone when RefreshInputs and Init run below in the same frame.
		DestroyImmediate(turboBoost);
		   
		PlayerKeyboardInputs playerInputs = car.GetComponentInChildren<PlayerKeyboardInputs>();
		DestroyImmediate(playerInputs);
		
		
		PlayerInterface playerInterface = car.GetComponentInChildren<PlayerInterface>();
		DestroyImmediate(playerInterface.gameObject);
		
		//init ai, player inputs
		car.GetComponentInChildren<VehiclePhysics>().RefreshInputs();
		car.GetComponentInChildren<VehicleController>().Init();
		
		//disable ai signaler
		PlayerAISignaler signaler = car.GetComponentInChildren<PlayerAISignaler>();
		DestroyImmediate(signaler);
		
		ShakeOnTrap shakeOnTrap = car.GetComponentInChildren<ShakeOnTrap>();
		DestroyImmediate(shakeOnTrap);
		
		//gfx init
		car.GetComponent<VehicleGfxSetup>().SetupVehicleGfx(gfxIdx); //init gfx vehicle
		
		//back up opponents are weaker
		Health health = car.GetComponentInChildren<Health>();
		// energyCoeff and minDamageForDead are given fixed values here for every spawned opponent.
		health.Energy = 100.0f;
		health.energyCoeff = 1.2f;
		health.minDamageForDead = 4.0f;
		
		DD_VehicleSounds vsounds = car.GetComponentInChildren<DD_VehicleSounds>();
		vsounds.volCoeff = 0.6f;
		
		//name them
		spawnCount++;
		car.name = "opponent_" + spawnCount;
		
		car.transform.parent = LevelRoot.Instance.Root;
		
		//go to autopilot, ai
		DD_VehicleAi ai = car.GetComponentInChildren<DD_VehicleAi>();
		ai.initialState = onRamp ? DD_VehicleAi.States.StartRamp : DD_VehicleAi.States.RunAway;		
		
		StartWallTriggerHandler wallHandler = car.GetComponentInChildren<StartWallTriggerHandler>();
		wallHandler.OnRamp = onRamp;
		
		// Ramp cars start driving down the ramp and receive OnStartRace right away. They join
		// opponentList only through OpponentReachedArena, so they do not count toward maxOpponents
		// until then.
		car.BroadcastMessage("OnLevelStarted");
		if (onRamp) 
		{		
			car.BroadcastMessage("OnStartRace");
		}
		
		if (!onRamp) opponentList.Add(car);
	}
	
	/// <summary>
	/// Moves the car from the live list to the dead list and drops it from the attackers. The spawn
	/// timer restarts, so the next backup car arrives spawnDeltaTime after this elimination.
	/// </summary>
	void OnVehicleElimination(GameObject carGo)
	{
		deadOpponentList.Add(carGo);
		opponentList.Remove(carGo);
		attackingPlayerList.Remove(carGo);
		
		float t = TimeManager.Instance.MasterSource.TotalTime;
		nextSpawnTime = t + spawnDeltaTime;		
	}
	
	void OpponentReachedArena(GameObject carGo) 
	{
		opponentList.Add(carGo);
	}
	
	void PlayerReachedArena()
	{
		playerReachedArena = true;
	}
	
	void Awake()
	{
		// Only one manager may exist at a time. OnDestroy clears the slot again.
		Asserts.Assert(null == instance);
		instance = this;
		
		opponentList = new List<GameObject>();
		deadOpponentList = new List<GameObject>();
		removeDeadOpponentTimer = -1;
		spawnCount = 0;
		spawnIdx = 0;
		nextSpawnTime = -1;
		
		trapGo = GameObject.FindGameObjectWithTag("Trap");
		
		started = false;
		playerReachedArena = false;
	}
	
	//back up the players with drones
	void LateUpdate()
	{
		if (!started) return;
		
		float t = TimeManager.Instance.MasterSource.TotalTime;
		
		//spawn
	bool canSpawn = true;
		if (_aiEnabled) canSpawn = false;
		if (gameManager.GameState != DD_GameManager.GameStates.Race) canSpawn = false;
		if (maxOpponents <= opponentList.Count) canSpawn = false; 
		
		if (canSpawn)
		{
			// Example: if spawning first becomes possible at t=10, the first car comes at 15, and
			// later ones come every 3 seconds after each spawn.
			if (nextSpawnTime < 0.0f) nextSpawnTime = t + firstSpawnDeltaTime;
			
			if (t >= nextSpawnTime) 
			{
				SpawnOpponent(carPrefab, spawnCount, true);
				
				nextSpawnTime = t + spawnDeltaTime;
			}
		}

		//destroy broken cars before 
		if (maxVehiclesInWorld >= 0) 
		{
			// Removal is throttled to one car per half second. The timer starts at -1, so the
			// first check passes immediately.
			if (t - removeDeadOpponentTimer > 0.5f) 
			{
				// Example: with a cap of 4, three live and two dead cars make 5, so one wreck is
				// removed.
				if (deadOpponentList.Count + opponentList.Count > maxVehiclesInWorld) 
				{
					RemoveDeadVehicle();
					removeDeadOpponentTimer = t;
				}
			}
		}
	}
	
	/// <summary>
	/// Picks the wreck whose offset from the camera points most against the camera's forward
	/// direction, that is, the one farthest behind the view. maxdot starts at -1, so a wreck more
	/// than one unit ahead along the forward axis is never picked. If every wreck is like that,
	/// nothing is removed and the method returns false.
	/// </summary>
	bool RemoveDeadVehicle()
	{
		Debug.Log("******************************** RemoveDeadVehicle");
		
		float dot = -1;
		
		float maxdot = -1;
		int maxIdx = -1;
		Vector3 cp = cameraGo.transform.position; 
		Vector3 cf = cameraGo.transform.forward; 
		
		for (int i = 0; i < deadOpponentList.Count; i++) 
		{
			Vector3 v = deadOpponentList[i].GetComponentInChildren<VehiclePhysics>().gameObject.transform.position - cp; 
			dot = -Vector3.Dot(v,cf);
			if (dot > maxdot) 
			{
				maxdot = dot;
				maxIdx = i;
			}
		}
		
		if (maxIdx >= 0) 
		{
			GameObject veh =  deadOpponentList[maxIdx];
			
			deadOpponentList.RemoveAt(maxIdx);
			
			DestroyImmediate(veh);
			return true;
		}
		return false;
	}
	
	void OnDestroy()
	{
		Asserts.Assert(this == instance);
		instance = null;
	}
}
