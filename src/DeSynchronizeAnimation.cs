/*
 * Starts the object's default animation clip at a random time from 0 to 1 second and random speed,
 * so copies drift apart.
 */
using UnityEngine;

public class DeSynchronizeAnimation : MonoBehaviour {
	
	public float randomSpeedMin = 0.5f;
	public float randomSpeedMax = 1.0f;
	
	void Start() {
        Animation anim =gameObject.GetComponent<Animation>();
        anim[anim.clip.name].time = Random.Range(0.0f, 1.0f);
		anim[anim.clip.name].speed = Random.Range(randomSpeedMin, randomSpeedMax);
	}
}
