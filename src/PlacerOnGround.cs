/*
 * Keeps this object lying on the ground under the vehicle. Each frame it averages the four wheel
 * contact points and normals, moves there lifted by offset, and aligns its up axis to the averaged
 * normal. It moves only while all four wheels report contact. Mud triggers counted by OnMudEnter
 * and OnMudExit override the height with the last entered mud's. Die hides the object and stops
 * updates.
 */
using DALTETEC.Math;
using UnityEngine;



public class PlacerOnGround : MonoBehaviour 
{
	protected VehiclePhysics vehiclePhysics;
	
	protected bool initialized;
	protected int mudCounter;
	protected GameObject mud;
	
	public float offset = 0.05f;

	protected bool die;


	public void OnMudEnter(GameObject mudGo)
	{
		mudCounter ++;
		mud = mudGo;
	}

	public void OnMudExit(GameObject mudGo)
	{
		mudCounter --;
	}

	private void Die()
	{
		die = true;
		GetComponent <MeshRenderer>().enabled = false;
	}

	private void Awake()
	{
		initialized = false;
		mudCounter = 0;
		die = false;
	}
	
	private void Update()
	{
		if(die)
			return;

		if(!initialized)
		{
			vehiclePhysics = transform.parent.transform.parent.gameObject.GetComponentInChildren <VehiclePhysics>();
			initialized = true;
			return;
		}

		DALTETECVector3 avgPos = new DALTETECVector3();
		// Starting from Vector3.up adds it as a fifth normal before normalizing.
		Vector3 avgNormal = Vector3.up;

		
		DALTETEC.Racing.ContactData contactData;
		int wheelsCount = 0;
		
		for(int i=0; i<4; i++)
		{
			contactData = vehiclePhysics.GetWheelContactProperties(i);
			if(contactData != null)
			{
				avgPos += contactData.Position;
				avgNormal += (Vector3) contactData.Normal;
				wheelsCount ++;
			}
		}

		
		if(wheelsCount == 4)
		{
			avgNormal.Normalize();
			avgPos /= wheelsCount;

			if(mudCounter > 0)
			{
				avgPos.y = mud.transform.position.y;
			}

			transform.position = avgPos;
			transform.position += new Vector3(0.0f, offset, 0.0f);
			
			Vector3 zAxis = transform.parent.transform.right;
			transform.LookAt (transform.position + Vector3.Cross (avgNormal, zAxis)*1.0f, avgNormal);
		}
	}

}
