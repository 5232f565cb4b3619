// Stand-in for uniSWF's CEvent (pumpkin.events): an event with its type, the object it was sent to and the object whose
// listeners are being called.

namespace pumpkin.events
{
	/// <summary>
	/// An event sent through an EventDispatcher.
	/// </summary>
	public class CEvent
	{
		/// <summary>
		/// What happened, e.g. MouseEvent.CLICK; listeners are registered by it.
		/// </summary>
		public string type;
		/// <summary>
		/// The object the event was first sent to (set by dispatchEvent when still null).
		/// </summary>
		public object target;
		/// <summary>
		/// The object whose listeners are being called (set by dispatchEvent; the game also sets it to fake a click).
		/// </summary>
		public object currentTarget;

		public CEvent(string type)
		{
			this.type = type;
		}
	}
}
