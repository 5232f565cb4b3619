using UnityEngine;

/// <summary>
/// A car's own sounds, played through SoundsManager on sources this component adds to its object:
/// hits (louder and heavier the harder they are), a part torn off, glass cracked or broken, and the
/// player's wreck. volCoeff scales them all (OpponentManager lowers the opponents'). While disabled
/// (the garage's showroom car) the car stays silent.
/// </summary>
public class DD_VehicleSounds : MonoBehaviour
{
	public AudioClip lightCollision;
	public AudioClip heavyCollision;
	public AudioClip deAttachAddon;
	public AudioClip glassDamaged;
	public AudioClip glassBroke;
	public AudioClip playerDied;

	public float volCoeff = 1.0f;
	/// <summary>Hits slower than this (m/s) make no sound.</summary>
	public float minCollisionSpeed = 1.0f;
	/// <summary>From this speed (m/s) a hit plays the heavy clip.</summary>
	public float heavyCollisionSpeed = 10.0f;
	/// <summary>From this speed (m/s) a hit plays at full volume.</summary>
	public float fullVolumeSpeed = 20.0f;

	protected AudioSource collisionSource;
	protected AudioSource partsSource;
	protected AudioSource glassSource;

	/// <summary>
	/// Adds the sources, once: one for hits, one for parts, one for glass, so these never cut each
	/// other off. A sound asked for before Init prepares them itself.
	/// </summary>
	public void Init()
	{
		if (collisionSource != null)
		{
			return;
		}
		collisionSource = AddSource();
		partsSource = AddSource();
		glassSource = AddSource();
	}

	protected AudioSource AddSource()
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.loop = false;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.minDistance = 10.0f;
		source.maxDistance = 100.0f;
		return source;
	}

	protected void Play(AudioSource source, AudioClip clip, float volume)
	{
		source.clip = clip;
		source.volume = volume * volCoeff;
		SoundsManager.Instance.PlaySource(source);
	}

	/// <summary>
	/// Sent by VehicleCollisionHandler with the hit's relative speed (m/s).
	/// </summary>
	void PlayCollisionSound(float speed)
	{
		if (!enabled || speed < minCollisionSpeed)
		{
			return;
		}
		Init();
		Play(collisionSource, speed >= heavyCollisionSpeed ? heavyCollision : lightCollision, Mathf.Clamp01(speed / fullVolumeSpeed));
	}

	void PlayDeAttachAddonSound()
	{
		if (!enabled)
		{
			return;
		}
		Init();
		Play(partsSource, deAttachAddon, 1.0f);
	}

	void PlayGlassDamagedSound()
	{
		if (!enabled)
		{
			return;
		}
		Init();
		Play(glassSource, glassDamaged, 1.0f);
	}

	void PlayGlassBrokeSound()
	{
		if (!enabled)
		{
			return;
		}
		Init();
		Play(glassSource, glassBroke, 1.0f);
	}

	/// <summary>
	/// Sent by DD_GameManager when the player's car is wrecked: the car's other sounds stop and
	/// the wreck's sound plays.
	/// </summary>
	void PlayerDied()
	{
		if (!enabled)
		{
			return;
		}
		Init();
		partsSource.Stop();
		glassSource.Stop();
		Play(collisionSource, playerDied, 1.0f);
	}
}
