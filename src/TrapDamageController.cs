/*
 * Applies trap damage over time. OnTrapDamage records the trap, stamps the start time, picks a
 * damage rate by trap type and drops the health's death threshold to zero. During a race, after
 * OnLevelStarted, Update applies rate times frame time until effectDuration passes, then restores
 * the saved threshold. A death during the effect sets deadForTrap and broadcasts
 * OnVehicleElimination with the parent object.
 */
using UnityEngine;

/// <summary>
/// TrapDamageController
/// </summary>
public class TrapDamageController : MonoBehaviour
{
	protected DD_GameManager gameManager;
	protected bool started;
	
	protected Health health;
	protected TrapData trapData;
	protected bool isPlayerVehicle;

	protected bool deadForTrap;
	public bool IsUnderTrapDamage()
	{
		// startDamageTime is -1 when idle, so any positive value means an effect is running.
		return startDamageTime > 0.0f;
	}

	public bool TrapActivateByPlayer()
	{
		return trapData.activateByPlayer;
	}

	public bool DeadForTrap()
	{
		return deadForTrap;
	}

	private void Awake()
	{
		isPlayerVehicle = false;
		health = GetComponent <Health> ();
		startDamageTime = -1.0f;
		deadForTrap = false;
		started = false;
	}
	
	
	
	private void Start()
	{
		isPlayerVehicle = GetComponent <PlayerKeyboardInputs> () != null;
	}
	
		protected float startDamageTime;
		protected float trapDamage;
		protected float prevMinDamageForDead;
	
	private void Update()
	{
		if(!started)
			return;

		if(gameManager.GameState != DD_GameManager.GameStates.Race)
			return;

		if(health.Dead)
			return;
		
		if(startDamageTime > 0.0f)
		{
			float currentTime = TimeManager.Instance.MasterSource.TotalTime;
			
			if(currentTime > (startDamageTime + trapData.effectDuration))
			{
				startDamageTime = -1.0f;
				
				health.minDamageForDead = prevMinDamageForDead;
			}
			else
			{
				float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
				health.ApplyDamage(deltaTime*trapDamage, true);
				
				if(health.Dead)
				{
					deadForTrap = true;

					LevelRoot.Instance.BroadcastMessage("OnVehicleElimination", transform.parent.gameObject);
				}
				else if(isPlayerVehicle)
				{
					if(trapData.trapType != TrapManager.TrapType.BOUNCE)
			  		{
						// While a non-bounce trap acts on the player, horizontal speed loses 3
						// percent each frame and vertical speed is kept.
						rigidbody.velocity = new Vector3(rigidbody.velocity.x*0.97f, rigidbody.velocity.y, rigidbody.velocity.z*0.97f);
					}
				}
			}
		}
	}
	
	private void OnLevelStarted()
	{
		gameManager = GameObject.FindGameObjectWithTag ("GameManagers").GetComponent <DD_GameManager>();
		started = true;
	}
	
	private void OnTrapDamage(TrapData data)
	{
		if(health.Dead)
			return;

		trapData = data;
		// A second trap before the first one's effect ends keeps the threshold saved by the first.
		if(!IsUnderTrapDamage())
			prevMinDamageForDead = health.minDamageForDead;
		startDamageTime = TimeManager.Instance.MasterSource.TotalTime;
		
		switch(trapData.trapType)
		{
			case TrapManager.TrapType.FIRE:
				// At rate 40 and frame time 0.02, a frame costs 0.8 energy; trap types not listed
				// keep the previous rate.
				trapDamage = 40;
				break;
			case TrapManager.TrapType.BOUNCE:
				trapDamage = 60;
				break;
			case TrapManager.TrapType.ELECTRIC:
				trapDamage = 40;
				break;
		}
		
		// Zero threshold lets tiny per-frame trap damage kill.
		health.minDamageForDead = 0.0f;
	}
}
