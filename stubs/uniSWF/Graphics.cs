// Stand-in for uniSWF's Graphics and GraphicsDrawOP (pumpkin.display): a sprite's drawing as a list of draw operations.
// The art is missing, so a drawing holds none.
using System.Collections.Generic;
using UnityEngine;

namespace pumpkin.display
{
	/// <summary>
	/// A sprite's drawing.
	/// </summary>
	public class Graphics
	{
		/// <summary>
		/// The draw operations, in drawing order.
		/// </summary>
		public List<GraphicsDrawOP> drawOPs = new List<GraphicsDrawOP>();
	}

	/// <summary>
	/// One draw operation: a part of a texture (drawSrcRect, in texture coordinates) drawn with a material.
	/// </summary>
	public class GraphicsDrawOP
	{
		public Material material;
		public Rect drawSrcRect;
	}
}
