namespace com.norronor
{
	/// <summary>
	/// The portal's state machine, as IStateable hands it out; nothing in the game uses its members.
	/// </summary>
	public class StateMachine
	{
	}
}
