/*
 * Plays through story entries: each test reaches the story scene from the menu, taps through
 * lines, and checks speakers, poses, music, the battle hand-off, saved progress, achievements and
 * the platform-dependent ending. StartStory and ToTheEnd set shared state (the achievement list,
 * CountStory, StoryID) before navigating. ReadAll exhausts the current entry's lines so Btn_Next
 * can move on.
 */
using Host;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoryTests : GameTest
{
    void StartStory(string button = "Btn_Story_01", string languageButton = null, int countStory = 0)
    {
        // Cleared first so each test sees only the achievements unlocked during its own run.
        SteamUserStats.Achievements.Clear();
        StartToMenu(languageButton);
        // Written after reaching the menu and before the story buttons, so the value is in place
        // when the entry is chosen.
        PlayerPrefs.SetInt("CountStory", countStory);
        Tap("Btn_Story");
        Tap(button);
        Wait(1.5);
        Assert.Equal("Story", Scene);
    }

    static string Text(string name) { return Find<Text>(name).text; }

    void ReadAll()
    {
        while (Game.Tap("Btn_NextText")) Wait(0.1);
    }

    [Fact]
    public void LinesShowOneATapWithSpeakerPoseAndSideThenTheNextButton()
    {
        // With CountStory 3, the opened entry is expected to be 3.
        StartStory("Btn_Story_02", "Btn_Japanese", 3);
        Assert.Equal(3, Global.StoryID);
        Assert.Equal("story 3 line 1 (ja)", Text("TookText"));
        // Japanese text sits at y = -300.
        Assert.Equal(new Vector3(0, 0, 0), Find("TookText").transform.localPosition - new Vector3(0, -300, 0));
        Assert.Equal("chara01 (ja)", Text("NameText01"));
        Assert.Equal("chara01_pose0", Find("Player01").transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("story03_illustration", Find<SpriteRenderer>("IllustImage").sprite.name);
        Tap("Btn_NextText");
        Assert.Equal("story 3 line 2 (ja)", Text("TookText"));
        Assert.Equal("chara03 (ja)", Text("NameText02"));
        Assert.Equal("", Text("NameText01"));
        // A negative x scale mirrors the text area toward the second speaker's side.
        Assert.Equal(-1f, Find("TextArea").transform.localScale.x);
        Assert.Equal("chara03_pose1", Find("Player02").transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("story03_illustration", Find<SpriteRenderer>("IllustImage").sprite.name);
        Assert.Null(Find("Btn_Next"));
        // After the last line, the text button is removed and Btn_Next takes its place.
        Tap("Btn_NextText");
        Assert.Null(Find("Btn_NextText"));
        Assert.NotNull(Find("Btn_Next"));
    }

    [Fact]
    public void EnglishMovesAndShrinksTheText()
    {
        StartStory();
        // English uses font size 40 and y = -270, 30 units above the Japanese placement.
        Assert.Equal(40, Find<Text>("TookText").fontSize);
        Assert.Equal(-270f, Find("TookText").transform.localPosition.y);
        Assert.Equal("story 0 line 1 (en)", Text("TookText"));
    }

    [Fact]
    public void APlainEntryGoesOnAndAWonBattleRecordsProgressAndReturns()
    {
        StartStory();
        Assert.Contains("story_start", SteamUserStats.Achievements);
        // Entry 0 plays the ED clip; entry 1 switches to the Story clip.
        Assert.Equal("ED", Global.GetComponent<AudioSource>().clip.name);
        ReadAll();
        Tap("Btn_Next");
        Wait(1.5);
        Assert.Equal(1, Global.StoryID);
        Assert.Equal("Story", Global.GetComponent<AudioSource>().clip.name);
        ReadAll();
        Tap("Btn_Next");
        Wait(1.5);
        ReadAll();
        Tap("Btn_Next");
        // The third entry leads into a battle, which takes longer to load than the 1.5 s story
        // transitions.
        Wait(2.7);
        Assert.Equal("Battle", Scene);
        Battle battle = GameObject.FindGameObjectWithTag("MainCS").GetComponent<Battle>();
        Puzzle puzzle = GameObject.FindGameObjectWithTag("Puzzle").GetComponent<Puzzle>();
        Assert.Equal(0, puzzle.CLv);
        // The opponent is an instance of entry 2's Player02 prefab, hence the "(Clone)" suffix
        // Unity adds to instantiated objects.
        Assert.Equal(Data.Stories[2].GetComponent<StorySet>().Player02.name + "(Clone)", battle.Player02.name);
        Input.Press("Pause");
        Wait(0.1);
        // Pausing a story battle offers the menu button but not Battle_CS_Btn.
        Assert.Null(Find("Battle_CS_Btn"));
        Assert.NotNull(Find("Btn_Menu"));
        Tap("Btn_Close");

        CharacterSet cpu = battle.Player02.GetComponent<CharacterSet>();
        // Cutting the opponent to 1 HP and dealing 1 damage ends the battle as a win.
        cpu.Hp = 1;
        cpu.StartCoroutine(cpu.WaitDamage(1));
        Wait(3.5);
        Assert.Equal("Story", Scene);
        // Winning after entry 2 jumps to entry 3 and saves 3 as CountStory.
        Assert.Equal(3, Global.StoryID);
        Assert.Equal(3, PlayerPrefs.GetInt("CountStory"));
        Assert.Equal("story 3 line 1 (en)", Text("TookText"));
    }

    /// <summary>From the first entry, with StoryID 15 so that Next leads to the last entry (16), on to its next button.</summary>
    void ToTheEnd()
    {
        StartStory();
        Global.StoryID = 15;
        ReadAll();
        Tap("Btn_Next");
        Wait(1.5);
        Assert.Equal(16, Global.StoryID);
    }

    [Fact]
    public void TheEndingOnPcUnlocksItsAchievementAndGoesToMenu()
    {
        ToTheEnd();
        Assert.Equal("ED", Global.GetComponent<AudioSource>().clip.name);
        ReadAll();
        Tap("Btn_Next");
        Wait(1.5);
        Assert.Equal("Menu", Scene);
        Assert.Contains("story_end", SteamUserStats.Achievements);
    }

    [Fact]
    public void TheEndingOnAPhoneAsksForAReviewWithoutAchievements()
    {
        // On iPhone, the ending shows a review prompt before the Menu.
        Application.platform = RuntimePlatform.IPhonePlayer;
        ToTheEnd();
        ReadAll();
        Tap("Btn_Next");
        Assert.NotNull(Find("ViewReview"));
        Assert.StartsWith("Thank you for playing!", Text("ReviewText"));
        Tap("Btn_Review");
        Assert.Contains("open url: https://itunes.apple.com/us/app/apple-store/idYOUR_APP_ID?mt=8", Output.ToString());
        // StartStory cleared the list, so an empty list means not even story_start was unlocked on
        // this platform.
        Assert.Empty(SteamUserStats.Achievements);
        Tap("Btn_ReviewNext");
        Wait(1.5);
        Assert.Equal("Menu", Scene);
    }
}
