// Stand-in for the studio framework's DALTETEC.Core.FSM.Object: a finite state machine of enter/exec/exit handlers.
using System.Collections.Generic;

namespace DALTETEC.Core.FSM
{
	/// <summary>
	/// A finite state machine. Each state id of type S has an enter, an exec and an exit handler; T is the
	/// concrete machine, handed to the handlers with the current time. Nothing runs until State is first set.
	/// </summary>
	public class Object<T, S> where T : Object<T, S>
	{
		/// <summary>A state handler: the machine and the current time.</summary>
		public delegate void Function(T self, float time);

		/// <summary>The three handlers of one state.</summary>
		protected class StateFunctions
		{
			public Function onEnter;
			public Function onExec;
			public Function onExit;
		}

		protected Dictionary<S, StateFunctions> states = new Dictionary<S, StateFunctions>();
		protected S state;
		protected bool hasState;

		/// <summary>
		/// Registers the handlers of a state; adding an id again replaces its handlers.
		/// </summary>
		public void AddState(S id, Function onEnter, Function onExec, Function onExit)
		{
			StateFunctions functions = new StateFunctions();
			functions.onEnter = onEnter;
			functions.onExec = onExec;
			functions.onExit = onExit;
			states[id] = functions;
		}

		/// <summary>
		/// The current state. Setting it runs the old state's exit, then the new state's enter, at once,
		/// also when the new state is the current one.
		/// </summary>
		public S State
		{
			get { return state; }
			set
			{
				if (hasState)
				{
					Call(Find(state).onExit);
				}
				state = value;
				hasState = true;
				Call(Find(state).onEnter);
			}
		}

		/// <summary>
		/// Runs the current state's exec handler.
		/// </summary>
		public void Update()
		{
			if (hasState)
			{
				Call(Find(state).onExec);
			}
		}

		/// <summary>
		/// The time handed to the handlers.
		/// </summary>
		protected virtual float CurrentTime
		{
			get { return 0.0f; }
		}

		/// <summary>
		/// The handlers of a state; a state never added has none.
		/// </summary>
		protected StateFunctions Find(S id)
		{
			StateFunctions functions;
			if (!states.TryGetValue(id, out functions))
			{
				functions = new StateFunctions();
			}
			return functions;
		}

		protected void Call(Function f)
		{
			if (f != null)
			{
				f((T)this, CurrentTime);
			}
		}
	}
}
