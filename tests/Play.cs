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
			string prefs = Path.Combine(Path.GetTempPath(), "derby-test-" + System.Guid.NewGuid().ToString("N") + ".prefs");
			Host host = new Host(prefs);
			Run(host, commands);
			return host;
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
