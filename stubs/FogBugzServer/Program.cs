/*
 * Start line of the FogBugz server stand-in: `mono FogBugzServer.exe [port] [data file]` (default
 * port 18082, the one the program's BugReportUrl app setting names; default data file
 * FogBugzCases.xml beside the program). It serves the FogBugz XML API at http://127.0.0.1:PORT/
 * (the server address to type into the import) and crash reports at
 * http://127.0.0.1:PORT/scoutSubmit.asp until Enter is pressed, or for good when started without
 * console input.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace FogBugzServer
{
	static class Program
	{
		static int Main(string[] args)
		{
			int port = FogBugzApiServer.DefaultPort;
			if (args.Length > 0 && !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port))
			{
				Console.Error.WriteLine("usage: FogBugzServer.exe [port] [data file]");
				return 2;
			}
			string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FogBugzCases.xml");

			FogBugzApiServer server = new FogBugzApiServer(dataFile);
			server.Start(port);
			Console.WriteLine("FogBugz server stand-in at " + server.Url + " (crash reports: " + server.ScoutUrl + ")");

			// Runs until Enter, or forever when there is no console input (started in the background).
			string line = Console.In.ReadLine();
			if (line == null)
			{
				Thread.Sleep(Timeout.Infinite);
			}
			server.Stop();
			return 0;
		}
	}
}
