// Starts the game as the host does, with PlayerPrefs in memory, and runs its frames at once.
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    /// <summary>The stand-in web server, in this process; the game reaches it through http_proxy.</summary>
    protected static Microsoft.AspNetCore.Builder.WebApplication Server;
    protected static string ServerUrl;

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void StartServer()
    {
        Server = GameServer.Start("http://127.0.0.1:0");
        ServerUrl = Server.Urls.First();
        Environment.SetEnvironmentVariable("http_proxy", ServerUrl);
    }

    /// <summary>Runs frames in real time until the condition holds, for what a web request waits on.</summary>
    protected static void WaitUntil(Func<bool> condition, double seconds = 10)
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
            Player.Step();
            System.Threading.Thread.Sleep(5);
        }
    }

    readonly TextWriter console = Console.Out;
    protected readonly StringWriter Output = new StringWriter();

    protected GameTest()
    {
        Console.SetOut(Output);
        Player.Reset();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Player.Reset();
    }

    /// <summary>Starts the game at Cregit, as a start of the host does.</summary>
    protected void Start()
    {
        Game.Boot();
    }

    /// <summary>Runs the frames of that many seconds of game time.</summary>
    protected static void Wait(double seconds)
    {
        Player.Step((int)Math.Round(seconds / Time.fixedDeltaTime));
    }

    protected static GameObject Find(string name)
    {
        return Player.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    protected static T Find<T>(string name) where T : Component
    {
        return Find(name).GetComponent<T>();
    }

    protected static _GLOBAL Global { get { return GameObject.FindGameObjectWithTag("_GLOBAL").GetComponent<_GLOBAL>(); } }

    /// <summary>From the start to the title screen with its buttons shown.</summary>
    protected void StartToTitle()
    {
        Start();
        Wait(6);
        Assert.Equal("Title", Scene);
    }

    /// <summary>From the start through the title to the menu.</summary>
    protected void StartToMenu(string languageButton = null)
    {
        StartToTitle();
        if (languageButton != null) Assert.True(Game.Tap(languageButton));
        Assert.True(Game.Tap("Btn_Next"));
        Wait(1.5);
        Assert.Equal("Menu", Scene);
    }

    /// <summary>Starts the game and goes through the menu's local view to character select.</summary>
    protected void StartToSelect(string button, string languageButton = null)
    {
        StartToMenu(languageButton);
        Tap("Btn_Local");
        Tap(button);
        Wait(1.5);
        Assert.Equal("AnySel", Scene);
    }

    protected static string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

    /// <summary>Taps the button and lets its view fade.</summary>
    protected static void Tap(string name)
    {
        Assert.True(Game.Tap(name), "no active button " + name);
        Wait(0.2);
    }
}
