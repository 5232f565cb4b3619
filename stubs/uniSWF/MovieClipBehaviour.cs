// Stand-in for uniSWF's MovieClipBehaviour: shows a symbol's movie clip on its object in the 3D scene. Nothing is drawn;
// it holds a blank placeholder of the symbol.
using UnityEngine;
using pumpkin.display;

/// <summary>
/// Holds a placeholder clip of the symbol set on it.
/// </summary>
public class MovieClipBehaviour : MonoBehaviour
{
	/// <summary>
	/// The symbol to show, "Flash/x.swf:symbol" (set in the scene).
	/// </summary>
	public string symbolName;

	protected MovieClip clip;

	/// <summary>
	/// The placeholder clip, made on first use from symbolName.
	/// </summary>
	public MovieClip movieClip
	{
		get
		{
			if (clip == null)
			{
				clip = new MovieClip(symbolName);
			}
			return clip;
		}
	}

	/// <summary>
	/// A copy made by Instantiate gets a clip of its own, not the original's.
	/// </summary>
	void Awake()
	{
		clip = null;
	}
}
