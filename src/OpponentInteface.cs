/*
 * Shows a floating health bar over an opponent car that turns to face the camera and shrinks as
 * the car loses energy. OnLevelStarted finds the camera and hides the bar, OnStartRace shows it,
 * and OnLevelEnd hides it again. Start looks up the bar's clips and the Health found two levels up
 * the hierarchy. Each visible frame, Update redraws the bar only when the energy value has
 * changed.
 */
using UnityEngine;

using pumpkin.display;

public class OpponentInteface : MonoBehaviour
{
	
	protected MovieClip mcDamageBar;
	protected MovieClip mcDamageBarClip;
	protected MovieClip mcDamageBarFill;
	protected bool		started;
	protected bool		isVisible;
	
	protected Camera		mainCamera;
	protected Vector3		direction;
	
	protected DD_GameManager	gameManager;	
	protected Health health;
	
	protected float cliprectTempHeight;
	/// <summary>
	/// Set to -1 so that the first visible Update always redraws the bar.
	/// </summary>
	protected float prevHealthValue = -1;
	
	void OnLevelStarted()
	{
		started = true;		
		SetVisible(false);
		
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_GameManager>();
		
		mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		direction = Vector3.forward;
		
		prevHealthValue = -1;
	}
	
	void OnStartRace()
	{
		SetVisible(true);
	}
	
	void OnLevelEnd()
	{
		SetVisible(false);
	}
	
	/// <summary>
	/// Scales the clip horizontally, then copies its new bounds into the fill's clip rectangle, so
	/// the fill is cut to the same width. Example: 0.45 shows 45% of the bar.
	/// </summary>
	void UpdatePlayerEnergyBar(float value)
	{
		
		value = Mathf.Clamp01(value);
		mcDamageBarClip.scaleX = value;
		mcDamageBarFill.clipRect = new Rect(
			mcDamageBarClip.x,
			mcDamageBarClip.y,
			mcDamageBarClip.width,
			mcDamageBarClip.height);
			
		mcDamageBarFill.visible = value > 0;
	
		// Hiding the bar also stops Update, which returns early while isVisible is false. The bar
		// stays hidden until the next OnStartRace.
		if (value < float.Epsilon)
		{
			//is dead
			SetVisible(false);
		}
	}
	
	void SetVisible(bool value) 
	{
		isVisible = value;
		
		if (null != mcDamageBar)
		{
			mcDamageBar.visible = isVisible;
		}
	}
		
	void Awake()
	{
		started = false;
		
		prevHealthValue = -1;
	}
	
	void Start()
	{
		mcDamageBar = gameObject.GetComponent<MovieClipBehaviour>().movieClip;
		
		mcDamageBarFill = mcDamageBar.getChildByName<MovieClip>("mcDamageBarEnemy");
		mcDamageBarClip = mcDamageBar.getChildByName<MovieClip>("mcDamageBarClip");
		
		mcDamageBarFill.hasClipRect = true;
		mcDamageBarFill.clipRect = new Rect(
			mcDamageBarClip.x,
			mcDamageBarClip.y,
			mcDamageBarClip.width,
			mcDamageBarClip.height);
	
		// Requires this object to have a parent and a grandparent. Health is searched for below
		// the grandparent.
		health = transform.parent.transform.parent.gameObject.GetComponentInChildren<Health>();
	}
	
	void Update()
	{
		if (!started) return;
		if (!isVisible) return;
		
		// Copies the camera's rotation rather than pointing at the camera's position, so the bar
		// lies parallel to the view plane.
		transform.LookAt(transform.position + mainCamera.transform.rotation * direction, mainCamera.transform.rotation * Vector3.up);
		
		// Energy appears to run from 0 to 100, and the bar works on 0 to 1. For example, 45
		// becomes 0.45.
		float healthValue = health.Energy * 0.01f;
		if (healthValue != prevHealthValue) 
		{
			UpdatePlayerEnergyBar(healthValue);
			
			prevHealthValue = healthValue;
		}
	}
	
}
