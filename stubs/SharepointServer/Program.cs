/*
 * Start line of the team-site web services stand-in: `mono SharepointServer.exe [port [user
 * password]]` (default port 18083). It serves the lists of SharepointLists.xml beside it at
 * http://127.0.0.1:PORT/ (the site address to type; the services are under _vti_bin/), with the
 * forms logon user given here or in that file, until Enter is pressed, or for good when started
 * without console input.
 */
using System;
using System.Globalization;
using System.Threading;

namespace SharepointServer
{
	static class Program
	{
		static int Main(string[] args)
		{
			int port = 18083;
			if ((args.Length != 0 && args.Length != 1 && args.Length != 3)
				|| (args.Length > 0 && !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port)))
			{
				Console.Error.WriteLine("usage: SharepointServer.exe [port [user password]]");
				return 2;
			}

			SiteServer server = new SiteServer(SiteServer.DefaultDataFile);
			if (args.Length == 3)
			{
				server.Site.UserName = args[1];
				server.Site.Password = args[2];
			}
			server.Start(port);
			Console.WriteLine("Team site stand-in at " + server.Url + (string.IsNullOrEmpty(server.Site.UserName) ? " (no logon)" : " (user " + server.Site.UserName + ")"));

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
