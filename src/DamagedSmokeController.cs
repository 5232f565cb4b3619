using UnityEngine;
using DALTETEC.Math;

/// <summary>
/// Damaged smoke controller.
/// </summary>
public class DamagedSmokeController : MonoBehaviour
{
	public GameObject	damagedSmokeSource;
	public int		energyThreshold;
	public Vector3		offsetPos;
	public float		rotX;
	
	protected GameObject		smokeParticleGo;
	protected ParticleSystem	smokeParticle;
	protected VehiclePhysics	vehiclePhysics;
	protected bool		smokeActive;
	protected Health		health;
	
	void Start () 
	{
		smokeActive = false;
		
		// Instantiate smoke
		smokeParticleGo = (GameObject)Instantiate(damagedSmokeSource);
		// The position is set from the offset before parenting; the rotation is a world rotation
		// about X only, set after parenting.
		smokeParticleGo.transform.position = this.gameObject.transform.TransformPoint(offsetPos);
		DALTETECQuaternion q = DALTETECQuaternion.AngleAxis(rotX,Vector3.right);
		smokeParticleGo.transform.parent = this.transform;
		smokeParticleGo.transform.rotation = q;
		smokeParticle = smokeParticleGo.GetComponent<ParticleSystem>();
		
		health = this.gameObject.GetComponent<Health>();
		vehiclePhysics = this.gameObject.GetComponent<VehiclePhysics>();
		
	}
	
	void Update () 
	{			
		// If smoke is started
		if (!smokeActive)
		{
			// Smoke starts below the threshold and stops at or above it.
			if (health.Energy < energyThreshold)
			{				
				smokeParticle.Play();
				smokeActive = true;
			}
		}
		else
		{
			if (health.Energy >= energyThreshold)
			{
				smokeParticle.Stop();
				smokeActive = false;			 
			}
		}
		// Parche para que no haya smoke cuando el coche va a mucha velocidad, si pasáis por encima de 5 paramos las partículas
		if (smokeActive && vehiclePhysics!= null)
		{
			// Above speed 5 emission drops to 0 while the system keeps playing, so smokeActive is
			// unaffected; at 5 or below it emits 5 per second.
			if (System.Math.Abs(vehiclePhysics.rigidbody.velocity.magnitude)>5)
			{
				smokeParticle.emissionRate = 0;		
			}
			else
			{
				smokeParticle.emissionRate = 5;		
			}
		}
		
	}	
}
