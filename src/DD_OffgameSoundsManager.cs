/*
 * Creates a set of AudioSources on its own object in Awake and plays the interface clips through
 * SoundsManager.Instance. The Play methods are private and are reached by name through
 * SendMessage, as DD_Interface does with "PlayClick". Start finds DD_Interface by the "Interface"
 * tag, and PlayMusic reads its State, so it depends on Start having run. One looping source
 * carries both the interface and the in-game music.
 */
using UnityEngine;

public class DD_OffgameSoundsManager : MonoBehaviour {
	
		//video game sounds manager	
		protected AudioSource musicSource;
		public AudioClip click;
		public AudioClip music;
		public AudioClip interfaceMusic;
		public AudioClip endGame;
		public AudioClip unlock;
		public AudioClip unlockPopup;
		public AudioClip rewardPanel;
		
		protected AudioSource logSource;
		protected AudioSource jingleSource;
		protected AudioSource unlockSource;
		protected AudioSource unlockPopupSource;
		protected AudioSource bgSource;
		protected AudioSource animSource;
		protected AudioSource rewardPanelSource;
	
		protected DD_Interface interfaces;
	// Use this for initialization
		
		void Awake () 
		{
			// Each clip kind gets its own source so a click, jingle or unlock can overlap the
			// others without cutting them off.
			musicSource =  gameObject.AddComponent<AudioSource> ();
			musicSource.volume = 0.7f;
			musicSource.playOnAwake = false;
			musicSource.loop = true;
			
			logSource = gameObject.AddComponent<AudioSource> ();
			logSource.playOnAwake = false;
			logSource.volume = 1.0f;
			
			jingleSource = gameObject.AddComponent<AudioSource> ();
			jingleSource.playOnAwake = false;
			jingleSource.volume = 0.5f;
			
			unlockSource = gameObject.AddComponent<AudioSource> ();
			unlockSource.playOnAwake = false;
			unlockSource.volume = 1f;
			
			unlockPopupSource = gameObject.AddComponent<AudioSource> ();
			unlockPopupSource.playOnAwake = false;
			unlockPopupSource.volume = 1f;
			
			rewardPanelSource = gameObject.AddComponent<AudioSource> ();
			rewardPanelSource.playOnAwake = false;
			rewardPanelSource.volume = 1f;
			
			bgSource = gameObject.AddComponent<AudioSource> ();
			bgSource.volume = 0.5f;
			bgSource.playOnAwake = false;
			bgSource.loop = false;
			
			animSource = gameObject.AddComponent<AudioSource> ();
			animSource.volume = 0.5f;
			animSource.playOnAwake = false;
			animSource.loop = false;
		}
	
	void Start()
	{
			// Requires an object tagged "Interface" carrying DD_Interface.
			interfaces  = GameObject.FindGameObjectWithTag("Interface").GetComponent<DD_Interface>();
	}
	
	void PlayMusic()
	{
		Debug.Log("play music"+musicSource.isPlaying+"clip"+ musicSource.clip + "int"+ interfaceMusic);
		// Only switches when interface music is not already the playing clip, and only on
		// StartPage, RewardPage or NegRewardPage; otherwise it returns untouched, so repeat calls
		// never restart the track.
		if(musicSource.clip != interfaceMusic || !musicSource.isPlaying)
		{
			if(interfaces.State == DD_Interface.StartPage || interfaces.State == DD_Interface.RewardPage || interfaces.State == DD_Interface.NegRewardPage ){
				musicSource.clip = interfaceMusic;
				SoundsManager.Instance.musicClip = interfaceMusic;
				musicSource.volume = 0.9f;
				
			}
			else
				return;
		}
		else
			return;
		SoundsManager.Instance.PlayMusicSource(musicSource);
	}
	
	void PlayIngameMusic()
	{
		musicSource.volume = 0.9f;
		musicSource.clip = music;
		SoundsManager.Instance.musicClip = music;
		// In-game music always restarts from the beginning, unlike PlayMusic, which leaves the
		// playback position alone.
		musicSource.time=0;
		SoundsManager.Instance.PlayMusicSource(musicSource);
	}
	
	void PlayClick()
	{
		logSource.clip = click;
		SoundsManager.Instance.PlaySource(logSource);
	}
		
	void PlayEndGame()
	{
		jingleSource.clip = endGame;
		SoundsManager.Instance.PlaySource(jingleSource);
	}
	
	void PlayUnlock()
	{
		unlockSource.clip = unlock;
		SoundsManager.Instance.PlaySource(unlockSource);		
	}
	
	void PlayRewardPanel()
	{
		rewardPanelSource.clip = rewardPanel;
		SoundsManager.Instance.PlaySource(rewardPanelSource);		
	}

	
	void PlayUnlockPopup()
	{
		unlockPopupSource.clip = unlockPopup;
		SoundsManager.Instance.PlaySource(unlockPopupSource);		
	}
	
	public void StopMusic()
	{
		musicSource.Stop();
		// Clearing the clip makes the next PlayMusic see a different clip and start the interface
		// music again.
		musicSource.clip = null;	
	}
}
