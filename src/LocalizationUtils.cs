using System.Collections.Generic;
using System.Text;
using UnityEngine;
using pumpkin.display;
using pumpkin.text;

/// <summary>
/// Writes the interface's texts with each {key} translated, and keeps them (and the translated
/// buttons) to write them again when Localizations changes the language.
/// </summary>
public class LocalizationUtils : MonoBehaviour
{
	/// <summary>Each field with the text last given for it, {keys} untranslated.</summary>
	protected Dictionary<TextField, string> texts = new Dictionary<TextField, string>();
	protected List<LocalizedButton> buttons = new List<LocalizedButton>();

	/// <summary>
	/// text with every {key} the strings hold replaced by its translation; other characters, and
	/// braces around an unknown key, are kept.
	/// </summary>
	public static string Translate(string text)
	{
		StringBuilder result = new StringBuilder();
		int i = 0;
		while (i < text.Length)
		{
			int close = text.IndexOf('}', i);
			int open = close < 0 ? -1 : text.LastIndexOf('{', close, close - i + 1);
			if (open < 0)
			{
				// No {key} left before the next '}' (or at all): copy up to it, brace included.
				int end = close < 0 ? text.Length : close + 1;
				result.Append(text, i, end - i);
				i = end;
				continue;
			}
			result.Append(text, i, open - i);
			string translation = Localizations.Instance.GetText(text.Substring(open + 1, close - open - 1));
			if (translation != null)
			{
				result.Append(translation);
			}
			else
			{
				result.Append(text, open, close - open + 1);
			}
			i = close + 1;
		}
		return result.ToString();
	}

	/// <summary>
	/// Writes text, translated, into field and keeps it for a language change; a null field is
	/// ignored. A field given again keeps only its newest text.
	/// </summary>
	public void AddTranslationText(TextField field, string text)
	{
		if (field == null)
		{
			return;
		}
		texts[field] = text;
		field.text = Translate(text);
	}

	/// <summary>
	/// Makes button a LocalizedButton labelled with the translation of key (see LocalizedButton);
	/// a clip given again keeps its one LocalizedButton, with the new label.
	/// </summary>
	public void AddTranslationButton(MovieClip button, string key, LocalizedButton.ButtonType type, LocalizedButton.Alignment alignment, bool highlighted = false)
	{
		LocalizedButton kept = buttons.Find(b => b.mc == button);
		if (kept != null)
		{
			kept.Setup(key, type, alignment, highlighted);
		}
		else
		{
			buttons.Add(new LocalizedButton(button, key, type, alignment, highlighted));
		}
	}

	/// <summary>
	/// Sent by Localizations.changeLanguage: writes every kept text and button label again.
	/// </summary>
	void OnLanguageChanged(string language)
	{
		foreach (KeyValuePair<TextField, string> pair in texts)
		{
			pair.Key.text = Translate(pair.Value);
		}
		foreach (LocalizedButton button in buttons)
		{
			button.Translate();
		}
	}
}
