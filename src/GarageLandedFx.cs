/*
 * Plays this object's particle system when the garage vehicle lands.
 */
using UnityEngine;

public class GarageLandedFx : MonoBehaviour {
	
	// methods
	void GarageVehicleLanded() {
		gameObject.particleSystem.Play();
	}
}
