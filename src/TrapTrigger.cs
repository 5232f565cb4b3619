/*
 * Shows the trap icon and enables its sphere trigger when TrapManager sends ActivateTrapTrigger,
 * and hides and disables both on DeactivateTrapTrigger. The first living car with Health to enter
 * is reported to LevelRoot as OnTrapEnter, and the trigger then shuts itself off so one arming
 * serves one vehicle.
 */
using UnityEngine;

public class TrapTrigger : MonoBehaviour
{
	protected MeshRenderer icon;
	
    void Awake()
    {
        icon = this.gameObject.GetComponent<MeshRenderer>();
		// Starts hidden and inactive until the manager arms it.
		DeactivateTrapTrigger();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (this.gameObject.GetComponent<SphereCollider>().enabled == true
            && other.GetComponent<Health>() != null
            && other.GetComponent<Health>().Dead == false)
        {
            OpponentManager opponentManager = OpponentManager.Instance;
            // Also asks OpponentManager about the car's parent object, so a car that Health shows
            // as alive but the manager counts as dead is ignored.
            if (opponentManager.isCarDead(other.gameObject.transform.parent.gameObject) == false)
            {
                LevelRoot.Instance.BroadcastMessage("OnTrapEnter", other.gameObject);
                DeactivateTrapTrigger();
            }
        }
    }
	
	private void ChangeTrapIcon(Material mat)
	{
		icon.material = mat;
	}
	
	private void ActivateTrapTrigger()
	{
		icon.enabled = true;
		this.gameObject.GetComponent<SphereCollider>().enabled = true;
	}
	
	private void DeactivateTrapTrigger()
	{
		icon.enabled = false;
		this.gameObject.GetComponent<SphereCollider>().enabled = false;
	}
}
