// Stand-in for uniSWF's TextField, TextFormat and glyph info (pumpkin.text): a text with its format. The fonts are
// missing art, so glyphs come from a blank font whose every character has the same advance.
using UnityEngine;
using pumpkin.display;

namespace pumpkin.text
{
	/// <summary>
	/// A text field: its text and format.
	/// </summary>
	public class TextField : Sprite
	{
		/// <summary>
		/// Advance of every character of the blank font.
		/// </summary>
		public const float BlankFontAdvance = 10f;

		public string text = string.Empty;
		protected TextFormat format = new TextFormat();

		public TextFormat textFormat
		{
			get { return format; }
		}

		/// <summary>
		/// The font's glyph of the character.
		/// </summary>
		public GlyphInfo getGlyph(char c)
		{
			GlyphInfo glyph = new GlyphInfo();
			glyph.charWidth = BlankFontAdvance;
			return glyph;
		}
	}

	/// <summary>
	/// How a text field's text is drawn.
	/// </summary>
	public class TextFormat
	{
		/// <summary>
		/// Extra space after each character.
		/// </summary>
		public float letterSpacing;
		public Color color;
	}

	/// <summary>
	/// One character of a font.
	/// </summary>
	public class GlyphInfo
	{
		/// <summary>
		/// How far the character moves the pen.
		/// </summary>
		public float charWidth;
	}
}
