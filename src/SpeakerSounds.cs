/*
 * Plays the race announcer through one added AudioSource. Game messages queue SpeakerEvent objects
 * stamped with a request time. Each frame Update sorts the queue by priority, drops requests that
 * waited too long and hands at most one event to PlaySpeakerSound, which plays the next clip of
 * that event's shuffled list only when the source is idle. Slideshow and hurry-up sounds call
 * PlaySpeakerSound directly, Update finishes a split slideshow, and the finale jingles go through
 * PlayJingle, which skips the idle check. isJingleTime mutes the speaker path until a level start
 * or a slideshow clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpeakerSounds : MonoBehaviour
{
    
    #region public_members
    	/// <summary>
    	/// One announcer event set up in the inspector. The same object is queued for every
    	/// request, so all of its pending entries share fields such as requestTime.
    	/// </summary>
    	[System.Serializable]
	public class SpeakerEvent
	{
		/// <summary>
		/// Played in order through lastIndex after Start shuffles it. The array must hold at least
		/// one clip, or indexing throws.
		/// </summary>
		public AudioClip[] clip;
		/// <summary>
		/// Index of the next clip, which wraps to 0 after the last one, so 3 clips play 0, 1, 2, 0.
		/// Start does not reset it.
		/// </summary>
		public int lastIndex;
		/// <summary>
		/// Cooldown after a play: the event waits until now exceeds LastTimePlayed + delayTime, so
		/// a play at 20 with delayTime 5 allows the next one after 25.
		/// </summary>
		public float delayTime;
		/// <summary>
		/// Update sorts ascending, so lower values are tried first.
		/// </summary>
		public float priority;
		/// <summary>
		/// Selects the PlaySpeakerSound case, and with it the field whose clips play. The clip is
		/// not read from the queued object, so this must name the event's own case.
		/// </summary>
		public SoundsType eventType;
		/// <summary>
		/// Total time of the latest request. A repeated request overwrites it for every queued copy
		/// of the same object.
		/// </summary>
		public float requestTime;
		/// <summary>
		/// How long a request may wait: it is dropped once now exceeds requestTime +
		/// elapsedDelayTime, so a request at 10 with 2 here is gone after 12.
		/// </summary>
		public float elapsedDelayTime;
		
		/// <summary>
		/// A negative value means never played, which skips the cooldown check.
		/// </summary>
		protected float lastTimePlayed = -1.0f;	
		
		public float LastTimePlayed
		{
			get { return lastTimePlayed; }
			set { lastTimePlayed = value; }
		}
	}
	
	/// <summary>
	/// Pending requests, which may hold the same event more than once. Each Start replaces it with
	/// a new list.
	/// </summary>
	protected List <SpeakerEvent> speakerEvents;
	
	public AudioClip[] slideshowFirstPart;
	public AudioClip[] slideshowSecondPart;
	public AudioClip[] slideshowEntire;
	
	public SpeakerEvent carExploded;
	public SpeakerEvent explosion;
	public SpeakerEvent carDestroyed;
	
	public SpeakerEvent carInExplosionTrap;
	public SpeakerEvent carInElectricalTrap;
	public SpeakerEvent carInSpringTrap;
	public SpeakerEvent crashes;
	public SpeakerEvent randomSpeaker;
	public SpeakerEvent playerHitTrap;
	public SpeakerEvent playerHit;
	public SpeakerEvent playerBonusEnergy;
	public SpeakerEvent playerBonusTime;
	public SpeakerEvent playerBonusTurbo;
	public SpeakerEvent finalAfterPosJingle;
	public SpeakerEvent finalAfterTimesUp;
	public SpeakerEvent finalAfterNegJingle;
	//hurry ups are not used as speakerevents, they dont have priority and elapsed time
	public AudioClip hurryUp30Less;
	public AudioClip hurryUp20Less;
	public AudioClip hurryUp10Less;
	public AudioClip hurryUp05Less;
	
	#endregion
	
	#region protected_members
	
	protected AudioSource source;
	protected AudioSource speakerJingleSource;
	protected DD_GameManager gameManager;
		
	/// <summary>
	/// True from the first slideshow part until Update starts the second part. While it is set,
	/// PlaySpeakerSound does nothing.
	/// </summary>
	protected bool separatedSlideshow = false;
	
	protected int carExplodedIndex = 0;
	protected int explosionIndex = 0;
	protected int carDestroyedIndex = 0;
	protected int carInExplosionTrapIndex = 0;
	protected int carInElectricalTrapIndex = 0;
	protected int carInSpringTrapIndex = 0;
	protected int crashesIndex = 0;
	protected int randomSpeakerIndex = 0;
	protected int playerHitTrapIndex = 0;
	protected int playerHitIndex = 0;
	protected int playerBonusEnergyIndex = 0;
	protected int playerBonusTimeIndex = 0;
	protected int playerBonusTurboIndex = 0;
	protected int finalAfterPosJingleIndex = 0;
	protected int finalAfterTimesUpIndex = 0;
	protected int finalAfterNegJingleIndex = 0;
	
	
	protected List <AudioClip> playedClips = new List <AudioClip>();
	/// <summary>
	/// Set by PlayingJingle. It blocks PlaySpeakerSound until OnLevelStarted or IsSlideshow clears
	/// it.
	/// </summary>
	protected bool isJingleTime = false;
	
	protected float secondSlideshowPartTimer = -1;
	
	/// <summary>
	/// PlaySpeakerSound handles the slideshow, SpeakerEvent and hurry-up values, and PlayJingle
	/// handles the three Final values.
	/// </summary>
	public enum SoundsType
	{
		SlideshowFirstPart = 0,
		SlideshowSecondPart,
		SlideshowEntire,
		CarExploded,
		Explosion,
		CarDestroyed,
		CarInExplosionTrap,
		CarInElectricalTrap,
		CarInSpringTrap,
		Crashes,
		RandomSpeaker,
		PlayerHitTrap,
		PlayerHit,
		PlayerBonusEnergy,
		PlayerBonusTime,
		PlayerBonusTurbo,
		HurryUp30Less,
		HurryUp20Less, 
		HurryUp10Less,
		HurryUp05Less,
		FinalAfterPosJingle,
		FinalAfterTimesUp,
		FinalAfterNegJingle
		
	}
	#endregion
	
	#region private_methods

	/// <summary>
	/// Shuffles in place, so the serialized arrays are reordered at every Start. Range(0, n) with
	/// ints excludes n, so element n - 1 swaps with any of the first n, itself included.
	/// </summary>
	public static void Shuffle<T>(T[] array)
	{
	    var n = array.Length;
	    while (n > 1)
	    {
	        var k = UnityEngine.Random.Range(0, n);
	        n--;
	        var temp = array[n];
	        array[n] = array[k];
	        array[k] = temp;
	    }
	}
	
	
	/// <summary>
	/// Returns the first source that is not playing, or null when all are busy or the array is
	/// empty.
	/// </summary>
	public AudioSource FreeAudioSource ( AudioSource[] sources )
	{
		for( int i = 0; i < sources.Length; ++i )
		{
			if ( !sources[i].isPlaying ) 
			{
				return sources[i];	
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Range with int bounds returns 0 to 9999, which is reduced modulo the length, so 7 with 3
	/// clips picks index 1. An empty array throws on the modulo.
	/// </summary>
	public AudioClip GetRandomAudioClip( AudioClip[] clips )
	{
		return clips[UnityEngine.Random.Range(0,10000)%clips.Length];
	}
			
	/// <summary>
	/// Plays only when no split slideshow or jingle is pending and the source is idle. Otherwise
	/// the request is discarded, not kept for later.
	/// </summary>
	private void PlaySpeakerSound( SoundsType soundType )
	{	
		if( separatedSlideshow )
		{
			return;	
		}
		if( isJingleTime )
		{
			return;
		}
		if( !source.isPlaying )
		{
			switch( soundType )
			{
				case SoundsType.SlideshowFirstPart:
					source.clip = GetRandomAudioClip( slideshowFirstPart );
				break;
				
				case SoundsType.SlideshowSecondPart:	
					source.clip = GetRandomAudioClip( slideshowSecondPart );					
				break;
				case SoundsType.SlideshowEntire:
					source.clip = GetRandomAudioClip( slideshowEntire );
				break;
				case SoundsType.CarExploded:
					// Rotates through the shuffled clips: take lastIndex, advance it, and wrap to
					// 0 past the end. The event cases below repeat this pattern.
					source.clip = carExploded.clip[carExploded.lastIndex];
					carExploded.lastIndex++;
					if( carExploded.lastIndex >= carExploded.clip.Length )
					{
						carExploded.lastIndex = 0;	
					}
				break;
				case SoundsType.Explosion:
					source.clip = explosion.clip[explosion.lastIndex];
					explosion.lastIndex++;
					if( explosion.lastIndex >= explosion.clip.Length )
					{
						explosion.lastIndex = 0;	
					}
				break;
				case SoundsType.CarDestroyed:
					source.clip = carDestroyed.clip[carDestroyed.lastIndex];
					carDestroyed.lastIndex++;
					if( carDestroyed.lastIndex >= carDestroyed.clip.Length )
					{
						carDestroyed.lastIndex = 0;	
					}
				break;
				
				case SoundsType.CarInExplosionTrap:
					source.clip = carInExplosionTrap.clip[carInExplosionTrap.lastIndex];
					carInExplosionTrap.lastIndex++;
					if( carInExplosionTrap.lastIndex >= carInExplosionTrap.clip.Length )
					{
						carInExplosionTrap.lastIndex = 0;	
					}
				break;
				
				case SoundsType.CarInElectricalTrap:
					source.clip = carInElectricalTrap.clip[carInElectricalTrap.lastIndex];
					carInElectricalTrap.lastIndex++;
					if( carInElectricalTrap.lastIndex >= carInElectricalTrap.clip.Length )
					{
						carInElectricalTrap.lastIndex = 0;	
					}
				break;
				
				case SoundsType.CarInSpringTrap:
					source.clip = carInSpringTrap.clip[carInSpringTrap.lastIndex];
					carInSpringTrap.lastIndex++;
					if( carInSpringTrap.lastIndex >= carInSpringTrap.clip.Length )
					{
						carInSpringTrap.lastIndex = 0;	
					}
				break;
				case SoundsType.Crashes:
					source.clip = crashes.clip[crashes.lastIndex];
					crashes.lastIndex++;
					if( crashes.lastIndex >= crashes.clip.Length )
					{
						crashes.lastIndex = 0;	
					}
				break;
				
				case SoundsType.RandomSpeaker:
					source.clip = randomSpeaker.clip[randomSpeaker.lastIndex];
					randomSpeaker.lastIndex++;
					if( randomSpeaker.lastIndex >= randomSpeaker.clip.Length )
					{
						randomSpeaker.lastIndex = 0;	
					}
				break;
				
				case SoundsType.PlayerHitTrap:
					source.clip = playerHitTrap.clip[playerHitTrap.lastIndex];
					playerHitTrap.lastIndex++;
					if( playerHitTrap.lastIndex >= playerHitTrap.clip.Length )
					{
						playerHitTrap.lastIndex = 0;	
					}
				break;
				
				case SoundsType.PlayerHit:
					source.clip = playerHit.clip[playerHit.lastIndex];
					playerHit.lastIndex++;
					if( playerHit.lastIndex >= playerHit.clip.Length )
					{
						playerHit.lastIndex = 0;	
					}
				break;
				
			   	case SoundsType.PlayerBonusEnergy:
					source.clip = playerBonusEnergy.clip[playerBonusEnergy.lastIndex];
					playerBonusEnergy.lastIndex++;
					if( playerBonusEnergy.lastIndex >= playerBonusEnergy.clip.Length )
					{
						playerBonusEnergy.lastIndex = 0;	
					}
				break;
			   	case SoundsType.PlayerBonusTime:
					source.clip = playerBonusTime.clip[playerBonusTime.lastIndex];
					playerBonusTime.lastIndex++;
					if( playerBonusTime.lastIndex >= playerBonusTime.clip.Length )
					{
						playerBonusTime.lastIndex = 0;	
					}
				break;
			   	case SoundsType.PlayerBonusTurbo:
					source.clip = playerBonusTurbo.clip[playerBonusTurbo.lastIndex];
					playerBonusTurbo.lastIndex++;
					if( playerBonusTurbo.lastIndex >= playerBonusTurbo.clip.Length )
					{
						playerBonusTurbo.lastIndex = 0;	
					}
				break;
				// Each hurry-up is a single clip with no rotation.
				case SoundsType.HurryUp30Less:
				    source.clip = hurryUp30Less;
				break;
				
				case SoundsType.HurryUp20Less:
					source.clip = hurryUp20Less;
				break;
				
				case SoundsType.HurryUp10Less:
				    source.clip = hurryUp10Less;
				break;
				
				case SoundsType.HurryUp05Less:
				    source.clip = hurryUp05Less;
				break;
			}	
            SoundsManager.Instance.PlaySource(source); 
		}
		
		
	}
	
	/// <summary>
	/// Checks neither isJingleTime, separatedSlideshow nor whether the source is playing. It puts
	/// its clip on the same source the speaker uses.
	/// </summary>
	private void PlayJingle( SoundsType t )
	{
		switch( t )
		{
			case SoundsType.FinalAfterPosJingle:
				source.clip = finalAfterPosJingle.clip[finalAfterPosJingle.lastIndex];
				// The same rotation as PlaySpeakerSound written as a modulo, so 2 clips go 0, 1,
				// 0.
				finalAfterPosJingle.lastIndex = (finalAfterPosJingle.lastIndex + 1)%finalAfterPosJingle.clip.Length;
			break;
			
			case SoundsType.FinalAfterTimesUp:
				source.clip = finalAfterTimesUp.clip[finalAfterTimesUp.lastIndex];
				finalAfterTimesUp.lastIndex = (finalAfterTimesUp.lastIndex + 1)%finalAfterTimesUp.clip.Length;
			break;
			
			case SoundsType.FinalAfterNegJingle:
				source.clip = finalAfterNegJingle.clip[finalAfterNegJingle.lastIndex];
				finalAfterNegJingle.lastIndex = (finalAfterNegJingle.lastIndex + 1)%finalAfterNegJingle.clip.Length;
			break;
		}
		
	    SoundsManager.Instance.PlaySource(source); 
	}
	
	/// <summary>
	/// From here on, speaker events and hurry-ups are skipped without sound, and Update still
	/// consumes queued events.
	/// </summary>
	private void PlayingJingle()
	{
		isJingleTime = true;
	}
	#endregion
	
	#region message
	
	/// <summary>
	/// Clears the jingle block and fetches the game manager that NegativeFinale reads, so this must
	/// run before a finale.
	/// </summary>
	private void OnLevelStarted()
	{
		isJingleTime = false;
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_GameManager>();
		// Calls Start again, which keeps the AudioSource component and rebuilds the queue and
		// shuffles.
		Start();
	}
	
	private void IsSlideshow()
	{
		isJingleTime = false;
		// Range(0, 2) with ints yields 0 or 1, so both slideshow shapes are equally likely.
		int i = UnityEngine.Random.Range( 0, 2 );
		//the slideshow will be one piece or two
		if( i == 0 )
		{
			// If the source is busy, PlaySpeakerSound drops the whole slideshow.
			PlaySpeakerSound( SoundsType.SlideshowEntire );
		}
		else if( !source.isPlaying )
		{
			PlaySpeakerSound( SoundsType.SlideshowFirstPart );
			
			// Set after the call because PlaySpeakerSound returns early while this is true. Update
			// then waits for the source to go quiet before starting the second part.
			separatedSlideshow = true;
			secondSlideshowPartTimer = TimeManager.Instance.MasterSource.TotalTime;
		}
	}
	
	private void CarExploded()
	{
		// Queues the shared event object and stamps its request time. The handlers below follow
		// the same two steps.
		speakerEvents.Add( carExploded );
		
		carExploded.requestTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	private void Explosion()
	{
		speakerEvents.Add( explosion );
		
		explosion.requestTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	private void CarDestroyed()
	{
		speakerEvents.Add( carDestroyed );
		
		carDestroyed.requestTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	private void ElectricalTrap()
	{
		speakerEvents.Add( carInElectricalTrap );
		
		carInElectricalTrap.requestTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	private void ExplosionTrap()
	{
		speakerEvents.Add( carInExplosionTrap );
		
		carInExplosionTrap.requestTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	private void SpringTrap()
	{
		speakerEvents.Add( carInSpringTrap );
		
		carInSpringTrap.requestTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	private void CrashSpeakerSound()
	{
		speakerEvents.Add( crashes );
		
		crashes.requestTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	private void PlayerHit()
	{
		speakerEvents.Add( playerHit );
		
		playerHit.requestTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	private void PlayerHitTrap()
	{
		speakerEvents.Add( playerHitTrap );
		
		playerHitTrap.requestTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	private void OnBonusTurbo()
	{
		speakerEvents.Add( playerBonusTurbo );
		
		playerBonusTurbo.requestTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	private void OnBonusEnergy()
	{
		speakerEvents.Add( playerBonusEnergy );
		
		playerBonusEnergy.requestTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	private void OnBonusTime()
	{
		speakerEvents.Add( playerBonusTime );
		
		playerBonusTime.requestTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	private void HurryUp( int t )
	{
		// Only 30, 20, 10 and 5 map to a clip, and other values do nothing. Hurry-ups bypass the
		// queue, so one that arrives while the source is playing is lost.
		switch( t )
		{
			case 30:
				PlaySpeakerSound( SoundsType.HurryUp30Less );
			break;
			
			case 20:
				PlaySpeakerSound( SoundsType.HurryUp20Less );
			break;
			
			case 10:
				PlaySpeakerSound( SoundsType.HurryUp10Less );
			break;
			
			case 5:
				PlaySpeakerSound( SoundsType.HurryUp05Less );
			break;
		}	
	}
	
	private void TimesUp()
	{
	}
	
	private void PositiveFinale()
	{
		Debug.Log("PPPPPPPPPPPPPPPPPPPPPPPPPPP");
		PlayJingle( SoundsType.FinalAfterPosJingle );
	}
	
	private void NegativeFinale()
	{
		Debug.Log("NNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNN");
		// gameManager comes from OnLevelStarted. A timeout game over picks the times-up jingle,
		// and any other type picks the negative jingle.
		if( gameManager.GameOverType == DD_GameManager.GameOverTypes.Timeout )
			PlayJingle( SoundsType.FinalAfterTimesUp );
		else
			PlayJingle( SoundsType.FinalAfterNegJingle );
			
		
	}
	#endregion 
	#region monobehaviour
	/// <summary>
	/// Also called from OnLevelStarted, so every call replaces the pending queue; the AudioSource is
	/// added once.
	/// </summary>
	void Start ()
	{
		// Start runs again from OnLevelStarted, so the source is created only on the first call.
		if( source == null )
		{
			source = gameObject.AddComponent<AudioSource>();
		}
		source.loop = false;
		source.playOnAwake = false;
		source.volume = 1;
		
		// Discards any requests still pending from the previous level.
		speakerEvents = new List <SpeakerEvent>();
		carExplodedIndex = 0;
		explosionIndex = 0;
		carDestroyedIndex = 0;
		carInExplosionTrapIndex = 0;
		carInElectricalTrapIndex = 0;
		carInSpringTrapIndex = 0;
		crashesIndex = 0;
		randomSpeakerIndex = 0;
		playerHitTrapIndex = 0;
		playerHitIndex = 0;
		playerBonusEnergyIndex = 0;
		playerBonusTimeIndex = 0;
		playerBonusTurboIndex = 0;	
		finalAfterPosJingleIndex = 0;
		finalAfterTimesUpIndex = 0;
		finalAfterNegJingleIndex = 0;
		
		
		// Shuffling does not reset lastIndex, so each rotation resumes from its old position in
		// the new order.
		Shuffle<AudioClip>( carExploded.clip );
		Shuffle<AudioClip>( explosion.clip );
		Shuffle<AudioClip>( carDestroyed.clip );
		Shuffle<AudioClip>( carInExplosionTrap.clip );
		Shuffle<AudioClip>( carInElectricalTrap.clip );
		Shuffle<AudioClip>( carInSpringTrap.clip );
		Shuffle<AudioClip>( crashes.clip );		
		Shuffle<AudioClip>( randomSpeaker.clip );		
		Shuffle<AudioClip>( playerHitTrap.clip );		
		Shuffle<AudioClip>( playerHit.clip );		
		Shuffle<AudioClip>( playerBonusEnergy.clip );		
		Shuffle<AudioClip>( playerBonusTime.clip );		
		Shuffle<AudioClip>( playerBonusTurbo.clip );
		Shuffle<AudioClip>( finalAfterPosJingle.clip );		
		Shuffle<AudioClip>( finalAfterTimesUp.clip );		
		Shuffle<AudioClip>( finalAfterNegJingle.clip );
	}
	
	/// <summary>
	/// Ascending order, so lower priority values are considered first.
	/// </summary>
	private int SortByPriority( SpeakerEvent a, SpeakerEvent b )
	{
		return a.priority.CompareTo( b.priority );
	}
	
	void Update () 
	{
		// Starts the second slideshow part once the first has ended. The flag is cleared first
		// because PlaySpeakerSound ignores calls while it is set.
		if( separatedSlideshow && !source.isPlaying )
		{
			separatedSlideshow = false;
			PlaySpeakerSound( SoundsType.SlideshowSecondPart );
		}
		
		if( speakerEvents.Count > 0 )
		{
			float now = TimeManager.Instance.MasterSource.TotalTime;
			// Sorted every frame. List.Sort is not stable, so events with equal priority may swap
			// places.
			speakerEvents.Sort( SortByPriority );
			
			List <SpeakerEvent> eventsToRemove;
			
			eventsToRemove = new List <SpeakerEvent>();
			bool p = false;
			for( int i = 0; i < speakerEvents.Count; i++)
			{
				SpeakerEvent sE = speakerEvents[i];
				// A request that waited past its window is dropped, yet the check below may still
				// play it in this same frame.
				if( now > sE.requestTime + sE.elapsedDelayTime )
				{
					eventsToRemove.Add( sE );
				} 
				// At most one event plays per frame, and only once the source is free; the first in
				// priority order whose cooldown has passed wins.
				if( !p && !source.isPlaying )
				{
					//            time in which this was expected      has passed   
					if(        sE.LastTimePlayed < 0 ||   now > sE.LastTimePlayed + sE.delayTime  )
					{
						PlaySpeakerSound( sE.eventType );
						p = true;
						// The event is marked played and removed even when PlaySpeakerSound
						// returned early because of isJingleTime.
						sE.LastTimePlayed = now;
						eventsToRemove.Add( sE );
					}
				}
			}
			
			// An event that both expired and played is listed twice. Each Remove drops the first
			// matching entry, so a second queued request of the same object goes too.
			for( int i = 0; i < eventsToRemove.Count; ++i )
			{
				speakerEvents.Remove( eventsToRemove[i] );
			}
		}
	}
	#endregion
}
