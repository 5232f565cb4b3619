/*
 * Lowers an energy value from vehicle collision hits, weighting each contact point by its
 * horizontal distance from this object, and broadcasts "OnDamageChanged" to this object and its
 * children whenever the value changes. Restoring only ever raises energy, and OnReset sets it back
 * to 100 without broadcasting.
 */
using UnityEngine;
using DALTETEC.Physics;

/// <summary>
/// This component is used to reduce the vehicle energy when a collision with another object occurs.
/// </summary>
public class DamageChangeHandler : MonoBehaviour {
	public float energyCoeff = 1.0f;
	public float zoneRadius = .5f;
	public float energy = 100;
	
	private void Awake() {	
		energy = 100;
	}
	
	public void OnHitWithDamage(VehicleCollisionsManager.VehicleCollisionHit vehicleCollisionHit) {
		float oldEnergy = energy;
		float delta = vehicleCollisionHit.intensity * vehicleCollisionHit.collision.relativeVelocity.magnitude * energyCoeff;
		float dist;
		Vector3 distVec;
		foreach(ContactPoint cp in vehicleCollisionHit.collision.contacts) {
			distVec = cp.point - transform.position;
			distVec.y = 0;
			dist = distVec.magnitude;
			
			if(dist<zoneRadius)	{
				// Each contact inside the radius subtracts on its own, so the losses add up; with
				// zoneRadius 0.5, a contact 0.25 away costs half of delta.
				energy -= delta * (1 - dist / zoneRadius);
			}
		}
		if (energy<0)
			energy = 0;	
		if (oldEnergy != energy) {
			gameObject.BroadcastMessage("OnDamageChanged", energy, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	private void OnHealthRestored(float newEnergy) {
		float oldEnergy = energy;
		// Taking the larger value means a restore never lowers the current energy.
		energy = Mathf.Max(newEnergy, energy);
		if (oldEnergy != energy) {
			gameObject.BroadcastMessage("OnDamageChanged", energy, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OnReset() {
		energy = 100;
	}
}
