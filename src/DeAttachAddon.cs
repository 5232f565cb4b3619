using UnityEngine;
using System;
using DALTETEC.Math;

/// <summary>
/// De attach addon from parent gameobject.
/// </summary>
public class DeAttachAddon : MonoBehaviour
{
	public UnityEngine.PhysicMaterial	physicMaterial;
	public Vector3		offset;
	public Rigidbody vehicleRb;
	
	protected DD_VehicleSounds vehicleSounds;
	
	void Awake () 
	{	
		vehicleSounds = vehicleRb.gameObject.GetComponent<DD_VehicleSounds>();
	}
	
	private void OnDamageChanged(float energy) 
	{		
		// Only an exact zero triggers this; DamageChangeHandler clamps energy at 0.
		if(energy == 0)
		{			
			// change parent so it no longer follows parent car...
			transform.parent = LevelRoot.Instance.Root;			
			// The offset is given in the vehicle's local axes.
			transform.position += vehicleRb.transform.TransformDirection(offset);
			
			var col = gameObject.AddComponent<MeshCollider>();
			col.material = physicMaterial;
			col.convex = true;
			
			var rb = gameObject.AddComponent<Rigidbody>();
			rb.velocity = vehicleRb.velocity;
			// Add some random torque to spin it off.
			rb.AddForceAtPosition(new Vector3(0, 150, 0), transform.position + new Vector3(UnityEngine.Random.Range(-2f,2f), 0.0f, UnityEngine.Random.Range(-2f,2f)));

			// Stops DoorDamagedController on this part from swinging it.
			gameObject.BroadcastMessage("OnDeattachAddon", SendMessageOptions.DontRequireReceiver);		
			
			vehicleSounds.SendMessage("PlayDeAttachAddonSound");			
		}
	}
}
