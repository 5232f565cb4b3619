/*
 * Declares a mud trigger handler with no members or behavior.
 */
using DALTETEC.Math;
using UnityEngine;



public class MudTriggerHandler : MonoBehaviour 
{
	
}
