// Stand-in for the Unity engine's PlayerPrefs: saved integers, kept in memory and in a "key=value" text file the host names.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>Saved settings: kept in memory, written to FilePath by Save, read back when FilePath is set.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> values = new Dictionary<string, int>();
		static string m_FilePath;

		/// <summary>Host: the file of the saved values. Setting it replaces the values in memory by the file's (none if it does not exist).</summary>
		public static string FilePath
		{
			get { return m_FilePath; }
			set
			{
				m_FilePath = value;
				values.Clear();
				if (value == null || !File.Exists(value))
					return;
				foreach (string line in File.ReadAllLines(value))
				{
					int eq = line.LastIndexOf('=');
					int v;
					if (eq > 0 && int.TryParse(line.Substring(eq + 1), out v))
						values[line.Substring(0, eq)] = v;
				}
			}
		}

		public static int GetInt(string key, int defaultValue)
		{
			int v;
			return values.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			values[key] = value;
		}

		/// <summary>Writes every value to FilePath (nothing without one).</summary>
		public static void Save()
		{
			if (m_FilePath == null)
				return;
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, int> pair in values)
				text.Append(pair.Key).Append('=').Append(pair.Value).Append('\n');
			File.WriteAllText(m_FilePath, text.ToString());
		}
	}
}
