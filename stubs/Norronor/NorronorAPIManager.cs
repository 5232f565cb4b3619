// Stand-in for the Norronor portal's API manager: tells whether the game's page is on the portal's site and keeps the
// highscores. There is no server: the table is a list in memory, shown through Debug.Log.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The portal's side of the game, on the GameManagers object: highscores and where the page is.
/// </summary>
public class NorronorAPIManager : MonoBehaviour
{
	/// <summary>
	/// One row of the highscore table.
	/// </summary>
	public class HighscoreData
	{
		public int score;
		public string name;

		public HighscoreData(int score, string name)
		{
			this.score = score;
			this.name = name;
		}
	}

	/// <summary>
	/// The portal's site; pages on it or on its subdomains are on the portal.
	/// </summary>
	protected const string PortalHost = "norronor.com";

	/// <summary>
	/// Address of the page the game runs in. The host runs the game in no page, so it is empty.
	/// </summary>
	protected static string pageAddress = string.Empty;

	/// <summary>
	/// The table, best first.
	/// </summary>
	protected List<HighscoreData> highscores = new List<HighscoreData>();

	/// <summary>
	/// True when the game's page is on the portal's site.
	/// </summary>
	public static bool IsOnNorronor()
	{
		Uri page;
		if (!Uri.TryCreate(pageAddress, UriKind.Absolute, out page))
		{
			return false;
		}
		string host = page.Host.ToLowerInvariant();
		return host == PortalHost || host.EndsWith("." + PortalHost);
	}

	/// <summary>
	/// Message: puts the score in the table, after the scores at least as good.
	/// </summary>
	void SaveHighscore(int score)
	{
		int index = 0;
		while (index < highscores.Count && highscores[index].score >= score)
		{
			index++;
		}
		highscores.Insert(index, new HighscoreData(score, string.Empty));
	}

	/// <summary>
	/// Message: shows the table, one line per entry, best first. The game passes an empty entry (0, "").
	/// </summary>
	void ShowHighscores(HighscoreData data)
	{
		Debug.Log("Highscores: " + highscores.Count);
		for (int i = 0; i < highscores.Count; i++)
		{
			HighscoreData entry = highscores[i];
			Debug.Log((i + 1) + ". " + entry.score + (string.IsNullOrEmpty(entry.name) ? string.Empty : " " + entry.name));
		}
	}
}
