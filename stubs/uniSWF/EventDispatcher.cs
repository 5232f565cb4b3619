// Stand-in for uniSWF's EventDispatcher (pumpkin.events): listeners kept by event type and called by dispatchEvent.
using System.Collections.Generic;

namespace pumpkin.events
{
	/// <summary>
	/// Keeps listeners by event type and calls them when an event of that type is dispatched to it.
	/// </summary>
	public class EventDispatcher
	{
		/// <summary>
		/// A listener: gets the event being dispatched.
		/// </summary>
		public delegate void EventCallback(CEvent e);

		protected Dictionary<string, List<EventCallback>> listeners = new Dictionary<string, List<EventCallback>>();

		/// <summary>
		/// Adds a listener for the type; the same callback added twice is called twice.
		/// </summary>
		public bool addEventListener(string type, EventCallback listenerFun)
		{
			List<EventCallback> list;
			if (!listeners.TryGetValue(type, out list))
			{
				list = new List<EventCallback>();
				listeners[type] = list;
			}
			list.Add(listenerFun);
			return true;
		}

		/// <summary>
		/// Removes one registration of the callback for the type; false when it had none.
		/// </summary>
		public bool removeEventListener(string type, EventCallback listenerFun)
		{
			List<EventCallback> list;
			return listeners.TryGetValue(type, out list) && list.Remove(listenerFun);
		}

		/// <summary>
		/// Removes every listener of the type and returns how many there were.
		/// </summary>
		public int removeAllEventListeners(string type)
		{
			List<EventCallback> list;
			if (!listeners.TryGetValue(type, out list))
			{
				return 0;
			}
			int count = list.Count;
			listeners.Remove(type);
			return count;
		}

		public bool hasEventListener(string type)
		{
			List<EventCallback> list;
			return listeners.TryGetValue(type, out list) && list.Count > 0;
		}

		/// <summary>
		/// Calls the listeners of the event's type, in the order they were added, with currentTarget set to this
		/// dispatcher (and target too, when the event has none yet). Listeners added or removed meanwhile take effect
		/// from the next dispatch. Returns whether any listener was called.
		/// </summary>
		public bool dispatchEvent(CEvent e)
		{
			if (e.target == null)
			{
				e.target = this;
			}
			e.currentTarget = this;
			List<EventCallback> list;
			if (!listeners.TryGetValue(e.type, out list) || list.Count == 0)
			{
				return false;
			}
			foreach (EventCallback callback in list.ToArray())
			{
				callback(e);
			}
			return true;
		}
	}
}
