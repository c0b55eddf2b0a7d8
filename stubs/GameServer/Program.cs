// Stand-in for the game's HTTP server: `GameServer [PORT]` serves on 127.0.0.1:PORT (default 8800).
using System;
using System.Threading;

int port = args.Length > 0 ? int.Parse(args[0]) : 8800;
GameServer server = new GameServer();
server.Start(port);
Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/");
Thread.Sleep(Timeout.Infinite);
