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

	/// <summary>
	/// Sent by DD_Interface just before a level loads: takes the root out of the level root so it survives the load.
	/// </summary>
	void OnLoadNewLevel()
	{
		transform.parent = null;
	}
}
