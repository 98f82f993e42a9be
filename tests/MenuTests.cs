/*
 * Drives the title-to-menu flow through GameTest's helpers and checks each menu view by what it
 * leaves in the scene, in PlayerPrefs, on the global object and in the captured console. Every
 * test starts from a reset player, taps buttons by object name, lets frames run, then reads
 * components of the active objects. Gray reads a grayscale effect amount, where 0 marks the lit
 * button of a row and 1 a dimmed one. Some tests write PlayerPrefs keys after the menu is up, so
 * the next view that opens reads them. One test points PlayerPrefs at a temporary file and starts
 * again to check that choices survive a new start.
 */
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Find returns null when no active object has the name, so for a hidden button this throws
    /// instead of returning an amount.
    /// </summary>
    static float Gray(string name) { return Find<_2dxFX_GrayScale>(name)._EffectAmount; }

    static string Text(string name) { return Find<Text>(name).text; }

    [Fact]
    public void VolumesSetWhatPlaysLightOneButtonAndHoldOnTheNextStartWhereATapSoundsAtThem()
    {
        // The temporary file backs PlayerPrefs, so the second start reads what the first one
        // saved; the path is set again after the reset below for the same reason.
        string prefs = Path.GetTempFileName();
        PlayerPrefs.FilePath = prefs;
        StartToMenu();
        Tap("Btn_Setting");
        // With no saved choice, the lit BGM button is the one for 10.
        Assert.Equal(0f, Gray("Btn_BGMVolume_10"));
        Tap("Btn_BGMVolume_4");
        Tap("Btn_SEVolume_6");
        // Button 4 gives volume 0.4, its number over 10, and it sets both the global audio source
        // and the MaxVolume cap; the SE button sets the key and the button sound's source.
        Assert.Equal(0.4f, Global.GetComponent<AudioSource>().volume);
        Assert.Equal(0.4f, Global.MaxVolume);
        Assert.Equal(0.6f, PlayerPrefs.GetFloat("VolumeSE"));
        Assert.Equal(0.6f, Find<AudioSource>("BtnAudioSource").volume);
        // Of the buttons for 0, 2, 4, 6, 8 and 10, only the third (value 4) reads 0; the other
        // five stay at 1.
        Assert.Equal(new[] { 1f, 1f, 0f, 1f, 1f, 1f }, new[] { 0, 2, 4, 6, 8, 10 }.Select(v => Gray("Btn_BGMVolume_" + v)));
        Assert.Equal(new[] { 1f, 1f, 1f, 0f, 1f, 1f }, new[] { 0, 2, 4, 6, 8, 10 }.Select(v => Gray("Btn_SEVolume_" + v)));

        // Acts as a new start of the host, with the same prefs file.
        Player.Reset();
        PlayerPrefs.FilePath = prefs;
        StartToMenu();
        Assert.Equal(0.6f, Find<AudioSource>("BtnAudioSource").volume);
        Assert.Equal(0.4f, Find<AudioSource>("BGMAudioSource").volume);
        Assert.Equal(0.4f, Global.GetComponent<AudioSource>().volume, 3);
        // Describe is empty while the button source has played nothing; after the settings tap it
        // shows the button sound at the restored 0.60.
        Assert.Equal("", Game.Describe(Find("BtnAudioSource")));
        Tap("Btn_Setting");
        Assert.Equal(" plays=se_button volume=0.60", Game.Describe(Find("BtnAudioSource")));
        File.Delete(prefs);
    }

    [Fact]
    public void WhatsNewOpensOnANewVersionAndItsPagesTurn()
    {
        StartToTitle();
        // The version changes after the title is reached and before the tap, so the menu finds it
        // differs from the saved Appver, opens the what's-new view and stores 2.0.
        Application.version = "2.0";
        Game.Tap("Btn_Next");
        Wait(1.5);
        Assert.NotNull(Find("ViewNT"));
        Assert.Equal("2.0", PlayerPrefs.GetString("Appver"));
        // Two pages: the back button is hidden on the first page and the next button on the last.
        Assert.NotNull(Find("whats_new_1"));
        Assert.Null(Find("Btn_NTBack"));
        Tap("Btn_NTNext");
        Assert.Null(Find("whats_new_1"));
        Assert.NotNull(Find("whats_new_2"));
        Assert.Null(Find("Btn_NTNext"));
        Tap("Btn_NTBack");
        Assert.NotNull(Find("whats_new_1"));
        Assert.Null(Find("Btn_NTBack"));
    }

    [Fact]
    public void HowToPlayPagesTurnReopenAtAVisibleFirstPageAndCreditOpens()
    {
        StartToMenu();
        Assert.Null(Find("ViewNT"));
        Tap("Btn_ToDo");
        Tap("Btn_ToDoNext");
        Tap("Btn_ToDoNext");
        // Three pages, so two Next taps reach the last one, where Next is hidden.
        Assert.NotNull(Find("howto_3"));
        Assert.Null(Find("Btn_ToDoNext"));
        Tap("Btn_Close");
        Assert.Null(Find("ViewToDo"));
        Tap("Btn_ToDo");
        // Reopening shows the first page again, not the third page that was open when the view
        // closed.
        Assert.Equal(" sprite=howto_1", Game.Describe(Find("howto_1")));
        Tap("Btn_Close");
        Tap("Btn_Cregit");
        Assert.NotNull(Find("ViewCregit"));
    }

    [Theory]
    [InlineData("Btn_CPU", 1)]
    [InlineData("Btn_Endless", 2)]
    public void LocalButtonsStartCharacterSelect(string button, int mode)
    {
        StartToMenu();
        Tap("Btn_Local");
        Tap(button);
        Wait(1);
        Assert.Equal("AnySel", Scene);
        // CPU sets mode 1 and Endless mode 2, and StoryID -1 marks a start that is not a story.
        Assert.Equal(mode, Global.GameMode);
        Assert.Equal(-1, Global.StoryID);
    }

    [Fact]
    public void StoryButtonsOpenAsFarAsTheStoryCountAndStartTheirStory()
    {
        StartToMenu();
        // Set before the story view opens, because the view reads the count when it opens.
        PlayerPrefs.SetInt("CountStory", 5);
        Tap("Btn_Story");
        // With a count of 5, buttons 1 to 3 are lit and 4 to 7 dimmed, and a dimmed button takes
        // no tap, as the false result shows.
        Assert.Equal(new[] { 0f, 0f, 0f, 1f, 1f, 1f, 1f }, Enumerable.Range(1, 7).Select(i => Gray("Btn_Story_0" + i)));
        Assert.False(Game.Tap("Btn_Story_04"));
        Tap("Btn_Story_03");
        Wait(1);
        Assert.Equal("Story", Scene);
        Assert.Equal(5, Global.StoryID);
        Assert.Equal(1, Global.GameMode);
    }

    [Fact]
    public void LocalStatisticsShowShares()
    {
        StartToMenu();
        // Worked numbers: 3 wins and 1 loss make 4 games and a 75.0% win rate; with the 2 endless
        // battles the use share of character 1 comes to 3 of 6, the 50.0% expected below.
        PlayerPrefs.SetInt("L_WinGame", 3);
        PlayerPrefs.SetInt("L_LoseGame", 1);
        PlayerPrefs.SetInt("CountBT_End", 2);
        PlayerPrefs.SetInt("L_UseC01", 3);
        PlayerPrefs.SetInt("MaxChain_End", 7);
        Tap("Btn_Local");
        Tap("Btn_KOsLocal");
        // The statistics view hides the local view's buttons until it closes.
        Assert.Null(Find("Btn_CPU"));
        Assert.Equal("stats_local_en", Find<SpriteRenderer>("ViewKOs").sprite.name);
        Assert.Equal("4 games（Win Percentage：75.0%）", Text("TextGames"));
        Assert.Equal("（Win : 3  Lose : 1  Draw : 0）", Text("TextGames2"));
        // MaxChain comes from MaxChain_End, and the unset K.O count reads 0.
        Assert.Equal("MaxChain 7  MaxK.O 0", Text("TextMax"));
        Assert.Equal("50.0%", Text("TextUseC01"));
        Assert.Equal("0.0%", Text("TextUseC02"));
        Tap("Btn_Close");
        Assert.Null(Find("ViewKOs"));
        Assert.NotNull(Find("Btn_CPU"));
        Assert.NotNull(Find("ViewLocal"));
        Tap("Btn_Close");
        Assert.Null(Find("ViewLocal"));
    }

    [Fact]
    public void OnlineStatisticsInJapaneseWithTheZeroCase()
    {
        StartToMenu();
        // Lang 0 selects the Japanese texts and sprite; with no games the rate prints 0% with no
        // decimal, unlike the 50.0% later.
        Global.Lang = 0;
        Tap("Btn_Online");
        Tap("Btn_KOs");
        Assert.Equal("stats_online_ja", Find<SpriteRenderer>("ViewKOs").sprite.name);
        Assert.Equal("0試合（勝率：0%）", Text("TextGames"));
        // The random match button is hidden while the statistics view is open and is shown again
        // once it closes.
        Assert.Null(Find("Btn_RandomMatch"));
        Tap("Btn_Close");
        // Values set while the view is closed are read when it reopens: 1 win in 2 games gives
        // 50.0%, and 2 uses of character 2 in 2 games give 100.0%.
        PlayerPrefs.SetInt("WinGame", 1);
        PlayerPrefs.SetInt("LoseGame", 1);
        PlayerPrefs.SetInt("UseC02", 2);
        PlayerPrefs.SetInt("MaxWin", 1);
        Assert.NotNull(Find("Btn_RandomMatch"));
        Tap("Btn_KOs");
        Assert.Equal("2試合（勝率：50.0%）", Text("TextGames"));
        Assert.Equal("1連勝　0連鎖", Text("TextMax"));
        Assert.Equal("100.0%", Text("TextUseC02"));
    }

    [Fact]
    public void UserNameIsSavedAndVersionShowsTheUid()
    {
        StartToMenu();
        // The version text joins the app version with the UID the start stored in PlayerPrefs.
        Assert.Equal("ver1.0     UID:" + PlayerPrefs.GetString("UID"), Text("verText"));
        Tap("Btn_Local");
        Tap("Btn_KOsLocal");
        Assert.Equal("NoName", Find<InputField>("TextUserName").text);
        // The name field starts at NoName, and typing saves the new name to UserName at once.
        Assert.True(Game.Type("TextUserName", "Alice"));
        Assert.Equal("Alice", PlayerPrefs.GetString("UserName"));
    }

    [Fact]
    public void ShareRankingAndQuitOnPc()
    {
        StartToMenu();
        Tap("Btn_Share");
        Tap("Btn_Ranking");
        // The host prints each URL it opens to the console with an "open url:" prefix, and Output
        // captures it.
        Assert.Contains("open url: https://twitter.com/intent/tweet?text='Tower defense ＆ Falling puzzle'", Output.ToString());
        Assert.Contains("open url: http://games.example/tsukumono/ranking/index.php?sort=1&lang=1", Output.ToString());
        Tap("Btn_Quit");
        Assert.True(Player.QuitRequested);
    }

    [Fact]
    public void ShareOnWebGlOpensATabWhoseScriptHoldsTheEscapedText()
    {
        // On WebGL, sharing runs a browser script that opens a new tab, with the text URL-encoded:
        // quotes as %27 and spaces as +.
        Application.platform = RuntimePlatform.WebGLPlayer;
        StartToMenu();
        Tap("Btn_Share");
        Assert.Contains("browser eval: window.open('https://twitter.com/intent/tweet?text=%27Tower+defense+%EF%BC%86+Falling+puzzle%27+game+%27Tsukumono%27.&url=http%3A%2F%2Fgames.example%2Ftsukumono%2F&hashtags=Tsukumono','_blank')", Output.ToString());
    }

    [Fact]
    public void OnlineViewKeepsTheRoomNameClosingStopsMatchingAndBookOpens()
    {
        StartToMenu();
        Tap("Btn_Online");
        // The typed room name is kept on the network manager; a MatchInfo set directly lets the
        // test see that closing the online view clears the current match.
        Assert.True(Game.Type("RoomNameInput", "room1"));
        MyNetworkManager manager = GameObject.FindGameObjectWithTag("NetworkManager").GetComponent<MyNetworkManager>();
        Assert.Equal("room1", manager.NowRoomName);
        manager.NowMatch = new UnityEngine.Networking.Match.MatchInfo();
        Tap("Btn_Close");
        Assert.Null(manager.NowMatch);
        Assert.Null(Find("ViewOnLine"));
        Tap("Btn_Book");
        Wait(1);
        Assert.Equal("Book", Scene);
        // The Book scene is also entered with StoryID -1.
        Assert.Equal(-1, Global.StoryID);
    }
}
