// Stand-in for the game's web servers (game-server.example, app-server.example) and the engine's
// matchmaker (matchmaker.example): it keeps each user's latest fields by uid, logs every request,
// answers the maintenance and app-version checks, and keeps the open matches while their hosts stay connected. The game reaches it through the standard http_proxy setting. Not the real servers; see
// README.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class GameServer
{
    /// <summary>The maintenance message to report; null reports none.</summary>
    public static string Maintenance;
    /// <summary>The newest app version by device (iOS, Android, WebGL, PC).</summary>
    public static readonly ConcurrentDictionary<string, string> AppVersions = new ConcurrentDictionary<string, string>();
    /// <summary>Each user's latest fields, by uid.</summary>
    public static readonly ConcurrentDictionary<string, Dictionary<string, string>> Users = new ConcurrentDictionary<string, Dictionary<string, string>>();

    class Match { public string Name, Address; public int Size, Players = 1; }
    static readonly ConcurrentDictionary<ulong, Match> matches = new ConcurrentDictionary<ulong, Match>();
    static long nextMatch;

    static readonly string[] userData = { "create_userdata.php", "update_user_basic.php", "update_user_local.php", "update_user_online.php" };

    public static int Main(string[] args)
    {
        string url = "http://127.0.0.1:8765";
        foreach (string arg in args)
        {
            int eq = arg.IndexOf('=');
            string name = eq < 0 ? arg : arg.Substring(0, eq), value = eq < 0 ? "" : arg.Substring(eq + 1);
            if (name == "url") url = value;
            else if (name == "maintenance") Maintenance = value;
            else if (name.StartsWith("appver.")) AppVersions[name.Substring(7)] = value;
            else { Console.Error.WriteLine("unknown setting: " + arg); return 2; }
        }
        Start(url).WaitForShutdown();
        return 0;
    }

    /// <summary>Starts answering on the given loopback address.</summary>
    public static WebApplication Start(string url)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url);
        WebApplication app = builder.Build();
        app.Run(Answer);
        app.StartAsync().Wait();
        Console.WriteLine("game server: listening on " + url);
        return app;
    }

    static async Task Answer(HttpContext context)
    {
        HttpRequest request = context.Request;
        Dictionary<string, string> fields = request.HasFormContentType
            ? (await request.ReadFormAsync()).ToDictionary(f => f.Key, f => f.Value.ToString())
            : new Dictionary<string, string>();
        string page = request.Path.Value.Substring(request.Path.Value.LastIndexOf('/') + 1);
        Console.WriteLine("game server: " + request.Method + " " + request.Host + request.Path + request.QueryString + " "
            + string.Join("&", fields.Select(f => f.Key + "=" + f.Value)));

        if (userData.Contains(page) && fields.TryGetValue("uid", out string uid))
        {
            Users.AddOrUpdate(uid, _ => new Dictionary<string, string>(fields), (_, user) =>
            {
                lock (user) foreach (KeyValuePair<string, string> f in fields) user[f.Key] = f.Value;
                return user;
            });
            await context.Response.WriteAsync("1");
        }
        else if (page == "check_maintenance.php")
        {
            await context.Response.WriteAsync(string.IsNullOrEmpty(Maintenance) ? "0" : Maintenance);
        }
        else if (page == "check_appver.php")
        {
            string device = request.Query["device"], version = request.Query["ver"];
            bool newer = AppVersions.TryGetValue(device ?? "", out string latest) && Newer(latest, version);
            await context.Response.WriteAsync(newer ? "update " + latest : "0");
        }
        else if (request.Host.Host == "matchmaker.example" && page == "host")
        {
            // The match's host stays connected while it hosts; the match goes when it leaves.
            try { await Task.Delay(Timeout.Infinite, context.RequestAborted); }
            catch (OperationCanceledException) { }
            if (ulong.TryParse(request.Query["id"], out ulong id) && matches.TryRemove(id, out _)) Console.WriteLine("game server: match " + id + " closed, its host has left");
        }
        else if (request.Host.Host == "matchmaker.example")
        {
            await context.Response.WriteAsync(Matchmaker(page, fields, context.Response));
        }
        else
        {
            context.Response.StatusCode = 404;
        }
    }

    /// <summary>create: a new open match at the host's address; list: the open ones whose name
    /// starts with the filter; join: a match's address, which then is full; destroy.</summary>
    static string Matchmaker(string page, Dictionary<string, string> fields, HttpResponse response)
    {
        lock (matches)
        {
            fields.TryGetValue("id", out string text);
            ulong.TryParse(text, out ulong id);
            switch (page)
            {
                case "create":
                    id = (ulong)Interlocked.Increment(ref nextMatch);
                    matches[id] = new Match { Name = fields["name"], Address = fields["address"], Size = int.Parse(fields["size"]) };
                    return id.ToString();
                case "list":
                    return string.Concat(matches.Where(m => m.Value.Players < m.Value.Size && m.Value.Name.StartsWith(fields["name"]))
                        .Select(m => m.Key + "\t" + m.Value.Name + "\t" + m.Value.Players + "\t" + m.Value.Size + "\n"));
                case "join":
                    if (matches.TryGetValue(id, out Match match) && match.Players < match.Size)
                    {
                        match.Players++;
                        return match.Address;
                    }
                    break;
                case "destroy":
                    if (matches.TryRemove(id, out _)) return "1";
                    break;
            }
            response.StatusCode = 404;
            return "";
        }
    }

    static bool Newer(string latest, string version)
    {
        return Version.TryParse(latest, out Version a) && Version.TryParse(version, out Version b) ? a > b : string.CompareOrdinal(latest, version) > 0;
    }
}
