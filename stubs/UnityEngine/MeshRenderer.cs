// Stand-in for the Unity engine's MeshRenderer: draws the MeshFilter's mesh (here: holds its materials).
namespace UnityEngine
{
	/// <summary>The renderer of a MeshFilter's mesh.</summary>
	public sealed class MeshRenderer : Renderer
	{
	}
}
