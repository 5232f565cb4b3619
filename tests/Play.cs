using System.IO;
using DerbyHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Derby.Tests
{
	/// <summary>Starts the host on a fresh engine with its own empty progress file, and runs command lines.</summary>
	public static class Play
	{
		public static Host Start(params string[] commands)
		{
			return StartWith("", commands);
		}

		/// <summary>Starts the host on a progress file that already holds these saved values.</summary>
		public static Host StartWith(string saved, params string[] commands)
		{
			string prefs = Path.Combine(Path.GetTempPath(), "derby-test-" + System.Guid.NewGuid().ToString("N") + ".prefs");
			File.WriteAllText(prefs, saved.Replace(' ', '\n'));
			Host host = new Host(prefs);
			Run(host, commands);
			return host;
		}

		/// <summary>What the `screen` command prints now: the visible stage.</summary>
		public static string Screen(Host host)
		{
			int from = host.Output.Count;
			Run(host, "screen");
			return string.Join("\n", host.Output.GetRange(from, host.Output.Count - from));
		}

		/// <summary>Runs the lines; a line the host does not know, or an error the game logs, fails the test.</summary>
		public static void Run(Host host, params string[] commands)
		{
			foreach (string c in commands)
				Assert.True(host.Run(c), c);
			Assert.Empty(host.Errors);
		}
	}
}
