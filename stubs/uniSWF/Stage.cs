// Stand-in for uniSWF's Stage (pumpkin.display): the root of the display list that the overlay camera shows. The host
// walks it (numChildren, getChildAt, visible, name) to print what the player sees.

namespace pumpkin.display
{
	/// <summary>
	/// The root of the display list; it holds only the children added to it.
	/// </summary>
	public class Stage : DisplayObjectContainer
	{
	}
}
