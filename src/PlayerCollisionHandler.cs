using SBS.Core;
using SBS.Racing;
using SBS.Math;
using UnityEngine;



/// <summary>
/// Empty component with no members.
/// </summary>
public class PlayerCollisionHandler : MonoBehaviour 
{

}
