/*
 * Holds a vehicle's energy between 0 and 100 and decides when it dies. ApplyDamage scales each hit
 * by energyCoeff and subtracts it. Once energy goes negative, the vehicle either dies or is left
 * at 1, depending on the size of the hit. For the player it also shakes the camera, blurs depth of
 * field and reports the new energy. OnLevelStarted must run before damage arrives, since it
 * fetches the game manager and achievements used here.
 */
using UnityEngine;
#pragma warning disable 0618



public class Health : MonoBehaviour 
{
	protected DD_GameManager gameManager;
	protected DD_Achievements achievements;
	
	protected float deadTime;
	protected bool dead;
	protected float _energy = 100.0f;
	
	public float energyCoeff = 1.0f;
	
	public bool isEnabled = true;
	
	public float minDamageForDead = 2.0f;

	public bool Enabled
	{
		get {return isEnabled; }
		set {isEnabled = value; }
	}

	public bool Dead
	{
		get {return dead; }
		set {dead = value; }
	}


	public float Energy
	{
		get {return _energy; }
		set {_energy = value; }
	}

	public void ApplyDamage(float damage, bool canDie = true)
	{
		// Objects carrying VehiclePhysics take damage only during a race; other objects skip the
		// state check entirely.
		if(GetComponent<VehiclePhysics>() != null && gameManager.GameState != DD_GameManager.GameStates.Race)
			return;

		if(isEnabled)
		{
			_energy -= damage*energyCoeff;
			
			if(_energy < 0.0f)
			{
				// A fatal blow must itself reach minDamageForDead. With energy 10 and a scaled hit
				// of 15 the vehicle dies; with energy 1 and a hit of 1.5 the energy is set back to
				// 1.
				if(minDamageForDead <= (damage*energyCoeff) && canDie)
				{
					_energy = 0.0f;
					isEnabled = false;

					dead = true;
					deadTime = TimeManager.Instance.MasterSource.TotalTime;
					rigidbody.collider.material.dynamicFriction = 0.35f;

					DD_VehicleRestore vehicleRestore = gameObject.GetComponent <DD_VehicleRestore>();
					if(vehicleRestore != null)
					{
						// Resurrect sets this vector back to Vector3.up.
						vehicleRestore.up = -Vector3.up;
					}
				
					gameObject.transform.parent.BroadcastMessage("Die", SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					Debug.Log ("NOT ENOUGHT " + (damage*energyCoeff) + " min=" + minDamageForDead + " canDie " + canDie);
					_energy = 1.0f;
				}
			}
			
			if(gameObject.GetComponent <PlayerKeyboardInputs>() != null)
			{
				float startTime = TimeManager.Instance.MasterSource.TotalTime;
				
				// A hit of 100 gives shake intensity 4 for 2 time units, and depth of field 2 for
				// 2.4; both caps are reached at a hit of 250.
				float tmpIntensity = damage*0.04f;
				if(tmpIntensity > 10.0f)
					tmpIntensity = 10.0f;
				
				float tmpTime = damage*0.02f;
				if(tmpTime > 5.0f)
					tmpTime = 5.0f;
				
				GameCamera.ShakeData shakeData = new GameCamera.ShakeData(startTime, tmpTime, tmpIntensity, true);
				GameCamera.Instance.StartShake(shakeData);
				
				DepthOfFieldController.DepthOfFieldEffectData depthEffData = new DepthOfFieldController.DepthOfFieldEffectData();
				depthEffData.startTime = startTime;
				depthEffData.duration = tmpTime*1.2f;
				depthEffData.intensity = tmpIntensity*0.5f;
				GameCamera.Instance.gameObject.GetComponent <DepthOfFieldController>().StartDepthOfFieldEffect(depthEffData);

				achievements.SendMessage("PlayerDamageChanged", _energy);
			}
		}
	}

	void Resurrect()
	{
		_energy = 100.0f;
		isEnabled = true;
		dead = false;
		
		DD_VehicleRestore vehicleRestore = gameObject.GetComponent <DD_VehicleRestore>();
		if(vehicleRestore != null)
		{
			vehicleRestore.enabled = true;
			vehicleRestore.up = Vector3.up;
		}
	}
	
	private void OnBonusEnergy()
	{
		if(GetComponent <PlayerKeyboardInputs>() == null)
			return;
		
		// The bonus adds 25, capped at 100, and is ignored on vehicles without keyboard inputs.
		_energy += 25.0f;
		if(_energy > 100.0f)
			_energy = 100.0f;
		
		gameObject.transform.parent.BroadcastMessage("OnHealthRestored", _energy);
	}
	
	private void OnLevelStarted()
	{
		gameManager = GameObject.FindGameObjectWithTag ("GameManagers").GetComponent <DD_GameManager>();
		achievements = gameManager.GetComponent <DD_Achievements>();
	}

}
