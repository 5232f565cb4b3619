/*
 * Passes trigger enter and exit on as OnStartWallTriggerEnter and OnStartWallTriggerExit messages,
 * but only to colliders whose object has a StartWallTriggerHandler. Other colliders are ignored.
 */
using UnityEngine;

public class StartWallTrigger : MonoBehaviour 
{
	void OnTriggerExit( Collider other )
	{
		StartWallTriggerHandler startWallTriggerHandler = other.gameObject.GetComponent <StartWallTriggerHandler>();
		if( startWallTriggerHandler != null )
		{
			other.gameObject.SendMessage("OnStartWallTriggerExit");	
		}
	}
	
	void OnTriggerEnter( Collider other )
	{
		StartWallTriggerHandler startWallTriggerHandler = other.gameObject.GetComponent <StartWallTriggerHandler>();
		if( startWallTriggerHandler != null )
		{
			other.gameObject.SendMessage("OnStartWallTriggerEnter");
		}
	}
}
