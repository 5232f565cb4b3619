// Stand-in for uniSWF's MovieClip (pumpkin.display): a clip made from a symbol of a SWF file, "Flash/x.swf:symbol".
// The SWF files are missing art, so the clip is a blank placeholder: its named children are made as they are asked
// for (getChildByName), and its timeline is blank (see MovieClipPlayer).
using pumpkin.swf;

namespace pumpkin.display
{
	/// <summary>
	/// A blank placeholder of a symbol's movie clip.
	/// </summary>
	public class MovieClip : MovieClipPlayer
	{
		protected string linkage;

		/// <summary>
		/// A placeholder of the symbol ("Flash/x.swf:symbol"); null for a child found in a parent's art.
		/// </summary>
		public MovieClip(string linkage)
		{
			this.linkage = linkage;
			holdsArt = true;
		}

		/// <summary>
		/// The symbol it was made from; null for a child found in a parent's art.
		/// </summary>
		public string symbolName
		{
			get { return linkage; }
		}
	}
}
