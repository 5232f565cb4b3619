/*
 * Briefly lowers grip after damaging hits. OnHitWithDamage sets grip to 0.65 and stamps the time.
 * Update restores 1.0 once 0.15 s have passed, but only between OnStartRace and Die.
 */
using UnityEngine;

public class LessGrip : MonoBehaviour 
{
	protected VehiclePhysics vehiclePhysics;
	protected bool isActive;
	protected float hitTimer;

	private void Awake()
	{
		vehiclePhysics = GetComponent <VehiclePhysics> ();
		isActive = false;
		hitTimer = -1.0f;
	}

	private void Update()
	{
		if(!isActive)
			return;

		if(hitTimer > 0.0f && TimeManager.Instance.MasterSource.TotalTime - hitTimer > 0.15f)
		{
			hitTimer = -1.0f;
			vehiclePhysics.Grip = 1.0f;
		}
	}

	public void OnStartRace()
	{
		isActive = true;
	}


	public void OnHitWithDamage(VehicleCollisionsManager.VehicleCollisionHit vehicleCollisionHit)
	{
		hitTimer = TimeManager.Instance.MasterSource.TotalTime;
		vehiclePhysics.Grip = 0.65f;
	}

	public void Die()
	{
		isActive = false;
	}
}
