// Stand-in for uniSWF's Sprite (pumpkin.display): a container with its drawing (graphics).

namespace pumpkin.display
{
	/// <summary>
	/// A container that can hold a drawing of its own.
	/// </summary>
	public class Sprite : DisplayObjectContainer
	{
		protected Graphics spriteGraphics = new Graphics();

		/// <summary>
		/// Its drawing: empty, as the art is missing.
		/// </summary>
		public Graphics graphics
		{
			get { return spriteGraphics; }
		}
	}
}
