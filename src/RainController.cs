/*
 * Turns the scene's Rain particle object on and off. Rain starts by itself on level start only in
 * the scene named "level_2". The start and stop triggers also switch the rain sound through
 * DD_SoundsManager. If no object is tagged Rain, every handler leaves things unchanged.
 */
using UnityEngine;

public class RainController : MonoBehaviour 
{
	protected DD_GameManager		gameManager;
	protected DD_SoundsManager	soundsManager;
	
	protected GameCamera 			gameCamera;
	
	protected GameObject			rainGo;
	
	public bool 		isActive;
	
	void OnLevelStarted()
	{
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_GameManager>();
		soundsManager = GameObject.FindGameObjectWithTag("GameSoundManager").GetComponent<DD_SoundsManager>();
		rainGo = GameObject.FindGameObjectWithTag("Rain");
		if (null == rainGo)
			return;
		
		if (Application.loadedLevelName.Equals("level_2")) 
		{
			rainGo.active = true;
			rainGo.GetComponent<ParticleSystem>().Play();
		} 
		else 
		{
			rainGo.active = false;	
		}
	}
	
	/// <summary>
	/// Stops the particles without telling the sound manager.
	/// </summary>
	void GoToOffgame()
	{
		if (null != rainGo)
		{
			rainGo.active = false;
			rainGo.GetComponent<ParticleSystem>().Stop();
		}
		isActive = false;
	}
	
	void Awake()
	{
		isActive = false;
	}
	
	void OnRainStartTrigger()
	{
		if (null != rainGo)
		{
			rainGo.active = true;
			rainGo.GetComponent<ParticleSystem>().Play();
			soundsManager.IsRaining(true);
		}
		
	}
	
	void OnRainStopTrigger()
	{
		if (null != rainGo)
		{
			rainGo.active = false;
			rainGo.GetComponent<ParticleSystem>().Stop();
			soundsManager.IsRaining(false);
		}
	}
	
}
