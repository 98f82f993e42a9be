/*
 * Exercises online play in three ways. Peers are host processes driven by text commands on stdin
 * and read back from their stdout. The in-process game joins or hosts a match whose other side is
 * a raw TCP socket exchanging tab-separated spawn, rpc and cmd lines. The web server's log and its
 * user table are read through the captured console and GameServer. Players find each other only
 * through the web server whose URL sits in http_proxy, so each Peer gets that variable too. Expect
 * returns the index just past its match, and later expectations search from that mark so they
 * ignore output written before it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OnlineTests : GameTest
{
    /// <summary>A player: the host program in its own process, with its own PlayerPrefs file, reaching
    /// this test's web server through http_proxy.</summary>
    sealed class Peer : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        /// <summary>
        /// Each peer has its own temporary prefs file, so its UID and statistics stay apart from
        /// the other peers' and from the in-process game's.
        /// </summary>
        readonly string prefs = Path.GetTempFileName();

        public Peer()
        {
            // Runs Host.dll from beside the test assembly with dotnet and passes the prefs file as
            // an argument; stdin carries the commands and stdout the results.
            ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll") + " prefs=" + prefs)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            start.Environment["http_proxy"] = ServerUrl;
            process = Process.Start(start);
            // The handler runs off the test thread, so appends and reads of the buffer share a
            // lock; at end of stream e.Data is null, which AppendLine writes as an empty line.
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
        }

        public string Output { get { lock (output) return output.ToString(); } }

        public void Send(params string[] lines)
        {
            foreach (string line in lines) process.StandardInput.WriteLine(line);
        }

        /// <summary>Waits until the output holds the text (after the given mark, if any).</summary>
        public int Expect(string text, int from = 0, double seconds = 30)
        {
            Stopwatch clock = Stopwatch.StartNew();
            int at;
            // Polls every 50 ms with an ordinal search from the mark. For example, "scene: AnySel"
            // found at index 100 returns 113. On timeout, the message shows the output from the
            // mark on.
            while ((at = Output.IndexOf(text, from, StringComparison.Ordinal)) < 0)
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "no \"" + text + "\" in:\n" + Output.Substring(from));
                Thread.Sleep(50);
            }
            return at + text.Length;
        }

        public void Quit()
        {
            Send("quit");
            // Waits up to ten seconds for the process to end after the quit command; Dispose kills
            // it if it is still running.
            process.WaitForExit(10000);
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            File.Delete(prefs);
        }
    }

    static void ToOnlineView(Peer peer)
    {
        // Waits for the title first, so the timed waits that follow start from the title.
        peer.Expect("scene: Title");
        peer.Send("wait 1", "tap Btn_Next", "wait 1.5", "tap Btn_Online", "wait 0.3");
        // Returns once the peer's output shows the online tap, so the caller's next commands act
        // on the online view.
        peer.Expect("tap Btn_Online");
    }

    [Fact]
    public void ARoomConnectsTwoPlayersWhoPickAndFightTogetherUntilOneLeaves()
    {
        using (Peer a = new Peer())
        using (Peer b = new Peer())
        {
            ToOnlineView(a);
            ToOnlineView(b);
            // Peer a creates the room, then after a second prints the message text with look.
            a.Send("type RoomNameInput room-a", "tap Btn_CreateRoom", "wait 1", "look NetworkMessText");
            a.Expect("text=\"Waiting for an opponent...\"");
            b.Send("type RoomNameInput room-a", "tap Btn_SearchRoom");
            // Both reach character select once b searches the same room name; sa and sb mark where
            // each peer's later output starts.
            int sa = a.Expect("scene: AnySel"), sb = b.Expect("scene: AnySel");
            // b is player 2: its hint says so, and after picking character 5 it waits for a.
            b.Send("wait 0.5", "look HintText", "tap CThumb_5", "tap Btn_OK", "wait 0.3", "look NetworkMessText");
            b.Expect("text=\"Player02 Select...\"", sb);
            b.Expect("text=\"Your opponent is selecting.\\nPlease wait.\"", sb);
            // a picks character 3, moves one stage on and starts the battle.
            a.Send("wait 0.5", "tap CThumb_3", "tap Btn_OK", "wait 0.5", "tap Btn_NextStage", "wait 0.3", "tap Btn_Next");
            sa = a.Expect("scene: Battle", sa);
            sb = b.Expect("scene: Battle", sb);
            foreach (Peer p in new[] { a, b })
            {
                p.Send("wait 0.5", "look 03_Chara(Clone)", "look 05_Chara(Clone)", "look Stage");
                // The inner Expect finds each character's line and the outer one finds its
                // position after that line; both peers see the host's character at -780 and the
                // other at 780, on the stage chosen by one NextStage tap.
                p.Expect("at (-780.0, -180.0)", p.Expect("03_Chara(Clone): sprite=chara03"));
                p.Expect("at (780.0, -180.0)", p.Expect("05_Chara(Clone): sprite=chara05"));
                p.Expect("Stage02(Clone): sprite=stage02_background");
            }
            // Twelve drops, each followed by a move alternating right and left, with 0.4 s waits,
            // so that a unit appears on the field.
            for (int i = 0; i < 12; i++) a.Send("key Drop Block", "wait 0.4", i % 2 == 0 ? "key Move Block(Right)" : "key Move Block(Left)", "wait 0.4");
            a.Send("wait 2", "look AllUnits");
            // Takes the 40 characters ending just past the first unit line after sa, then keeps
            // the text after the last newline up to the colon, giving the unit's object name, such
            // as 09_Unit(Clone).
            int afterUnit = a.Expect("_Unit(Clone): sprite=", sa, 40);
            string seen = a.Output.Substring(afterUnit - 40, 40);
            string name = seen.Substring(seen.LastIndexOf('\n') + 1).Split(':')[0];
            b.Send("look AllUnits");
            // b must show a unit of the same name, so the unit reached the other player.
            b.Expect(name + ": sprite=", sb);

            // When b leaves, a shows the network error, and closing it returns a to the menu.
            b.Quit();
            a.Send("wait 1", "look ViewNetworkError");
            a.Expect("NetworkErrorText: text=\"Network error.\\nWill return to the main menu.\"", sa);
            a.Send("tap Btn_NetworkErrorClose", "wait 1.5");
            a.Expect("scene: Menu", sa);
            // The in-process server logs requests to this process's console, which Output
            // captures, so these show that the room was created and joined through it.
            Assert.Contains("/create name=room-a", Output.ToString());
            Assert.Contains("/join id=", Output.ToString());
        }
    }

    void WaitForServer(string text)
    {
        // Polls every 50 ms for up to 20 s.
        Stopwatch clock = Stopwatch.StartNew();
        while (!Output.ToString().Contains(text))
        {
            Assert.True(clock.Elapsed.TotalSeconds < 20, "no \"" + text + "\" from the server");
            Thread.Sleep(50);
        }
    }

    [Fact]
    public void RandomMatchSkipsTheRoomOfAPlayerWhoQuitAndPairsTwoSearchingPlayers()
    {
        using (Peer gone = new Peer())
        using (Peer a = new Peer())
        using (Peer b = new Peer())
        {
            ToOnlineView(gone);
            ToOnlineView(a);
            ToOnlineView(b);
            gone.Send("tap Btn_RandomMatch");
            // The match id is the text between "/host?id=" and the next space in the server's log
            // line.
            WaitForServer("/host?id=");
            string id = Output.ToString().Split("/host?id=")[1].Split(' ')[0];
            gone.Quit();
            // Waits until the server logs that the match is closed after the player who quit is
            // gone.
            WaitForServer("match " + id + " closed");
            // a's random match must not join the closed room, so a waits alone until b searches
            // and pairs with it.
            a.Send("tap Btn_RandomMatch", "wait 1", "look NetworkMessText");
            a.Expect("text=\"Waiting for an opponent...\"");
            b.Send("tap Btn_RandomMatch");
            a.Expect("scene: AnySel");
            b.Expect("scene: AnySel");
        }
    }

    /// <summary>Opens a match on the stand-in matchmaker, as a host at that port would.</summary>
    static void OpenMatch(string name, int port)
    {
        // Requests go through the server as a proxy, so the host name in the request URL is never
        // resolved by the client. The form registers a two-player match whose address is the given
        // loopback port.
        using (HttpClient client = new HttpClient(new HttpClientHandler { Proxy = new WebProxy(ServerUrl) }))
        {
            FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string> { ["name"] = name, ["size"] = "2", ["address"] = "127.0.0.1:" + port });
            client.PostAsync("http://matchmaker.example/create", form).Result.EnsureSuccessStatusCode();
        }
    }

    [Fact]
    public void JoiningARoomWhoseHostCannotBeReachedShowsTheNetworkError()
    {
        // Binding port 0 yields a free port, and stopping the listener leaves nothing listening
        // there, so the match address cannot be reached.
        TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        OpenMatch("unreachable", port);
        StartToMenu();
        Tap("Btn_Online");
        Game.Type("RoomNameInput", "unreachable");
        Tap("Btn_SearchRoom");
        WaitUntil(() => Find("ViewNetworkError") != null);
        // The error text uses \r\n here.
        Assert.Equal("Network error.\r\nWill return to the main menu.", Find<Text>("NetworkErrorText").text);
        Tap("Btn_NetworkErrorClose");
        Wait(1.5);
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void AsTheClientAPickSentBeforeSelectArrivesAndAUnitTheHostDownsFalls()
    {
        StartToMenu();
        // The listener plays the hosting player; WaitUntil runs frames until the game's connection
        // is pending.
        TcpListener host = new TcpListener(IPAddress.Loopback, 0);
        host.Start();
        OpenMatch("raw", ((IPEndPoint)host.LocalEndpoint).Port);
        Tap("Btn_Online");
        Game.Type("RoomNameInput", "raw");
        Tap("Btn_SearchRoom");
        WaitUntil(() => host.Pending());

        // The hosting player, speaking the networking stand-in's lines over loopback: its own
        // controller (1), this player's (2), and its pick sent while this player is on Menu.
        using (TcpClient other = host.AcceptTcpClient())
        {
            StreamWriter writer = new StreamWriter(other.GetStream()) { AutoFlush = true };
            writer.WriteLine("spawn\t1\t-1\t0\t0\tFalse\nspawn\t2\t-1\t0\t0\tTrue\nrpc\t1\t0\tRpcSetChara01\t2");
            WaitUntil(() => Scene == "AnySel");
            // Handling the pick before character select exists must not throw.
            Assert.DoesNotContain("Exception", Output.ToString());
            Wait(0.2);
            // Player 2's pick 4, stage 2, then the move to battle; the expected names show that
            // picks 2 and 4 become characters 03 and 05.
            writer.WriteLine("rpc\t2\t0\tRpcSetChara02\t4\nrpc\t1\t0\tRpcSetStage\t2\nrpc\t1\t0\tRpcMoveBattle");
            WaitUntil(() => Scene == "Battle");
            Battle battle = GameObject.FindGameObjectWithTag("MainCS").GetComponent<Battle>();
            Assert.Equal(("03_Chara(Clone)", "05_Chara(Clone)"), (battle.Player01.name, battle.Player02.name));

            // Object 3 is spawned at (300, -180) and appears as 09_Unit; RpcUnitDown targets it by
            // that id, sets IsDown and turns on the animator's Lose bool.
            writer.WriteLine("spawn\t3\t0\t300\t-180\tFalse\t0\t0\t0");
            WaitUntil(() => Find("09_Unit(Clone)") != null);
            CharacterSet unit = Find<CharacterSet>("09_Unit(Clone)");
            writer.WriteLine("rpc\t1\t0\tRpcUnitDown\t3");
            WaitUntil(() => unit.IsDown);
            Assert.True(unit.GetComponent<Animator>().Bools["Lose"]);
        }
        host.Stop();
    }

    [Fact]
    public void AsTheHostThePicksLeadToAClearStageScreenAndGameOverCountsTheOnlineStatistics()
    {
        StartToMenu();
        // A losing streak of 2 is set beforehand, so a win must reset NowLose to 0 while MaxLose
        // stays at 2.
        PlayerPrefs.SetInt("NowLose", 2);
        PlayerPrefs.SetInt("MaxLose", 2);
        Tap("Btn_Online");
        Game.Type("RoomNameInput", "solo");
        Tap("Btn_CreateRoom");
        MyNetworkManager manager = GameObject.FindGameObjectWithTag("NetworkManager").GetComponent<MyNetworkManager>();
        // Runs frames until the game has opened a match, whose port the raw client connects to.
        WaitUntil(() => manager.NowMatch != null);

        // The other player, speaking the networking stand-in's lines over loopback.
        using (System.Net.Sockets.TcpClient other = new System.Net.Sockets.TcpClient("127.0.0.1", manager.NowMatch.port))
        {
            StreamReader reader = new StreamReader(other.GetStream());
            StreamWriter writer = new StreamWriter(other.GetStream()) { AutoFlush = true };
            WaitUntil(() => Scene == "AnySel");
            string own = null;
            // Reads the host's spawn lines until one has True in field 5, the object this client
            // owns; its id addresses the client's commands.
            while (own == null)
            {
                string[] words = reader.ReadLine().Split('\t');
                if (words[0] == "spawn" && words[5] == "True") own = words[1];
            }
            // The pick 4 is character 05, and the count-up tells the host the other player has
            // picked; CharaSelect reaching 1 shows the host received it.
            writer.WriteLine("cmd\t" + own + "\t0\tCmdSetChara02\t4");
            writer.WriteLine("cmd\t" + own + "\t0\tCmdCharaCountUp");
            WaitUntil(() => Global.CharaSelect == 1);
            Tap("CThumb_3");
            Tap("Btn_OK");
            // As host with the opponent already picked, OK leads straight to stage select with no
            // waiting message.
            Assert.NotNull(Find("ViewStageSelect"));
            Assert.Null(Find("ViewNetworkMess"));
            Tap("Btn_Next");
            Wait(1.5);
            Assert.Equal("Battle", Scene);
            Battle battle = GameObject.FindGameObjectWithTag("MainCS").GetComponent<Battle>();
            Assert.Equal("05_Chara(Clone)", battle.Player02.name);
            // Online battles show no pause button.
            Assert.Null(Find("Pause_Btn"));

            Wait(1.2);
            CharacterSet opponent = battle.Player02.GetComponent<CharacterSet>();
            // HP 1 and a damage coroutine of 1 end the match as a win after 1.2 s of battle.
            opponent.Hp = 1;
            opponent.StartCoroutine(opponent.WaitDamage(1));
            Wait(0.1);
            Assert.Equal("result_win", Find<SpriteRenderer>("ResultImage").sprite.name);
            // Worked: WinGame, NowWin and MaxWin are each 1; NowLose goes from 2 to 0; MaxLose
            // stays 2; UseC03 counts the picked character 03, and the local L_WinGame stays 0.
            Assert.Equal((1, 1, 1, 0, 2, 1), (PlayerPrefs.GetInt("WinGame"), PlayerPrefs.GetInt("NowWin"), PlayerPrefs.GetInt("MaxWin"), PlayerPrefs.GetInt("NowLose"), PlayerPrefs.GetInt("MaxLose"), PlayerPrefs.GetInt("UseC03")));
            Assert.Equal(0, PlayerPrefs.GetInt("L_WinGame"));
            string uid = PlayerPrefs.GetString("UID");
            // The online result is posted to the server, so this waits until the user record holds
            // now_win.
            WaitUntil(() => GameServer.Users.TryGetValue(uid, out var user) && user.ContainsKey("now_win"));
            Assert.Equal("1", GameServer.Users[uid]["max_win"]);
        }

        Tap("Btn_Menu");
        Wait(1.5);
        // Back on the menu the online flag is cleared, and the online statistics count the single
        // win as 100.0%.
        Assert.False(Global.OnLine);
        Tap("Btn_Online");
        Tap("Btn_KOs");
        Assert.Equal("1 games（Win Percentage：100.0%）", Find<Text>("TextGames").text);
        Assert.Equal("100.0%", Find<Text>("TextUseC03").text);
    }
}
