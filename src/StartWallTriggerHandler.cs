/*
 * Handles a vehicle starting on a ramp outside the arena wall. Until it enters the arena, angular
 * drag is zero. Once VehiclePhysics is initialized, all four suspension springs are stiffened to
 * 360000. Setting OnRamp ignores collision with the tagged wall proxy. Leaving the wall trigger
 * while moving inward re-enables that collision, sends EnteredIntoArena and restores the saved
 * drag and springs.
 */
using UnityEngine;

public class StartWallTriggerHandler : MonoBehaviour
{
	protected GameObject wallStartProxyGo;
	protected Vector3 enterPos;

	protected VehiclePhysics vehiclePhysics;
	protected float preAngularDrag;
	protected bool initialized;
	protected float[] springCoeffs;

	protected bool onRamp = true;
	public bool OnRamp
	{
		get { return onRamp; }
		set {onRamp = value; if(onRamp) DisableCollisionWithWallStart(); }
	}

	private void Awake ()
	{
		wallStartProxyGo = GameObject.FindGameObjectWithTag ("WallStartProxy");
		vehiclePhysics = GetComponent <VehiclePhysics> ();

		// The drag restored later comes from VehiclePhysics once it is initialized, otherwise from
		// the rigidbody.
		if(vehiclePhysics.Initialized)
			preAngularDrag = vehiclePhysics.DefaultAngularDrag;
		else
			preAngularDrag = rigidbody.angularDrag;


		vehiclePhysics.DefaultAngularDrag = 0.0f;
		vehiclePhysics.rigidbody.angularDrag = vehiclePhysics.DefaultAngularDrag;

		springCoeffs = new float[4];
			initialized = false;
	}

	public void DisableCollisionWithWallStart()
	{
		if(wallStartProxyGo == null)
			return;
		
		Physics.IgnoreCollision(rigidbody.collider, wallStartProxyGo.GetComponent <BoxCollider>(), true);
	}


	public void EnableCollisionWithWallStart()
	{
		if(wallStartProxyGo == null)
			return;


		Physics.IgnoreCollision(rigidbody.collider, wallStartProxyGo.collider, false);
	}
	
	private void OnStartWallTriggerExit()
	{
		if(onRamp)
		{
			// Inward means closer to the world origin: entering at distance 50 and leaving at 45
			// counts, while leaving outward keeps the ramp setup.
			if(enterPos.magnitude > rigidbody.position.magnitude)
			{
				EnableCollisionWithWallStart();
				gameObject.SendMessage("EnteredIntoArena");
				onRamp = false;


				vehiclePhysics.DefaultAngularDrag = preAngularDrag;

				for(int i=0; i<4; i++)
				{
					vehiclePhysics.RefreshSuspensionSpringCoeff(i, springCoeffs[i]);
				}
			}
		}
	}

	private void OnStartWallTriggerEnter()
	{
		enterPos = rigidbody.position;
	}
	
	void Update()
	{
		if(!initialized)
		{
			if(vehiclePhysics.Initialized)
			{
				for(int i=0; i<4; i++)
				{
					springCoeffs[i] = vehiclePhysics.Suspensions[i].SpringCoeff;

					vehiclePhysics.RefreshSuspensionSpringCoeff(i, 360000.0f);
				}

				initialized = true;
			}
		}
	}

}
