// Stand-in for uniSWF's MouseEvent (pumpkin.events): the mouse's event types. The host sends them to a clip with
// dispatchEvent(new MouseEvent(MouseEvent.CLICK)).

namespace pumpkin.events
{
	/// <summary>
	/// A mouse event, and the names of the mouse's event types.
	/// </summary>
	public class MouseEvent : CEvent
	{
		public const string CLICK = "click";
		public const string MOUSE_DOWN = "mouseDown";
		public const string MOUSE_UP = "mouseUp";
		public const string MOUSE_ENTER = "mouseEnter";
		public const string MOUSE_LEAVE = "mouseLeave";

		public MouseEvent(string type) : base(type)
		{
		}
	}
}
