/*
 * Start line of the activation service stand-in: `mono ActivationService.exe [port]` (default
 * 18081, the port the program's App.config names). It serves
 * http://127.0.0.1:PORT/ProductActivation/ProductActivation.asmx, refusing every activation,
 * until Enter is pressed, or for good when started without console input.
 */
using System;
using System.Globalization;
using System.Threading;

namespace ActivationService
{
	static class Program
	{
		static int Main(string[] args)
		{
			int port = 18081;
			if (args.Length > 0 && !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port))
			{
				Console.Error.WriteLine("usage: ActivationService.exe [port]");
				return 2;
			}

			ActivationServer server = new ActivationServer();
			server.Start(port);
			Console.WriteLine("Activation service stand-in (refuses every activation) at " + server.Url);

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
