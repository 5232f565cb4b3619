// Stand-in for uniSWF's MovieClipOverlayCameraBehaviour: the overlay camera that shows the Stage over the game. Nothing
// is drawn; it holds the Stage and plays its clips, one frame per rendered frame.
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.swf;

/// <summary>
/// The overlay camera: a persistent object holding the Stage.
/// </summary>
public class MovieClipOverlayCameraBehaviour : MonoBehaviour
{
	/// <summary>
	/// Name of the object instance makes.
	/// </summary>
	public static string overlayCameraName = "OverlayCamera";

	protected static MovieClipOverlayCameraBehaviour current;
	protected Stage overlayStage = new Stage();

	/// <summary>
	/// The overlay camera, made on first use as a persistent object named overlayCameraName.
	/// </summary>
	public static MovieClipOverlayCameraBehaviour instance
	{
		get
		{
			if (current == null)
			{
				GameObject go = new GameObject(overlayCameraName);
				DontDestroyOnLoad(go);
				current = go.AddComponent<MovieClipOverlayCameraBehaviour>();
			}
			return current;
		}
	}

	public Stage stage
	{
		get { return overlayStage; }
	}

	/// <summary>
	/// Every clip on the stage, at any depth, moves on one frame.
	/// </summary>
	void Update()
	{
		List<MovieClipPlayer> clips = new List<MovieClipPlayer>();
		overlayStage.CollectClips(clips);
		foreach (MovieClipPlayer clip in clips)
		{
			clip.AdvanceFrame();
		}
	}
}
