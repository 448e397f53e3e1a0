// Stand-in for the game server: starts GameServerHost on 127.0.0.1 and runs until stopped.
var app = await GameServerHost.StartAsync(args);
await app.WaitForShutdownAsync();
