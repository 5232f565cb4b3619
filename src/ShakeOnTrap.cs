/*
 * Shakes the game camera each frame while three things hold: this racer is active, the trap
 * reports that it is activating, and the Trap-tagged object is within distance. OnStartRace and
 * Die switch activity on and off, and TrapActivating sets the trap state.
 */
using UnityEngine;

public class ShakeOnTrap : MonoBehaviour 
{
	protected VehiclePhysics vehiclePhysics;
	protected bool isActive;
	protected bool trapActivating;
	public float camShakeIntensity = 3.0f;
	protected GameObject trapGo;
	public float distance = 12;
	
	void Start () 
	{
		vehiclePhysics = GetComponent <VehiclePhysics>();
		isActive = false;
		trapActivating = false;
		// Squared once here so Update can compare against sqrMagnitude without a square root, so
		// 12 becomes 144.
		distance = distance * distance; //sqrMagnitude
		trapGo = GameObject.FindGameObjectWithTag("Trap");
	}
	
	void Update () 
	{
		//if the player is dead
		if( !isActive )
		{
			return;
		}
		
		if( !trapActivating )
		{
			return;
		}
		
		float tDistance = (trapGo.transform.position - transform.position).sqrMagnitude;
		
		if( tDistance < distance )
		{
			GameCamera.ShakeData sD = new GameCamera.ShakeData( TimeManager.Instance.MasterSource.TotalTime, 1, camShakeIntensity, true );
			GameCamera.Instance.StartShake( sD );
		}
	}
	
	public void OnStartRace()
	{
		isActive = true;
	}
	
	void TrapActivating( bool value )
	{
		trapActivating = value;
	}
	
	public void Die()
	{
		isActive = false;
	}
}
