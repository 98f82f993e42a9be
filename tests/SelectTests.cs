/*
 * Walks character select and stage select from the menu's local buttons. It checks the global
 * object's picks, the lit thumbnail sprites and the previews spawned under scene objects. In CPU
 * mode, the first Next confirms player 1's pick, the second player 2's, and the third starts the
 * battle from stage select; Back undoes these steps in reverse. A random pick leaves a flag and a
 * value that stays open — player 2 as null, the stage at index 0 — until the battle starts and
 * replaces it with a real character or stage.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SelectTests : GameTest
{
    static string Image(string name) { return Find<Image>(name).sprite.name; }

    /// <summary>
    /// Read anew on each use, since the selected stage changes with each tap.
    /// </summary>
    static StageSet Stage { get { return Global.SelectStage.GetComponent<StageSet>(); } }

    [Fact]
    public void CpuBattlePicksBothPlayersThenTheStageAndResolvesRandomAtTheStart()
    {
        StartToSelect("Btn_CPU");
        // Player 1 starts on the first character.
        Assert.Equal(Data.Characters[0], Global.Player01Chara);
        // Thumbnails are numbered from 1 and the list from 0, so thumbnail 3 is Characters[2]; the
        // tapped thumbnail takes its lit sprite while the others go back to the plain one.
        Tap("CThumb_3");
        Assert.Equal("chara03_thumbnail_lit", Image("CThumb_3"));
        Assert.Equal("chara01_thumbnail", Image("CThumb_1"));
        Assert.Equal("type_leaper_en", Find<SpriteRenderer>("P01CharaType").sprite.name);
        Assert.Equal(Data.Characters[2], Global.Player01Chara);
        Assert.Equal("03_Chara(Clone)", Find("Character").transform.GetChild(0).name);

        Tap("Btn_Next");
        Assert.Equal("Player02 Select...", Find<Text>("HintText").text);
        // Random lights its own thumbnail and marks player 2 with the flag instead of a character.
        Tap("CThumb_Random");
        Assert.Equal("random_thumbnail_lit", Image("CThumb_Random"));
        Assert.NotNull(Find("P02Random"));
        Assert.Equal("type_random_en", Find<SpriteRenderer>("P02CharaType").sprite.name);
        Assert.Null(Global.Player02Chara);
        Assert.True(Global.FlgRandomP02);

        Tap("Btn_Next");
        Assert.NotNull(Find("ViewStageSelect"));
        Assert.Null(Find("ViewCharacterSelect"));
        // Stage select previews player 1's character.
        Assert.Equal("03_Chara(Clone)", Find("SelectChara").transform.GetChild(0).name);
        Tap("Btn_Next");
        Wait(1);
        Assert.Equal("Battle", Scene);
        Assert.Equal(Data.Characters[2], Global.Player01Chara);
        Assert.Contains(Global.Player02Chara, Data.Characters);
        // With no stage tap, the battle uses Stages[1] and plays Stage01.
        Assert.Equal(Data.Stages[1], Global.SelectStage);
        Assert.Equal("Stage01", Global.GetComponent<AudioSource>().clip.name);
    }

    [Fact]
    public void StagesWrapAroundShowTheirUnitsAndRandomBecomesRealAtTheStart()
    {
        StartToSelect("Btn_CPU");
        Tap("Btn_Next");
        Tap("Btn_Next");
        // From index 1, two Prev taps go to 0 and then wrap to 3.
        Assert.Equal(1, Stage.StageIndex);
        Tap("Btn_PrevStage");
        Tap("Btn_PrevStage");
        Assert.Equal(3, Stage.StageIndex);
        Assert.Equal(Stage.UnitList, Global.UnitList);
        // Slots Unit0 to Unit4 show the stage's five units with their SThumbnail2 sprites.
        Assert.Equal(Stage.UnitList.Select(u => u.GetComponent<CharacterSet>().SThumbnail2.name), Enumerable.Range(0, 5).Select(i => Find<SpriteRenderer>("Unit" + i).sprite.name));
        Assert.Equal("stage03_background", Find("Stage").transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
        // Next from 3 wraps back to 0.
        Tap("Btn_NextStage");
        Assert.Equal(0, Stage.StageIndex);
        // Tapping these thumbnails gives index 1 and index 0.
        Tap("StageThumb(Clone)#3");
        Assert.Equal(1, Stage.StageIndex);
        Tap("StageThumb(Clone)#1");
        Assert.Equal(0, Stage.StageIndex);
        Tap("Btn_Next");
        // Index 0 is random: at the start it becomes another index and the random flag is set.
        Assert.NotEqual(0, Stage.StageIndex);
        Assert.True(Global.FlgRandomStage);
    }

    [Fact]
    public void CpuLevelLightsTheChosenButton()
    {
        StartToSelect("Btn_CPU");
        Tap("Btn_Next");
        Tap("Btn_Next");
        // Before any tap, level 2 is lit.
        Assert.Equal(0f, Find<_2dxFX_GrayScale>("Btn_CPULv_2")._EffectAmount);
        Tap("Btn_CPULv_4");
        Assert.Equal(4, Global.CPULv);
        Assert.Equal(new[] { 1f, 1f, 1f, 0f, 1f }, Enumerable.Range(1, 5).Select(i => Find<_2dxFX_GrayScale>("Btn_CPULv_" + i)._EffectAmount));
    }

    [Fact]
    public void BackStepsToTheLastPicksThenToMenu()
    {
        StartToSelect("Btn_CPU");
        Tap("CThumb_2");
        Tap("Btn_Next");
        Tap("CThumb_5");
        Tap("Btn_Next");
        // Back from stage select keeps player 2's pick and returns to character select with it
        // lit.
        Tap("Btn_Back");
        Assert.NotNull(Find("ViewCharacterSelect"));
        Assert.Equal("chara05_thumbnail_lit", Image("CThumb_5"));
        Assert.Equal(Data.Characters[4], Global.Player02Chara);
        Assert.Equal("02_Chara(Clone)", Find("Character").transform.GetChild(0).name);
        // A second Back clears player 2 and gives the turn back to player 1, whose pick is still
        // lit; a third leaves for the menu.
        Tap("Btn_Back");
        Assert.Null(Global.Player02Chara);
        Assert.Equal("Player01 Select...", Find<Text>("HintText").text);
        Assert.Equal("chara02_thumbnail_lit", Image("CThumb_2"));
        Tap("Btn_Back");
        Wait(1);
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void EndlessFacesEndlessCharaWithoutCpuLevel()
    {
        StartToSelect("Btn_Endless");
        // Endless fixes player 2 to EndlessChara, so the first Next goes straight to stage select,
        // which has no CPU level view.
        Assert.Equal(Data.EndlessChara, Global.Player02Chara);
        Tap("Btn_Next");
        Assert.NotNull(Find("ViewStageSelect"));
        Assert.Null(Find("CPULvView"));
        Tap("Btn_Next");
        Wait(1);
        Assert.Equal("Battle", Scene);
        Assert.Equal(2, Global.GameMode);
    }
}
