// Stand-in for the university's servers. Usage: --port N (5080) --data FILE (data.json beside it).
using CyleFen.Server;

var port = 5080;
var dataPath = Path.Combine(AppContext.BaseDirectory, "data.json");
for (var i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--port") port = int.Parse(args[i + 1]);
    else if (args[i] == "--data") dataPath = args[i + 1];
}

var app = UniversityServer.Create(port, dataPath, out _);
Console.WriteLine($"server stand-in on http://127.0.0.1:{port}, data {dataPath}");
app.Run();
