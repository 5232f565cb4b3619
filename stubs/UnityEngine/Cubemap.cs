// Stand-in for the Unity engine's Cubemap: a blank six-faced environment texture.
namespace UnityEngine
{
	/// <summary>A blank cube texture; size is the edge of each face.</summary>
	public sealed class Cubemap : Texture
	{
		public Cubemap() : this(256)
		{
		}

		public Cubemap(int size) : base(size, size)
		{
		}
	}
}
