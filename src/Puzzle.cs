/*
 * Runs a falling-block matching puzzle that feeds a side-scrolling unit battle, for the local
 * player against a CPU or an online opponent. Start reads the shared _GLOBAL settings (online
 * link, game mode, story stage, CPU level), builds the 7×15 panel grid and shifts the CPU's rates
 * for the chosen difficulty. Update handles input, the CPU's timed summons and skills, the chain
 * timer and the endless-mode clock. Every 12th FixedUpdate the grid is rescanned and Analysis
 * flood-fills same-kind groups; groups of three or more are destroyed and become unit summons, SP
 * and chain count. The flags FlgActive, FlgCreate and FlgReset gate which of these may run.
 * Online, HP/SP changes, summons, penalties and skills are routed through OLC rather than applied
 * here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;        //追加（ステータス表示で必要）
using UnityEngine.SceneManagement;

public class Puzzle : MonoBehaviour
{
    // オート召喚用時間
    private float AutoSummonTime;
    /// <summary>
    /// Seconds since the last automatic drop; counted only while AutoSummonTime from _GLOBAL is
    /// above zero, and reset each time Update drops a block on its own.
    /// </summary>
    private float AutoTIMER;

    public GameObject _GLOBAL;
    /// <summary>
    /// Start points both this and _GLOBAL at the scene's tagged instance, so every later
    /// _GLOBAL.GetComponent call reads the live settings object rather than the prefab.
    /// </summary>
    private GameObject _globalObj;
    // スタートしたかどうか
    public bool FlgActive = false;
    /// <summary>
    /// FixedUpdate ticks since the last board scan; the scan runs when this exceeds 10, so one scan
    /// happens every 12 fixed steps (11 increments, then the scan tick).
    /// </summary>
    private int AnalyzingCount = 0;

    public GameObject Battle;
    public GameObject AllUnits;
    /// <summary>
    /// Running serial number stamped on each unit that SummonUnit creates, then incremented.
    /// </summary>
    private int UnitNum = 0;
    
    public GameObject PuzzleBlockPanel;
    public GameObject PuzzleBlock;
    [SerializeField]
    private List<GameObject> PanelShadow = new List<GameObject>();
    // 次に落とすブロックの種類
    [SerializeField]
    private List<int> NextBlockIndex = new List<int>();
    
    // 盤面の大きさ
    private int MaxRow = 7;
    /// <summary>
    /// Grid size in panels. Row MaxRow-1 (row 6) is the hidden top row, and columns run 0..14.
    /// </summary>
    private int MaxCol = 15;

    // パネルのリスト
    public List<List<PuzzleBlockPanel>> PuzzleBlockPanelList;
    // ブロックのリスト
    public List<GameObject> PuzzleBlockList;
    // 消すブロックリスト
    public List<int> DeleteBlock;
    // 消すブロックすべてリスト
    private List<int> DeleteBlockAll;
    // 前ターンのブロックのリスト
    public List<List<int>> PrevPuzzleBlockPanelList;
    

    // フラグ
    // ブロック消したり生成したりしていいかどうか
    private bool FlgCreate = true;
    // リセットするか
    private bool FlgReset = false;


    // ブロックリストにキューのように保存していくためのインデックス用
    private int BlockListIndex = 0;
    // シェイプの消去
    public List<PuzzleBlockPanel> AnalysisList;
    /// <summary>
    /// Depth marker shared by the recursive Analysis calls. Each call sets it to its own depth on
    /// entry and lowers it by one on exit, so only the outermost call (depth 0) sees zero at its
    /// group check.
    /// </summary>
    private int RecursionCount = 0;

    // ブロック3個表示するか
    private bool Flg3Block = true;

    // 次操作するブロックの列
    private int SelectPanelCol;

    // 次の操作ブロックを表示するパネルの影
    public GameObject PanelShadow01;
    /// <summary>
    /// The two or three preview sprites that show the next blocks. The PanelShadow list holds the
    /// first two, or all three, depending on Flg3Block.
    /// </summary>
    public GameObject PanelShadow02;
    public GameObject PanelShadow03;

    // キャラクターのステータス情報
    public Character Player01;

    // キャラクターのSPゲージ溜まっているかどうか
    public int NowP01SP;
    public GameObject P01Balloon;

    // キャラクターのステータス情報
    private Character Player02;

    // キャラクターのSPゲージ溜まっているかどうか
    public int NowP02SP;
    public GameObject P02Balloon;

    // エフェクト
    public GameObject Effect_Summon;
    /// <summary>
    /// Prefab spawned on each preview slot whenever GetNextBlock rolls new blocks; each copy is
    /// destroyed after 0.6 seconds.
    /// </summary>
    public GameObject Effect_PuzzleCreate;
    /// <summary>
    /// Prefab for the penalty attack that DoPenalty spawns after a board reset.
    /// </summary>
    public GameObject Effect_Penalty;

    // キャラクターのHP、SP表示
    private List<GameObject> P01HP = new List<GameObject>();
    /// <summary>
    /// One child object per SP pip, taken from the P01SP-tagged container; the child count is the
    /// SP cap used in every clamp below.
    /// </summary>
    private List<GameObject> P01SP = new List<GameObject>();
    /// <summary>
    /// Current HP of Player01 as last drawn; ChangeHPSP overwrites it with the Point it is given.
    /// </summary>
    public int NowP01HP = 5;

    /// <summary>
    /// HP pips for Player02, filled in Start from the P02HP-tagged container.
    /// </summary>
    private List<GameObject> P02HP = new List<GameObject>();
    private List<GameObject> P02SP = new List<GameObject>();
    public int NowP02HP = 5;

    // チェインポイント表示
    private List<GameObject> CP = new List<GameObject>();

    // CPU
    private CPUSet CPU;
    
    // CPUの経過時間
    private float TimeElapsed_Summon;
    /// <summary>
    /// Seconds since the CPU's last SP tick; compared against CPU.SPUp in Update.
    /// </summary>
    private float TimeElapsed_SP;

    // CPU
    private float Summon_PSummon_P = 0; // 召喚時に召喚する確率
    /// <summary>
    /// These fields and the one above are running totals, not rates. Each triggering event adds the
    /// matching CPUSet rate to its total, a success subtracts 100, and ChangeCPULv zeroes them all
    /// whenever the CPU's rates change.
    /// </summary>
    private float Summon_PSkill_P = 0; // スキル使用時に召喚する確率
    private float Summon_Damage_P = 0; // ダメージ受けた時に召喚する確率
    private float SkillUse_P = 0;   // スキル使う確率
    private float SkillCounter = 0; // ダメージ受けた時にスキルを使う確率
    private float SPUp_PSummon_P = 0; // 召喚時に溜まる確率
    private float SPUp_PSkill_P = 0; // スキル使用時に溜まる確率
    private float SPUp_Damage_P = 0; // ダメージ受けた時に溜まる確率
    
    /// <summary>
    /// HP value at which taking damage triggers the battle cut-in in non-endless games, checked as
    /// an exact match after a hit.
    /// </summary>
    private int SSkillHP = 2;

    /// <summary>
    /// HP at or below this ends the game for that side.
    /// </summary>
    private int GameOverHP = 0;

    private int test;

    // 難易度
    public int CLv = 1;
    /// <summary>
    /// Chain length above which the CPU's summon timer and reaction scale slow down; the default of
    /// 9999 effectively disables this unless a difficulty lowers it.
    /// </summary>
    private int CLvChain = 9999;
    private float CPUActTime = 3.0f; //  敵の行動が変更するまでの時間
    private int UnitBMax = 5; //  作れるブロックの種類
    private float CPUActCorTime = 2.0f; //  敵の行動に補正が掛かる時間
    private float CPUActCor = 0; //  敵の行動に対する補正
    private float CPUActCorTimer = 0; //  敵の行動に補正が掛かるまでの時間
    /// <summary>
    /// Base seconds a chain stays alive without a new clear; ChainMargin is added on top.
    /// </summary>
    private float ChainTime = 3.0f;

    // エンドレス用
    public int EndlessLv = -1;

    // スキル使用チェック
    private bool SkillCool01;
    /// <summary>
    /// True while the matching player's skill is on cooldown; set in DoSkill and cleared by the
    /// SkillReload coroutines.
    /// </summary>
    private bool SkillCool02;

    // ボタン類
    public GameObject Fall_Btn;
    public GameObject Skill_Btn;
    public GameObject Pause_Btn;
    public GameObject AutoSkill_Btn;
    public GameObject Block3_Btn;
    public Canvas FooterBtn;

    // チェイン
    public GameObject ChainText;
    public GameObject ChainText_0X;
    public GameObject ChainText_X0;
    public GameObject ChainText_X00;
    public GameObject ChainText_X000;
    public GameObject ChainBonus;
    /// <summary>
    /// Current chain length, capped at 9999 by ChangeChain.
    /// </summary>
    private int Chain = 0;
    /// <summary>
    /// Longest chain this game; in endless mode a new record can raise EndlessLv.
    /// </summary>
    public int MaxChain = 0;
    /// <summary>
    /// Seconds since the last clear while a chain is running; reaching ChainTime + ChainMargin ends
    /// the chain or spends a chain point.
    /// </summary>
    private float ChainTimeElapsed = 0f;
    /// <summary>
    /// Extra chain-window seconds computed in ChangeChain: 1 for chains up to 20, 0 above.
    /// </summary>
    private float ChainMargin;
    public GameObject chain_time;
    /// <summary>
    /// Stored chain points (0..5) that ChainSkill spends; shown by ChangeCP.
    /// </summary>
    private int ChainCP = 0;
    /// <summary>
    /// Progress toward the next chain point. The step size grows with chain length (5, 10, 50,
    /// 100).
    /// </summary>
    private int ChainCount = 0;
    public GameObject ChainEffect;

    // Timer
    public GameObject Timer;
    public GameObject TimerBG;
    public Text KOText;
    public Text TimeText;
    public int UnitKOCount = 0;
    /// <summary>
    /// Seconds of active play. It drives the late-game CPU ramp after 130 s and the endless clock
    /// display.
    /// </summary>
    public float TIMER = 0f;
    public float TIMER2 = 0f;
    /// <summary>
    /// Minutes, seconds and hundredths for the endless clock text, recomputed each frame from
    /// TIMER.
    /// </summary>
    private float m;
    private float s;
    private float d;

    // 魔王モード
    private bool StrongGame = false;

    // オンライン
    public OnLineControler OLC;
    // プレイヤーが先行か後攻か
    private int PlayerSide = 1;
    // ディレイタイム
    private float DelayTime = 0.08f;


    // ポーズ
    private bool FlgPause;
    /// <summary>
    /// Pause overlay shown by Pause and hidden by PauseClose.
    /// </summary>
    public GameObject ViewPause;
    public GameObject Btn_Close;
    public Text PauseText;

    // オート召喚およびスキル
    private bool FlgAutoSkill = true;

    // ブロックが何個かリスト
    public List<int> BlockNum;

    // タッチ所得のための移動距離
    private float TouchSwipe = 2f;
    // タッチ操作用
    private float touchStartPosX = 0f;
    /// <summary>
    /// Touch end coordinates for swipe detection. A start Y of 0 doubles as "no touch in progress",
    /// so every button handler clears both start fields.
    /// </summary>
    private float touchEndPosX = 0f;
    private float touchStartPosY = 0f;
    private float touchEndPosY = 0f;

    // 2020/3.1実績解除
    public List<int> KoUnit;
    
    /// <summary>
    /// Cleared whenever an automatic skill fires or a chain skill is used.
    /// </summary>
    public bool MasterFlg = true;
    
    

    void Start()
    {
        // Turns the swipe threshold from a percentage into pixels: 2% of a 1080-pixel-high screen
        // is 21.6 pixels.
        TouchSwipe = Screen.height * (TouchSwipe/100);
        
        // Reuses the persistent tagged _GLOBAL object if one exists; otherwise a fresh copy of the
        // prefab is created so the scene can run on its own.
        _globalObj = GameObject.FindGameObjectWithTag("_GLOBAL");
        if (!_globalObj)
        {
            _globalObj = Instantiate(_GLOBAL);
        }
        _GLOBAL = _globalObj;
        AutoSummonTime = _GLOBAL.GetComponent<_GLOBAL>().AutoSummonTime;

        // Online games take the connection from _GLOBAL and hide the pause button, since pausing
        // only one client would desynchronise the match.
        if (_GLOBAL.GetComponent<_GLOBAL>().OnLine)
        {
            OLC = _GLOBAL.GetComponent<_GLOBAL>().OLC;
            OLC.BattleOLCSet();
            // 一時停止
            Pause_Btn.SetActive(false);
        }

        if (_GLOBAL.GetComponent<_GLOBAL>().StrongNewGame)
        {
            StrongGame = true;
        }

        // 1 or -1, giving which side the local player controls. Many calls pass PlayerSide or
        // -PlayerSide so that the same code serves either seat.
        PlayerSide = _GLOBAL.GetComponent<_GLOBAL>().PlayerSide;
        

        // 内部使用の変数の初期化
        FlgActive = false;
        FlgReset = false;
        BlockListIndex = 0;
        // The grid lists are rebuilt here, so all later methods must run after Start.
        PuzzleBlockPanelList = new List<List<PuzzleBlockPanel>>();
        PuzzleBlockList = new List<GameObject>();
        PrevPuzzleBlockPanelList = new List<List<int>>();

        // パネルを盤面枚生成し、パネルパネルリストに格納
        for (int i = 0; i < MaxRow; i++)
        {
            var puzzleBlockPanel = new List<PuzzleBlockPanel>();
            var prevPuzzleBlockPanel = new List<int>();
            for (int j = 0; j < MaxCol; j++)
            {
                // Panels are laid out 48 units apart: column 0 sits at x -336 and column 14 at x
                // 336, row 0 at y 48 and row 6 at y 336. New blocks spawn at y 337, just above the
                // top row.
                var panel = Instantiate(PuzzleBlockPanel, new Vector3(-336 + 48 * j, 48 + 48 * i), Quaternion.identity);
                panel.GetComponent<PuzzleBlockPanel>().PanelRow = i;
                panel.GetComponent<PuzzleBlockPanel>().PanelCol = j;
                puzzleBlockPanel.Add(panel.GetComponent<PuzzleBlockPanel>());
                // -1 marks an empty cell in the previous-turn snapshot, and is restored when a
                // cell's block is destroyed.
                prevPuzzleBlockPanel.Add(-1);
                // The top row is made invisible. The analysis and highlight loops start no group
                // in this row; only a group from the row below reaches into it.
                if (i == MaxRow-1)
                {
                    panel.GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 0f);
                }
            }
            PuzzleBlockPanelList.Add(puzzleBlockPanel);
            PrevPuzzleBlockPanelList.Add(prevPuzzleBlockPanel);
        }
        
        // ユニットの個数を取得して実績用のリスト作成
        for (int i = 0; i < Battle.GetComponent<Battle>().UnitList.Count; i++)
        {
            // One KO counter per unit kind, indexed the same way as Battle.UnitList.
            KoUnit.Add(0);
        }

        Player01 = Battle.GetComponent<Battle>().Player01.GetComponent<Character>();
        Player02 = Battle.GetComponent<Battle>().Player02.GetComponent<Character>();
        // The CPU controller lives on Player02. Online it is set to null, and every CPU branch in
        // this class checks for null, so the opponent is driven remotely instead.
        CPU = Player02.GetComponent<CPUSet>();
        if (OLC != null)
        {
            CPU = null;
        }
            
        // Story stages override the menu-chosen level: each even stage ID listed maps to a fixed
        // level, and any other story ID uses level 2.
        CLv = _GLOBAL.GetComponent<_GLOBAL>().CPULv;

        // プレイヤー側に基礎補正がかかる（基礎パラメータ
        float CLvSuTime = 0f;
        float CLvSPTime = 0f;
        int CLvP = 0;

        if (_GLOBAL.GetComponent<_GLOBAL>().StoryID != -1)
        {
            switch (_GLOBAL.GetComponent<_GLOBAL>().StoryID)
            {
                case 2:
                    CLv = 0;
                    break;
                case 4:
                    CLv = -9;
                    break;
                case 6:
                    CLv = 1;
                    break;
                case 8:
                    CLv = -1;
                    break;
                case 10:
                    CLv = -1;
                    break;
                case 12:
                    CLv = 2;
                    break;
                case 14:
                    CLv = -2;
                    break;
                default:
                    CLv = 2;
                    break;
            }

        }

        // Normal CPU battle (GameMode 1). Each level shifts the CPU's summon interval (CLvSuTime),
        // SP interval (CLvSPTime) and every CPU probability (CLvP, in percentage points). It
        // also sets how many block kinds exist (UnitBMax) and the chain length above which the CPU
        // slows down (CLvChain).
        if(_GLOBAL.GetComponent<_GLOBAL>().GameMode == 1 && OLC == null)
        {
            EndlessLv = -1;
            switch (CLv)
            {
                case 0:
                    // 容易
                    CLvSuTime = 2.5f;
                    CLvSPTime = 1.5f;
                    CLvP = -30;
                    Player02.AttackInterval += 2.0f;
                    CPUActCorTime = 3.0f;
                    CPUActTime = 3.0f;
                    UnitBMax = 3;
                    CLvChain = 5;
                    break;
                case -9:
                    // おしえて
                    CLvSuTime = 2.5f;
                    CLvSPTime = 0f;
                    CLvP = -30;
                    Player02.AttackInterval += 2.0f;
                    CPUActCorTime = 3.0f;
                    CPUActTime = 0.0f;
                    UnitBMax = 3;
                    CLvChain = 10;
                    break;
                case 1:
                    // 普通
                    CLvSuTime = 1f;
                    CLvSPTime = 0.5f;
                    CLvP = -15;
                    Player02.AttackInterval += 1.0f;
                    CPUActCorTime = 3.0f;
                    CPUActTime = 1.0f;
                    UnitBMax = 4;
                    CLvChain = 10;
                    break;
                case -1:
                    // 救えよ
                    CLvSuTime = 0.5f;
                    CLvSPTime = 0.5f;
                    CLvP = -10;
                    Player02.AttackInterval += 1.0f;
                    CPUActCorTime = 2.0f;
                    CPUActTime = 1.0f;
                    UnitBMax = 5;
                    CLvChain = 15;
                    break;
                case 2:
                    //  難しい
                    CLvSuTime = 0.5f;
                    CLvSPTime = 0f;
                    CLvP = 0;
                    CPUActCorTime = 2.0f;
                    CPUActTime = 1.0f;
                    UnitBMax = 5;
                    CLvChain = 20;
                    break;
                case -2:
                    //  ガチ
                    CLvSuTime = 0f;
                    CLvSPTime = 0f;
                    CLvP = 0;
                    CPUActCorTime = 2.0f;
                    CPUActTime = 1.0f;
                    UnitBMax = 5;
                    CLvChain = 25;
                    break;
                case 3:
                    //  難しい
                    CLvSuTime = -0.5f;
                    CLvSPTime = 0f;
                    CLvP = 0;
                    CPUActCorTime = 0.4f;
                    CPUActTime = 0.0f;
                    UnitBMax = 5;
                    CLvChain = 40;
                    break;
                case 4:
                    //  さらに難しい
                    CLvSuTime = -1f;
                    CLvSPTime = 0f;
                    CLvP = 10;
                    Player02.AttackInterval -= 1.0f;
                    Player02.SE01_Interval -= Player02.SE01_Interval * 0.4f;
                    CPUActCorTime = 0.1f;
                    CPUActTime = 0.0f;
                    UnitBMax = 5;
                    CLvChain = 60;
                    break;
                case 5:
                    //  魔王
                    CLvSuTime = - 1 - (CPU.SummonTime-1) * 1 / 3;
                    CLvSPTime = 0f;
                    CLvP = 10;
                    Player02.AttackInterval -= 1.0f;
                    Player02.SE01_Interval -= Player02.SE01_Interval * 0.5f;
                    CPUActCorTime = 0.1f;
                    CPUActTime = 0.0f;

                    UnitBMax = 5;
                    CLvChain = 120;
                    break;
                default:
                    CLvSuTime = 1f;
                    CLvSPTime = 0f;
                    // Levels not listed keep the default block count and add 5 percentage points
                    // per level above 3, so level 7 adds 20 to every CPU rate.
                    CLvP = 5 * (CLv - 3);
                    break;
            }
        }
        else if(_GLOBAL.GetComponent<_GLOBAL>().GameMode == 2)
        {
            // Endless mode (GameMode 2): timer shown, the player has only 2 HP, three block kinds
            // to start with, and EndlessLv 0 so that LevelUpEndless raises difficulty as the run
            // goes on.
            Timer.SetActive(true);

            CLv = 1;
            EndlessLv = 0;
            NowP01HP = 2;
            Player01.MaxHP = 2;
            UnitBMax = 3;
            CPUActCorTime = 3.0f;
            CLvChain = 9999;
        }
        
        // Applies the offsets chosen above once. It does nothing when CPU is null, which includes
        // every online game.
        ChangeCPULv(CLvSuTime, CLvSPTime, CLvP);
        

        // シェイプの初期化
        PanelShadow = new List<GameObject>();
        // A stored preference of 1 means two-block previews; any other value, including the unset
        // default of 0, gives three.
        if (PlayerPrefs.GetInt("Block3") == 1)
        {
            // ２コ並び
            Flg3Block = false;
            Block3_Btn.GetComponent<Image>().sprite = Block3_Btn.GetComponent<ChangeImage>().ImageList[0];
            PlayerPrefs.SetInt("Block3", 1);

            PanelShadow.Add(PanelShadow01);
            PanelShadow.Add(PanelShadow02);
            PanelShadow03.SetActive(false);
        }
        else
        {
            // 通常３コ並び
            PanelShadow.Add(PanelShadow01);
            PanelShadow.Add(PanelShadow02);
            PanelShadow.Add(PanelShadow03);
        }
        

        // ブロックの種類
        BlockNum = new List<int>();
        // One on-board counter per block kind. GetNextBlock and DeleteChainBlock read these to
        // find the most common kind.
        for (int i = 0; i < UnitBMax; i++)
        {
            BlockNum.Add(0);
        }
        
        NextBlockIndex = new List<int>();
        // One pending kind per visible preview slot; the list length must equal PanelShadow.Count,
        // since drops and rotations index both in step.
        for (int i = 0; i < PanelShadow.Count; i++)
        {
            NextBlockIndex.Add(0);
        }

        // ブロックの次の組み合わせのランダム生成
        GetNextBlock(5);
        MovePanelShadow();


        // HP、SP表示用オブジェクトの取得
        GameObject P01HPObj = GameObject.FindGameObjectWithTag("P01HP");
        GameObject P02HPObj = GameObject.FindGameObjectWithTag("P02HP");
        GameObject P01SPObj = GameObject.FindGameObjectWithTag("P01SP");
        GameObject P02SPObj = GameObject.FindGameObjectWithTag("P02SP");
        foreach (Transform child in P01HPObj.transform)
        {
            P01HP.Add(child.gameObject);
        }
        foreach (Transform child in P02HPObj.transform)
        {
            P02HP.Add(child.gameObject);
        }
        foreach (Transform child in P01SPObj.transform)
        {
            P01SP.Add(child.gameObject);
        }

        foreach (Transform child in P02SPObj.transform)
        {
            P02SP.Add(child.gameObject);
        }

        // チェインポイント表示用オブジェクトの取得
        GameObject P01CP;
        // The chain-point display follows the local player's seat, not Player01.
        if (PlayerSide == 1)
        {
            P01CP = GameObject.FindGameObjectWithTag("P01CP");
        }
        else
        {
            P01CP = GameObject.FindGameObjectWithTag("P02CP");
        }

        foreach (Transform child in P01CP.transform)
        {
            CP.Add(child.gameObject);
        }

        // HP、SPの計算
        ChangeHPSP(PlayerSide, 1, NowP01HP, 0, true);
        ChangeHPSP(-PlayerSide, 1, NowP02HP, 0, true);
        ChangeHPSP(PlayerSide, 2, NowP01SP, 0, true);
        ChangeHPSP(-PlayerSide, 2, NowP02SP, 0, true);

        // 魔王モードなら即溜まっている
        if (StrongGame)
        {
            // In strong mode the player starts with 5 SP and a skill cost of 0, so the skill is
            // usable at once.
            NowP01SP = 5;
            ChangeHPSP(1, 2, NowP01SP, 0, false);
            Player01.SkillPoint = 0;
        }

        test = UnityEngine.Random.Range(0, 2);

        // A stored preference of 1 means automatic skills are off; the button icon is switched to
        // match.
        if (PlayerPrefs.GetInt("AutoSkill") == 1)
        {
            FlgAutoSkill = false;
            AutoSkill_Btn.GetComponent<Image>().sprite = AutoSkill_Btn.GetComponent<ChangeImage>().ImageList[1];
            PlayerPrefs.SetInt("AutoSkill", 1);
        }
    }

    /// <summary>
    /// Adds difficulty offsets to the CPU's base values: CLvSuTime to the summon interval,
    /// CLvSPTime to the SP interval, and CLvP percentage points to each of the eight rates. Called
    /// from Start, from endless level-ups and from the late-game ramp in Update, so the offsets
    /// stack.
    /// </summary>
    private void ChangeCPULv(float CLvSuTime, float CLvSPTime, int CLvP)
    {
        if(CPU == null)
        {
            return;
        }
        CPU.SummonTime += CLvSuTime;
        CPU.Summon_PSummon_P += CLvP;
        CPU.Summon_PSkill_P += CLvP;
        CPU.Summon_Damage_P += CLvP;
        CPU.SPUp += CLvSPTime;
        CPU.SkillUse_P += CLvP;
        CPU.SkillCounter += CLvP;
        CPU.SPUp_PSummon_P += CLvP;
        CPU.SPUp_PSkill_P += CLvP;
        CPU.SPUp_Damage_P += CLvP;

        // Each change of rates also drops any accumulated surplus or deficit, so the next rolls
        // start fresh from the new rates.
        Summon_PSummon_P = 0; // 召喚時に召喚する確率
        Summon_PSkill_P = 0; // スキル使用時に召喚する確率
        Summon_Damage_P = 0; // ダメージ受けた時に召喚する確率
        SkillUse_P = 0;   // スキル使う確率
        SkillCounter = 0; // ダメージ受けた時にスキルを使う確率
        SPUp_PSummon_P = 0; // 召喚時に溜まる確率
        SPUp_PSkill_P = 0; // スキル使用時に溜まる確率
        SPUp_Damage_P = 0; // ダメージ受けた時に溜まる確率
    }

    // HPとSPの計算
    public void ChangeHPSP(int Ptype, int ListType,int Point, int Increa,bool Through = false)
    //キャラクターをPtypeの側に、ListTypeのリストに表示するためのメソッド
    // int Ptype プラスかマイナスか
    // int ListType 1=HP,2=SP
    // int Point　最新の値
    // int Increa 増減どっち？0は関係なく通す？のフラグ
    {
        // Online, any update not marked Through is sent to OLC and nothing is drawn here. Through
        // calls, such as the server's echo or the initial draw, fall past this check.
        if (OLC != null && Through == false)
        {
            OLC.ChangeHPSP(Ptype, ListType, Point, Increa);
            return;
        }

        // In endless mode the opponent's SP is never shown or changed.
        if (EndlessLv >= 0 && Ptype == -1 && ListType == 2)
        {
            return;
        }
        // While the board is stopped (before start, after game over or during a cut-in), ordinary
        // updates are dropped.
        if (FlgActive == false && Through == false)
        {
            return;
        }

        List<GameObject> HPSPList = new List<GameObject>();

        Character P;
        if (Ptype == 1)
        {
            // Player01のHP/SPと判定
            P = Player01;

            if (ListType == 1)
            {
                // Player01のHP
                HPSPList = P01HP;
                // The HP field takes Point as given. Only SP is clamped below.
                NowP01HP = Point;
            }
            else
            {
                // Player01のSP
                HPSPList = P01SP;
                NowP01SP = Point;

                // SP is clamped to 0..pip count in the stored field. The pip loop below still uses
                // Point, which for a value above the cap simply lights every pip.
                if (NowP01SP < 0)
                {
                    NowP01SP = 0;
                }
                else if (NowP01SP > P01SP.Count)
                {
                    NowP01SP = P01SP.Count;
                }

                // ここから、オート発動できる機能
                if(Ptype == PlayerSide)
                {
                    // When the local player's SP covers the skill cost and the skill is off
                    // cooldown, the skill button lights up. With auto-skill on, the skill fires
                    // immediately; DoSkill sets SkillCool01 before it lowers SP again.
                    if (0 <= NowP01SP - Player01.SkillPoint && SkillCool01 == false)
                    {
                        Skill_Btn.GetComponent<Image>().sprite = Skill_Btn.GetComponent<ChangeImage>().ImageList[0];
                        if (FlgAutoSkill == true)
                        {
                            Skill(PlayerSide,false);
                            MasterFlg = false;
                        }
                    }
                    else
                    {
                        Skill_Btn.GetComponent<Image>().sprite = Skill_Btn.GetComponent<ChangeImage>().ImageList[1];
                    }
                }
            }
        }
        else
        {
            // Player02のHP/SPと判定
            P = Player02;

            if (ListType == 1)
            {
                // Player02のHP
                HPSPList = P02HP;
                NowP02HP = Point;

            }
            else
            {
                // Player02のSP
                HPSPList = P02SP;
                NowP02SP = Point;

                if (NowP02SP < 0)
                {
                    NowP02SP = 0;
                }
                else if (NowP02SP > P02SP.Count)
                {
                    NowP02SP = P02SP.Count;
                }
                if (Ptype == PlayerSide)
                {
                    if (0 <= NowP02SP - Player02.SkillPoint && SkillCool02 == false)
                    {
                        Skill_Btn.GetComponent<Image>().sprite = Skill_Btn.GetComponent<ChangeImage>().ImageList[0];
                        if (FlgAutoSkill == true)
                        {
                            Skill(PlayerSide,false);
                        }
                    }
                    else
                    {
                        Skill_Btn.GetComponent<Image>().sprite = Skill_Btn.GetComponent<ChangeImage>().ImageList[1];
                    }
                }
            }
        }

        // HP/SPの表示
        for (int i = 0; i < HPSPList.Count; i++)
        {
            if (i < Point)
            {
                HPSPList[i].SetActive(true);
                // HP pips take one colour for the whole bar: green at full, red below 3, orange
                // below 5. With 5 pips, HP 4 is orange and HP 2 is red. A bar below full but with
                // 5 or more pips keeps its previous colours.
                if (ListType == 1)
                {
                    // HPはプレイヤーのパネルに色を表示していく
                    if (Point == HPSPList.Count)
                    {
                        // HPMAX
                        HPSPList[i].GetComponent<SpriteRenderer>().color = new Color(0.22f, 0.71f, 0.29f, 1f);
                    }
                    else if (Point < 3)
                    {
                        // 2/5になったら危険
                        HPSPList[i].GetComponent<SpriteRenderer>().color = new Color(1f, 0.11f, 0.14f, 1f);
                    }
                    else if (Point < 5)
                    {
                        // 4/5以下は注意
                        HPSPList[i].GetComponent<SpriteRenderer>().color = new Color(0.98f, 0.69f, 0.23f, 1f);
                    }
                }
                else
                {
                    // SP pips are grey while the total is below the skill cost and blue once it is
                    // affordable, so the bar shows readiness at a glance.
                    if (Point < P.SkillPoint)
                    {
                        // スキルが使える時は水色、使えない時は灰色
                        HPSPList[i].GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
                    }
                    else
                    {
                        // スキルが使える時は水色、使えない時は灰色
                        HPSPList[i].GetComponent<SpriteRenderer>().color = new Color(0.16f, 0.67f, 0.89f, 1f);
                    }
                }
            }
            else
            {
                HPSPList[i].SetActive(false);
            }
        }
        // HP reaching GameOverHP (0) or below stops the board and ends the battle for that side.
        if (ListType == 1 && Point <= GameOverHP)
        {
            FlgActive = false;
            Battle.GetComponent<Battle>().GameOver(Ptype);
        }

        // Taking damage (HP change with negative Increa) gives the damaged side one SP, unless it
        // is already at the cap. The nested call draws that SP change.
        if (ListType == 1 && Increa < 0)
        {
            // ダメージを受けた時にSPが溜まる
            if (Ptype == 1)
            {
                // Uses the value clamped earlier, so the SP gained from damage never exceeds the
                // pip count.
                if (NowP01SP + 1 <= P01SP.Count)
                {
                    NowP01SP++;
                    ChangeHPSP(1, 2, NowP01SP, 1);
                }
            }
            else
            {
                if (NowP02SP + 1 <= P02SP.Count)
                {
                    NowP02SP++;
                    ChangeHPSP(-1, 2, NowP02SP, 1);
                }
            }
        }
        
        // Cut-ins and the CPU's damage reactions apply only outside endless mode.
        if (EndlessLv == -1)
        {
            // HPが残りわずかになったらカットイン
            if (ListType == 1 && Point == SSkillHP && Increa < 0)
            {
                FlgActive = false;
                StartCoroutine(Battle.GetComponent<Battle>().ShowCutIn(Ptype));
            }


            // C：CPU召喚時にダメージでも呼び出す
            if (CPU != null)
            {
                // The CPU's probabilities accumulate. Each event adds a percentage, and the total
                // is compared with Random.Range(0, 99), which returns 0..98. On success 100 is
                // subtracted, so a rate of 150 fires every time and its surplus grows by 50 each
                // time.
                if (Ptype == -PlayerSide && ListType == 1 && Increa < 0)
                {
                    // Only damage to the CPU's side counts here; the summon fires only if the
                    // CPU's Summon_Damage switch is on.
                    Summon_Damage_P += CPU.Summon_Damage_P;
                    if (CPU.Summon_Damage == true && Summon_Damage_P > UnityEngine.Random.Range(0, 99))
                    {
                        Summon_Damage_P = Summon_Damage_P - 100;
                        SummonUnit(SummonUnitID(), 550 * PlayerSide, -PlayerSide);
                    }

                    
                    // Counter-skill chance on taking damage, accumulated the same way; the skill
                    // is also held back while the CPU's skill is cooling down.
                    SkillCounter += CPU.SkillCounter;
                    if (SkillCounter > UnityEngine.Random.Range(0, 99) && SkillCool02 == false)
                    {
                        SkillCounter = SkillCounter - 100;
                        Skill(-PlayerSide);
                    }
                }
            }
        }
    }

    // 每フレーム毎のポーリング処理
    // 主なものにパネルのタッチ処理、入力等
    void Update()
    {
        
        // Nothing in the frame loop runs, including the CPU and timers, until the board is active.
        if(FlgActive == false)
        {
            return;
        }
        
        // ポーズ
        if (OLC == null)
        {
            // Keyboard pause toggles only offline, matching the hidden pause button online.
            if (Input.GetButtonDown("Pause"))
            {
                if (FlgPause == false)
                {
                    Pause_Btn.GetComponent<AudioSource>().PlayOneShot(Pause_Btn.GetComponent<AudioSource>().clip);
                    Pause();
                }
                else
                {
                    Btn_Close.GetComponent<AudioSource>().PlayOneShot(Btn_Close.GetComponent<AudioSource>().clip);
                    PauseClose();
                }
            }
        }

        // While paused, input and all timers below are skipped. Time.timeScale is also 0, so
        // deltaTime-based timers and WaitForSeconds coroutines stall too.
        if (FlgPause)
        {
            // ポーズ中
            return;
        }
        

        // ブロック操作
        if (FlgCreate == true)
        {
            // 左右に移動
            if (Input.GetButtonDown("Move Block(Left)"))
            {
                // Moving, dropping, rotating and the block-count toggle are accepted only while
                // FlgCreate is true, which is false for the 0.3 s after each drop.
                SelectPanelLeft();
            }
            if (Input.GetButtonDown("Move Block(Right)"))
            {
                SelectPanelRight();
            }
            // 配置
            if (Input.GetButtonDown("Drop Block"))
            {
                CreateBlock();
            }
            // 入れ替え
            if (Input.GetButtonDown("Change Block"))
            {
                ChangeBlockArray();
            }
            //３コ並び
            if (Input.GetButtonDown("3Block"))
            {
                Block3_Btn.GetComponent<AudioSource>().PlayOneShot(Block3_Btn.GetComponent<AudioSource>().clip);
                Block3();
            }
        }

            // Records where a press began, but only if no touch is pending. SelectPanelLeft/Right
            // then compare against it to tell a tap from a swipe.
            if (Input.GetKeyDown(KeyCode.Mouse0) == true && touchStartPosY == 0f)
            {
                    touchStartPosX = Input.mousePosition.x;
                    touchStartPosY = Input.mousePosition.y;
            }
            // スキル
            if (Input.GetButtonDown("AutoSkill"))
            {
                AutoSkill_Btn.GetComponent<AudioSource>().PlayOneShot(AutoSkill_Btn.GetComponent<AudioSource>().clip);
                AutoSkill();
            }

            // スキル
            if (Input.GetButtonDown("Skill"))
            {
                Skill(PlayerSide);
            }

            // チェインスキル発動
            if (Input.GetButtonDown("Chain Skill"))
            {
                ChainSkill();
            }

        // 敵の行動時間
        if (CPUActTime > 0)
        { 
            // Grace period before the CPU starts acting. It counts down here and is forced to 0
            // the first time the player clears a group.
            CPUActTime -= Time.deltaTime; 
        }

        // All CPU behaviour below runs only for an offline opponent.
        if (CPU != null)
        {
            if (CPUActTime <= 0)
            {
                // CPUActCor ramps linearly from 0 to 1 over CPUActCorTime seconds: with a 2-second
                // ramp, after 0.5 s it is 0.25. Player clears and skills reset it to 0, so rapid
                // play blunts the CPU's reactions.
                if (CPUActCorTime > CPUActCorTimer)
                {
                    CPUActCor = CPUActCorTimer / CPUActCorTime;
                    CPUActCorTimer += Time.deltaTime;
                }
                else
                {
                    CPUActCor = 1;
                }

                // Long player chains slow the CPU in proportion: with CLvChain 10 and Chain 20 the
                // factor is 0.5, so the summon timer runs at half speed and reactions are halved.
                if (Chain > CLvChain)
                {
                    CPUActCor = CPUActCor * ((float)CLvChain / Chain);
                    TimeElapsed_Summon += Time.deltaTime * ((float)CLvChain / Chain);
                }
                else
                {
                    TimeElapsed_Summon += Time.deltaTime;
                }
                
                // When the timer passes the summon interval, the CPU summons a randomly chosen
                // unit on its side and the timer restarts from 0.
                if (TimeElapsed_Summon > CPU.SummonTime)
                {
                    TimeElapsed_Summon = 0;
                    SummonUnit(SummonUnitID(), 550 * PlayerSide, -PlayerSide);
                    // In strong mode each CPU summon also gives the player a free unit of kind 0.
                    if (StrongGame)
                    {
                        SummonUnit(0, 550 * -PlayerSide, PlayerSide);
                    }
                }
                
                // CPUのターン
                TimeElapsed_SP += Time.deltaTime;
                // A non-positive SPUp disables the CPU's timed SP gain altogether, along with the
                // skill roll that rides on it.
                if (TimeElapsed_SP > CPU.SPUp && CPU.SPUp > 0)
                {
                    TimeElapsed_SP = 0;
                    if (NowP02SP + 1 <= P02SP.Count)
                    {
                        NowP02SP++;
                        ChangeHPSP(-1, 2, NowP02SP, 1);
                    }
                    // Each SP tick adds the skill rate to its total; the skill fires only if the
                    // CPU can afford it, the total beats the roll and the skill is off cooldown.
                    SkillUse_P += CPU.SkillUse_P;
                    if (0 <= NowP02SP - Player02.SkillPoint && SkillUse_P > UnityEngine.Random.Range(0, 99) && SkillCool02 == false && true)
                    {
                        SkillUse_P = SkillUse_P - 100;
                        Skill(-PlayerSide);
                    }
                }
            }
        }
        
        // チェイン時画像変更
        if (Chain > 0 && FlgReset == false)
        {
            // 時間表示アップデート
            ChainTimeElapsed += Time.deltaTime;
            // Fraction of the chain window left, from 1 down to 0. With ChainTime 3 and margin 1,
            // after 1 s it is 0.75 (blue), and after 3 s it is 0.25 (red).
            float amount = (ChainTime + ChainMargin - ChainTimeElapsed) / (ChainTime + ChainMargin);
            chain_time.transform.localScale = new Vector2(amount * 1.3f, 0.7f);
            // The bar is blue above 60% left, yellow above 30% and red below.
            if (amount > 0.6)
            {
                chain_time.GetComponent<SpriteRenderer>().color = new Color(0.25f, 0.65f, 1f, 1f);
            }
            else if (amount > 0.3)
            {
                chain_time.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 0f, 1f);
            }
            else
            {
                chain_time.GetComponent<SpriteRenderer>().color = new Color(0.95f, 0.25f, 0.15f, 1f);
            }

            // 時間が経ったらリセット
            if (ChainTimeElapsed > ChainTime + ChainMargin)
            {
                // When the window runs out, a stored chain point is spent automatically to keep
                // the chain alive. Otherwise the chain, its display and its point progress all
                // reset.
                if (ChainCP > 0)
                {
                    ChainSkill();
                }
                else
                {
                    Chain = 0;
                    ChainTimeElapsed = 0;
                    ChainText.SetActive(false);
                    ChainCP = 0;
                    ChainCount = 0;
                    ChangeCP();
                }
            }
        }

        // Counts play time in every mode; it feeds both the CPU ramp below and the endless clock.
        TIMER += Time.deltaTime;
        // In non-endless games past 130 s, every 20 s the CPU gets faster while its summon
        // interval is above 0.5 s.
        if (EndlessLv == -1 && TIMER > 130 && CPU != null && CPU.SummonTime > 0.5f)
        {
            TIMER2 += Time.deltaTime;
            if (TIMER2 > 20f)
            {
                TIMER2 = 0;
                // Each step removes a tenth of the current interval and adds 2 points to every
                // rate; an interval of 3 s becomes 2.7, then 2.43.
                ChangeCPULv(-CPU.SummonTime / 10f, 0, 2);
                Debug.Log("CPUパワーアップ");
            }
        }

        if (EndlessLv >= 0)
        {
            // 1時間になったら止める
            if (TIMER >= 3600)
            {
                // From one hour on, the clock stays frozen at its maximum display.
                m = 59;
                s = 59;
                d = 99;
            }
            else
            {
                // Splits TIMER into minutes, whole seconds and hundredths: 75.42 s gives 1, 15 and
                // about 42, displayed as 01：15.42.
                m = Mathf.Floor(TIMER / 60);
                s = Mathf.Floor(TIMER - 60 * m);
                d = Mathf.Floor((TIMER - 60 * m - s) * 100);
            }
            TimeText.text = m.ToString("00") + "：" + s.ToString("00") + "." + d.ToString("00");
        }


        // Automatic dropping, enabled by a positive AutoSummonTime in _GLOBAL, drops the current
        // preview at that interval through the normal CreateBlock path.
        if (AutoSummonTime > 0f)
        {
            AutoTIMER += Time.deltaTime;
            if(AutoTIMER >= AutoSummonTime)
            {
                AutoTIMER = 0f;
                CreateBlock();
            }
        }
    }

    /// <summary>
    /// Board analysis runs on the physics step, presumably because the blocks settle into their
    /// panels through physics; the panels expose each block's BlockIndex and BlockListIndex.
    /// </summary>
    private void FixedUpdate()
    {
        if (FlgActive == false)
        {
            return;
        }
        //　周囲のブロック判定
        if (AnalyzingCount > 10)
        {
            // Collects every occupied panel below the hidden top row as a possible group seed, and
            // snapshots which block sits in each cell.
            AnalyzingCount = 0;
            AnalysisList = new List<PuzzleBlockPanel>();
            for (int i = 0; i < MaxRow-1; i++)
            {
                for (int j = 0; j < MaxCol; j++)
                {
                    if (PuzzleBlockPanelList[i][j].BlockIndex != -1)
                    {
                        AnalysisList.Add(PuzzleBlockPanelList[i][j]);
                        // Snapshot cells are only written here when occupied; they are cleared
                        // back to -1 when a block in a group is destroyed.
                        PrevPuzzleBlockPanelList[i][j] = PuzzleBlockPanelList[i][j].BlockListIndex;
                    }
                }
            }
            if (AnalysisList.Count > 0)
        {
            // DeleteBlockAll collects every block already reached during this scan, so a group is
            // flood-filled once from its first seed rather than again from each member.
            DeleteBlockAll = new List<int>();
            for (int i = 0; i < AnalysisList.Count; i++)
            {
                int Row = AnalysisList[i].PanelRow;
                int Col = AnalysisList[i].PanelCol;

                // Each new seed starts its own group list containing just itself; Analysis then
                // grows it through same-kind neighbours.
                if (DeleteBlockAll.Contains(PuzzleBlockPanelList[Row][Col].BlockListIndex) == false)
                {
                        DeleteBlock = new List<int>();
                        DeleteBlock.Add(PuzzleBlockPanelList[Row][Col].BlockListIndex);
                        Analysis(Row, Col, PuzzleBlockPanelList, 0);
                    }
            }
        }
        }
        else
        {
            AnalyzingCount += 1;
        }

    }

    // 再帰処理
    // ここで盤面解析・同じブロックの削除をしている
    public void Analysis(int PanelRow, int PanelCol, List<List<PuzzleBlockPanel>> PanelList,int RCount)
    {
        // Depth-first flood fill: from this cell, each of the four neighbours with the same
        // BlockIndex whose block is not yet in DeleteBlock is added to DeleteBlock and
        // DeleteBlockAll and then explored. The caller must create DeleteBlock and DeleteBlockAll
        // first; blocks are identified by their BlockListIndex.
        int Index = PanelList[PanelRow][PanelCol].BlockIndex;
        // The shared counter is reset to this call's depth on entry, because returning children
        // leave it at their parent's value.
        RecursionCount = RCount;

        // 上が同じブロック
        if (PanelRow != MaxRow - 1 && Index == PanelList[PanelRow + 1][PanelCol].BlockIndex)
        {
            // Checking DeleteBlock first keeps the fill from revisiting a block and looping
            // forever between two neighbours.
            if (DeleteBlock.Contains(PanelList[PanelRow + 1][PanelCol].BlockListIndex) == false)
            {
                DeleteBlock.Add(PanelList[PanelRow + 1][PanelCol].BlockListIndex);
                DeleteBlockAll.Add(PanelList[PanelRow + 1][PanelCol].BlockListIndex);
                RecursionCount += 1;
                Analysis(PanelRow + 1, PanelCol, PanelList, RecursionCount);
            }
        }
        // 右が同じブロック
        if (PanelCol != MaxCol - 1 && Index == PanelList[PanelRow][PanelCol + 1].BlockIndex)
        {
            if (DeleteBlock.Contains(PanelList[PanelRow][PanelCol + 1].BlockListIndex) == false)
            {
                DeleteBlock.Add(PanelList[PanelRow][PanelCol + 1].BlockListIndex);
                DeleteBlockAll.Add(PanelList[PanelRow][PanelCol + 1].BlockListIndex);
                RecursionCount += 1;
                Analysis(PanelRow, PanelCol + 1, PanelList, RecursionCount);
            }
        }
        // 下が同じブロック
        if (PanelRow != 0 && Index == PanelList[PanelRow - 1][PanelCol].BlockIndex)
        {
            if (DeleteBlock.Contains(PanelList[PanelRow - 1][PanelCol].BlockListIndex) == false)
            {
                DeleteBlock.Add(PanelList[PanelRow - 1][PanelCol].BlockListIndex);
                DeleteBlockAll.Add(PanelList[PanelRow - 1][PanelCol].BlockListIndex);
                RecursionCount += 1;
                Analysis(PanelRow - 1, PanelCol, PanelList, RecursionCount);
            }
        }
        // 左が同じブロック
        if (PanelCol != 0 && Index == PanelList[PanelRow][PanelCol - 1].BlockIndex)
        {
            if (DeleteBlock.Contains(PanelList[PanelRow][PanelCol - 1].BlockListIndex) == false)
            {
                DeleteBlock.Add(PanelList[PanelRow][PanelCol - 1].BlockListIndex);
                DeleteBlockAll.Add(PanelList[PanelRow][PanelCol - 1].BlockListIndex);
                RecursionCount += 1;
                Analysis(PanelRow, PanelCol - 1, PanelList, RecursionCount);
            }
        }
        // Only the outermost call acts, once the whole group is known. A group needs at least
        // three blocks: an L of three qualifies, two side by side do not.
        if (RecursionCount == 0 && DeleteBlock.Count >= 3)
        {
                // A clear summons a unit of the cleared kind plus a kind-0 unit further back, both
                // for the local player. Blocks and unit kinds share indices into Battle.UnitList.
                SummonUnit(PuzzleBlockList[DeleteBlock[0]].GetComponent<PuzzleBlock>().BlockIndex, 550 * -PlayerSide, PlayerSide);
                SummonUnit(0, 750 * -PlayerSide, PlayerSide);
                // Ends the CPU's opening grace period at the player's first clear.
                CPUActTime = 0;

                if (CPU != null)
                {
                    // CPU reactions to a player clear are scaled by CPUActCor, so rapid clears
                    // give the CPU little chance. Both chances take CPUActCor before it is zeroed.
                    Summon_PSummon_P += CPU.Summon_PSummon_P * CPUActCor;
                    if (CPU.Summon_PSummon == true && Summon_PSummon_P > UnityEngine.Random.Range(0, 99))
                    {
                        Summon_PSummon_P = Summon_PSummon_P - 100;
                        SummonUnit(SummonUnitID(), 550 * PlayerSide, -PlayerSide);
                    }

                    SPUp_PSummon_P += CPU.SPUp_PSummon_P * CPUActCor;
                    CPUActCor = 0;
                    CPUActCorTimer = 0;
                    if (CPU.SPUp_PSummon == true && SPUp_PSummon_P > UnityEngine.Random.Range(0, 99))
                    {
                        SPUp_PSummon_P = SPUp_PSummon_P - 100;
                        if (NowP02SP + 1 <= P02SP.Count)
                        {
                            NowP02SP++;
                        }
                        ChangeHPSP(-1, 2, NowP02SP, 1, false);
                    }
                }

                // Each block in the group is emptied from the snapshot, taken off its kind's count
                // and destroyed. Index is the seed's kind, and every member of the group shares
                // it.
                for (int i = 0; i < DeleteBlock.Count; i++)
                {
                    PrevPuzzleBlockPanelList
                        [PuzzleBlockList[DeleteBlock[i]].GetComponent<PuzzleBlock>().HitPanelRow]
                        [PuzzleBlockList[DeleteBlock[i]].GetComponent<PuzzleBlock>().HitPanelCol] = -1;
                    BlockNum[Index]--;
                    PuzzleBlockList[DeleteBlock[i]].GetComponent<PuzzleBlock>().DestroyBlock();
                }

                GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);

                // Each clear gives the local player one SP. Offline it is drawn directly; online
                // it is sent to OLC for the server to apply.
                if (PlayerSide == 1)
                {
                    NowP01SP++;
                    if (OLC == null)
                    {
                        ChangeHPSP(1, 2, NowP01SP, 1);
                    }
                    else
                    {
                        OLC.ChangeHPSP(1, 2, NowP01SP, 1, true);
                    }
                }
                else
                {
                    NowP02SP++;
                    if (OLC == null)
                    {
                        ChangeHPSP(-1, 2, NowP02SP, 1);
                    }
                    else
                    {
                        OLC.ChangeHPSP(-1, 2, NowP02SP, 1, true);
                    }
                }

                // A group larger than three adds a one-step bonus, so ChangeChain adds 2 to the
                // chain instead of 1.
                int Num01 = 0;
                if (DeleteBlock.Count > 3)
                {
                    Num01 = 1;
                }

                ChangeChain(Num01);
        }
        // Leaves the shared counter one below this call's depth, restoring the parent's value.
        RecursionCount -= 1;
    }

    // チェインによる演出切り替え

    private void ChangeChain(int ChainPlus = 0)
    {
        // Grows the chain and restarts its timer on every clear. Only chains of two or more are
        // shown and earn chain points.
        if (Chain < 9999)
        {
            Chain = Chain + 1 + ChainPlus;
            if (Chain > 9999)
            {
                Chain = 9999;
            }
            // A new record chain can push endless mode up a level immediately.
            if (Chain > MaxChain)
            {
                MaxChain = Chain;
                if (EndlessLv >= 0)
                {
                    LevelUpEndless();
                }
            }

            // Integer division sets the extra window: chain 20 gives 100/100 = 1 second, while
            // chain 21 gives 100/105 = 0, so long chains get a 3-second window instead of 4.
            ChainMargin = 100 / (Chain * 5);
            if (ChainMargin > 1)
            {
                ChainMargin = 1;
            }
        }
        
        // Every clear resets the countdown, including clears made through ChainSkill.
        ChainTimeElapsed = 0;
        if (Chain > 1)
        {
            // 見た目の文字チェンジ
            ChainText.GetComponent<ObjectControl>().FadeIn(ChainText,0.2f);
            int Num1;
            int Num2;
            int Num3;
            int Num4;

            // Splits the chain into its thousands, hundreds, tens and ones digits: 1234 gives 1,
            // 2, 3 and 4.
            Num1 = Chain / 1000;
            Num2 = (Chain - Num1 * 1000) / 100;
            Num3 = (Chain - Num1 * 1000 - Num2 * 100) / 10;
            Num4 = Chain - Num1 * 1000 - Num2 * 100 - Num3 * 10;

            // Clears the upper digit images first, so a shorter number never keeps stale digits
            // from an earlier display.
            ChainText_X0.GetComponent<ChangeImage>().DeleteImage();
            ChainText_X00.GetComponent<ChangeImage>().DeleteImage();
            ChainText_X000.GetComponent<ChangeImage>().DeleteImage();

            if (Chain > 999)
            {
                ChainText_0X.GetComponent<ChangeImage>().ChangeSpriteImage(Num4);
                ChainText_X0.GetComponent<ChangeImage>().ChangeSpriteImage(Num3);
                ChainText_X00.GetComponent<ChangeImage>().ChangeSpriteImage(Num2);
                ChainText_X000.GetComponent<ChangeImage>().ChangeSpriteImage(Num1);
            }
            else if (Chain > 99)
            {
                ChainText_0X.GetComponent<ChangeImage>().ChangeSpriteImage(Num4);
                ChainText_X0.GetComponent<ChangeImage>().ChangeSpriteImage(Num3);
                ChainText_X00.GetComponent<ChangeImage>().ChangeSpriteImage(Num2);
            }
            else if (Chain > 9)
            {
                ChainText_0X.GetComponent<ChangeImage>().ChangeSpriteImage(Num4);
                ChainText_X0.GetComponent<ChangeImage>().ChangeSpriteImage(Num3);
            }
            // The ones digit is set in every case, including chains of 2..9, where no other digit
            // is drawn.
            ChainText_0X.GetComponent<ChangeImage>().ChangeSpriteImage(Num4);

            // The bonus label appears only for clears of more than three blocks.
            if (ChainPlus > 0)
            {
                ChainBonus.SetActive(true);
            }
            else
            {
                ChainBonus.SetActive(false);
            }

            // Refills the timer bar to full width and blue, matching the reset countdown.
            chain_time.transform.localScale = new Vector2(1.3f, 0.7f);
            chain_time.GetComponent<SpriteRenderer>().color = new Color(0.25f, 0.65f, 1f, 1f);

            // チェインCP発動
            ChainCount += (1 + ChainPlus);
            // Points come faster on short chains. Going from chain 2 to 6 adds 5 progress, which
            // earns a point and leaves 6 % 5 = 1. Past chain 11 a point needs 10 progress, past
            // 101 it needs 50 and past 1001 it needs 100.
            if (Chain > 1001)
            {
                if (ChainCount >= 100)
                {
                    ChainCP += 1;
                    ChainCount = Chain % 100;
                }
            }
            else if (Chain > 101)
            {
                if (ChainCount >= 50)
                {
                    ChainCP += 1;
                    ChainCount = Chain % 50;
                }
            }
            else if (Chain > 11)
            {
                if (ChainCount >= 10)
                {
                    ChainCP += 1;
                    ChainCount = Chain % 10;
                }
            }
            else if (Chain > 1)
            {
                if (ChainCount >= 5)
                {
                    ChainCP += 1;
                    ChainCount = Chain % 5;
                }
            }

            // At most five chain points are stored, matching the display pips.
            if (ChainCP > 5)
            {
                ChainCP = 5;
            }

            ChangeCP();
        }
    }

    // 召喚するユニットの抽選
    private int SummonUnitID()
    {
        // Picks the kind of unit the CPU summons. Each of kinds 0..4 starts at 1/5, then kinds 4
        // and 2 are each turned into 0 half the time, so kind 0 ends at 2/5 and kinds 2 and 4 at
        // 1/10 each.
        int a = UnityEngine.Random.Range(0, 5);

        // 槍を出しにくく
        if (a == 4 && UnityEngine.Random.Range(0, 2) == 1)
        {
            a = 0;
        }

        // 真ん中を出しにくく
        if (a == 2 && UnityEngine.Random.Range(0, 2) == 1)
        {
            a = 0;
        }

        // ユニット数の制限
        if (UnitBMax != 5 && a > UnitBMax - 1)
        {
            // With fewer than five kinds in play, an out-of-range pick is rerolled uniformly among
            // the allowed kinds.
            a = UnityEngine.Random.Range(0, UnitBMax);
        }

        // エンドレスは遠距離を出しにくく
        if (EndlessLv > 2 || CLv > 10)
        {
            // In harder endless levels or CPU levels above 10, a kind-4 pick is replaced half the
            // time by one of kinds 0..2.
            if (a > 3)
            {
                if (UnityEngine.Random.Range(0, 2) == 1)
                {
                    a = UnityEngine.Random.Range(0, 3);
                }
            }
        }

        return a;
    }

    // 召喚する
    public void SummonUnit(int SummonId, float BasePosX, int PType)
    {
        // Online, summons go to OLC, which relays them to both clients; nothing is spawned here.
        if (OLC != null)
        {
            OLC.SummonUnit(SummonId, BasePosX, PType);
            return;
        }
        //敵味方X * PTYPE  //敵味方Y
        int a = UnityEngine.Random.Range(-150, -100);
        int b = UnityEngine.Random.Range(-210, -170);

        // Kinds above 2 use a separate jitter range, with -10 and -20 as its bounds, so they
        // appear closer to the base position.
        if (SummonId > 2)
        {
            a = UnityEngine.Random.Range(-10, -20);
        }

        // Units are parented under AllUnits and take their prefab from Battle.UnitList by kind.
        GameObject unit = Instantiate(Battle.GetComponent<Battle>().UnitList[SummonId], AllUnits.transform);
        unit.GetComponent<Character>().UnitNum = UnitNum;


        Vector2 NewPos = AllUnits.transform.position;
        // PType flips the jitter direction for the two sides: base -550 with a = -120 and PType 1
        // gives x -670.
        NewPos.x = BasePosX + a * PType;
        NewPos.y = b;

        unit.transform.position = NewPos;
        unit.GetComponent<Character>().MoveStartPos(PType);

        // Each summon bumps the serial number and adds one unit of this kind to the side's tally.
        UnitNum += 1;

        CountUnit(PType, SummonId, 1);
    }

    // ユニットの個数群集計
    public void CountUnit(int PType, int UIndex, int Count)
    {
        // A negative Count reports units knocked out, and its size is added to that kind's KO
        // total.
        if (Count < 0)
        {
            KoUnit[UIndex] += (0 - Count);
        }

        // 行動不能になった時にバトルに通知
        if (PType == 1)
        {

            // Per-side, per-kind tallies live on Battle. The kind's icon is hidden when its tally
            // reaches 0 and shown again when a summon raises it.
            Battle.GetComponent<Battle>().P01Unit[UIndex] += Count;

            // A decrease that leaves units alive changes nothing in the display.
            if (Battle.GetComponent<Battle>().P01Unit[UIndex] == 0)
            {
                Battle.GetComponent<Battle>().ChangeUnitDisp(PType, UIndex, false, false);
            }
            else if (Battle.GetComponent<Battle>().P01Unit[UIndex] > 0 && Count > 0)
            { 
                Battle.GetComponent<Battle>().ChangeUnitDisp(PType, UIndex, true, true);
            }
        }
        else
        {
            Battle.GetComponent<Battle>().P02Unit[UIndex] += Count;

            if (Battle.GetComponent<Battle>().P02Unit[UIndex] == 0)
            {
                Battle.GetComponent<Battle>().ChangeUnitDisp(PType, UIndex, false, false);
            }
            else if (Battle.GetComponent<Battle>().P02Unit[UIndex] > 0 && Count > 0)
            {
                Battle.GetComponent<Battle>().ChangeUnitDisp(PType, UIndex, true,true);
            }

            // In endless mode every opponent unit knocked out counts toward the K.O score and may
            // raise the level.
            if (EndlessLv >= 0 && Count < 0)
            {
                UnitKOCount -= Count;
                KOText.text = UnitKOCount + "  K.O";
                LevelUpEndless();
            }
        }
    }

    /// <summary>
    /// Works out the endless level from the best chain and the KO count, whichever threshold is met
    /// first from the top: 45 KOs with a best chain of 12 gives level 2. The matching difficulty
    /// step is applied only when the level changes.
    /// </summary>
    private void LevelUpEndless()
    {
        float CLvSuTime = 0f;
        float CLvSPTime = 0f;
        int CLvP = 0;

        int LvNum = 0;
        // A best chain of 1000 or 500 is the only way to reach levels 7 and 6; KOs count only up
        // to level 5.
        if (MaxChain >= 1000)
        {
            LvNum = 7;
        }
        else if (MaxChain >= 500)
        {
            LvNum = 6;
        }
        else if (UnitKOCount >= 300 || MaxChain >= 100)
        {
            LvNum = 5;
        }
        else if (UnitKOCount >= 100 || MaxChain >= 50)
        {
            LvNum = 4;
        }
        else if (UnitKOCount >= 60 || MaxChain >= 25)
        {
            LvNum = 3;
        }
        else if (UnitKOCount >= 30 || MaxChain >= 15)
        {
            LvNum = 2;
        }
        else if (UnitKOCount >= 10 || MaxChain >= 10)
        {
            LvNum = 1;
        }

        // Difficulty steps stack through ChangeCPULv, so each level's offsets add to those applied
        // before.
        if (LvNum != EndlessLv)
        {
            EndlessLv = LvNum;
            switch (EndlessLv)
            {
                case 1:
                    // 一番優しい
                    CLvSuTime = -1;
                    CLvSPTime = 0f;
                    CLvP = 20;
                    UnitBMax = 4;
                    // Levels 1 and 2 unlock a fourth and then a fifth block kind; BlockNum gains a
                    // slot each time so its length keeps matching UnitBMax.
                    BlockNum.Add(0);
                    CPUActCorTime = 3.0f;
                    ChangeCPULv(CLvSuTime, CLvSPTime, CLvP);
                    TimerBG.GetComponent<ChangeImage>().ChangeSpriteImage(EndlessLv);
                    break;
                case 2:
                    // 簡単
                    CLvSuTime = -1;
                    CLvSPTime = 0f;
                    CLvP = 0;
                    UnitBMax = 5;
                    BlockNum.Add(0);
                    CPUActCorTime = 2.0f;
                    ChangeCPULv(CLvSuTime, CLvSPTime, CLvP);
                    TimerBG.GetComponent<ChangeImage>().ChangeSpriteImage(EndlessLv);
                    break;
                case 3:
                    // 普通に難しい
                    CLvSuTime = 0f;
                    CLvSPTime = 0f;
                    CLvP = 10;
                    CPUActCorTime = 2.0f;
                    ChangeCPULv(CLvSuTime, CLvSPTime, CLvP);
                    TimerBG.GetComponent<ChangeImage>().ChangeSpriteImage(EndlessLv);
                    break;
                case 4:
                    CLvSuTime = -1;
                    CLvSPTime = 0f;
                    CLvP = 20;
                    CPUActCorTime = 0.4f;
                    ChangeCPULv(CLvSuTime, CLvSPTime, CLvP);
                    TimerBG.GetComponent<ChangeImage>().ChangeSpriteImage(EndlessLv);
                    break;
                case 5:
                    CLvSuTime = -0.5f;
                    CLvSPTime = 0f;
                    CLvP = 0;
                    CPUActCorTime = 0.2f;
                    ChangeCPULv(CLvSuTime, CLvSPTime, CLvP);
                    TimerBG.GetComponent<ChangeImage>().ChangeSpriteImage(EndlessLv);
                    break;
                default:
                    TimerBG.GetComponent<ChangeImage>().ChangeSpriteImage(EndlessLv);
                    break;
            }
        }
    }

    /// <summary>
    /// Starts a board wipe unless one is already running. While FlgReset is set, drops and the
    /// chain timer are held.
    /// </summary>
    public void ResetPuzzle()
    {
        if (FlgReset == false)
        {
            FlgReset = true;
            StartCoroutine(DeleteAllBlock());
        }
    }

    /// <summary>
    /// Waits half a second, destroys every block, zeroes the kind counts, waits again so the effect
    /// finishes, then sends a penalty attack and releases the board.
    /// </summary>
    IEnumerator DeleteAllBlock()
    {
        // 一旦停止
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < PuzzleBlockList.Count; i++)
        {
            if (PuzzleBlockList[i] != null)
            {
                PuzzleBlockList[i].GetComponent<PuzzleBlock>().DestroyBlock2();
            }
        }
        gameObject.GetComponent<AudioSource>().PlayOneShot(gameObject.GetComponent<AudioSource>().clip);

        // The counts are rebuilt at the current UnitBMax, so a board wipe also resizes them after
        // an endless level-up.
        BlockNum = new List<int>();
        for (int i = 0; i < UnitBMax; i++)
        {
            BlockNum.Add(0);
        }
        // 一旦停止（演出を終わらせてからペナルティ
        yield return new WaitForSeconds(0.5f);
        // The penalty is sent for the local player, who caused the wipe.
        Penalty(PlayerSide);
        FlgReset = false;
    }

    // ペナルティの召喚
    public void Penalty(int Ptype,bool ServerCommand = false)
    {
        // Online requests go to the server first. As side 1 this returns and waits for the
        // server's echo (ServerCommand true); as side -1 it also runs locally right away.
        if (OLC != null && ServerCommand == false)
        {
            if (PlayerSide == 1)
            {
                OLC.Penalty(1);
                return;
            }
            else
            {
                OLC.Penalty(-1);
            }
        }

        // The local player's own penalty is delayed by DelayTime online, while penalties for the
        // other side start at once.
        if (OLC != null &&
            ((PlayerSide == 1 && Ptype == 1) ||
            (PlayerSide == -1 && Ptype == -1)))
        {
            StartCoroutine(DoPenalty(DelayTime,Ptype));
        }
        else
        {
            StartCoroutine(DoPenalty(0, Ptype));
        }
    }

    /// <summary>
    /// Spawns the penalty effect, aims it using the opposite side's sign and destroys it after one
    /// second.
    /// </summary>
    IEnumerator DoPenalty(float WaitTime, int Ptype)
    {
        yield return new WaitForSeconds(WaitTime);
        GameObject _Effect_Penalty = Instantiate(Effect_Penalty, new Vector2(0, 0), Quaternion.identity);
        // The effect is given -Ptype, the side opposite the one that caused the penalty.
        _Effect_Penalty.GetComponent<AttackEffect>().PType = -Ptype;
        _Effect_Penalty.GetComponent<AttackEffect>().MoveStartPos();
        Destroy(_Effect_Penalty, 1.0f);
    }

    // パネルを右に進める
    public void SelectPanelRightBtn()
    {

        // Button presses clear any pending touch so the click is not also read as the start of a
        // swipe.
        touchStartPosX = 0f;
        touchStartPosY = 0f;

        // The leftmost selected column can go only as far as the preview still fits: with three
        // blocks the limit is column 12, covering columns 12..14.
        if (SelectPanelCol < MaxCol- 1 -( PanelShadow.Count - 1))
        {
            SelectPanelCol += 1;
            PanelShadow[0].GetComponent<AudioSource>().PlayOneShot(PanelShadow[0].GetComponent<AudioSource>().clip);
            MovePanelShadow();
        }
        
    }

    /// <summary>
    /// Keyboard or touch entry for a right move. A pending touch that has moved farther than
    /// TouchSwipe is a swipe instead: rotate if released on the left half of the screen, drop if on
    /// the right.
    /// </summary>
    public void SelectPanelRight()
    {
        // While the board is inactive or a drop is settling, any pending touch is discarded so it
        // cannot become a swipe later.
        if(FlgActive == false || FlgCreate == false)
        {
            touchStartPosX = 0f;
            touchStartPosY = 0f;
            return;
        }

        // A start Y of 0 means no touch is pending, so this test only runs for a press recorded in
        // Update.
        if (touchStartPosY != 0f)
        {
            touchEndPosX = Input.mousePosition.x;
            touchEndPosY = Input.mousePosition.y;

            // swipe
            if (Mathf.Abs(touchStartPosY - touchEndPosY) > TouchSwipe || Mathf.Abs(touchStartPosX - touchEndPosX) > TouchSwipe)
            {
                touchStartPosX = 0f;
                touchStartPosY = 0f;

                // Uses the current pointer position, not the start, to pick the action.
                if (Input.mousePosition.x <= Screen.width / 2)
                {
                    ChangeBlockArray();
                }
                else
                {
                    CreateBlock();
                }

                return;
            }
        }

        // A short touch or a key press just moves the selection right by one.
        SelectPanelRightBtn();
        
    }

    // パネルを左に進める
    public void SelectPanelLeftBtn()
    {
        touchStartPosX = 0f;
        touchStartPosY = 0f;

        // Stops at column 0; a move plays the click sound on the first preview slot and redraws
        // the highlight.
        if (0 < SelectPanelCol)
        {
            SelectPanelCol -= 1;
            PanelShadow[0].GetComponent<AudioSource>().PlayOneShot(PanelShadow[0].GetComponent<AudioSource>().clip);
            MovePanelShadow();
        }
    }

    /// <summary>
    /// Same as SelectPanelRight, with a plain press moving the selection left instead.
    /// </summary>
    public void SelectPanelLeft()
    {
        if(FlgActive == false || FlgCreate == false)
        {
            touchStartPosX = 0f;
            touchStartPosY = 0f;
            return;
        }

        if (touchStartPosY != 0f)
        {
            touchEndPosX = Input.mousePosition.x;
            touchEndPosY = Input.mousePosition.y;

            // swipe
            if (Mathf.Abs(touchStartPosY - touchEndPosY) > TouchSwipe || Mathf.Abs(touchStartPosX - touchEndPosX) > TouchSwipe)
            {
                touchStartPosX = 0f;
                touchStartPosY = 0f;

                if (Input.mousePosition.x <= Screen.width / 2)
                {
                    ChangeBlockArray();
                }
                else
                {
                    CreateBlock();
                }

                return;
            }
        }

        SelectPanelLeftBtn();
        
    }

    // で、この並びを見せるパネルを動かす
    // 覚書「return new Vector2(-336 + 48 * j, 48 + 48 * i)」
    private void MovePanelShadow()
    {
        // Darkens every visible panel, then lightens the selected columns and slides the preview
        // sprites over them. The selection must keep SelectPanelCol + slot index within MaxCol, or
        // the column lookup runs off the grid.
        for (int i = 0; i < MaxCol; i++)
        {
            for (int j = 0; j < MaxRow - 1; j++)
            {
                PuzzleBlockPanelList[j][i].GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 1f);
            }
        }

        for (int i = 0; i < PanelShadow.Count; i++)
        {
            Vector2 NewPos = PanelShadow[i].transform.position;
            // Uses the same x formula as the grid in Start, so slot i sits over column
            // SelectPanelCol + i.
            NewPos.x = -336 + 48 * SelectPanelCol + 48 * i;
            PanelShadow[i].transform.position = NewPos;

            // 選択中の列を明るくする
            for (int j = 0; j < MaxRow - 1; j++)
            {
                    // Rows 0..MaxRow-2 only; the hidden top row stays transparent.
                    PuzzleBlockPanelList[j][SelectPanelCol + i].GetComponent<SpriteRenderer>().color = new Color(0.8f, 0.8f, 0.8f, 1f);
            }
        }
    }

    // ブロックを落とす
    public void CreateBlockBtn()
    {
        // Clears any pending touch so the button click is not taken as a swipe.
        touchStartPosX = 0f;
        touchStartPosY = 0f;
        CreateBlock();
    }

    /// <summary>
    /// Drops the current preview at the selected columns, provided the board is active.
    /// </summary>
    public void CreateBlock()
    {
        if (FlgActive == false)
        {
            return;
        }
        CreatePuzzleBlock(PuzzleBlock, PuzzleBlockList, PuzzleBlockPanelList, SelectPanelCol);
    }

    /// <summary>
    /// Spawns one block per preview slot above the selected columns, counts it in BlockNum and
    /// stores it in BlockList, where its position becomes the BlockListIndex that Analysis uses to
    /// identify it.
    /// </summary>
    public void CreatePuzzleBlock(GameObject Block, List<GameObject> BlockList, List<List<PuzzleBlockPanel>> PanelList,int PanelCol)
    {
        if (FlgReset || FlgCreate == false)
        {
            return;
        }
        // Locks further drops; CreateInterval unlocks them after 0.3 s and rolls the next preview.
        FlgCreate = false;

        Fall_Btn.GetComponent<AudioSource>().PlayOneShot(Fall_Btn.GetComponent<AudioSource>().clip);
        StartCoroutine(CreateInterval(0.3f));

        // 管轄外から表示する
        for (int i = 0; i < PanelShadow.Count; i++)
        {
                // 見える用のブロック作る
            var _PuzzleBlock = Instantiate(Block, new Vector3(-336 + 48 * (PanelCol + i), 337f), Quaternion.identity);

            // The block's sprite and kind both come from the preview slot's pending kind.
            _PuzzleBlock.GetComponent<SpriteRenderer>().sprite = Battle.GetComponent<Battle>().UnitList[NextBlockIndex[i]].GetComponent<CharacterSet>().Block;
            _PuzzleBlock.GetComponent<PuzzleBlock>().BlockIndex = NextBlockIndex[i];

            // リストに放り込む
            BlockNum[NextBlockIndex[i]] += 1;

            // Looks for a free slot left by a destroyed block; the scan keeps the last null it
            // finds.
            int a = 0;
            for (int j = 0; j < BlockList.Count; j++)
            {
                if (BlockList[j] == null)
                {
                    a = j;
                }
            }

            // Slot 0 is never reused, because a value of 0 also means no free slot was found.
            if (a != 0)
            {
                _PuzzleBlock.GetComponent<PuzzleBlock>().BlockListIdex = a;
                BlockList[a] = _PuzzleBlock;
            }
            else
            {
                // Otherwise the block goes at the end, and BlockListIndex, tracking the list
                // length, moves on.
                _PuzzleBlock.GetComponent<PuzzleBlock>().BlockListIdex = BlockListIndex;
                BlockList.Add(_PuzzleBlock);
                BlockListIndex += 1;
            }

            // パネルの影を消す
            PanelShadow[i].GetComponent<SpriteRenderer>().color = new Color(255f, 255f, 255f, 0f);
        }
    }

    /// <summary>
    /// Ends the drop lockout after DelayTime seconds and fills the preview with new blocks.
    /// </summary>
    IEnumerator CreateInterval(float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);
        // Unlocking before rolling means a press in the same frame drops the blocks just rolled.
        FlgCreate = true;
        GetNextBlock(5);
    }

    /// <summary>
    /// Rolls the next kind for every preview slot, shows their sprites and tints, then redraws the
    /// highlight.
    /// </summary>
    void GetNextBlock(int range = 5)
    {

        // With automatic dropping on, every slot gets the same random kind.
        if (AutoSummonTime > 0f)
        {
            range = 0;
        }

        int Num1 = 0;
        // range == 0 連打防止のため

        if (range == 0)
        {
            // One shared kind for all slots, used in the automatic-drop mode.
            Num1 = UnityEngine.Random.Range(0, UnitBMax);
        }

        // 出しすぎているユニットがないか確認
        int MaxBlockNum = 0;
        int MaxBlockNumIndex = 0;
        // Finds the kind with the most blocks on the board. Ties and an empty board both resolve
        // to the lowest index (0).
        for (int i = 0; i < BlockNum.Count; i++)
        {
            if (MaxBlockNum < BlockNum[i])
            {
                MaxBlockNumIndex = i;
                MaxBlockNum = BlockNum[i];
            }
        }


        // 次の組み合わせ生成
        for (int i = 0; i < PanelShadow.Count; i++)
        {
            if (range == 0)
            {
                NextBlockIndex[i] = Num1;
            }
            else
            {
                // Each slot first gets a uniform random kind among the UnitBMax allowed.
                NextBlockIndex[i] = UnityEngine.Random.Range(0, UnitBMax);

                // Slot 2 copies slot 1. Slot 1 becomes the most common kind whenever slot 0 is not
                // already that kind, which makes three-block groups easier to build.
                if (i == 2)
                {
                    NextBlockIndex[i] = NextBlockIndex[i - 1];
                }
                else if (i == 1)
                {
                    // 多いキャラを守る
                    if (NextBlockIndex[0] != MaxBlockNumIndex ||
                        UnityEngine.Random.Range(0, 100) > 50 - 300 / (Chain + 1))
                    {
                        // When slot 0 is already the most common kind, slot 1 keeps its random
                        // kind only if the roll fails. The threshold 50 - 300/(Chain+1), by
                        // integer division, is -250 at chain 0 (never fails), 20 at chain 9 and 49
                        // at chain 299.
                        NextBlockIndex[i] = MaxBlockNumIndex;
                    }
                }
            }
                    
            PanelShadow[i].GetComponent<SpriteRenderer>().sprite = Battle.GetComponent<Battle>().UnitList[NextBlockIndex[i]].GetComponent<CharacterSet>().Block;
            // A short-lived sparkle marks each freshly rolled slot.
            GameObject _Effect_PuzzleCreate = Instantiate(Effect_PuzzleCreate, PanelShadow[i].transform);
            Destroy(_Effect_PuzzleCreate, 0.6f);

            // Each kind 0..4 gets its own half-transparent tint on its preview slot; other kinds
            // keep the previous colour.
            switch (NextBlockIndex[i])
            {
                case 0:
                    PanelShadow[i].GetComponent<SpriteRenderer>().color = new Color(255f, 255f, 255f, 0.5f);
                    break;
                case 1:
                    PanelShadow[i].GetComponent<SpriteRenderer>().color = new Color(255f, 0f, 0f, 0.5f);
                    break;
                case 2:
                    PanelShadow[i].GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 255f, 0.5f);
                    break;
                case 3:
                    PanelShadow[i].GetComponent<SpriteRenderer>().color = new Color(255f, 255f, 0f, 0.5f);
                    break;
                case 4:
                    PanelShadow[i].GetComponent<SpriteRenderer>().color = new Color(0f, 255f, 0f, 0.5f);
                    break;
                default:
                    break;
            }
        }
        MovePanelShadow();
    }

    /// <summary>
    /// Clears any pending touch, then rotates the preview.
    /// </summary>
    public void ChangeBlockArrayBtn()
    {
        touchStartPosX = 0f;
        touchStartPosY = 0f;
        ChangeBlockArray();
    }

    /// <summary>
    /// Rotates the preview one step right, wrapping the last slot to the front: [A, B, C] becomes
    /// [C, A, B], and [A, B] becomes [B, A].
    /// </summary>
    public void ChangeBlockArray()
    {
            PanelShadow[0].GetComponent<AudioSource>().PlayOneShot(PanelShadow[0].GetComponent<AudioSource>().clip);

            // The last slot's kind is saved before the shift overwrites it, and then placed in
            // slot 0.
            int FirstBlockIndex = NextBlockIndex[NextBlockIndex.Count-1];

            for (int i = NextBlockIndex.Count - 1; 0 <= i; i--)
            {
                if (0 <= i - 1)
                {
                    NextBlockIndex[i] = NextBlockIndex[i - 1];
                }
                else
                {
                    NextBlockIndex[i] = FirstBlockIndex;
                }
            }

            // 入れ替え後のブロック情報再格納
            for (int i = 0; i < PanelShadow.Count; i++)
            {
                // Redraws each slot's sprite and tint to match its new kind.
                PanelShadow[i].GetComponent<SpriteRenderer>().sprite = Battle.GetComponent<Battle>().UnitList[NextBlockIndex[i]].GetComponent<CharacterSet>().Block;
            
                switch (NextBlockIndex[i])
                {
                case 0:
                    PanelShadow[i].GetComponent<SpriteRenderer>().color = new Color(255f, 255f, 255f, 0.5f);
                    break;
                case 1:
                    PanelShadow[i].GetComponent<SpriteRenderer>().color = new Color(255f, 0f, 0f, 0.5f);
                    break;
                case 2:
                    PanelShadow[i].GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 255f, 0.5f);
                    break;
                case 3:
                    PanelShadow[i].GetComponent<SpriteRenderer>().color = new Color(255f, 255f, 0f, 0.5f);
                    break;
                case 4:
                    PanelShadow[i].GetComponent<SpriteRenderer>().color = new Color(0f, 255f, 0f, 0.5f);
                    break;
                default:
                    break;
                }
        }
        MovePanelShadow();
    }

    // おじゃまユニット召喚
    public void SkillBtn(int Ptype = 1)
    {
        // The Ptype argument is not used; the button always asks for the local player's skill.
        touchStartPosX = 0f;
        touchStartPosY = 0f;
        Skill(PlayerSide);
    }

    /// <summary>
    /// Ptype names the side relative to the caller. Offline it is multiplied by PlayerSide, so
    /// Skill(PlayerSide) always means Player01 (-1 × -1 = 1) and Skill(-PlayerSide) means Player02;
    /// online it is taken as given.
    /// </summary>
    public void Skill(int Ptype = 1,bool ServerCommand = false)
    {
        if (OLC == null)
        {
            Ptype *= PlayerSide;
        }

            // Cooldown blocks only the local player's side here; the CPU's callers check
            // SkillCool02 themselves.
            if (FlgActive == false ||
                (PlayerSide == 1 && Ptype == 1 && SkillCool01 == true) ||
                (PlayerSide == -1 && Ptype == -1 && SkillCool02 == true))
            {
                return;
            }

        Character P;
        int NowSP;
        if (Ptype == 1)
        {
            P = Player01;
            NowSP = NowP01SP;
        }
        else
        {
            P = Player02;
            NowSP = NowP02SP;
        }

        // Online, an affordable local skill is requested from the server. As side 1 it returns, and
        // the skill runs when the server echoes it back with ServerCommand set (that echo skips the
        // SP check); as side -1 it also falls through and runs here.
        if (OLC != null && ServerCommand == false)
        { 
            if (PlayerSide == 1)
            {
                P = Player01;
                NowSP = NowP01SP;
                if (0 <= NowSP - P.SkillPoint)
                {
                    OLC.Skill(1);
                }
                return;
            }
            else
            {
                P = Player02;
                NowSP = NowP02SP;
                if (0 <= NowSP - P.SkillPoint)
                {
                    OLC.Skill(-1);
                }
            }
        }

        // The skill runs if SP covers its cost or the server ordered it. The local player's skill
        // is delayed by DelayTime online, so the effect lines up with the remote client.
        if (0 <= NowSP - P.SkillPoint || ServerCommand)
        {
            if (OLC != null &&
                ((PlayerSide == 1 && Ptype == 1) ||
            (PlayerSide == -1 && Ptype == -1)))
            {
                StartCoroutine(DoSkill(DelayTime, Ptype, P, NowSP));
            }
            else
            {
                StartCoroutine(DoSkill(0, Ptype, P, NowSP));
            }
        }
    }

    /// <summary>
    /// Waits, marks the side's skill as cooling, takes its SP cost where this client owns that
    /// value, and starts the cooldown. For Player01 it also lets the CPU react, then plays the
    /// character's skill.
    /// </summary>
    IEnumerator DoSkill(float WaitTime, int Ptype, Character Chara, int NowSP)
    {
        yield return new WaitForSeconds(WaitTime);
        if (Ptype == 1)
        {
            // スキルを使用
            SkillCool01 = true;
            // Only the seat that owns Player01 subtracts its SP here. When Ptype is 1 but
            // PlayerSide is -1, the other client applies the cost.
            if (PlayerSide == 1)
            {
                NowP01SP -= Chara.SkillPoint;
                NowSP = NowP01SP;
                ChangeHPSP(1, 2, NowSP, -1);
            }
            if (Ptype == PlayerSide)
            {
                Skill_Btn.GetComponent<Image>().sprite = Skill_Btn.GetComponent<ChangeImage>().ImageList[1];
            }
            // The CPU's reaction to a player skill adds ten points per skill-cost point to each
            // roll: a cost of 3 adds 30. Unlike the rates, this bonus is not accumulated.
            if (CPU != null)
            {
                Summon_PSkill_P += CPU.Summon_PSkill_P * CPUActCor;
                if (CPU.Summon_PSkill == true && Summon_PSkill_P + Chara.SkillPoint * 10 > UnityEngine.Random.Range(0, 99))
                {
                    Summon_PSkill_P = Summon_PSkill_P - 100;
                    SummonUnit(SummonUnitID(), 550 * PlayerSide, -PlayerSide);
                }

                SPUp_PSkill_P += CPU.SPUp_PSkill_P * CPUActCor;
                // The reaction scale is read for both rolls before it is reset, so the CPU's
                // reaction ramp restarts after every player skill.
                CPUActCor = 0;
                CPUActCorTimer = 0;
                if (CPU.SPUp_PSkill == true && SPUp_PSkill_P + Chara.SkillPoint * 10 > UnityEngine.Random.Range(0, 99))
                {
                    SPUp_PSkill_P = SPUp_PSkill_P - 100;
                    if (NowP02SP + 1 <= P02SP.Count)
                    {
                        NowP02SP++;
                    }
                    ChangeHPSP(-1, 2, NowP02SP, 1, false);
                }
            }
            // Cooldown length comes from the character's skill display and interval timings; see
            // SkillReload01.
            StartCoroutine(SkillReload01(1));
        }
        else
        {
            // スキルを使用
            SkillCool02 = true;
            // Player02's SP is charged offline, or online when the local player is seat -1; online
            // the change goes to OLC so both clients see it.
            if (PlayerSide == -1 || OLC == null)
            {
                NowP02SP -= Chara.SkillPoint;
                NowSP = NowP02SP;
                if (OLC == null)
                {
                    ChangeHPSP(-1, 2, NowSP, -1, true);
                }
                else
                {
                    OLC.ChangeHPSP(-1, 2, NowSP, 1, true);
                }
                
            }
            if (Ptype == PlayerSide)
            {
                Skill_Btn.GetComponent<Image>().sprite = Skill_Btn.GetComponent<ChangeImage>().ImageList[1];
            }
            StartCoroutine(SkillReload02(-1));
        }
        // The actual attack is left to the Character; everything above is cost, cooldown and CPU
        // response.
        Chara.SkillAttack01();
    }

    /// <summary>
    /// Ends Player01's cooldown after the skill's start delay, display time and interval have all
    /// passed, then relights the skill button if SP still covers the cost.
    /// </summary>
    IEnumerator SkillReload01(int Ptype)
    {
        Character Chara = Player01;
        // Uses WaitForSeconds, so the cooldown pauses along with Time.timeScale while the game is
        // paused.
        yield return new WaitForSeconds(Chara.SE01_DispStart + Chara.SE01_DispTime + Chara.SE01_Interval);
        SkillCool01 = false;

        if (0 <= NowP01SP - Chara.SkillPoint)
        {
            if (Ptype == PlayerSide)
            {
                Skill_Btn.GetComponent<Image>().sprite = Skill_Btn.GetComponent<ChangeImage>().ImageList[0];
            }
        }
    }

    /// <summary>
    /// Same cooldown for Player02; the button is relit only when the local player is seat -1.
    /// </summary>
    IEnumerator SkillReload02(int Ptype)
    {
        Character Chara = Player02;
        yield return new WaitForSeconds(Chara.SE01_DispStart + Chara.SE01_DispTime + Chara.SE01_Interval);
        SkillCool02 = false;
        if (0 <= NowP02SP - Chara.SkillPoint)
        {
            if (Ptype == PlayerSide)
            {
                Skill_Btn.GetComponent<Image>().sprite = Skill_Btn.GetComponent<ChangeImage>().ImageList[0];
            }
        }
    }

    /// <summary>
    /// Clears any pending touch, then pauses.
    /// </summary>
    public void PauseBtn() {
        touchStartPosX = 0f;
        touchStartPosY = 0f;
        Pause();
    }
    /// <summary>
    /// Shows the result and pause overlays with text in the _GLOBAL language, and stops scaled
    /// time. Nothing happens when the board is inactive.
    /// </summary>
    public void Pause()
    {
        if(FlgActive == false)
        {
            return;
        }
        FlgPause = true;
        Battle.GetComponent<Battle>().ViewResult.SetActive(true);
        if (_GLOBAL.GetComponent<_GLOBAL>().Lang == 0)
        {
            PauseText.text = "一時停止中...";
        }
        else
        {
            PauseText.text = "Paused …";
        }
        // In story battles the Battle_CS_Btn on the result view is hidden while paused.
        if (_GLOBAL.GetComponent<_GLOBAL>().StoryID >= 0)
        {
            Battle.GetComponent<Battle>().Battle_CS_Btn.SetActive(false);
        }
        ViewPause.SetActive(true);
        // With timeScale 0, deltaTime is 0 and every WaitForSeconds coroutine (drop lockout,
        // cooldowns, resets) is frozen until PauseClose.
        Time.timeScale = 0f;
    }

    /// <summary>
    /// Undoes Pause: hides both overlays and restores normal time. It too is ignored while the
    /// board is inactive.
    /// </summary>
    public void PauseClose()
    {
        if (FlgActive == false)
        {
            return;
        }
        FlgPause = false;
        ViewPause.SetActive(false);
        Battle.GetComponent<Battle>().ViewResult.SetActive(false);
        Time.timeScale = 1f;
    }

    public void AutoSkillBtn()
    {
        touchStartPosX = 0f;
        touchStartPosY = 0f;
        AutoSkill();
    }

    // 自動でスキルするか切り替える
    public void AutoSkill()
    {
        // Ignored unless the board is active.
        if (FlgActive == false)
        {
            return;
        }
        // Flips automatic skill use and stores the choice: 0 means on and 1 means off, the same
        // encoding Start reads.
        FlgAutoSkill = !FlgAutoSkill;
        if (FlgAutoSkill == true)
        {
            AutoSkill_Btn.GetComponent<Image>().sprite = AutoSkill_Btn.GetComponent<ChangeImage>().ImageList[0];
            PlayerPrefs.SetInt("AutoSkill", 0);
        }
        else
        {
            AutoSkill_Btn.GetComponent<Image>().sprite = AutoSkill_Btn.GetComponent<ChangeImage>().ImageList[1];
            PlayerPrefs.SetInt("AutoSkill", 1);
        }
    }

    /// <summary>
    /// Clears any pending touch, then toggles between two and three preview blocks.
    /// </summary>
    public void Block3Btn()
    {
        touchStartPosX = 0f;
        touchStartPosY = 0f;
        Block3();
    }

    // 3ブロックにするのか２ブロックにするか
    public void Block3()
    {
        // Ignored unless the board is active.
        if (FlgActive == false)
        {
            return;
        }
        Flg3Block = !Flg3Block;

        // Rebuilds the preview list for the new count and stores the choice: 0 means three blocks
        // and 1 means two.
        PanelShadow = new List<GameObject>();
        if (Flg3Block == true)
        {
            Block3_Btn.GetComponent<Image>().sprite = Block3_Btn.GetComponent<ChangeImage>().ImageList[0];
            PlayerPrefs.SetInt("Block3", 0);
            PanelShadow03.SetActive(true);

            PanelShadow.Add(PanelShadow01);
            PanelShadow.Add(PanelShadow02);
            PanelShadow.Add(PanelShadow03);
            // At column 13 a third block would fall off the grid, so switching to three moves the
            // selection one column left first.
            if (SelectPanelCol == MaxCol - 2)
            {
                SelectPanelLeftBtn();
            }
        }
        else
        {
            Block3_Btn.GetComponent<Image>().sprite = Block3_Btn.GetComponent<ChangeImage>().ImageList[1];
            PlayerPrefs.SetInt("Block3", 1);

            PanelShadow.Add(PanelShadow01);
            PanelShadow.Add(PanelShadow02);
            PanelShadow03.SetActive(false);
        }
        // The pending kinds are discarded and rolled again, so the list length matches the new
        // slot count.
        NextBlockIndex = new List<int>();
        for (int i = 0; i < PanelShadow.Count; i++)
        {
            NextBlockIndex.Add(0);
        }
        GetNextBlock(5);
        MovePanelShadow();

    }

    // Chain

    public void ChainSkill()
    {
        // Spends one stored chain point to clear the most common kind from the board. FlgReset
        // blocks drops, the chain timer and a second use until the effect finishes.
        if (FlgReset == false && FlgActive == true && ChainCP > 0)
        {
            // Setting the flag before the coroutine starts keeps a second call in the same frame
            // from spending another point.
            FlgReset = true;
            ChainCP--;
            if (ChainCP < 0)
            {
                ChainCP = 0;
            }

            ChangeCP();

            GameObject _Effect_Chain = Instantiate(ChainEffect, new Vector2(0, 0), Quaternion.identity);
            StartCoroutine(DeleteChainBlock(_Effect_Chain));
            MasterFlg = false;
        }
    }

    /// <summary>
    /// Plays the effect's sound three times over about half a second, fades the effect out, then
    /// destroys every block of the most common kind.
    /// </summary>
    IEnumerator DeleteChainBlock(GameObject _Effect_Chain)
    {
        _Effect_Chain.GetComponent<AudioSource>().PlayOneShot(_Effect_Chain.GetComponent<AudioSource>().clip);
        yield return new WaitForSeconds(0.1f);
        _Effect_Chain.GetComponent<AudioSource>().PlayOneShot(_Effect_Chain.GetComponent<AudioSource>().clip);
        yield return new WaitForSeconds(0.1f);
        _Effect_Chain.GetComponent<AudioSource>().PlayOneShot(_Effect_Chain.GetComponent<AudioSource>().clip);
        yield return new WaitForSeconds(0.3f);
        _Effect_Chain.GetComponent<ObjectControl>().FadeOutDestroy(_Effect_Chain, 0.1f);

        // Picks the most common kind on the board; on an empty board or a tie it picks the lowest
        // index.
        int MaxBlockNum = 0;
        int MaxBlockNumIndex = 0;
        for (int i = 0; i < BlockNum.Count; i++)
        {
            if (MaxBlockNum < BlockNum[i])
            {
                MaxBlockNumIndex = i;
                MaxBlockNum = BlockNum[i];
            }
        }

        // Every block of that kind goes, wherever it is, not just connected groups; empty list
        // slots are skipped.
        for (int i = 0; i < PuzzleBlockList.Count; i++)
        {
            if (PuzzleBlockList[i] != null)
            {
                if (PuzzleBlockList[i].GetComponent<PuzzleBlock>().BlockIndex == MaxBlockNumIndex)
                {
                    PuzzleBlockList[i].GetComponent<PuzzleBlock>().DestroyBlock3();
                }
            }
        }
        // The count for the cleared kind is set straight to 0 rather than decremented.
        BlockNum[MaxBlockNumIndex] = 0;

        GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);

        // The wipe counts as one more chain step and restarts the chain window.
        ChangeChain();
        yield return new WaitForSeconds(0.5f);
        // The board stays locked for another half second so the clear finishes before drops
        // resume.
        FlgReset = false;
    }

    /// <summary>
    /// Shows the first ChainCP chain-point pips fully opaque and makes the rest transparent.
    /// </summary>
    private void ChangeCP()
    {
        for (int i = 0; i < CP.Count; i++)
        {
            if (ChainCP > i)
            {
                CP[i].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                CP[i].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
            }
        }
    }
}
