/*
 * Tracks per-level racing achievements, persists whether each one is done in PlayerPrefs, and
 * announces completions and failures by broadcasting messages from LevelRoot. Awake loads a fixed
 * table of seven levels, each holding one achievement with its saved done flag and a target value.
 * OnLevelStarted must run first: it finds the game manager and player, and arms a check flag for
 * each achievement not yet done. During the race, event methods count progress or mark failure.
 * About one second after OnLevelEnd, Update settles the outcome once. SaveAchievements writes
 * flags back under the same keys Awake reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class DD_Achievements : MonoBehaviour 
{
	protected DD_GameManager gameManager;

	protected DD_SoundsManager soundsManager;

	/// <summary>
	/// Holds one achievement's state: done is the in-memory completion flag, and value is the
	/// threshold its check compares against (0 where no threshold is used).
	/// </summary>
	public class AchievementInfo
	{
		public bool done;

		public float value;

		public AchievementInfo(bool _done, float _value = 0f)
		{
			done = _done;
			value = _value;
		}
	}
	
	public enum AchievementType
	{
		/// <summary>
		/// Members after TRAP_ACTIVATION take the next integers in order, so ENERGY_MIN is 4.
		/// </summary>
		NONE = 0,
		TRAP_ACTIVATION = 1,
		NEVER_COME_UNDER_TRAP,
		COLLISIONS_WITH_TURBO,
		ENERGY_MIN
	}
	
	protected bool started;
	protected GameObject playerRef;
	protected TurboBoost turboBoost;
	
	/// <summary>
	/// Set only by OnLevelStarted and cleared by GoToOffgame; Update does nothing while it is
	/// false.
	/// </summary>
	protected bool racing;
	
	/// <summary>
	/// Each *Check flag is true only while that achievement is still open in the current run, so
	/// its event handler acts at most until it completes or fails.
	/// </summary>
	protected bool collisionWithTurboCheck;
	
	protected bool energyMinCheck;
	protected bool energyMinFailed;
	
	protected bool neverComeUnderTrapCheck;
	protected bool neverComeUnderTrapFailed;
	
	protected bool trapActivationCheck;
	
	/// <summary>
	/// Time of the last OnLevelEnd on the TimeManager master clock; any value of 0 or less means no
	/// end is waiting to be settled.
	/// </summary>
	protected float levelEndTime = -1;
	
	protected int trapActivationCount;
	
	protected int collisionWithTurboCount;

	/// <summary>
	/// Indexed by LevelId, so entry 0 is level 1 and the PlayerPrefs keys use index + 1; a LevelId
	/// outside 0..6 throws when indexing.
	/// </summary>
	protected List<Dictionary<AchievementType, AchievementInfo>> achievementsList;

	/// <summary>
	/// True when no achievement of the current level was open at start; it then blocks end-of-level
	/// reporting and makes HasCompletedLevelAchievements return false.
	/// </summary>
	protected bool achievementsAlreadyCompleted;

	void Awake()
	{
		// Keys are "levN_TYPE" with N = list index + 1; a missing key reads 0, so done starts
		// false. For example, index 1 loads "lev2_TRAP_ACTIVATION" with a target of 7 activations.
		achievementsList = new List<Dictionary<AchievementType, AchievementInfo>>();
		Dictionary<AchievementType, AchievementInfo> lvl1 = new Dictionary<AchievementType, AchievementInfo>();
		lvl1.Add(AchievementType.NEVER_COME_UNDER_TRAP, new AchievementInfo(PlayerPrefs.GetInt("lev1_NEVER_COME_UNDER_TRAP", 0) == 1));
		achievementsList.Add(lvl1);
		Dictionary<AchievementType, AchievementInfo> lvl2 = new Dictionary<AchievementType, AchievementInfo>();
		lvl2.Add(AchievementType.TRAP_ACTIVATION, new AchievementInfo(PlayerPrefs.GetInt("lev2_TRAP_ACTIVATION", 0) == 1, 7));
		achievementsList.Add(lvl2);
		Dictionary<AchievementType, AchievementInfo> lvl3 = new Dictionary<AchievementType, AchievementInfo>();
		lvl3.Add(AchievementType.COLLISIONS_WITH_TURBO, new AchievementInfo(PlayerPrefs.GetInt("lev3_COLLISIONS_WITH_TURBO", 0) == 1, 5));
		achievementsList.Add(lvl3);
		Dictionary<AchievementType, AchievementInfo> lvl4 = new Dictionary<AchievementType, AchievementInfo>();
		lvl4.Add(AchievementType.ENERGY_MIN, new AchievementInfo(PlayerPrefs.GetInt("lev4_ENERGY_MIN", 0) == 1, 30));
		achievementsList.Add(lvl4);
		Dictionary<AchievementType, AchievementInfo> lvl5 = new Dictionary<AchievementType, AchievementInfo>();
		lvl5.Add(AchievementType.NEVER_COME_UNDER_TRAP, new AchievementInfo(PlayerPrefs.GetInt("lev5_NEVER_COME_UNDER_TRAP", 0) == 1));
		achievementsList.Add(lvl5);
		Dictionary<AchievementType, AchievementInfo> lvl6 = new Dictionary<AchievementType, AchievementInfo>();
		lvl6.Add(AchievementType.TRAP_ACTIVATION, new AchievementInfo(PlayerPrefs.GetInt("lev6_TRAP_ACTIVATION", 0) == 1, 10));
		achievementsList.Add(lvl6);
		Dictionary<AchievementType, AchievementInfo> lvl7 = new Dictionary<AchievementType, AchievementInfo>();
		lvl7.Add(AchievementType.COLLISIONS_WITH_TURBO, new AchievementInfo(PlayerPrefs.GetInt("lev7_COLLISIONS_WITH_TURBO", 0) == 1, 10));
		achievementsList.Add(lvl7);
	}

	void Update () 
	{
		if (!racing)
			return;
		if (playerRef == null)
			return;
		
		// Settles the level only after more than one second of master-clock time has passed since
		// OnLevelEnd. Resetting levelEndTime first makes this block run once per level end.
		if (levelEndTime > 0 && TimeManager.Instance.MasterSource.TotalTime - levelEndTime > 1f)
		{
			levelEndTime = -1;
			int levelId = gameManager.LevelId;
			Dictionary<AchievementType, AchievementInfo> levelAchievements = achievementsList[levelId];
			AchievementInfo ai;
			if (levelAchievements.TryGetValue(AchievementType.ENERGY_MIN, out ai))
			{
				if (!achievementsAlreadyCompleted)
				{
					// ENERGY_MIN succeeds only if the race ended as Finished and energy never
					// dropped below the target. A value that was already done is reported as
					// completed again.
					if (gameManager.GameOverType == DD_GameManager.GameOverTypes.Finished && !energyMinFailed)
						ai.done = true;
					if (ai.done)
					{
						LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.ENERGY_MIN, SendMessageOptions.DontRequireReceiver);
						Debug.Log("ENERGY_MIN Achievement COMPLETED!");
					}
					else
					{
						LevelRoot.Instance.BroadcastMessage("AchievementFailed", AchievementType.ENERGY_MIN, SendMessageOptions.DontRequireReceiver);
						Debug.Log("ENERGY_MIN Achievement FAILED!");
					}
				}
			}
			if (levelAchievements.TryGetValue(AchievementType.COLLISIONS_WITH_TURBO, out ai))
			{
				if (!achievementsAlreadyCompleted)
				{
					// Success for these count-based achievements was already broadcast mid-race,
					// so only failure is reported here. Reaching the count but not finishing still
					// clears done.
					if (gameManager.GameOverType != DD_GameManager.GameOverTypes.Finished || !ai.done)
					{
						LevelRoot.Instance.BroadcastMessage("AchievementFailed", AchievementType.COLLISIONS_WITH_TURBO, SendMessageOptions.DontRequireReceiver);
						Debug.Log("COLLISIONS_WITH_TURBO Achievement FAILED!");
						ai.done = false;
					}
				}
			}
			if (levelAchievements.TryGetValue(AchievementType.TRAP_ACTIVATION, out ai))
			{
				if (!achievementsAlreadyCompleted)
				{
					if (gameManager.GameOverType != DD_GameManager.GameOverTypes.Finished || !ai.done)
					{
						LevelRoot.Instance.BroadcastMessage("AchievementFailed", AchievementType.TRAP_ACTIVATION, SendMessageOptions.DontRequireReceiver);
						Debug.Log("TRAP_ACTIVATION Achievement FAILED!");
						ai.done = false;
					}
				}
			}
			if (levelAchievements.TryGetValue(AchievementType.NEVER_COME_UNDER_TRAP, out ai))
			{
				if (!achievementsAlreadyCompleted)
				{
					// Same rule as ENERGY_MIN: finishing without ever taking trap damage marks it
					// done.
					if (gameManager.GameOverType == DD_GameManager.GameOverTypes.Finished && !neverComeUnderTrapFailed)
						ai.done = true;
					if (ai.done)
					{
						LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.NEVER_COME_UNDER_TRAP, SendMessageOptions.DontRequireReceiver);
						Debug.Log("NEVER_COME_UNDER_TRAP Achievement COMPLETED!");
					}
					else
					{
						LevelRoot.Instance.BroadcastMessage("AchievementFailed", AchievementType.NEVER_COME_UNDER_TRAP, SendMessageOptions.DontRequireReceiver);
						Debug.Log("NEVER_COME_UNDER_TRAP Achievement FAILED!");
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns true only if some achievement of the current level was open at start and is done
	/// now, i.e. completed during this run. It needs gameManager, which is set by OnLevelStarted.
	/// </summary>
	public bool HasCompletedLevelAchievements()
	{
		if (achievementsAlreadyCompleted)
			return false;
		AchievementInfo ai;
		int levelId = gameManager.LevelId;
		Dictionary<AchievementType, AchievementInfo> levelAchievements = achievementsList[levelId];
		if (levelAchievements.TryGetValue(AchievementType.NEVER_COME_UNDER_TRAP, out ai))
		{
			if (ai.done)
				return true;
		}
		if (levelAchievements.TryGetValue(AchievementType.COLLISIONS_WITH_TURBO, out ai))
		{
			if (ai.done)
				return true;
		}
		if (levelAchievements.TryGetValue(AchievementType.ENERGY_MIN, out ai))
		{
			if (ai.done)
				return true;
		}
		if (levelAchievements.TryGetValue(AchievementType.TRAP_ACTIVATION, out ai))
		{
			if (ai.done)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Reads the in-memory flag for any level index; a type not configured for that level gives
	/// false.
	/// </summary>
	public bool IsAchievementDone(int levelId, AchievementType achievementType)
	{
		Dictionary<AchievementType, AchievementInfo> levelAchievements = achievementsList[levelId];
		AchievementInfo ai;
		if (levelAchievements.TryGetValue(achievementType, out ai))
		{
			return ai.done ;
		}
		return false;
	}

	/// <summary>
	/// Gives 0 when the type is not configured for the level, the same as the stored value for
	/// NEVER_COME_UNDER_TRAP.
	/// </summary>
	public float GetAchievementTargetValue(int levelId, AchievementType achievementType)
	{
		Dictionary<AchievementType, AchievementInfo> levelAchievements = achievementsList[levelId];
		AchievementInfo ai;
		if (levelAchievements.TryGetValue(achievementType, out ai))
		{
			return ai.value;
		}
		return 0;
	}
	
	/// <summary>
	/// Returns the live dictionary, so changes to its AchievementInfo objects alter this
	/// component's state.
	/// </summary>
	public Dictionary<AchievementType, AchievementInfo> GetLevelAchievements(int levelId)
	{
		return achievementsList[levelId];
	}
	
	/// <summary>
	/// Writes the done flag of every configured achievement on every level, using the same key
	/// format Awake reads. Entries not configured are left untouched.
	/// </summary>
	public void SaveAchievements()
	{
		AchievementInfo ai;
		for (int i = 0; i < achievementsList.Count; i++)
		{
			Dictionary<AchievementType, AchievementInfo> levelAchievements = achievementsList[i];
			if (levelAchievements.TryGetValue(AchievementType.COLLISIONS_WITH_TURBO, out ai))
			{
				PlayerPrefs.SetInt("lev"+(i+1)+"_COLLISIONS_WITH_TURBO", ai.done ? 1: 0);
			}
			if (levelAchievements.TryGetValue(AchievementType.ENERGY_MIN, out ai))
			{
				PlayerPrefs.SetInt("lev"+(i+1)+"_ENERGY_MIN", ai.done ? 1: 0);
			}
			if (levelAchievements.TryGetValue(AchievementType.NEVER_COME_UNDER_TRAP, out ai))
			{
				PlayerPrefs.SetInt("lev"+(i+1)+"_NEVER_COME_UNDER_TRAP", ai.done ? 1: 0);
			}
			if (levelAchievements.TryGetValue(AchievementType.TRAP_ACTIVATION, out ai))
			{
				PlayerPrefs.SetInt("lev"+(i+1)+"_TRAP_ACTIVATION", ai.done ? 1: 0);
			}
		}
	}

	/// <summary>
	/// Takes the level from DD_Interface's player data instead of gameManager. It marks every
	/// not-yet-done achievement of that level done, broadcasts each completion, then saves all
	/// levels.
	/// </summary>
	public void GoToRewardCheatWithAchievDone()
	{
		Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@");
		int levelId = GameObject.FindGameObjectWithTag("Interface").GetComponent<DD_Interface>().playerData.GetCurrentLevel();
		Dictionary<AchievementType, AchievementInfo> levelAchievements = achievementsList[levelId];
		AchievementInfo ai;
		if (levelAchievements.TryGetValue(AchievementType.COLLISIONS_WITH_TURBO, out ai))
		{
			Debug.Log("AchievementType.COLLISIONS_WITH_TURBO 111");
			if (!ai.done)
			{
				Debug.Log("AchievementType.COLLISIONS_WITH_TURBO 222");
				ai.done = true;
				LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.COLLISIONS_WITH_TURBO, SendMessageOptions.DontRequireReceiver);
			}
		}
		if (levelAchievements.TryGetValue(AchievementType.ENERGY_MIN, out ai))
		{
			Debug.Log("AchievementType.ENERGY_MIN 111");
			if (!ai.done)
			{
				Debug.Log("AchievementType.ENERGY_MIN 222");
				ai.done = true;
				LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.ENERGY_MIN, SendMessageOptions.DontRequireReceiver);
			}
		}
		if (levelAchievements.TryGetValue(AchievementType.NEVER_COME_UNDER_TRAP, out ai))
		{
			Debug.Log("AchievementType.NEVER_COME_UNDER_TRAP 111");
			if (!ai.done)
			{
				Debug.Log("AchievementType.NEVER_COME_UNDER_TRAP 222");
				ai.done = true;
				LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.NEVER_COME_UNDER_TRAP, SendMessageOptions.DontRequireReceiver);
			}
		}
		if (levelAchievements.TryGetValue(AchievementType.TRAP_ACTIVATION, out ai))
		{
			Debug.Log("AchievementType.TRAP_ACTIVATION 111");
			if (!ai.done)
			{
				Debug.Log("AchievementType.TRAP_ACTIVATION 222");
				ai.done = true;
				LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.TRAP_ACTIVATION, SendMessageOptions.DontRequireReceiver);
			}
		}
		Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@@");
		SaveAchievements();
	}
	
	/// <summary>
	/// This and the other private handlers below are not called in this class; they are invoked by
	/// name from elsewhere.
	/// </summary>
	void GoToOffgame()
	{
		racing = false;
	}
	
	void OnLevelEnd()
	{
		// Only records the time; the outcome is decided later in Update.
		levelEndTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	void OnLevelStarted()
	{
		// Fills the references that the other handlers and Update rely on; until this runs,
		// gameManager is null.
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_GameManager>();
		soundsManager = GameObject.FindGameObjectWithTag("GameSoundManager").GetComponent<DD_SoundsManager>();
		started = true;
		playerRef = GameObject.FindGameObjectWithTag("Player").transform.Find("veh_chassis_rb").gameObject;
		turboBoost = playerRef.GetComponent<TurboBoost>();
		racing = true;
		levelEndTime = -1;
		// Starts as true and is cleared by any achievement of this level that is still not done,
		// so with one achievement per level it mirrors that achievement's saved state.
		achievementsAlreadyCompleted = true;

		Debug.Log("DD_Achievements OnLevelStarted");

		collisionWithTurboCheck = false;
		energyMinCheck = false;
		neverComeUnderTrapCheck = false;
		trapActivationCheck = false;
		int levelId = gameManager.LevelId;
		Dictionary<AchievementType, AchievementInfo> levelAchievements = achievementsList[levelId];
		AchievementInfo ai;
		if (levelAchievements.TryGetValue(AchievementType.COLLISIONS_WITH_TURBO, out ai))
		{
			if (!ai.done)
			{
				collisionWithTurboCheck = true;
				achievementsAlreadyCompleted = false;
				Debug.Log("**************** COLLISIONS_WITH_TURBO INITIALIZED **********************");
			}
		}
		if (levelAchievements.TryGetValue(AchievementType.ENERGY_MIN, out ai))
		{
			if (!ai.done)
			{
				energyMinCheck = true;
				energyMinFailed = false;
				achievementsAlreadyCompleted = false;
				Debug.Log("**************** ENERGY_MIN INITIALIZED **********************");
			}
		}
		if (levelAchievements.TryGetValue(AchievementType.NEVER_COME_UNDER_TRAP, out ai))
		{
			if (!ai.done)
			{
				neverComeUnderTrapCheck = true;
				neverComeUnderTrapFailed = false;
				achievementsAlreadyCompleted = false;
				Debug.Log("**************** NEVER_COME_UNDER_TRAP INITIALIZED **********************");
			}
		}
		if (levelAchievements.TryGetValue(AchievementType.TRAP_ACTIVATION, out ai))
		{
			if (!ai.done)
			{
				trapActivationCheck = true;
				achievementsAlreadyCompleted = false;
				Debug.Log("**************** TRAP_ACTIVATION INITIALIZED **********************");
			}
		}
	}
	
	/// <summary>
	/// Resets the progress counters. OnLevelStarted does not do this, so without it counts carry
	/// over between races.
	/// </summary>
	public void OnInitRace()
	{
		trapActivationCount = 0;
		collisionWithTurboCount = 0;
	}
	
	/// <summary>
	/// Counts only while the achievement is open. With the index-1 target of 7, the seventh
	/// activation sets done, disarms the check and broadcasts completion once.
	/// </summary>
	void OnTrapActivationByPlayer()
	{
		if (!trapActivationCheck)
			return;
		trapActivationCount++;
		int levelId = gameManager.LevelId;
		Dictionary<AchievementType, AchievementInfo> levelAchievements = achievementsList[levelId];
		AchievementInfo ai;
		if (levelAchievements.TryGetValue(AchievementType.TRAP_ACTIVATION, out ai))
		{
			if (trapActivationCount >= ai.value)
			{
				ai.done = true;
				trapActivationCheck = false;
				LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.TRAP_ACTIVATION, SendMessageOptions.DontRequireReceiver);
				Debug.Log("TRAP_ACTIVATION Achievement DONE!");
			}
		}
		
	}
	
	void OnOpponentDie()
	{
		// Reads turboBoost before the check flag, so turboBoost must have been set by
		// OnLevelStarted.
		Debug.Log("I KILL SOMEONE***************** " + turboBoost.TurboOn);
		if (!collisionWithTurboCheck)
			return;
		// Kills without an active turbo are ignored. With the index-2 target of 5, the fifth turbo
		// kill completes the achievement.
		if (!turboBoost.TurboOn)
		{
			Debug.Log("!turboBoost.TurboOn");
			return;
		}
		collisionWithTurboCount++;
			
		Debug.Log("collisionWithTurboCount " + collisionWithTurboCount);
			
		int levelId = gameManager.LevelId;
		Dictionary<AchievementType, AchievementInfo> levelAchievements = achievementsList[levelId];
		AchievementInfo ai;
		if (levelAchievements.TryGetValue(AchievementType.COLLISIONS_WITH_TURBO, out ai))
		{
			if (collisionWithTurboCount >= ai.value)
			{
				ai.done = true;
				collisionWithTurboCheck = false;
				LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.COLLISIONS_WITH_TURBO, SendMessageOptions.DontRequireReceiver);
				Debug.Log("COLLISIONS_WITH_TURBO Achievement DONE!");
			}
		}
	}
	
	void PlayerDamageChanged(float energy)
	{
		if (!energyMinCheck)
			return;
		int levelId = gameManager.LevelId;
		Dictionary<AchievementType, AchievementInfo> levelAchievements = achievementsList[levelId];
		AchievementInfo ai;
		if (levelAchievements.TryGetValue(AchievementType.ENERGY_MIN, out ai))
		{
			// Strict comparison: with the index-3 target of 30, energy 30 passes and 29.5 fails.
			// Failure disarms the check, so it is reported only once.
			if (energy < ai.value)
			{
				energyMinCheck = false;
				energyMinFailed = true;
				LevelRoot.Instance.BroadcastMessage("AchievementFailed", AchievementType.ENERGY_MIN, SendMessageOptions.DontRequireReceiver);
				Debug.Log("ENERGY_MIN Achievement FAILED");
			}
		}
	}
	
	void OnPlayerTrapDamage()
	{
		if (!neverComeUnderTrapCheck)
			return;
		int levelId = gameManager.LevelId;
		Dictionary<AchievementType, AchievementInfo> levelAchievements = achievementsList[levelId];
		AchievementInfo ai;
		if (levelAchievements.TryGetValue(AchievementType.NEVER_COME_UNDER_TRAP, out ai))
		{
			// The first trap damage fails the achievement for this run; clearing the check ignores
			// later hits.
			ai.done = false;
			neverComeUnderTrapCheck = false;
			neverComeUnderTrapFailed = true;
			LevelRoot.Instance.BroadcastMessage("AchievementFailed", AchievementType.NEVER_COME_UNDER_TRAP, SendMessageOptions.DontRequireReceiver);
			Debug.Log("NEVER_COME_UNDER_TRAP Achievement FAILED!");
		}
	}

	void OnRestart()
	{
		// A restart after completing this level's achievement during the run clears its done flag.
		// It then saves every level, so the completion is not kept.
		if (HasCompletedLevelAchievements())
		{
			int levelId = gameManager.LevelId;
			Dictionary<AchievementType, AchievementInfo> levelAchievements = achievementsList[levelId];
			AchievementInfo ai;
			if (levelAchievements.TryGetValue(AchievementType.COLLISIONS_WITH_TURBO, out ai))
			{
				ai.done = false;
			}
			if (levelAchievements.TryGetValue(AchievementType.ENERGY_MIN, out ai))
			{
				ai.done = false;
			}
			if (levelAchievements.TryGetValue(AchievementType.NEVER_COME_UNDER_TRAP, out ai))
			{
				ai.done = false;
			}
			if (levelAchievements.TryGetValue(AchievementType.TRAP_ACTIVATION, out ai))
			{
				ai.done = false;
			}
			SaveAchievements();
		}
	}
}
