/*
 * Plays the race's audio through AudioSource components that Awake adds to this GameObject: one
 * dedicated source each for music, background, ambient, jingle, garage, chain and crowd, plus a
 * pool for short effects. Short effects take the first idle pooled source and are dropped when
 * every pooled source is busy. Each play sets a clip, and sometimes a volume, then hands the
 * source to SoundsManager.Instance.PlaySource. Each frame, Update runs the random crowd cheers,
 * the countdown cue tied to the game manager's remaining gameplay time, and the jingle-end check
 * that notifies the speaker. Start must find the game manager, and OnLevelStarted must find the
 * speaker, before Update or a jingle runs, because both references are used without null checks.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DD_SoundsManager : MonoBehaviour {
	/// <summary>
	/// Keys for PlayGeneralGameSound, which maps each value it handles to one of the clip fields
	/// below.
	/// </summary>
	public enum GeneralGameSounds
	{
		HurryUp,
		CrowdOoh,
		BonusMoney,
		BonusTurbo,
		BonusTrap,
		BonusTime,
		BonusEnergy,				
		Ready,
		Go,
		velox,
		veloxBad,
		veloxElectro,
		ckp,
		ckpElim,
		ckpFirst,
		trapActive,
		lastSecondsTrap,
		lastSeconds,
		garage_car_enter,
		garage_car_exit,
		garage_crane_enter,
		garage_crane_exit,
		garage_chain,
		reckless_drive,
		achiev_ok,
		achiev_failed
	}

	public AudioClip hurryUp, lastSeconds;
	public AudioClip posJingle, negJingle;
	public AudioClip bonusMoney, bonusTurbo, bonusTime, bonusEnergy, bonusTrap;
	/// <summary>
	/// Size of the pool built in Awake, so at most seven short effects overlap.
	/// </summary>
	protected int gameSourcesNumber = 7;
	public AudioClip ready, go;
    public AudioClip[] crowdOoh;
    public AudioClip[] crowdCheering;
	[SerializeField]public AudioClip garageCarEnter, garageCarExit, achievOk, achievFailed;
	public AudioClip rainSnd;
	public AudioClip bgPublicLoud;
	
    public List<AudioClip> explosions;

    public List<AudioClip> recklessDrive;

    public AudioClip car_entry;
    public AudioClip car_exit;
    public AudioClip car_landing;
    public AudioClip car_release;
    public AudioClip chains_loop;
    public AudioClip crane_entry;

    public AudioClip crane_exit;
    public AudioClip trapActive;
    public AudioClip lastSecondsTrap;

	/// <summary>
	/// Dedicated sources are created in Awake rather than assigned in the inspector.
	/// </summary>
	protected AudioSource musicSource;
	protected AudioSource ambientSource;
	protected AudioSource bgSource;
	protected AudioSource crowdSource;
	protected AudioSource jingleSource;
	protected AudioSource garageSource;
	protected AudioSource chainSource;
    protected float lastRecklessClacsonTime;

	protected AudioSource[] gameSoundsSources;

    protected float fadeStartTime = -1.0f;
    protected float fadeSource;
    protected float fadeTarget;
    protected float bgStartPitch;

	protected bool firstTime = true;
	protected bool ingameSoundsEnabled;
	/// <summary>
	/// Master time when a jingle started, or -1 when none is pending; JingleFinished polls these.
	/// </summary>
	protected float posJingleTimer = -1.0f;
	protected float negJingleTimer = -1.0f;

    /// <summary>
    /// A value of -1 keeps RandomCroud idle until OnLevelStarted stores a start time;
    /// StopAllSources sets it back to -1.
    /// </summary>
    protected float crowdTimer = -1.0f;
    /// <summary>
    /// Only the first wait is 16 seconds; RandomCroud replaces it with a random 10 to 15 after each
    /// check.
    /// </summary>
    protected float crowdInterval = 16;

	protected DD_OffgameSoundsManager offgameSounds;

	protected DD_Interface fkInterface;
	protected DD_GameManager gameManager;
	
	protected SpeakerSounds speaker;
	/// <summary>
	/// Remaining-gameplay-time threshold for the next countdown cue; it drops by one per cue and
	/// goes back to 5 in Start and OnBonusTime.
	/// </summary>
	private float nextTimeToPlay=5;
	
	/// <summary>
	/// The garage methods share one garageSource, so each call swaps out whatever garage clip it
	/// held.
	/// </summary>
	void PlayCarEnter()
	{
		garageSource.clip = car_entry;
		SoundsManager.Instance.PlaySource(garageSource);
	}

    void GarageVehicleUnchained()
    { 
        garageSource.clip = car_release;
        SoundsManager.Instance.PlaySource(garageSource);
    }

    void GarageVehicleLanded()
    { 
        garageSource.clip = car_landing;
        SoundsManager.Instance.PlaySource(garageSource);
    }

    void PlayCarExit()
    { 
        garageSource.clip = car_exit;
        SoundsManager.Instance.PlaySource(garageSource);
    }

    void PlayChain()
    {
		garageSource.clip = chains_loop;
		SoundsManager.Instance.PlaySource(garageSource);
    }

    /// <summary>
    /// Stopping garageSource also cuts any other garage clip, not just the chain.
    /// </summary>
    void StopChain()
    { 
       garageSource.Stop();
    }

    void PlayCraneEnter()
    { 
        garageSource.clip = crane_entry;
        SoundsManager.Instance.PlaySource(garageSource);
    }

    void PlayCraneExit()
    {
        garageSource.clip = crane_exit;
        SoundsManager.Instance.PlaySource(garageSource);
    }
	
	void PlayCarLanding()
	{ 
        garageSource.clip = car_landing;
        SoundsManager.Instance.PlaySource(garageSource);
    }

    void PlayCarRelease()
    {
        garageSource.clip = car_release;
        SoundsManager.Instance.PlaySource(garageSource);
    }
	
	void PlayCrowd()
	{
		if (crowdSource.isPlaying == false)
		{
			// Random.Range with ints excludes 10000, and the modulo folds that into a valid index,
			// so crowdCheering needs at least one clip.
			crowdSource.clip = crowdCheering[Random.Range(0, 10000) % crowdCheering.Length];	
			SoundsManager.Instance.PlaySource(crowdSource);
		}
	}

	 /// <summary>
	 /// Scans in array order and returns the first source that isn't playing, or null when all are
	 /// busy; callers must check for null.
	 /// </summary>
	 public AudioSource FreeAudioSource(AudioSource[] sources)
     {
        for (int i = 0; i < sources.Length; i++)
        {
            if (sources[i].isPlaying == false)
                    return sources[i];
        }

        return null;
    }
	
	/// <summary>
	/// Silences everything, tells the speaker, and records the start time so JingleFinished can
	/// send PositiveFinale once the clip's length has passed.
	/// </summary>
	void PlayPosJingle(){
		StopSourcesForJingle();
		speaker.SendMessage("PlayingJingle");
		jingleSource.clip = posJingle;
		SoundsManager.Instance.PlaySource(jingleSource);
		posJingleTimer = TimeManager.Instance.MasterSource.TotalTime;
	  }
	  void PlayNegJingle(){
		StopSourcesForJingle();
		speaker.SendMessage("PlayingJingle");
		jingleSource.clip = negJingle;
		SoundsManager.Instance.PlaySource(jingleSource);
		negJingleTimer = TimeManager.Instance.MasterSource.TotalTime;
	  }
	
	  /// <summary>
	  /// Uses ambientSource, so OnGarageEnd stops this loop by stopping the ambient source.
	  /// </summary>
	  void PlayLoopChain(){
		ambientSource.clip = chains_loop;
		SoundsManager.Instance.PlaySource(ambientSource);
	  }
	
	  void OnGarageEnd()
	  {
		ambientSource.Stop();
	  }
	  
	  void StopSourcesForJingle(){
		offgameSounds.StopMusic();
		// The search covers every AudioSource in the scene, including this manager's pool and
		// ambient source, so nothing overlaps the jingle.
		AudioSource[] sources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
		foreach (AudioSource source in sources)
			source.Stop();
	  }

    /// <summary>
    /// Every caller sets volume back to 1.0 first, because a reckless_drive clip may have left a
    /// lower volume on the pooled source.
    /// </summary>
    void PlayGameSound(AudioClip gameClip)
    {
        AudioSource source = FreeAudioSource(gameSoundsSources);
        
		if (source != null)
        {
            source.clip = gameClip;
            source.volume = 1.0f;
			SoundsManager.Instance.PlaySource(source);
        }
    }
	
	
	/// <summary>
	/// Same as PlayGameSound but always with the lastSecondsTrap clip.
	/// </summary>
	void PlayLastSecondsTrapSound()
    {
        AudioSource source = FreeAudioSource(gameSoundsSources);
        
        if (source != null)
        {
            source.clip = lastSecondsTrap;
            source.volume = 1.0f;
			SoundsManager.Instance.PlaySource(source);
        }
    }

    void OnVeloxEnded()
    {
        PlayGeneralGameSound(GeneralGameSounds.veloxElectro);
    }

    void PlayGeneralGameSound(GeneralGameSounds soundType)
    {
        AudioSource source = FreeAudioSource(gameSoundsSources);

        if (source != null)
        {
            source.volume = 1.0f;
            switch (soundType)
            {
                case GeneralGameSounds.HurryUp:
                    // After game over, the clip becomes null instead of returning, so PlaySource
                    // is still called, but with no clip.
                    if (gameManager.GameOverType != DD_GameManager.GameOverTypes.None)
                    {
                        source.clip = null;
                    }
                    else
                    {
                        source.clip = hurryUp;
                    }
                    break;

                case GeneralGameSounds.BonusMoney:
                    source.clip = bonusMoney;
                    break;

                case GeneralGameSounds.BonusTurbo:
                    source.clip = bonusTurbo;
                    break;

                case GeneralGameSounds.BonusEnergy:
                    source.clip = bonusEnergy;
                    break;

                case GeneralGameSounds.BonusTrap:
                    source.clip = bonusTrap;
                    break;

                case GeneralGameSounds.BonusTime:
                    source.clip = bonusTime;
                    break;

                case GeneralGameSounds.Ready:
                    source.clip = ready;
                    break;

                case GeneralGameSounds.Go:
                    source.clip = go;
                    break;

                case GeneralGameSounds.lastSeconds:
                    source.clip = lastSeconds;
                    break;
					
				case GeneralGameSounds.garage_car_enter:
                    source.clip = garageCarEnter;
                    break;
				
				case GeneralGameSounds.garage_car_exit:
                    source.clip = garageCarExit;
                    break;
				case GeneralGameSounds.achiev_ok:
                    source.clip = achievOk;
                    break;
				case GeneralGameSounds.trapActive:
					source.clip = trapActive;
					Debug.Log("*************** currentSource.clip = trapActive");
				break;
				case GeneralGameSounds.achiev_failed:
					// A failure sound is dropped while any pooled source is still playing the
					// success clip, so the two never overlap.
					foreach (AudioSource currentSource in gameSoundsSources)
					{
						if (currentSource.isPlaying && currentSource.clip == achievOk)
						{
							return;
						}
					}
					source.clip = achievFailed;
				break;
				case GeneralGameSounds.reckless_drive:
					// The int Random.Range excludes its upper bound, giving 0 to Count-1. Index 3
					// is limited: within 10 seconds of the last time it was kept, the code redraws
					// from 0 to Count-2. Example: with Count 4, a 3 drawn 6 seconds after the last
					// kept 3 becomes a redraw from 0 to 2.
					int indexRecklessClip = Random.Range(0, recklessDrive.Count);
					if (indexRecklessClip == 3)
					{
						float now = TimeManager.Instance.MasterSource.TotalTime;
						if ((now - lastRecklessClacsonTime) < 10)
						{
							indexRecklessClip = Random.Range(0, recklessDrive.Count - 1);
						}else{
							lastRecklessClacsonTime = now;
						}
					}
                    source.clip = recklessDrive[indexRecklessClip];
					// Sets the volume anywhere from 0.4 up to 1.0. The other pooled sounds set it
					// back to 1.0 before they play.
					source.volume = 0.4f + Random.Range(0.0f, 0.6f);
				break;
				default:
					// A type with no clip here plays nothing, not the pooled source's last clip.
					return;
            }
			SoundsManager.Instance.PlaySource(source);
        }
    }

    void OnInitRace()
    {
        // Only level_6 and level_8 set a clip; other names leave ambientSource.clip unchanged, so
        // ambient plays only if a clip is already set.
        switch (Application.loadedLevelName)
        {
            case "level_1":
            case "level_2":
            case "level_3":
            case "level_4":
            case "level_5":
            case "level_7":
            case "level_9":
            case "level_10":
                {
                }
                break;

            case "level_6":
            case "level_8":
                {
                    //rain
                    ambientSource.clip = rainSnd;
                }
                break;
        }

		// Resets the clip-3 cooldown reference for the new race.
		lastRecklessClacsonTime = -1.0f;
		
		if (ambientSource.clip != null)
		{
			SoundsManager.Instance.PlaySource(ambientSource);
			// On level_8 the rain starts muted; IsRaining later switches its volume between 0 and
			// 1.
			if(Application.loadedLevelName.Equals("level_8"))
				ambientSource.volume = 0;
		}
    }

    /// <summary>
    /// Stops only the background and ambient sources, and turns off the crowd timer so RandomCroud
    /// stays idle.
    /// </summary>
    void StopAllSources()
    {
        bgSource.Stop();
        ambientSource.Stop();

        crowdTimer = -1.0f;
    }

    void StopAmbientSounds()
    {
        ambientSource.Stop();
    }
    
    void PlayBackgroundSounds()
    {
		bgSource.clip = bgPublicLoud;
		SoundsManager.Instance.PlaySource(bgSource);
    }
	
	public void IsRaining(bool flag){	
		if(flag){
			// Full volume here overrides the 0.35 ambient volume set in Awake.
			ambientSource.volume = 1;
		}else{
			ambientSource.volume = 0;
		}
	}
       
	public void CrowdOoh()
     {
        // Random.Range(0, 1000) gives 0 to 999, of which 500 are odd, so the ooh plays about half
        // the time.
        if(Random.Range(0, 1000) % 2 > 0) 
        {
            crowdSource.clip = crowdOoh[Random.Range(0,1000) % crowdOoh.Length];
			SoundsManager.Instance.PlaySource(crowdSource);
		}
    }
	
	public void OnBonusScore(){	
		PlayGameSound(bonusMoney);
	}
	public void OnBonusTurbo(){	
		Debug.Log("OnBonusTurbo");
		PlayGameSound(bonusTurbo);
	}
	public void OnBonusTime(){
		Debug.Log("OnBonusTime");
		PlayGameSound(bonusTime);
		// Resetting to 5 lets the countdown cues start over from 5 seconds remaining.
		nextTimeToPlay = 5;
	}
	public void OnBonusTrap(){	
		PlayGameSound(bonusTrap);
	}
	public void OnBonusEnergy()
	{
		Debug.Log("OnBonusEnergy");
		PlayGameSound(bonusEnergy);
	}

    /// <summary>
    /// Returns null when the list is empty; otherwise every entry is equally likely.
    /// </summary>
    public AudioClip GetRandomExplosion()
    {
        if (explosions.Count == 0)
        {
            return null;
        }

        int index = Random.Range(0, explosions.Count);
        return explosions[index];
    }

    protected bool fadeIntro;

    /// <summary>
    /// Restores music volume, clears the intro-fade flag and stops any rain or chain loop on the
    /// ambient source.
    /// </summary>
    void OnReset()
    {
        fadeIntro = false;
        musicSource.volume = 1.0f;
        ambientSource.Stop();
    }
	
	void OnLevelStarted() 
	{
		// The jingle methods and JingleFinished message this speaker, so this must run before
		// either.
		speaker = GameObject.FindGameObjectWithTag("Speaker").GetComponent<SpeakerSounds>();
		
		// Starts the crowd clock; the first cheer comes after crowdInterval, which is 16 seconds.
		crowdTimer = TimeManager.Instance.MasterSource.TotalTime;
    }
    
    void Awake() 
    {
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.volume = 1.0f;
		musicSource.playOnAwake = false;
		musicSource.loop = true;
		
        bgSource = gameObject.AddComponent<AudioSource>();
		bgSource.volume = 0.5f;
        bgSource.playOnAwake = false;
        bgSource.loop = true;
		
        ambientSource = gameObject.AddComponent<AudioSource>();
		ambientSource.playOnAwake = false;
		ambientSource.loop = true;
		ambientSource.volume = 0.35f;

        jingleSource = gameObject.AddComponent<AudioSource>();
		jingleSource.volume = 0.85f;
        jingleSource.playOnAwake = false;
        jingleSource.loop = false;

        garageSource = gameObject.AddComponent<AudioSource>();
		garageSource.volume = 0.85f;
        garageSource.playOnAwake = false;
        garageSource.loop = false;
		
        chainSource = gameObject.AddComponent<AudioSource>();
        chainSource.playOnAwake = false;
        chainSource.loop = true;
		chainSource.volume = 0.85f;
        chainSource.clip = chains_loop;

        crowdSource = gameObject.AddComponent<AudioSource>();
        crowdSource.volume = 1.0f;
        crowdSource.playOnAwake = false;
        crowdSource.loop = false;

        // Pooled sources are one-shot, non-looping and start at full volume; FreeAudioSource picks
        // among them.
        gameSoundsSources = new AudioSource[gameSourcesNumber];

        for (int i = 0; i < gameSoundsSources.Length; i++)
        {
			gameSoundsSources[i] = gameObject.AddComponent<AudioSource>();
			gameSoundsSources[i].playOnAwake = false;
			gameSoundsSources[i].volume = 1.0f;
			gameSoundsSources[i].loop = false;
		}
	}
    
    void EnableIngameSounds(bool state)
    {
        ingameSoundsEnabled = state;
    }

    void FadeIntro()
    {
        fadeIntro = true;
    }
    
    void Start() {
		nextTimeToPlay = 5;
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_GameManager>();
        offgameSounds = gameManager.gameObject.GetComponent<DD_OffgameSoundsManager>();
    }
	
	void JingleFinished(){
		float now = TimeManager.Instance.MasterSource.TotalTime;
		if(negJingleTimer > 0){
			
			// Once elapsed master time reaches the clip length, the timer goes back to -1, so each
			// finale message is sent once per jingle.
			if((now-negJingleTimer) >= negJingle.length){
				Debug.Log("NEGATIVE JINGLE PLAYING!!!");
				negJingleTimer = -1;
				speaker.SendMessage("NegativeFinale");
			}
		}
		if(posJingleTimer > 0){
			if(now-posJingleTimer >= posJingle.length){
				Debug.Log ("POSITIVE JINGLE PLAYING!!!");
				posJingleTimer = -1;
				speaker.SendMessage("PositiveFinale");
			}
		}
	}

    void Update()
    {
		float now = TimeManager.Instance.MasterSource.TotalTime;
		RandomCroud(now);		
		LastSecondsToPlay();
		JingleFinished();
	}
	
	private void LastSecondsToPlay()
	{
		// Example: with the threshold at 5, a remaining time of 4.98 plays the cue and moves the
		// threshold to 4. Cues follow at 4, 3, 2 and 1; at threshold 0 the two conditions can't
		// both hold, so the cues stop.
		if (gameManager.GameplayTime <= nextTimeToPlay && gameManager.GameplayTime>0)
		{
			nextTimeToPlay--;
			PlayGeneralGameSound(GeneralGameSounds.lastSeconds);
		}
	}

	private void RandomCroud(float now)
	{
		// Fires when the timer is running and more than crowdInterval seconds have passed;
		// PlayCrowd skips if a crowd clip is still playing.
		if (crowdTimer > 0 && now - crowdTimer > crowdInterval)
		{
			if (crowdSource.isPlaying == false)
			{

				PlayCrowd();
			}
			// The float overload includes both ends, so the next wait is 10 to 15 seconds.
			crowdInterval = Random.Range(10f, 15f);
			crowdTimer = now;
		}
	}
}
