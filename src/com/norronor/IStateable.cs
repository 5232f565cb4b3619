using System;


namespace com.norronor
{
    /// <summary>
    /// One state of a StateMachine, identified by Id; Enter and Exit bracket its Update calls.
    /// </summary>
    public interface IState
    {
        String Id { get; }
        void Enter();
        void Update();
        void Exit();
    }


    public interface IStateable
    {

        /// <summary>
        /// Gets the state machine.
        /// </summary>
        /// <returns>The state machine.</returns>
        StateMachine StateMachine
        {
            get;
        }

    }
}
