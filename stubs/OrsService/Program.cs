/*
 * Start line of the online review service stand-in: `mono OrsService.exe [port]` (default 18443,
 * the port of the program's OrsUrl setting). It serves https://127.0.0.1:PORT/ with a self-signed
 * certificate kept beside the exe, until Enter is pressed, or for good when started without
 * console input.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace OnlineReviewService
{
	static class Program
	{
		static int Main(string[] args)
		{
			int port = 18443;
			if (args.Length > 0 && !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port))
			{
				Console.Error.WriteLine("usage: OrsService.exe [port]");
				return 2;
			}

			OrsServer server = new OrsServer(AppDomain.CurrentDomain.BaseDirectory);
			server.Log = Console.Out;
			server.Start(port);
			Console.WriteLine("Online review service stand-in at " + server.Url);
			Console.WriteLine("Its certificate is " + server.CertificatePath);
			Console.WriteLine("(on Windows, add it to the current user's Trusted Root Certification Authorities so the program accepts it)");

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
