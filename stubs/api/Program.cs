// Starts the stand-in for the SylaLix web API (ApiStandIn.cs): dotnet run -- <port> <firmware folder>
using SylaLix.Api.StandIn;

var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
var folder = Path.GetFullPath(args.Length > 1 ? args[1] : "stubs/api/firmware");

using var api = new ApiStandIn(port, folder);
api.Start();
Console.WriteLine($"API stand-in listening on {api.BaseAddress}, firmware from {folder}");
await Task.Delay(Timeout.Infinite);
