// Stand-in for the game's web servers, run on its own: starts GameServer on the loopback address and serves until killed.
// Usage: GameServer <port> [data.json]   (port 0 = any free port; the JSON file keeps corporations and ships between runs)
using System;
using System.Threading;

static class Program {
	static void Main(string[] args) {
		int port = args.Length > 0 ? int.Parse(args[0]) : 0;
		GameServer server = new GameServer(args.Length > 1 ? args[1] : null);
		Console.WriteLine(server.Start(port));
		Thread.Sleep(Timeout.Infinite);
	}
}
