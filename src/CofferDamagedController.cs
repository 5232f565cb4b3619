/*
 * Tilts this object around its local X axis while the car is damaged, driven by forward speed and
 * falling speed, with a time-based wobble on top. OnDamageChanged arms it when energy is at or
 * below energyThreshold and calls OnReset once energy climbs back above. OnDeattachAddon freezes
 * it until OnReset, which also zeroes the angle.
 */
using UnityEngine;

public class CofferDamagedController : MonoBehaviour
{
	public float energyThreshold = 50.0f;
	public float maxRot = 15.0f;
	public float noiseMaxRot = 4.0f;
	
	public float velVersus = 1.0f;
	
	public Rigidbody rb;
			
	public bool isEnabled= true;
	
	protected bool oscillEnabled;
	protected float rot;
	
    void Awake()
    {
		oscillEnabled = false;
		rot = 0.0f;
	}
	
	void Update()
	{
		if (oscillEnabled == false)
			return;
		
		if (isEnabled == false)
			return;
		
		float frontVel = Vector3.Dot(rb.velocity, rb.transform.forward);
		float vertVel = rb.velocity.y;
		
		// Both terms are clamped to 0..1, so their sum can reach 2. Driving forward at 20 units/s
		// gives 0.6 and falling at 5 units/s gives 0.5, for a target of up to (15 + 4) * 1.1 =
		// 20.9 degrees. velVersus sets which direction of travel counts.
		float velNormalized = Mathf.Clamp01(velVersus * frontVel * 0.03f);
		float velOverSteep= Mathf.Clamp01(-vertVel * 0.1f);
		
		float totalTime = TimeManager.Instance.MasterSource.TotalTime;
		float velOsc = Mathf.Abs(Mathf.Sin(totalTime * 3.0f));

        float targetRot = (maxRot + velOsc * noiseMaxRot) * (velNormalized + velOverSteep);
		
		float speed;
		if (Mathf.Abs(targetRot) < Mathf.Abs(rot))
		{
			speed = TimeManager.Instance.MasterSource.DeltaTime * 60.0f;
		}
		else
		{
			speed = TimeManager.Instance.MasterSource.DeltaTime * 20.0f;
		}
		// The target shrinks toward zero at 60 degrees per second and grows at 20 per second of
		// master time.
		rot = Mathf.MoveTowards(rot, targetRot, speed);
		
        transform.localRotation = Quaternion.Euler(rot, 0, 0);
    }
	
	public void OnDamageChanged(float energy)
	{
		if (isEnabled == false)
			return;
		
		if (energy <= energyThreshold)
		{
			oscillEnabled = true;
		}

		if (oscillEnabled == true && energy > energyThreshold)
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
		rot = 0.0f;
		transform.localRotation = Quaternion.Euler(new Vector3());
	}
}
