/*
 * Runs the endless mode against the endless opponent and checks its HP, timer, knock-out count and
 * levels, the saved and sent result, the local statistics and the share link. StartEndless goes
 * through select and keeps the Puzzle and Battle components for the helpers. KnockOut summons
 * enemies and downs them one by one. Fall ends the run by dropping player one from 1 Hp.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EndlessTests : GameTest
{
    Puzzle puzzle;
    Battle battle;

    void StartEndless(string languageButton = null)
    {
        StartToSelect("Btn_Endless", languageButton);
        Tap("Btn_Next");
        Tap("Btn_Next");
        Wait(2.7);
        Assert.Equal("Battle", Scene);
        puzzle = GameObject.FindGameObjectWithTag("Puzzle").GetComponent<Puzzle>();
        battle = GameObject.FindGameObjectWithTag("MainCS").GetComponent<Battle>();
        Assert.True(puzzle.FlgActive);
    }

    /// <summary>Knocks out enemy units the way a fight does.</summary>
    void KnockOut(int count)
    {
        for (int i = 0; i < count; i++)
        {
            puzzle.SummonUnit(0, 300, -1);
            Wait(0.04);
            // Each pass downs the newest enemy that is not yet down. Last throws if the summon
            // produced none.
            puzzle.AllUnits.transform.Cast<Transform>().Select(t => t.GetComponent<CharacterSet>()).Last(u => u.PType == -1 && !u.IsDown).UnitDown();
        }
    }

    void Fall()
    {
        CharacterSet player = battle.Player01.GetComponent<CharacterSet>();
        player.Hp = 1;
        player.StartCoroutine(player.WaitDamage(1));
        Wait(0.1);
    }

    [Fact]
    public void TwoHpATimerKnockOutsAndRisingLevels()
    {
        StartEndless();
        Assert.Equal(2, puzzle.NowP01HP);
        Assert.NotNull(Find("P01HP_2"));
        Assert.Null(Find("P01HP_3"));
        Assert.Equal(Data.EndlessChara.name + "(Clone)", battle.Player02.name);
        Wait(2);
        // The time uses a full-width colon. After a 2 wait the seconds may read 02 or 03,
        // depending on what time had already run.
        Assert.Matches("^00：0[23]\\.[0-9]{2}$", Find<Text>("TimeText").text);
        float summonTime = battle.Player02.GetComponent<CPUSet>().SummonTime;
        KnockOut(10);
        Assert.Equal("10  K.O", Find<Text>("KOText").text);
        Assert.Equal(1, puzzle.EndlessLv);
        Assert.Equal("timer_frame_1", Find<SpriteRenderer>("TimerBG").sprite.name);
        // Ten knock-outs reach level 1, change the timer frame and cut the CPU's SummonTime by
        // exactly 1.
        Assert.Equal(summonTime - 1, battle.Player02.GetComponent<CPUSet>().SummonTime);
        Wait(10);
        Assert.Null(Find("P02SP_1"));
    }

    [Fact]
    public void TheResultIsSavedSentAndShownInTheLocalStatistics()
    {
        StartEndless();
        KnockOut(3);
        Fall();
        // The result text is built from the timer's own text, 3 knock-outs and a MaxChain of 0.
        Assert.Equal("【Time】 " + puzzle.TimeText.text + "\n【K.O】 3\n【MaxChain】 0", Find<Text>("EndlessResultText").text);
        Assert.Equal((1, 0, 3, 1), (PlayerPrefs.GetInt("CountBT_End"), PlayerPrefs.GetInt("MaxChain_End"), PlayerPrefs.GetInt("CountUnit_End"), PlayerPrefs.GetInt("L_UseC01")));
        // An endless run saves CountBT_End, MaxChain_End and CountUnit_End. L_LoseGame stays 0, so
        // the fall does not count as a lost game.
        Assert.Equal(0, PlayerPrefs.GetInt("L_LoseGame"));
        string uid = PlayerPrefs.GetString("UID");
        WaitUntil(() => GameServer.Users.TryGetValue(uid, out var user) && user.ContainsKey("count_bt_end"));
        Assert.Equal("3", GameServer.Users[uid]["count_unit_end"]);

        Tap("Btn_Menu");
        Wait(1);
        Tap("Btn_Local");
        Tap("Btn_KOsLocal");
        Assert.Equal("MaxChain 0  MaxK.O 3", Find<Text>("TextMax").text);
        Assert.Equal("100.0%", Find<Text>("TextUseC01").text);
    }

    [Fact]
    public void ShareSecondsAfterTheResultCarriesTheResultsValues()
    {
        StartEndless();
        // The run ends on its own, with a 2 HP player against an active CPU. The loop allows it up
        // to 120 one-second waits.
        for (int i = 0; i < 120 && !Find("ViewEndlessResult"); i++) Wait(1);
        string result = Find<Text>("EndlessResultText").text;
        Wait(10);
        Tap("Btn_Share");
        // The shared text is the result with each newline turned into a space.
        Assert.Contains("tweet?text=" + result.Replace("\n", " ") + "&", Output.ToString());
    }

    [Fact]
    public void EndlessAfterACpuBattleWithARandomPlayerTwoMeetsTheEndlessOpponent()
    {
        StartToSelect("Btn_CPU");
        Tap("Btn_Next");
        // Even after player two is picked at random in a CPU battle, the later endless run still
        // meets Data.EndlessChara.
        Tap("CThumb_Random");
        Tap("Btn_Next");
        Tap("Btn_Next");
        Wait(2.7);
        Tap("Pause_Btn");
        Tap("Btn_Menu");
        Wait(1);
        Tap("Btn_Local");
        Tap("Btn_Endless");
        Wait(1.5);
        Tap("Btn_Next");
        Tap("Btn_Next");
        Wait(2.7);
        Assert.Equal(Data.EndlessChara.name + "(Clone)", GameObject.FindGameObjectWithTag("MainCS").GetComponent<Battle>().Player02.name);
    }

    [Theory]
    [InlineData(RuntimePlatform.LinuxPlayer, 1, "open url: https://twitter.com/intent/tweet?text=【Time】 TIME 【K.O】 0 【MaxChain】 0&url=http://game-server.example/games/tsukumono/endless/tweet_en/c1/rank0/Stage01.html&hashtags=Tsukumono,EndlessMode")]
    [InlineData(RuntimePlatform.IPhonePlayer, 0, "open url: https://twitter.com/intent/tweet?text=%E3%80%90%E3%82%BF%E3%82%A4%E3%83%A0%E3%80%91")]
    public void ShareOpensTheResultForTheLanguageAndDevice(RuntimePlatform platform, int lang, string url)
    {
        // The platform is set before the start. On the desktop, in English, the share text is
        // passed as plain text, while with Japanese on iPhone it arrives percent-encoded, so only
        // its encoded start is matched.
        Application.platform = platform;
        StartEndless(lang == 0 ? "Btn_Japanese" : null);
        Fall();
        Tap("Btn_Share");
        Assert.Contains(url.Replace("TIME", puzzle.TimeText.text), Output.ToString());
    }
}
