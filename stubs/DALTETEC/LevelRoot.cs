// Stand-in for the studio framework's LevelRoot: the root behaviour of each level or garage scene.
using UnityEngine;

/// <summary>
/// Sits on the root object of a level or garage scene. Initialize puts the persistent root (the parent
/// of the object tagged GameManagers) under this root, so messages broadcast over the level reach the
/// managers and the interface.
/// </summary>
public class LevelRoot : MonoBehaviour
{
	protected static LevelRoot instance;

	/// <summary>The level root of the loaded scene.</summary>
	public static LevelRoot Instance
	{
		get { return instance; }
	}

	/// <summary>The root object's transform.</summary>
	public Transform Root
	{
		get { return transform; }
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Puts the persistent root under this level's root.
	/// </summary>
	public void Initialize()
	{
		GameObject managers = GameObject.FindGameObjectWithTag("GameManagers");
		managers.transform.parent.parent = Root;
	}
}
