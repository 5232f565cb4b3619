// Stand-in for the Unity engine's Camera: a view's settings; nothing is rendered. The screen is Screen.width x Screen.height.
namespace UnityEngine
{
	/// <summary>A camera filling the whole screen.</summary>
	public sealed class Camera : Behaviour
	{
		/// <summary>Vertical field of view in degrees.</summary>
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		/// <summary>Drawing order among cameras (higher is drawn later).</summary>
		public float depth;

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		/// <summary>Width over height of the view.</summary>
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		/// <summary>The first enabled camera on an active object tagged MainCamera, or null.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera camera = go.GetComponent<Camera>();
					if (camera != null && camera.enabled)
						return camera;
				}
				return null;
			}
		}
	}
}
