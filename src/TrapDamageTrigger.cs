/*
 * While the trap is active, damages each object inside the trigger once per activation by sending
 * applyPlayerDamage up the hierarchy. While inactive, it shakes the camera for a collider whose
 * parent is tagged Player, if the Trap-tagged TrapManager reports the trap almost ready.
 * ActivateTrapDamageTrigger and DeactivateTrapDamageTrigger switch this state, and deactivation
 * forgets which objects were hit.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrapDamageTrigger : MonoBehaviour 
{
	protected List <GameObject> alreadyDamaged;
	
	protected DD_Interface interfaces;
	
	protected TrapManager trapManagerRef;
	
	protected bool triggerActive;
	
	void Awake()
	{
		trapManagerRef = GameObject.FindGameObjectWithTag("Trap").GetComponent<TrapManager>();
		alreadyDamaged = new List<GameObject>();
		
		// Runs after the list is created, because deactivation clears it.
		DeactivateTrapDamageTrigger();
	}
	
	void OnTriggerEnter( Collider other )
	{
	}
	
	void OnTriggerStay ( Collider other )
	{
		//if it needs to damage
		if( triggerActive )
		{
			//if already damaged, dont damage again
			if( alreadyDamaged.IndexOf( other.gameObject ) < 0 )
			{
				alreadyDamaged.Add( other.gameObject );
				// The damaged object is sent as the message argument to this object and its
				// ancestors.
				gameObject.SendMessageUpwards("applyPlayerDamage", other.gameObject );			
			}
		}
		
		//if it was filled, and it wont damage, we make some shake effect
		else if( !triggerActive && other.gameObject.transform.parent != null && other.gameObject.transform.parent.tag == "Player" && trapManagerRef.TrapAlmostReady )
		{
			GameCamera.ShakeData shakeData = new GameCamera.ShakeData( TimeManager.Instance.MasterSource.TotalTime, 0.1f, 0.4f, true );
			GameCamera.Instance.StartShake( shakeData );
		}
	}
	
	void OnLevelStarted()
	{
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent <DD_Interface>();
	}
	
	void ActivateTrapDamageTrigger()
	{
		triggerActive = true;
	}
	
	void DeactivateTrapDamageTrigger()
	{
		alreadyDamaged.Clear();
		triggerActive = false;
	}
}
