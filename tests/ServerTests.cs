/*
 * Checks the game's traffic with the in-process web server: user records stored by UID,
 * maintenance and version messages at start, and a start with the server stopped. The constructor
 * clears maintenance and app versions because they are static on GameServer and carry over between
 * tests run one after another. Tests read GameServer.Users for what arrived and the captured
 * console for the request lines the server logs.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class ServerTests : GameTest
{
    static Dictionary<string, string> User(string uid)
    {
        // An unknown UID gives an empty dictionary, so waits can poll Count or ContainsKey before
        // the record exists.
        return GameServer.Users.TryGetValue(uid, out Dictionary<string, string> user) ? user : new Dictionary<string, string>();
    }

    public ServerTests()
    {
        GameServer.Maintenance = null;
        GameServer.AppVersions.Clear();
    }

    [Fact]
    public void UserDataReachesTheServerByUid()
    {
        StartToMenu();
        string uid = PlayerPrefs.GetString("UID");
        // Eight fields match the create request's eight parameters, from uid to language.
        WaitUntil(() => User(uid).Count == 8);
        Assert.Equal("NoName", User(uid)["user_name"]);
        Assert.Contains("/app/create_userdata.php uid=" + uid + "&user_name=NoName&auto_skill=0&block3=0&appver=1.0&device=Android&count_story=0&language=1", Output.ToString());

        Tap("Btn_Local");
        Tap("Btn_KOsLocal");
        Game.Type("TextUserName", "Alice");
        WaitUntil(() => User(uid)["user_name"] == "Alice");
        Assert.Contains("/app/update_user_basic.php uid=" + uid + "&user_name=Alice", Output.ToString());

        // Five units with CIndex 20 to 24, so unit04 reports 24.
        List<GameObject> units = Enumerable.Range(0, 5).Select(i =>
        {
            GameObject unit = new GameObject("unit");
            unit.AddComponent<CharacterSet>().CIndex = 20 + i;
            return unit;
        }).ToList();
        PlayerPrefs.SetInt("L_WinGame", 4);
        PlayerPrefs.SetInt("NowWin", 2);
        ServerDB db = Global.GetComponent<ServerDB>();
        db.Update_user_local(1, 3, 2, new List<int> { 5, 0, 1, 0, 2 }, units);
        WaitUntil(() => User(uid).ContainsKey("count_unit_end"));
        // Worked: use_chara 3 and selet_stage 2 come from the arguments, unit04_downed 2 is the
        // fifth entry of the list, and win_game 4 comes from L_WinGame.
        Assert.Equal(("3", "2", "24", "2", "4"), (User(uid)["use_chara"], User(uid)["selet_stage"], User(uid)["unit04_cindex"], User(uid)["unit04_downed"], User(uid)["win_game"]));
        db.Update_user_online(-1, 3, 2, new List<int> { 5, 0, 1, 0, 2 }, units);
        WaitUntil(() => User(uid).ContainsKey("now_win"));
        // The online update sends the first argument as player_side, win_game 0 because WinGame is
        // unset, and now_win 2 from NowWin.
        Assert.Equal(("-1", "0", "2"), (User(uid)["player_side"], User(uid)["win_game"], User(uid)["now_win"]));
        Assert.Contains("log: Form upload complete!", Output.ToString());
    }

    [Theory]
    [InlineData(1, "Currently undergoing maintenance.\n\rPlease wait.")]
    [InlineData(2, "它正在调整中。\n\r请等一会儿。")]
    public void MaintenanceShowsInThePlayersLanguageWithoutTheStoreButton(int lang, string message)
    {
        GameServer.Maintenance = "down until noon";
        PlayerPrefs.SetInt("Language", lang);
        Start();
        WaitUntil(() => Find("AppVersionView") != null);
        // The message comes from the player's language, not from the server's maintenance text.
        Assert.Equal(message, Find<UnityEngine.UI.Text>("NetworkMessTxt").text);
        Assert.Null(Find("Btn_Store"));
    }

    [Fact]
    public void NothingShowsWithoutMaintenanceOrNewerVersion()
    {
        // The server reports the running version 1.0 for PC, so once the check is logged and 6 s
        // pass, no version view appears.
        GameServer.AppVersions["PC"] = "1.0";
        Start();
        WaitUntil(() => Output.ToString().Contains("check_appver.php?device=PC&ver=1.0"));
        Wait(6);
        Assert.Null(Find("AppVersionView"));
    }

    [Theory]
    [InlineData(RuntimePlatform.LinuxPlayer, 1, false)]
    [InlineData(RuntimePlatform.Android, 1, true)]
    [InlineData(RuntimePlatform.Android, 2, false)]
    [InlineData(RuntimePlatform.IPhonePlayer, 2, true)]
    public void NewerVersionShowsTheUpdateMessageAndTheStoreWhereItApplies(RuntimePlatform platform, int lang, bool store)
    {
        Application.platform = platform;
        // Each platform has its own key on the server, and 1.0.1 is newer than the running 1.0.
        GameServer.AppVersions[platform == RuntimePlatform.LinuxPlayer ? "PC" : platform == RuntimePlatform.Android ? "Android" : "iOS"] = "1.0.1";
        PlayerPrefs.SetInt("Language", lang);
        Start();
        WaitUntil(() => Find("AppVersionView") != null);
        Assert.StartsWith(lang == 1 ? "The latest version" : "最新版本", Find<UnityEngine.UI.Text>("NetworkMessTxt").text);
        // Per the data, the store button shows only on Android with language 1 and on iOS with
        // language 2.
        Assert.Equal(store, Find("Btn_Store") != null);
        if (store)
        {
            Game.Tap("Btn_Store");
            Assert.Contains(platform == RuntimePlatform.Android ? "open url: https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID" : "open url: https://itunes.apple.com/cn/app/apple-store/idYOUR_APP_ID?mt=8", Output.ToString());
        }
    }

    [Fact]
    public void AFailedRequestIsLoggedAndTheGameGoesOn()
    {
        // Stops the server so requests fail; the finally block restarts it at the same URL, which
        // http_proxy still holds for later tests.
        Server.StopAsync().Wait();
        try
        {
            StartToTitle();
            // The failure is logged with no exception text, and the title still leads to the menu.
            WaitUntil(() => Output.ToString().Contains("log: Connection refused"));
            Assert.DoesNotContain("exception", Output.ToString());
            Game.Tap("Btn_Next");
            Wait(1.5);
            Assert.Equal("Menu", Scene);
        }
        finally
        {
            Server = GameServer.Start(ServerUrl);
        }
    }
}
