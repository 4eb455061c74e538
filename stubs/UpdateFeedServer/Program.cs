/*
 * Start line of the update feed server stand-in:
 * `mono UpdateFeedServer.exe [port] [packages folder] [user password]` (default port 18084, default
 * folder "packages" in the working folder, made when missing). It serves the feed at
 * http://127.0.0.1:PORT/updates.xml and the package files beside it until Enter is pressed, or for
 * good when started without console input. Given a user and password it asks for them with Basic
 * authentication.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace UpdateFeedServer
{
	static class Program
	{
		static int Main(string[] args)
		{
			int port = UpdateFeedServer.DefaultPort;
			if ((args.Length > 0 && !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port)) ||
				args.Length == 3 || args.Length > 4)
			{
				Console.Error.WriteLine("usage: UpdateFeedServer.exe [port] [packages folder] [user password]");
				return 2;
			}
			string folder = args.Length > 1 ? args[1] : "packages";
			Directory.CreateDirectory(folder);

			UpdateFeedServer server = new UpdateFeedServer(folder, args.Length > 3 ? args[2] : null, args.Length > 3 ? args[3] : null);
			server.Start(port);
			Console.WriteLine("Update feed server stand-in at " + server.Url + " (packages: " + Path.GetFullPath(folder) + ")");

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
