/*
 * Shows nitro particles while boosting. On wake it instantiates the prefab as a child and records
 * each particle system's emission rate in a parallel list. It then zeroes the rates and starts
 * every system. IsBoosting, honored only after OnStartRace, switches each system between its
 * recorded rate and zero by matching index.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurboParticlesController : MonoBehaviour 
{
	public GameObject nitroPrefab;

	protected List <ParticleSystem> particleSystemList;
	protected List <float> particleEmissionRateList;

	protected bool isEnabled;

	private void Awake()
	{
		particleSystemList = new List<ParticleSystem>();
		particleEmissionRateList = new List<float>();

		GameObject nitroGo = (GameObject) Instantiate (nitroPrefab);
		nitroGo.transform.parent = transform;
		nitroGo.transform.localPosition = new Vector3();
		nitroGo.transform.localRotation = Quaternion.identity;

		foreach(ParticleSystem particleSyst in nitroGo.GetComponentsInChildren <ParticleSystem>())
		{
			particleSystemList.Add (particleSyst);
			particleEmissionRateList.Add (particleSyst.emissionRate);
		}

		foreach(ParticleSystem ps in particleSystemList)
		{
			// Playing at zero rate keeps the systems running, so raising the rate later starts
			// emission without another Play.
			ps.emissionRate = 0.0f;
			ps.Play ();
		}

		isEnabled = false;
	}

	public void OnStartRace()
	{
		isEnabled = true;
		
		foreach(ParticleSystem ps in particleSystemList)
		{
			ps.emissionRate = 0.0f;
		}
	}
	
	public void IsBoosting(bool value)
	{
		if(isEnabled)
		{
			for(int i=0; i<particleSystemList.Count; i++)
			{
				particleSystemList[i].emissionRate = value ? particleEmissionRateList[i] : 0.0f;
			}
		}
	}
}
