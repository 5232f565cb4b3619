/*
 * Tilts a wheel in proportion to the energy it has lost.
 */
using UnityEngine;

public class WheelDamageController : MonoBehaviour {
	
	public Vector3 damagedAxis = new Vector3(0, 3, 5);

	public void OnDamageChanged(float energy) {
		// Energy 100 gives no tilt, 40 gives damagedAxis × 0.6 = (0, 1.8, 3) degrees, and 0 gives
		// the full (0, 3, 5).
		transform.localRotation = Quaternion.Euler(damagedAxis * (1.0f - (energy*0.01f)));
	}
	
	public void OnReset() {
		transform.localRotation = Quaternion.Euler(new Vector3());
	}
}
