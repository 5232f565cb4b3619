/*
 * Pulls an airborne vehicle down harder once the race starts. In any frame where none of the four
 * wheels touch ground, it adds a downward force of 55000 times frame time: about 1100 at 0.02.
 */
using UnityEngine;

public class MoreGravityController : MonoBehaviour 
{
	protected Rigidbody rigidBody; 
	protected VehiclePhysics vehiclePhysics;
	protected bool isActive;

	private void Awake()
	{
		rigidBody = rigidbody;
		vehiclePhysics = GetComponent <VehiclePhysics> ();
		isActive = false;
	}

	private void Update()
	{
		if(!isActive)
			return;

		bool anyWheelOnGround = false;

		for(int i=0; i<4; i++)
		{
			if(vehiclePhysics.wheelOnGround (i))
			{
				anyWheelOnGround = true;
				break;
			}
		}

		if(!anyWheelOnGround)
		{
			rigidbody.AddForce (-Vector3.up * 55000.0f * TimeManager.Instance.MasterSource.DeltaTime, ForceMode.Force);
		}

	}

	public void OnStartRace()
	{
		isActive = true;
	}
}
