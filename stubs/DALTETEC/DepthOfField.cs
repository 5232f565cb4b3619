// Stand-in for the camera's depth-of-field image effect: holds its strength; nothing is drawn.
using UnityEngine;

/// <summary>
/// The depth-of-field effect of a camera, on while the behaviour is enabled.
/// </summary>
public class DepthOfField : MonoBehaviour
{
	/// <summary>How strongly what is out of focus is blurred.</summary>
	public float strength;
}
