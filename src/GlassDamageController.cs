/*
 * Turns vehicle energy into two stages of window damage. OnDamageChanged marks the glass damaged
 * at 75 or below and sends OnGlassDamaged to this object. At 25 or below it breaks the glass: the
 * mesh is hidden, a sound plays and parented glass particles live for 2 s. Energy rising back
 * above 75 resets glass that is damaged but not broken.
 */
using UnityEngine;
using UnityExtension;

public class GlassDamageController : MonoBehaviour
{
	public GameObject playerRef;
	public bool damaged;
	public bool broken;
	public ParticleSystem glassSrc;

	protected MeshRenderer meshRenderer;
	protected DD_VehicleSounds vehicleSounds;

	public float damagedEnergyThreshold = 75.0f;
	public float brokendEnergyThreshold = 25.0f;


	private void Awake()
	{
		damaged = false;
		broken = false;

		meshRenderer = GetComponent <MeshRenderer> ();
		vehicleSounds = playerRef.GetComponentInChildren <DD_VehicleSounds>();
	}

	public void OnDamageChanged(float energy)
	{
		// The broken check comes first, so a single drop from 100 to 20 breaks the glass without
		// ever sending OnGlassDamaged.
		if (energy <= brokendEnergyThreshold && !broken) 
		{
			BrokeGlass();
		} 
		else if (energy <= damagedEnergyThreshold && !damaged) 
		{
			DamageGlass();
		}

		// Broken glass is not restored by rising energy; only a direct OnReset call brings the
		// mesh back.
		if (damaged && !broken && energy > damagedEnergyThreshold) 
		{
			OnReset();
			gameObject.BroadcastMessage("OnReset", SendMessageOptions.DontRequireReceiver);
		}
	}

	protected void DamageGlass()
	{
		damaged = true;
		gameObject.SendMessage ("OnGlassDamaged", SendMessageOptions.DontRequireReceiver);
	}

	protected void BrokeGlass()
	{
		damaged = true;
		broken = true;

		meshRenderer.enabled = false;
		vehicleSounds.SendMessage ("PlayGlassBrokeSound");
		
		ParticleSystem glassParticles = Instantiate (glassSrc, transform.position, Quaternion.identity) as ParticleSystem;
		glassParticles.gameObject.transform.parent = gameObject.transform;
		Destroy (glassParticles.gameObject, 2.0f);
	}

	public void OnReset()
	{
		damaged = false;
		broken = false;

		meshRenderer.enabled = true;
	}
}
