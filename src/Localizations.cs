using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's texts in every language it ships (the embedded resource strings.txt: a header line
/// "key, language codes..." then one line per key, cells split by tabs, '#' lines are comments).
/// A plain singleton: listeners are told of a language change by the message OnLanguageChanged.
/// </summary>
public class Localizations
{
	/// <summary>Manifest name of the strings file (the csproj embeds src/Resources/strings.txt under it).</summary>
	public const string StringsResource = "strings.txt";
	public const string DefaultLanguage = "en";

	protected static Localizations instance;

	protected bool initialized;
	protected List<string> languages = new List<string>();
	protected Dictionary<string, string[]> texts = new Dictionary<string, string[]>();

	/// <summary>Objects sent OnLanguageChanged(string language) by changeLanguage.</summary>
	public List<GameObject> listeners = new List<GameObject>();

	/// <summary>The player's own language (the machine's), as CheckValidLanguage gives it.</summary>
	public string mcLanguage = DefaultLanguage;

	/// <summary>The language the texts are shown in.</summary>
	public string currentLanguage = DefaultLanguage;

	public static Localizations Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new Localizations();
			}
			return instance;
		}
	}

	protected Localizations()
	{
	}

	/// <summary>
	/// Loads the strings (once); the player's language is the LANG environment variable's first two
	/// letters ("hu_HU.UTF-8" gives "hu"), read at each call, and the texts start in it.
	/// </summary>
	public void initialize()
	{
		Load();
		string lang = Environment.GetEnvironmentVariable("LANG");
		lang = (lang != null && lang.Length >= 2) ? lang.Substring(0, 2).ToLowerInvariant() : DefaultLanguage;
		mcLanguage = CheckValidLanguage(lang);
		currentLanguage = mcLanguage;
	}

	/// <summary>
	/// Reads the strings file, the first time only.
	/// </summary>
	protected void Load()
	{
		if (initialized)
		{
			return;
		}
		initialized = true;

		Stream stream = typeof(Localizations).Assembly.GetManifestResourceStream(StringsResource);
		if (stream == null)
		{
			Debug.Log("Localizations: resource " + StringsResource + " not found");
		}
		else
		{
			using (StreamReader reader = new StreamReader(stream))
			{
				Parse(reader);
			}
		}
	}

	/// <summary>
	/// The first line names the languages after the key column; a line without a text for a
	/// language leaves that cell empty (GetText then falls back to English).
	/// </summary>
	protected void Parse(TextReader reader)
	{
		string line;
		while ((line = reader.ReadLine()) != null)
		{
			if (line.Trim().Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			string[] cells = line.Split('\t');
			if (languages.Count == 0)
			{
				for (int i = 1; i < cells.Length; i++)
				{
					languages.Add(cells[i].Trim());
				}
				continue;
			}
			string[] row = new string[languages.Count];
			for (int i = 0; i < row.Length; i++)
			{
				row[i] = i + 1 < cells.Length ? cells[i + 1] : string.Empty;
			}
			texts[cells[0].Trim()] = row;
		}
	}

	/// <summary>
	/// lang when the strings hold it, else English.
	/// </summary>
	public string CheckValidLanguage(string lang)
	{
		return languages.Contains(lang) ? lang : DefaultLanguage;
	}

	/// <summary>
	/// Shows the texts in lang and tells the listeners, which write their texts again.
	/// </summary>
	public void changeLanguage(string lang)
	{
		currentLanguage = lang;
		foreach (GameObject listener in listeners.ToArray())
		{
			if (listener != null)
			{
				listener.SendMessage("OnLanguageChanged", lang, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// The text of key in the current language, or in English when that language lacks it; null
	/// for a key the strings do not hold.
	/// </summary>
	public string GetText(string key)
	{
		Load();
		string[] row;
		if (!texts.TryGetValue(key, out row))
		{
			return null;
		}
		int index = languages.IndexOf(currentLanguage);
		if (index >= 0 && row[index].Length > 0)
		{
			return row[index];
		}
		return row[languages.IndexOf(DefaultLanguage)];
	}
}
