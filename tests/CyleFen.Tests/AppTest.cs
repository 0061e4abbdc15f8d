using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using CyleFen.AndroidHost;
using CyleFen.Server;
using Microsoft.AspNetCore.Builder;
using Xunit;

// The app keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyleFen.Tests;

/// <summary>
/// Each test gets a fresh server stand-in from data.json on the port that CYLEFEN_SERVER names, and
/// drives the real App on the start's platform stand-in by the start's commands. What reaches the
/// device (toasts, clipboard, browser) and the server's log is read from the console.
/// </summary>
public abstract class AppTest : IDisposable
{
    static readonly int Port = FreePort();

    readonly WebApplication _web;
    readonly TextWriter _console = Console.Out;
    readonly string _properties = Path.Combine(Path.GetTempPath(), $"cylefen-{Guid.NewGuid()}.json");
    protected readonly UniversityServer Server;
    protected readonly StringWriter Device = new();
    protected Phone Phone;

    [ModuleInitializer]
    internal static void PointTheAppAtTheServer() =>
        Environment.SetEnvironmentVariable("CYLEFEN_SERVER", $"http://127.0.0.1:{Port}");

    protected AppTest()
    {
        _web = UniversityServer.Create(Port, Path.Combine(AppContext.BaseDirectory, "data.json"), out Server);
        _web.StartAsync().GetAwaiter().GetResult();
        Console.SetOut(Device);
    }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Starts the app with what it saved before, if anything.</summary>
    protected string Start()
    {
        Phone?.Dispose();
        Phone = new Phone(_properties, 300);
        return Phone.Screen();
    }

    /// <summary>Runs the commands in turn and returns the last screen.</summary>
    protected string Run(params string[] commands)
    {
        var screen = "";
        foreach (var command in commands)
        {
            screen = Phone.Run(command);
        }
        return screen;
    }

    /// <summary>A fresh install, then sign-in with "save data" on.</summary>
    protected string SignIn(string login, string password)
    {
        File.Delete(_properties);
        Start();
        return Run($"type Entry_Login {login}", $"type Entry_Password {password}", "tap Вход");
    }

    /// <summary>The server goes down, as if it could not be reached.</summary>
    protected void StopServer() => _web.StopAsync().GetAwaiter().GetResult();

    /// <summary>Sign-in of the student whose course has two groups, choosing group 1 (ЭК-11) or 2 (ЭК-12).</summary>
    protected string SignInWithGroup(int group)
    {
        SignIn("smirnova", "smirnova123");
        return Run("tap Ок", $"pick PikGroup {group}", "tap Продолжить");
    }

    public void Dispose()
    {
        Phone?.Dispose();
        Console.SetOut(_console);
        _web.StopAsync().GetAwaiter().GetResult();
        File.Delete(_properties);
    }
}
