/*
 * When a collider carrying VehiclePhysics enters the trigger, plays every Animation under this
 * object's parent. It also plays the fireworks clip through SoundsManager and broadcasts PlayCrowd
 * from the level root.
 */
using UnityEngine;

public class StartAnimEventTrigger : MonoBehaviour 
{
	public AudioClip fireworks;
	
	protected AudioSource animEventSource;
	
	void Start()
	{
		animEventSource = gameObject.AddComponent<AudioSource>();
		animEventSource.volume = 10;
		animEventSource.playOnAwake = false;
		animEventSource.loop = false;
		animEventSource.rolloffMode = AudioRolloffMode.Linear;
		animEventSource.maxDistance = 100;
		animEventSource.clip = fireworks;
	}	
    void OnTriggerEnter(Collider other)
	{
		VehiclePhysics vehiclePhysics  = other.gameObject.GetComponent<VehiclePhysics>();
		
		//if there's a player...
		if( vehiclePhysics != null )
		{
			// Called without arguments, GetComponentsInChildren includes the parent itself but
			// skips inactive objects. Every new entry replays the animations.
			Animation[] anims = transform.parent.gameObject.GetComponentsInChildren<Animation>();
			foreach( Animation anim in anims )
			{
				anim.Play();
			}
			
			SoundsManager.Instance.PlaySource(animEventSource);
            LevelRoot.Instance.BroadcastMessage("PlayCrowd", SendMessageOptions.DontRequireReceiver);
		}
	}
}
