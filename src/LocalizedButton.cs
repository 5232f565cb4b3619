using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;

/// <summary>
/// A button clip whose label, the TextField child named "tfLabel", shows a translated key. The
/// clip shows the button frames "up", "ov" (over) and "dn" (down) and writes its label again after
/// each, as the art may hold one label per frame. Mouse enter, leave and press (MOUSE_DOWN, as the
/// interface's own buttons, which RemoveAllEventFromButton takes off again) are sent to Localizations' listeners as OnTranslationBtnsEnter,
/// OnTranslationBtnsLeave and OnTranslationBtnsClick, with this button as the value.
/// </summary>
public class LocalizedButton
{
	/// <summary>The art's size of the button: big is the start page's Play.</summary>
	public enum ButtonType
	{
		big,
		small
	}

	/// <summary>Where the label's text sits inside the label field's width.</summary>
	public enum Alignment
	{
		left,
		center,
		right
	}

	public const string LabelName = "tfLabel";

	protected MovieClip clip;
	protected string key;
	protected ButtonType buttonType;
	protected Alignment alignment;
	protected bool highlighted;
	protected bool labelPlaced;
	protected float labelX;
	protected float labelWidth;

	public MovieClip mc
	{
		get { return clip; }
	}

	public ButtonType type
	{
		get { return buttonType; }
	}

	public LocalizedButton(MovieClip button, string key, ButtonType type, Alignment alignment, bool highlighted)
	{
		clip = button;
		Setup(key, type, alignment, highlighted);
	}

	/// <summary>
	/// Labels the button with key and listens to its mouse events (once per clip). A highlighted
	/// button rests on its "ov" frame: the choice the Space key makes.
	/// </summary>
	public void Setup(string key, ButtonType type, Alignment alignment, bool highlighted)
	{
		this.key = key;
		this.buttonType = type;
		this.alignment = alignment;
		this.highlighted = highlighted;

		clip.mouseEnabled = true;
		if (!clip.hasEventListener(MouseEvent.MOUSE_ENTER))
		{
			clip.addEventListener(MouseEvent.MOUSE_ENTER, OnEnter);
		}
		if (!clip.hasEventListener(MouseEvent.MOUSE_LEAVE))
		{
			clip.addEventListener(MouseEvent.MOUSE_LEAVE, OnLeave);
		}
		if (!clip.hasEventListener(MouseEvent.MOUSE_DOWN))
		{
			clip.addEventListener(MouseEvent.MOUSE_DOWN, OnDown);
		}
		if (!clip.hasEventListener(MouseEvent.MOUSE_UP))
		{
			clip.addEventListener(MouseEvent.MOUSE_UP, OnUp);
		}
		ShowFrame(RestFrame);
	}

	protected string RestFrame
	{
		get { return highlighted ? "ov" : "up"; }
	}

	/// <summary>
	/// Writes the label in the current language and places it by the alignment.
	/// </summary>
	public void Translate()
	{
		TextField label = clip.getChildByName<TextField>(LabelName);
		if (!labelPlaced)
		{
			labelPlaced = true;
			labelX = label.x;
			labelWidth = label.width;
		}
		string text = LocalizationUtils.Translate(key);
		label.text = text;

		// The text's width as the flyers measure it: glyph advances plus letter spacing.
		float textWidth = 0;
		for (int i = 0; i < text.Length; i++)
		{
			textWidth += label.getGlyph(text[i]).charWidth + label.textFormat.letterSpacing;
		}
		switch (alignment)
		{
			case Alignment.left:
				label.x = labelX;
			break;
			case Alignment.center:
				label.x = labelX + (labelWidth - textWidth) * 0.5f;
			break;
			case Alignment.right:
				label.x = labelX + labelWidth - textWidth;
			break;
		}
	}

	protected void ShowFrame(string frame)
	{
		clip.gotoAndStop(frame);
		Translate();
	}

	protected void Tell(string message)
	{
		foreach (GameObject listener in Localizations.Instance.listeners.ToArray())
		{
			if (listener != null)
			{
				listener.SendMessage(message, this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	protected void OnEnter(CEvent evt)
	{
		ShowFrame("ov");
		Tell("OnTranslationBtnsEnter");
	}

	protected void OnLeave(CEvent evt)
	{
		ShowFrame(RestFrame);
		Tell("OnTranslationBtnsLeave");
	}

	protected void OnDown(CEvent evt)
	{
		ShowFrame("dn");
		Tell("OnTranslationBtnsClick");
	}

	/// <summary>The release only shows the over frame again, as the interface's own buttons do.</summary>
	protected void OnUp(CEvent evt)
	{
		ShowFrame("ov");
	}
}
