/*
 * Plays the trap sounds on one AudioSource that Start adds and sets up with linear rolloff. The
 * three handlers are reached through SendMessage from TrapManager on the same object, and each
 * sets its clip and hearing range before handing the source to SoundsManager.
 */
using UnityEngine;

public class TrapsSounds : MonoBehaviour
{
    public AudioClip trapExplosion;
    public AudioClip trapSpring;
    public AudioClip trapElectric;

    protected AudioSource trapSource;

    private void ElectricTrapActive(bool byPlayer)
    {
        Debug.Log("ElectricTrapActive " + byPlayer);
        trapSource.clip = trapElectric;
        // A player-triggered trap is heard at full volume out to 1000 units and fades over 2000;
        // otherwise the sound fades linearly from 10 to 50 units. These values replace the 50/500
        // range set in Start.
        trapSource.minDistance = byPlayer ? 1000.0f : 10.0f;
        trapSource.maxDistance = byPlayer ? 2000.0f : 50.0f;
        SoundsManager.Instance.PlaySource(trapSource);
    }
	
	private void ExplosionTrapActive(bool byPlayer)
    {
        Debug.Log("ExplosionTrapActive " + byPlayer);
        trapSource.clip = trapExplosion;
        trapSource.minDistance = byPlayer ? 1000.0f : 10.0f;
        trapSource.maxDistance = byPlayer ? 2000.0f : 50.0f;
        SoundsManager.Instance.PlaySource(trapSource);
    }
	
	private void BounceTrapActive(bool byPlayer)
    {
        Debug.Log("BounceTrapActive " + byPlayer);
        trapSource.clip = trapSpring;
        trapSource.minDistance = byPlayer ? 1000.0f : 10.0f;
        trapSource.maxDistance = byPlayer ? 2000.0f : 50.0f;      
        SoundsManager.Instance.PlaySource(trapSource);
    }

    void Start()
    {
        trapSource = this.gameObject.AddComponent<AudioSource>();
        trapSource.playOnAwake = false;
        trapSource.loop = false;
        trapSource.volume = 1.0f;
        trapSource.rolloffMode = AudioRolloffMode.Linear;
        trapSource.minDistance = 50.0f;
        trapSource.maxDistance = 500.0f;
    }
}
