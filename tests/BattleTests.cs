/*
 * Drives a CPU battle through the same taps and key presses a player uses, then checks the board,
 * units, HP and SP, cut-in, pause and result by finding objects by name and reading component
 * fields. StartBattle brings each test from the start screens to a running board. It keeps the
 * Puzzle and Battle components, found by tag, in fields that Next, Drop, Units and the tests
 * share, so it has to run first in every test. Next writes the kinds of the coming group into
 * Puzzle's private list, which makes every drop and clear repeatable.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests : GameTest
{
    Puzzle puzzle;
    Battle battle;

    /// <summary>From the start through CPU select (first character unless another thumbnail is given,
    /// first stage) until the board runs, with the CPU made to do nothing unless a test wants it.</summary>
    void StartBattle(bool cpu = false, string thumbnail = null)
    {
        // A thumbnail tapped before the first Next replaces the default pick. The scene name is
        // checked before any tag lookup, so a start that went astray fails here with the wrong
        // scene named.
        StartToSelect("Btn_CPU");
        if (thumbnail != null) Tap(thumbnail);
        Tap("Btn_Next");
        Tap("Btn_Next");
        Tap("Btn_Next");
        Wait(1.5);
        Assert.Equal("Battle", Scene);
        puzzle = GameObject.FindGameObjectWithTag("Puzzle").GetComponent<Puzzle>();
        battle = GameObject.FindGameObjectWithTag("MainCS").GetComponent<Battle>();
        // Unless cpu is set, player two is made idle: its summon timer is pushed out of reach, SP
        // gain is zero, every summon and SP trigger is off and the skill counter sits far below
        // zero. Its Hp becomes 1000 only after a short wait, so tests that want player two beaten
        // set Hp again themselves.
        if (!cpu)
        {
            CPUSet set = battle.Player02.GetComponent<CPUSet>();
            set.SummonTime = 1e6f;
            set.SPUp = 0;
            set.Summon_PSummon = set.Summon_PSkill = set.Summon_Damage = false;
            set.SPUp_PSummon = set.SPUp_PSkill = set.SPUp_Damage = false;
            set.SkillCounter = -1000;
            Wait(0.1);
            battle.Player02.GetComponent<CharacterSet>().Hp = 1000;
        }
        Wait(1.2);
        // No test begins until this check shows that the board is running.
        Assert.True(puzzle.FlgActive);
    }

    /// <summary>Sets the kinds of the next group, as the board's own draw would.</summary>
    void Next(params int[] kinds)
    {
        // The cast gives Puzzle's own list, so writing into it changes the real next group. Each
        // slot is overwritten in order: kinds must have at least as many entries as the list, any
        // extra entries are ignored, and too few throw.
        List<int> next = (List<int>)typeof(Puzzle).GetField("NextBlockIndex", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(puzzle);
        for (int i = 0; i < next.Count; i++) next[i] = kinds[i];
    }

    void Drop(params int[] kinds)
    {
        // The 1.2 wait lets the group land, and any clear it causes run, before the next Drop or
        // assertion looks at the board.
        Next(kinds);
        Input.Press("Drop Block");
        Wait(1.2);
    }

    /// <summary>
    /// Blocks are matched by the clone name of the block prefab, so every live block in the scene
    /// counts.
    /// </summary>
    List<GameObject> Blocks { get { return Player.Objects.Where(g => g.name == "PuzzleBlock(Clone)").ToList(); } }

    static void Hit(GameObject character, int damage = 1)
    {
        CharacterSet c = character.GetComponent<CharacterSet>();
        // Runs the character's own WaitDamage coroutine, the path a real hit takes, then waits
        // briefly so HP, SP and the screen have updated.
        c.StartCoroutine(c.WaitDamage(damage));
        Wait(0.1);
    }

    [Fact]
    public void TheDropColumnMovesTheGroupTurnsAndFallsIntoItsColumns()
    {
        StartBattle();
        // Columns are 48 apart. The key press moves the shadow from -336 to -288 and Btn_Right
        // moves it on to -240; Btn_Left brings it back to -288.
        Assert.Equal(-336f, Find("PanelShadow01").transform.position.x);
        Input.Press("Move Block(Right)");
        Wait(0.1);
        Tap("Btn_Right");
        Assert.Equal(-240f, Find("PanelShadow01").transform.position.x);
        Tap("Btn_Left");
        Assert.Equal(-288f, Find("PanelShadow01").transform.position.x);
        Next(0, 1, 2);
        Input.Press("Change Block");
        Wait(0.1);
        // Drop(0,0,0) summons 09 units and Drop(1,1,1) summons 10 units, so kinds 0, 1 and 2 draw
        // chara09, chara10 and chara11. The order shown here means Change Block turned (0,1,2)
        // into (2,0,1).
        Assert.Equal(new[] { "chara11_block", "chara09_block", "chara10_block" }, new[] { 1, 2, 3 }.Select(i => Find<SpriteRenderer>("PanelShadow0" + i).sprite.name));
        Input.Press("Drop Block");
        Wait(1.2);
        Drop(3, 4, 3);
        // Two groups of three dropped at -288, -240 and -192 stack into rows at y 48 and 96.
        // Neither drop brings three alike together, so nothing clears.
        Assert.Equal(new[] { (-288f, 48f), (-288f, 96f), (-240f, 48f), (-240f, 96f), (-192f, 48f), (-192f, 96f) },
            Blocks.Select(b => (b.transform.position.x, b.transform.position.y)).OrderBy(p => p));
        // The bottom row, below y 50, keeps the turned order of the first group.
        Assert.Equal(new[] { "chara11_block", "chara09_block", "chara10_block" }, Blocks.OrderBy(b => b.transform.position.x).ThenBy(b => b.transform.position.y).Where(b => b.transform.position.y < 50).Select(b => b.GetComponent<SpriteRenderer>().sprite.name));

        Input.Press("3Block");
        Wait(0.02);
        // Thirteen steps right from -288 would reach 912. The shadow stopping at 288 shows that
        // movement stops at the right edge.
        for (int i = 0; i < 13; i++) { Input.Press("Move Block(Right)"); Wait(0.02); }
        Assert.Equal(288f, Find("PanelShadow01").transform.position.x);
        Input.Press("Drop Block");
        Wait(0.02);
        Tap("Block3_Btn");
        Wait(0.3);
        // After the Block3_Btn tap, the next group sits with its first block at 240 and its third
        // at 336, 48 apart, so it still fits against the right edge.
        Assert.Equal((240f, 336f), (Find("PanelShadow01").transform.position.x, Find("PanelShadow03").transform.position.x));

        Tap("Block3_Btn");
        Assert.Null(Find("PanelShadow03"));
        // The second tap removes the third shadow, saves Block3 as 1 and swaps the button sprite.
        // The new CPU battle below shows that the saved setting carries over.
        Assert.Equal(1, PlayerPrefs.GetInt("Block3"));
        Assert.Equal("blocks_2", Find<Image>("Block3_Btn").sprite.name);
        Tap("Pause_Btn");
        Tap("Btn_Menu");
        Wait(1);
        Tap("Btn_Local");
        Tap("Btn_CPU");
        Wait(1.5);
        Tap("Btn_Next");
        Tap("Btn_Next");
        Tap("Btn_Next");
        Wait(2.7);
        Assert.Null(Find("PanelShadow03"));
    }

    [Fact]
    public void ABlockLeftOverAClearIsTakenAsSettledOnlyWhereItLands()
    {
        StartBattle();
        // The first group lays two kind-0 blocks on the bottom row. The second group's 0 lands on
        // them and clears, leaving a block from that group hanging above a gap.
        Drop(0, 0, 2);
        Next(0, 3, 4);
        Input.Press("Drop Block");
        Wait(0.9);
        PuzzleBlock over = Blocks.Single(b => b.transform.position.x == -288f && b.transform.position.y > 72).GetComponent<PuzzleBlock>();
        List<bool> falling = new List<bool>();
        // The wait of 0.9, shorter than Drop's, lets sampling start before the fall ends.
        // FlgActive is recorded only while the block is between rows (y above 48 and below 95),
        // and NotEmpty makes sure the fall was actually caught.
        for (int i = 0; i < 100; i++)
        {
            Wait(0.02);
            if (over.transform.position.y > 48 && over.transform.position.y < 95) falling.Add(over.FlgActive);
        }
        Assert.NotEmpty(falling);
        Assert.All(falling, Assert.True);
        Assert.Equal((48f, false), (over.transform.position.y, over.FlgActive));
    }

    /// <summary>
    /// Units takes the children of AllUnits that have a CharacterSet on the given side. SummonUnit
    /// uses 1 for player one and -1 for the CPU.
    /// </summary>
    List<CharacterSet> Units(int side) { return puzzle.AllUnits.transform.Cast<Transform>().Select(t => t.GetComponent<CharacterSet>()).Where(u => u && u.PType == side).ToList(); }

    [Fact]
    public void ClearsSummonAndChainAndTheChainSkillAndAFullColumnResetsTheBoard()
    {
        StartBattle();
        Tap("AutoSkill_Btn");
        // Three kind-0 blocks clear the whole group, summon two 09 units and give one SP. No chain
        // text appears for a single clear.
        Drop(0, 0, 0);
        Assert.Empty(Blocks);
        Assert.Equal(new[] { "09_Unit(Clone)", "09_Unit(Clone)" }, Units(1).Select(u => u.name));
        Assert.Equal(1, puzzle.NowP01SP);
        Assert.NotNull(Find("P01UnitDisp0"));
        Assert.Null(Find("ChainText"));
        Drop(1, 1, 1);
        Assert.Equal("digit_2", Find<SpriteRenderer>("ChainText_0X").sprite.name);
        Assert.Contains(Units(1), u => u.name == "10_Unit(Clone)");
        for (int i = 0; i < 4; i++) Drop(2, 2, 2);
        // After the 2-chain, four more clears of kind 2 raise MaxChain to 6, and the first
        // chain-point icon becomes fully opaque.
        Assert.Equal(6, puzzle.MaxChain);
        Assert.Equal(1f, Find<SpriteRenderer>("P01CP_1").color.a);
        Drop(3, 4, 3);
        Input.Press("Chain Skill");
        Wait(1);
        // The chain skill leaves a single chara22 block, hides the chain-point icon again and
        // takes MaxChain to 7.
        Assert.Equal(new[] { "chara22_block" }, Blocks.Select(b => b.GetComponent<SpriteRenderer>().sprite.name));
        Assert.Equal(0f, Find<SpriteRenderer>("P01CP_1").color.a);
        Assert.Equal(7, puzzle.MaxChain);

        Tap("Btn_Right");
        // Rows alternate (1,2,1) and (2,1,2), so no three alike ever line up across or down. Six
        // rows fill the columns, which empties the board and takes player one from 5 HP to 4.
        for (int row = 0; row < 6; row++) Drop(1 + row % 2, 2 - row % 2, 1 + row % 2);
        Wait(1.5);
        Assert.Empty(Blocks);
        Assert.Equal(4, puzzle.NowP01HP);
    }

    [Fact]
    public void UnitsWalkStopAttackByTypeAndFallWhenKnockedOut()
    {
        StartBattle();
        puzzle.SummonUnit(0, -300, 1);
        puzzle.SummonUnit(0, 300, -1);
        CharacterSet mine = Units(1)[0], theirs = Units(-1)[0];
        float start = mine.transform.position.x, theirStart = theirs.transform.position.x;
        Wait(1);
        Assert.True(mine.transform.position.x > start && theirs.transform.position.x < theirStart);
        Assert.NotNull(Find("P01UnitDisp0"));
        Assert.NotNull(Find("P02UnitDisp0"));
        // The loop waits until the two units are under 60 apart, or for at most 300 steps. An x
        // that does not change over the next 0.1 shows the units have stopped to fight.
        for (int i = 0; i < 300 && theirs.transform.position.x - mine.transform.position.x >= 60; i++) Wait(0.02);
        Wait(0.04);
        float met = mine.transform.position.x;
        Wait(0.1);
        Assert.Equal(met, mine.transform.position.x);
        Wait(0.2);
        Assert.Contains(Player.Objects, g => g.name == "chara09_attack(Clone)");
        Wait(5);
        // An Object that has been destroyed converts to false, so this checks that both units are
        // gone after the fight.
        Assert.False(mine || theirs);
        Assert.Null(Find("P01UnitDisp0"));
        Assert.Equal(2, puzzle.KoUnit[0]);

        puzzle.SummonUnit(3, -300, 1);
        puzzle.SummonUnit(2, 300, -1);
        puzzle.SummonUnit(0, 100, -1);
        CharacterSet shooter = Units(1)[0], leaper = Units(-1)[0], target = Units(-1)[1];
        float ground = leaper.transform.position.y;
        Wait(1.3);
        // The kind-2 enemy rises more than 100 above its starting height, and the kind-3 unit's
        // attack effect appears. The kind-0 enemy at x 100 ends up hurt or down.
        Assert.True(leaper.transform.position.y > ground + 100);
        Wait(0.6);
        Assert.Contains(Player.Objects, g => g.name == "C21_Effect_Attack01(Clone)");
        Wait(3);
        Assert.True(target.IsDown || target.Hp < target.MaxHP);
    }

    [Fact]
    public void AnAttackingPlayerTouchedByALeaperAttacksAgain()
    {
        // CThumb_2 picks the second character for player one. The kind-2 enemy summoned at -800
        // reaches player one, and the loop stops once it is down, or after 150 steps.
        StartBattle(thumbnail: "CThumb_2");
        Animator mine = battle.Player01.GetComponent<Animator>();
        puzzle.SummonUnit(2, -800, -1);
        CharacterSet leaper = Units(-1)[0];
        for (int i = 0; i < 150 && !leaper.IsDown; i++) Wait(0.02);
        Assert.Equal("Damage", mine.LastTrigger);
        bool attacked = false;
        // The flag collects any Attack trigger over the next 150 steps, because a single sample
        // could miss it.
        for (int i = 0; i < 150; i++) { Wait(0.02); attacked |= mine.LastTrigger == "Attack"; }
        Assert.True(attacked);
    }

    [Fact]
    public void HitsCostHpAndGiveSpAndTheSkillSpendsSpWithItsLines()
    {
        StartBattle();
        Tap("AutoSkill_Btn");
        Assert.Equal(1, PlayerPrefs.GetInt("AutoSkill"));
        Hit(battle.Player01);
        // Player one starts at 5 HP and 0 SP, so one hit leaves (4, 1). The fifth HP icon goes and
        // the first SP icon shows.
        Assert.Equal((4, 1), (puzzle.NowP01HP, puzzle.NowP01SP));
        Assert.Null(Find("P01HP_5"));
        Assert.NotNull(Find("P01SP_1"));
        Assert.Equal("chara01 damage (en)", Find("P01Balloon").GetComponentInChildren<Text>().text);

        // Once ChangeHPSP has run, the skill button is ready, and the Skill press spends all SP,
        // spawns the skill effect and shows the skill line.
        puzzle.ChangeHPSP(1, 2, 3, 1);
        Assert.Equal("skill_ready", Find<Image>("Skill_Btn").sprite.name);
        Input.Press("Skill");
        Wait(0.5);
        Assert.Equal(0, puzzle.NowP01SP);
        Assert.Equal("skill_wait", Find<Image>("Skill_Btn").sprite.name);
        Assert.NotNull(Find("chara01_skill(Clone)"));
        Assert.Equal("chara01 skill (en)", Find("P01Balloon").GetComponentInChildren<Text>().text);

        Wait(3.5);
        Tap("AutoSkill_Btn");
        // After the second AutoSkill tap, the same ChangeHPSP call ends with SP back at 0 without
        // any Skill press.
        puzzle.ChangeHPSP(1, 2, 3, 1);
        Wait(0.5);
        Assert.Equal(0, puzzle.NowP01SP);
    }

    [Fact]
    public void TheCpuSummonsAndGainsSpAndSpeedsUpAfter130Seconds()
    {
        StartBattle(cpu: true);
        // Player one's huge Hp keeps the active CPU from ending the match during the long waits
        // below.
        battle.Player01.GetComponent<CharacterSet>().Hp = 100000;
        CPUSet cpu = battle.Player02.GetComponent<CPUSet>();
        float summonTime = cpu.SummonTime;
        Assert.Equal(3.5f, summonTime);
        Wait(8);
        Assert.NotEmpty(Units(-1));
        Assert.True(puzzle.NowP02SP > 0 || Output.ToString().Contains("chara01 skill"));
        // A total wait of 153 passes the 130 seconds named in the test, after which SummonTime is
        // below its starting 3.5 and the power-up line is logged.
        Wait(145);
        Assert.True(cpu.SummonTime < summonTime);
        Assert.Contains("log: CPUパワーアップ", Output.ToString());
    }

    [Fact]
    public void PauseStopsTheGameUntilClosed()
    {
        StartBattle();
        puzzle.SummonUnit(0, -300, 1);
        CharacterSet unit = Units(1)[0];
        Input.Press("Pause");
        Wait(0.1);
        float x = unit.transform.position.x;
        Wait(1);
        // While paused, the unit's x stays the same over a whole second. Closing the pause removes
        // both the pause and result views.
        Assert.Equal(x, unit.transform.position.x);
        Assert.Equal("Paused …", Find<Text>("PauseText").text);
        Assert.NotNull(Find("Battle_CS_Btn"));
        Tap("Btn_Close");
        Assert.Null(Find("ViewPause"));
        Assert.Null(Find("ViewResult"));
        Assert.True(unit.transform.position.x > x);
    }

    [Fact]
    public void AtTwoHpTheCutInAndSpecialPlayAndTheBattleGoesOn()
    {
        StartBattle();
        battle.Player02.GetComponent<CharacterSet>().Hp = 3;
        Hit(battle.Player02);
        Assert.Equal(2, puzzle.NowP02HP);
        // Dropping player two from 3 to 2 HP stops the board and shows player two's cut-in, whose
        // sprite and line are chara01's in this setup. After 2.2 the board runs again.
        Assert.False(puzzle.FlgActive);
        Assert.Equal("chara01_cutin", Find<SpriteRenderer>("CutIn").sprite.name);
        Wait(1.1);
        Assert.NotNull(Find("chara01_special_front(Clone)"));
        Assert.Equal("chara01 special (en)", Find("P02Balloon").GetComponentInChildren<Text>().text);
        Wait(1.1);
        Assert.True(puzzle.FlgActive);
    }

    [Fact]
    public void HitsTakenDuringTheCutInStillEndTheMatch()
    {
        StartBattle();
        battle.Player02.GetComponent<CharacterSet>().Hp = 3;
        Hit(battle.Player02);
        Hit(battle.Player02);
        Hit(battle.Player02);
        // After three hits, no result image has appeared even once the cut-in time has passed. The
        // fourth hit then brings result_win.
        Wait(2.2);
        Assert.Null(Find("ResultImage"));
        Hit(battle.Player02);
        Assert.Equal("result_win", Find<SpriteRenderer>("ResultImage").sprite.name);
    }

    [Fact]
    public void GameOverShowsTheResultCountsTheGameAndLeadsOn()
    {
        StartBattle();
        puzzle.SummonUnit(0, -300, 1);
        CharacterSet unit = Units(1)[0];
        battle.Player01.GetComponent<CharacterSet>().Hp = 1;
        Hit(battle.Player01);
        Assert.Equal("result_lose", Find<SpriteRenderer>("ResultImage").sprite.name);
        Assert.True(battle.Player01.GetComponent<Animator>().Bools["Lose"]);
        Assert.True(battle.Player02.GetComponent<Animator>().Bools["Win"]);
        Wait(0.1);
        Assert.Equal("Lose", unit.GetComponent<Animator>().LastTrigger);
        // After 0.1, the remaining unit plays Lose and its body becomes Dynamic.
        Assert.Equal(RigidbodyType2D.Dynamic, unit.GetComponent<Rigidbody2D>().bodyType);
        // The local counts record one lost game and one use of character 01, with no win.
        Assert.Equal((0, 1, 1), (PlayerPrefs.GetInt("L_WinGame"), PlayerPrefs.GetInt("L_LoseGame"), PlayerPrefs.GetInt("L_UseC01")));
        string uid = PlayerPrefs.GetString("UID");
        // WaitUntil polls because the result reaches the game server asynchronously, under the UID
        // saved in PlayerPrefs.
        WaitUntil(() => GameServer.Users.TryGetValue(uid, out var user) && user.ContainsKey("lose_game"));
        Assert.Equal("1", GameServer.Users[uid]["lose_game"]);
        Tap("Battle_CS_Btn");
        Wait(1);
        Assert.Equal("AnySel", Scene);
    }

    [Fact]
    public void BeatingTheCpuCountsAWin()
    {
        StartBattle();
        // Player two at 1 Hp falls to one hit, which counts L_WinGame. Btn_Menu on the result
        // leads back to Menu.
        battle.Player02.GetComponent<CharacterSet>().Hp = 1;
        Hit(battle.Player02);
        Assert.Equal("result_win", Find<SpriteRenderer>("ResultImage").sprite.name);
        Assert.Equal(1, PlayerPrefs.GetInt("L_WinGame"));
        Tap("Btn_Menu");
        Wait(1);
        Assert.Equal("Menu", Scene);
    }
}
