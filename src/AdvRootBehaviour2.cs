using UnityEngine;

/// <summary>Adventure Mode: Drop this on your root, to make that category of GameObjects
/// persist between Adventure Mode scene changes.</summary>
public class AdvRootBehaviour2 : MonoBehaviour
{
	/// <summary>
	/// DontDestroyOnLoad keeps this whole object and its children through scene loads.
	/// </summary>
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
