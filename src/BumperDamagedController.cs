/*
 * Swings this object around its local Z axis while the car is damaged, by an angle that follows
 * the rigidbody's sideways velocity plus a small time-based wobble. OnDamageChanged arms the swing
 * when energy falls to energyThreshold or below and resets it when energy climbs back above;
 * OnDeattachAddon freezes it until OnReset, which also zeroes the angle.
 */
using UnityEngine;

public class BumperDamagedController : MonoBehaviour
{
	public float energyThreshold = 50.0f;
	public float maxRot = 15.0f;
	public float noiseMaxRot = 4.0f;
	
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
		
		float velAlongLocalRight = Vector3.Dot(rb.velocity, rb.transform.right);
		
		// Half the sideways speed, clamped to -1..1: at 1.2 units/s this gives 0.6, so with the
		// defaults targetRot swings between 9 and 11.4 degrees.
		float velNormalized = Mathf.Clamp(velAlongLocalRight * 0.5f, -1, 1);

		float totalTime = TimeManager.Instance.MasterSource.TotalTime;

		float velOsc = Mathf.Abs(Mathf.Sin(totalTime * 4.0f));

        float targetRot = (maxRot + velOsc * noiseMaxRot) * velNormalized;

		float speed;
		// Returning toward a smaller angle moves up to 60 degrees per second of master time, and
		// growing moves only 20, so the part settles faster than it swings out.
		if (Mathf.Abs(targetRot) < Mathf.Abs(rot))
		{
			speed = TimeManager.Instance.MasterSource.DeltaTime * 60.0f;
		}
		else
		{
			speed = TimeManager.Instance.MasterSource.DeltaTime * 20.0f;
		}
		rot = Mathf.MoveTowards(rot, targetRot, speed);

        transform.localRotation = Quaternion.Euler(0, 0, rot);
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
