// Stand-in for uniSWF's DisplayObject (pumpkin.display): an object of the display list with its place (x, y, scale),
// size, visibility, name and parent. Nothing is drawn: these are the values a renderer would read.
using UnityEngine;
using pumpkin.events;

namespace pumpkin.display
{
	/// <summary>
	/// An object that can sit in a display list.
	/// </summary>
	public class DisplayObject : EventDispatcher
	{
		/// <summary>
		/// The name its parent finds it by (getChildByName) and the host clicks it by.
		/// </summary>
		public string name;
		public float x;
		public float y;
		public float scaleX = 1f;
		public float scaleY = 1f;
		/// <summary>
		/// Rotation in degrees.
		/// </summary>
		public float rotation;
		public float alpha = 1f;
		public bool visible = true;
		/// <summary>
		/// Whether the object takes mouse events.
		/// </summary>
		public bool mouseEnabled = true;
		/// <summary>
		/// The rectangle, in the object's own space, its drawing is cut to while hasClipRect is set.
		/// </summary>
		public Rect clipRect;
		public bool hasClipRect;

		/// <summary>
		/// Unscaled size; a blank placeholder has none until one is given through width or height.
		/// </summary>
		protected float unscaledWidth;
		protected float unscaledHeight;
		protected DisplayObjectContainer parentContainer;

		/// <summary>
		/// The container holding it, null while it is in no display list.
		/// </summary>
		public DisplayObjectContainer parent
		{
			get { return parentContainer; }
		}

		/// <summary>
		/// Width as drawn: the unscaled width times scaleX. Setting it keeps the scale and changes the unscaled width.
		/// </summary>
		public float width
		{
			get { return unscaledWidth * scaleX; }
			set { unscaledWidth = scaleX != 0f ? value / scaleX : 0f; }
		}

		/// <summary>
		/// Height as drawn: the unscaled height times scaleY. Setting it keeps the scale and changes the unscaled height.
		/// </summary>
		public float height
		{
			get { return unscaledHeight * scaleY; }
			set { unscaledHeight = scaleY != 0f ? value / scaleY : 0f; }
		}

		/// <summary>
		/// Called by a container when it takes or gives up this object.
		/// </summary>
		internal void SetParent(DisplayObjectContainer container)
		{
			parentContainer = container;
		}
	}
}
