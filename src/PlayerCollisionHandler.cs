using DALTETEC.Core;
using DALTETEC.Racing;
using DALTETEC.Math;
using UnityEngine;



/// <summary>
/// Empty component with no members.
/// </summary>
public class PlayerCollisionHandler : MonoBehaviour 
{

}
