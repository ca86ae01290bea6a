// Stands in for starting the game's remote servers: `dotnet run --project stubs/GameServer [port]` serves until killed.
var server = new GameServerStub.GameServer(args.Length > 0 ? int.Parse(args[0]) : 8090) { Log = Console.WriteLine };
Console.WriteLine($"Game server stand-in on {server.BaseUrl} (www {server.WwwRoot})");
var quit = new ManualResetEventSlim();
Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
quit.Wait();
server.Dispose();
