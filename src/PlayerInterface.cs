/*
 * Drives the player's 3D HUD, which has a vertical turbo bar and a vertical energy bar, and turns
 * it to face the camera. Start finds the clips, sets up the clip rectangles, and locates
 * TurboBoost and Health two levels up the hierarchy. The level messages show and hide the HUD.
 * Update redraws each bar only when its value changes, and it passes the energy on to
 * DD_Interface. It also raises a one-time low-energy flyer.
 */
using UnityEngine;

using pumpkin.display;

public class PlayerInterface : MonoBehaviour
{
	protected MovieClip mc3Dhud;
	protected MovieClip mcTurboBar;
	protected MovieClip mcDamageBar;
	protected MovieClip mcDamagePercent;
	protected MovieClip mcTurboBarFill;
	protected MovieClip mcDamageBarFill;
	protected MovieClip mcTurboBarClip;
	protected MovieClip mcDamageBarClip;
	
	protected Camera		mainCamera;
	protected Vector3		direction;
	
	protected float cliprectTempHeight;
	
	protected float prevCliprectTempHeight;
	
	protected float prevTurboValue = -1;
	protected float prevHealthValue = -1;
	
	protected TurboBoost	turboBoost;
	protected Health		health;
	protected DD_GameManager	gameManager;
	protected DD_Interface interfaces;
	
	protected bool			started = false;
	protected bool 			isVisible = false;
	
	protected bool 			lowEnergySent = false;		
	
	/// <summary>
	/// This uses mc3Dhud without a null check, so Start must have run before any message reaches
	/// this method.
	/// </summary>
	void SetVisible(bool value) 
	{
		isVisible = value;
		mc3Dhud.visible = isVisible;
	}
	
	void OnBonusEnergy()
	{
		lowEnergySent = false;	
	}
	
	
	/// <summary>
	/// Scales the clip vertically, then copies its bounds into the fill's clip rectangle. The
	/// rectangle is centred on the clip's x, and its top sits at minus the clip height minus 6. The
	/// value is not clamped.
	/// </summary>
	void UpdatePlayerTurboBar(float value) 
	{
		mcTurboBarClip.scaleY = value;
		mcTurboBarFill.clipRect = new Rect(
			mcTurboBarClip.x - mcTurboBarClip.width * 0.5f,
			-mcTurboBarClip.height - 6,
			mcTurboBarClip.width,
			mcTurboBarClip.height);
			
		mcTurboBarFill.visible = value > 0;
	}
	
	void UpdatePlayerEnergyBar(float value)
	{
		// The flyer fires once, when energy drops below 30%. OnBonusEnergy clears the flag so it
		// can fire again.
		if (value < 0.3f && !lowEnergySent)
		{
			lowEnergySent = true;
			
			// The flyer's x position depends on whether the current language is "hu".
			int xpos = Localizations.Instance.currentLanguage.Equals("hu") ? 680 : 735;
			interfaces.CreateDynamicFlyer(new DD_Interface.FlyiersOptions(DD_Interface.FlyiersOptions.FlyierType.Text, "{flyer_low_energy}", xpos, 300));
		}
			
		mcDamageBarClip.scaleY = value;
		
		mcDamageBarFill.clipRect = new Rect(
			mcDamageBarClip.x - mcDamageBarClip.width * 0.5f,
			-mcDamageBarClip.height - 6,
			mcDamageBarClip.width,
			mcDamageBarClip.height);
	
		mcDamageBarFill.visible = value > 0;
	}
	
	void OnLevelStarted()
	{
		started = true;		
		SetVisible(false);
		
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_GameManager>();
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<DD_Interface>();
	}
	
	void OnStartRace()
	{
		SetVisible(true);		
		
		if (interfaces.PercentEnergyBarNeeded)
		{
			mcDamagePercent.visible = true;
			mcDamagePercent.gotoAndStop(70);
		}
		else
		{
			mcDamagePercent.visible = false;	
		}
	}
	
	void OnLevelEnd()
	{
		SetVisible(false);
	}
		
	void Awake()
	{
		started = false;
		
		prevTurboValue = -1;
		prevHealthValue = -1;
	}
	
	void Start()
	{
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<DD_Interface>();
		
		mc3Dhud = gameObject.GetComponent<MovieClipBehaviour>().movieClip;
		
		mc3Dhud.alpha = 0.6f;
		
		mcTurboBar = mc3Dhud.getChildByName<MovieClip>("mcTurboBar");
		mcTurboBarFill = mcTurboBar.getChildByName<MovieClip>("mcTurboBarFill");
		mcTurboBarClip = mcTurboBar.getChildByName<MovieClip>("mcTurboBarClip");
		
		mcDamageBar = mc3Dhud.getChildByName<MovieClip>("mcDamageBar");
		mcDamagePercent = mcDamageBar.getChildByName<MovieClip>("mcDamagePercent");
		mcDamageBarFill = mcDamageBar.getChildByName<MovieClip>("mcDamageBarFill");
		mcDamageBarClip = mcDamageBar.getChildByName<MovieClip>("mcDamageBarClip");
		
		mcDamageBarClip.visible = false;
		mcTurboBarClip.visible = false;
		mcTurboBarClip.scaleY = 1;
		mcDamageBarClip.scaleY = 1;
		
		// Clipping is switched on for the parent bars, and their fills receive the clip
		// rectangles.
		mcDamageBar.hasClipRect = true;
		mcTurboBar.hasClipRect = true;
		
		mcTurboBarFill.clipRect = new Rect(
			mcTurboBarClip.x - mcTurboBarClip.width * 0.5f,
			-mcTurboBarClip.height - 6,
			mcTurboBarClip.width,
			mcTurboBarClip.height);
			
		mcDamageBarFill.clipRect = new Rect(
			mcDamageBarClip.x - mcDamageBarClip.width * 0.5f,
			-mcDamageBarClip.height - 6,
			mcDamageBarClip.width,
			mcDamageBarClip.height);
	
		mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		direction = Vector3.forward;
		
		turboBoost = transform.parent.transform.parent.gameObject.GetComponentInChildren<TurboBoost>();
		health = transform.parent.transform.parent.gameObject.GetComponentInChildren<Health>();
		
		mcDamagePercent.visible = false;
	}
	
	void Update()
	{
		if (!started) return;
		if (!isVisible) return;
		
		transform.LookAt(transform.position + mainCamera.transform.rotation * direction, mainCamera.transform.rotation * Vector3.up);
		
		float turboValue = turboBoost.TurboValue * 0.01f;
		if (turboValue != prevTurboValue) 
		{
			UpdatePlayerTurboBar(turboValue);
			
			prevTurboValue = turboValue;
		}
		
		// Example: Energy 57.8 becomes 0.578 for the bar, and the cast below passes 57 to the
		// interface.
		float healthValue = health.Energy * 0.01f;
		if (healthValue != prevHealthValue) 
		{
			UpdatePlayerEnergyBar(healthValue);
			
			prevHealthValue = healthValue;
			
			interfaces.InterfaceHealth = (int)health.Energy;
		}
	}
	
}
