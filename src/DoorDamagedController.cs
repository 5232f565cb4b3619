/*
 * Swings a door around its local Y axis once energy falls to energyThreshold or below. The angle
 * follows the rigidbody's sideways velocity, its change in forward speed and the forward speed
 * itself. Energy rising back above the threshold, or OnReset, closes the door again.
 * OnDeattachAddon stops it until OnReset is called.
 */
using UnityEngine;
using DALTETEC.Objects;

/// <summary>
/// Door damaged controller.
/// </summary>
public class DoorDamagedController : MonoBehaviour
{
	public float	energyThreshold = 50;
	public float	openRot = 15;
	public float	velVersus = 1.0f;
	public bool		isEnabled = true;
	
	public float minRotClamp;
	public float maxRotClamp;
	public float prevVel;
	
	public Rigidbody rb;
	
	protected bool oscillEnabled;
	protected float rot;
	
	void Awake () 
	{
		oscillEnabled = false;
		
		prevVel = 0;
		rot = 0;
	}
	
	void Update () 
	{				
		if(!oscillEnabled)
		{
			return;
		}
		
		if(!isEnabled)
		{
			return;
		}
		
		float delta = TimeManager.Instance.MasterSource.DeltaTime;
		
		// Compute Xveloc
		Vector3 velTangent2Car = rb.velocity;
		velTangent2Car.y = 0;  
		Vector3 rbright = rb.transform.right;
		rbright.y = 0;
		rbright.Normalize();
		float vel = Vector3.Dot(velTangent2Car,rbright);
		
		// Compute X rotation
		float rotV = Mathf.Clamp(velVersus*vel*0.35f,-1,1);
				
		// Compute acceleration impulse		
		float velforw = Vector3.Dot(rb.velocity,rb.transform.forward);
		float velforwDelta = velforw - prevVel;
		// A drop in forward speed since the last frame gives a positive push, clamped to ±1.
		float rotF = Mathf.Clamp(-velforwDelta,-1,1);
		
		// Compute brake impulse
		float velC = Mathf.Clamp(velforw * 0.15f,-1,1);
		
		// Compute rotation
		float goalRot = Mathf.Clamp(velC * (rot+ openRot*(rotV + rotF)),minRotClamp,maxRotClamp);
		
				
		// Blend
		float speed = 0;
		// Returning toward closed moves at 70 degrees per second, while opening moves at only 10.
		if(Mathf.Abs(goalRot) < Mathf.Abs(rot))
		{
			speed = delta*70;
		}else{
			speed = delta*10;
		}

		rot = Mathf.MoveTowards(rot,goalRot,speed);
		
		this.transform.localRotation = Quaternion.Euler(0,rot,0);
		
		prevVel = velforw;
	}
	
	public void OnDamageChanged(float energy)
	{
		if(!isEnabled)
		{
			return;
		}
		if(energy <= energyThreshold)
		{
			oscillEnabled = true;
			// Seeding prevVel with the current forward speed keeps the first frame from seeing a
			// jump up from zero.
			prevVel = Vector3.Dot(rb.velocity,rb.transform.forward);
		}
		
		if(oscillEnabled && energy > energyThreshold)
		{
			OnReset();
		}   
	}
	
	void OnDeattachAddon()
	{
		isEnabled = false;
	}
	
	public void OnReset() 
	{
		isEnabled = true;		
		oscillEnabled = false;
		
		prevVel = 0;
		rot = 0;
		
		this.transform.localRotation = Quaternion.Euler(0,0,0);
	}
}
