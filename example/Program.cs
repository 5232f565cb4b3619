using System;
using System.IO;

namespace DerbyHost
{
	/// <summary>
	/// Starts the game in the host: builds the startup scene and runs the commands read from the file given as the argument,
	/// or typed one a line.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string prefs = Environment.GetEnvironmentVariable("DERBY_PREFS");
			Host host = new Host(string.IsNullOrEmpty(prefs) ? "derby.prefs" : prefs, Console.WriteLine);
			TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			string line;
			while ((line = input.ReadLine()) != null)
			{
				if (line.Trim() == "quit")
					break;
				host.Run(line);
			}
			host.Quit();
			return 0;
		}
	}
}
