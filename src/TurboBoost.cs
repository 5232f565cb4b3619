/*
 * Runs a nitro boost meter from 0 to 100. After OnLevelStarted, and once VehiclePhysics is
 * initialized, it caches the differentials and the active final drive. Each frame it clears the
 * boost. Then, during a race without AI, holding Z drains the meter through ConsumeTurbo;
 * otherwise, a second after the last use, AddTurbo refills it. Entering or leaving a boost
 * broadcasts IsBoosting to the parent hierarchy and switches the final drive between its original
 * value and three quarters of it.
 */
using UnityEngine;
using DALTETEC.Core;
using DALTETEC.Racing;
using DALTETEC.Math;

/// <summary>
/// Класс для обработки Turbo буста.
/// изменяемые параметры: уровень расхода на разгон (consumeCoeff), скорость перезарядки (reloadCoeff)
/// С помощью событий извне можно: добавить(AddTurbo) или удалить за раз (ConsumeTurbo) определённное количество ресурсов турбо. 
/// </summary>
public class TurboBoost : MonoBehaviour
{
	protected bool started;
	
	protected bool initialized;
	protected Differential[] differentials;
	protected float finalDriveOrig;

	protected float _turboValue = 0.0f;
	protected float _lastTurboTime = -1.0f;

	protected VehiclePhysics vehiclePhysics;

	protected bool _aiEnabled;
	protected bool turboOn = false;
	private bool isUsingTurbo;

	protected DD_GameManager gameManager;
	protected DD_SoundsManager soundsManager;
	protected DD_Interface interfaces;
	
	private void SetAIEnabled(bool value)
	{
		_aiEnabled = value;
		
		// Handing control to AI cuts an active boost at once.
		if(_aiEnabled && turboOn)
		{
			turboOn = false;
			vehiclePhysics.EngineNitroPower = 0.0f;
		}
	}
	
	public bool TurboOn
	{
		get { return turboOn; }
	}

	public float TurboValue
	{
		get { return _turboValue; }
		set { _turboValue = value; }
	}

	public float LastTurboTime
	{
		get { return _lastTurboTime; }
	}

	public void AddTurbo(float value)
	{
		if(_aiEnabled)
			return;
		
		_turboValue += value;
		if(_turboValue > 100.0f)
			_turboValue = 100.0f;
	}
	
	public void ConsumeTurbo(float value, float time)
	{
		_turboValue -= value;
		if(_turboValue < 0.0f)
			_turboValue = 0.0f;
		
		// The boost turns on only if fuel remains after the subtraction: with 0.5 left and a drain
		// of 0.5, the meter hits 0 and the boost stays off.
		if(_turboValue > 0.0f)
		{
			vehiclePhysics.EngineNitroPower = 0.8f;
			
			_lastTurboTime = time;
			turboOn = true;
		}
	}

	public float consumeCoeff = 1.0f;
	public float reloadCoeff = 1.0f;

	public float GetFinalDrive()
	{
		float finalDrive = 1.0f;

		// Index 0 serves front, 1 rear and 2 all-wheel traction; any other traction gives 1.0.
		switch(vehiclePhysics.Traction)
		{
		case VehicleUtils.Traction.FRONT:
			finalDrive = differentials[0].FinalDrive;
			break;
		case VehicleUtils.Traction.REAR:
			finalDrive = differentials[1].FinalDrive;
			break;
		case VehicleUtils.Traction.ALL:
			finalDrive = differentials[2].FinalDrive;
			break;
		}

		return finalDrive;
	}

	void SetFinalDrive(float finalDrive)
	{
		switch(vehiclePhysics.Traction)
		{
		case VehicleUtils.Traction.FRONT:
			differentials[0].FinalDrive = finalDrive;
			break;
		case VehicleUtils.Traction.REAR:
			differentials[1].FinalDrive = finalDrive;
			break;
		case VehicleUtils.Traction.ALL:
			differentials[2].FinalDrive = finalDrive;
			break;
		}
	}

	private void Start()
	{
		vehiclePhysics = gameObject.GetComponent <VehiclePhysics> ();
		// The meter starts full; OnBonusTurbo refills it to 100, but only on a vehicle with
		// keyboard inputs.
		_turboValue = 100.0f;
		isUsingTurbo = false;

		initialized = false;
		started = false;
	}
	
	private void Update ()
	{
		if(!started)
			return;

		if(!initialized)
		{
			if(vehiclePhysics.Initialized)
			{
				finalDriveOrig = 1.0f;
				differentials = vehiclePhysics.Differentials;
				finalDriveOrig = GetFinalDrive();
				
				initialized = true;
			}
			
			return;
		}
		
		// Cleared every frame, so the boost lasts only while ConsumeTurbo keeps being called, and
		// it ends as soon as the key is released or the meter empties.
		turboOn = false;
		
		vehiclePhysics.EngineNitroPower = 0.0f;
		TimeSource masterTimeSource = TimeManager.Instance.MasterSource;
		float currentTime = masterTimeSource.TotalTime;

		if(gameManager.GameState == DD_GameManager.GameStates.Race && !_aiEnabled)
		{
			float deltaTime = masterTimeSource.DeltaTime;
			
			if(Input.GetKey (KeyCode.Z))
			{
			  	if(_turboValue > float.Epsilon)
				{
					ConsumeTurbo(deltaTime*consumeCoeff, currentTime);
				}
			}
		  	else 
			{
				// With both coefficients at 1, a full drain or refill takes 100 time units, and
				// refilling waits one unit after the last boost.
				if((currentTime - _lastTurboTime) > 1.0f)
				{
					AddTurbo(deltaTime*reloadCoeff);
				}
			}
		}

		if(turboOn)
		{
			if(!isUsingTurbo)
			{
				isUsingTurbo = true;
				transform.parent.BroadcastMessage("IsBoosting", true, SendMessageOptions.DontRequireReceiver);
				// An original final drive of 4.0, for example, becomes 3.0 while boosting.
				SetFinalDrive(finalDriveOrig*0.75f);
			}
		}
		else if(isUsingTurbo)
		{
			isUsingTurbo = false;
			transform.parent.BroadcastMessage("IsBoosting", false, SendMessageOptions.DontRequireReceiver);
			SetFinalDrive(finalDriveOrig);
		}
	}
	
	private void OnLevelStarted()
	{
		gameManager = GameObject.FindGameObjectWithTag ("GameManagers").GetComponent <DD_GameManager>();
		soundsManager = GameObject.FindGameObjectWithTag ("GameSoundManager").GetComponent <DD_SoundsManager>();
		interfaces = GameObject.FindGameObjectWithTag ("Interface").GetComponent <DD_Interface>();


		started = true;
	}
	
	
	private void OnBonusTurbo()
	{
		if(GetComponent <PlayerKeyboardInputs>() == null)
			return;
		
		_turboValue += 100.0f;
		if(_turboValue > 100.0f)
			_turboValue = 100.0f;
	}
}
