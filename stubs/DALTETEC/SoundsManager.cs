// Stand-in for the studio framework's SoundsManager: the switches for sound effects and music.
using UnityEngine;

/// <summary>
/// Singleton on the persistent root. Every sound goes through it: PlaySource plays a source only while
/// sounds are on, PlayMusicSource plays the music source only while music is on. Turning music off stops
/// the music; turning it on again starts musicClip on the music source. Turning sounds off mutes every source
/// that is playing; turning them on again unmutes them.
/// </summary>
public class SoundsManager : MonoBehaviour
{
	protected static SoundsManager instance;

	protected bool soundsActive = true;
	protected bool musicActive = true;
	protected AudioSource musicSource;

	/// <summary>The clip the music source plays when music is turned on again.</summary>
	public AudioClip musicClip;

	public static SoundsManager Instance
	{
		get { return instance; }
	}

	public bool SoundsActive
	{
		get { return soundsActive; }
		set
		{
			soundsActive = value;
			foreach (AudioSource source in FindObjectsOfType(typeof(AudioSource)) as AudioSource[])
			{
				if (soundsActive || source.isPlaying)
				{
					source.mute = !soundsActive;
				}
			}
		}
	}

	public bool MusicActive
	{
		get { return musicActive; }
		set
		{
			musicActive = value;
			if (null == musicSource)
			{
				return;
			}
			if (!musicActive)
			{
				musicSource.Stop();
			}
			else if (!musicSource.isPlaying && null != musicClip)
			{
				musicSource.clip = musicClip;
				musicSource.Play();
			}
		}
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Plays the source if sounds are on.
	/// </summary>
	public void PlaySource(AudioSource source)
	{
		if (soundsActive)
		{
			source.Play();
		}
	}

	/// <summary>
	/// Makes source the music source and plays it if music is on.
	/// </summary>
	public void PlayMusicSource(AudioSource source)
	{
		musicSource = source;
		if (musicActive)
		{
			musicSource.Play();
		}
	}

	/// <summary>
	/// Stops the music source (sent as the message "StopMusicSource").
	/// </summary>
	void StopMusicSource()
	{
		if (null != musicSource)
		{
			musicSource.Stop();
		}
	}
}
