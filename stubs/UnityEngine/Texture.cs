// Stand-in for the Unity engine's Texture: a blank image with a size.
namespace UnityEngine
{
	/// <summary>A blank texture: a name and a size in pixels.</summary>
	public class Texture : Object
	{
		public int width;
		public int height;

		/// <summary>A blank texture of 256 x 256 (the size of a loaded placeholder).</summary>
		public Texture() : this(256, 256)
		{
		}

		public Texture(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>The size of one texel in texture coordinates.</summary>
		public Vector2 texelSize
		{
			get { return new Vector2(1f / width, 1f / height); }
		}
	}
}
