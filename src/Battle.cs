/*
 * Runs one match on the Battle scene. Awake reads the shared _GLOBAL, sizes the per-unit counters,
 * puts the selected stage under Stage and places both players. Start fills in the unit thumbnails
 * and starts a coroutine that switches on Puzzle after the start image. ChangeUnitDisp and
 * ShowCutIn are public, and ShowCutIn switches Puzzle back on after a special attack unless the
 * match is over. GameOver runs once, guarded by FlgGameOver: it sets the win and lose animations,
 * stops all units, saves statistics to PlayerPrefs and ServerDB, and after a story win returns to
 * the Story scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The match on the Battle scene: places both players and the stage chosen before, starts the
/// board, shows which units are on the field and the cut-ins, and ends the match with its result.
/// </summary>
public class Battle : MySceneManager
{
    //! ステージのユニット（ブロックの種類順）
    [SerializeField]
    public List<GameObject> UnitList = new List<GameObject>();
    //! 場に出ているプレイヤー
    public GameObject Player01;
    public GameObject Player02;
    //! オンライン対戦の経過時間（召喚のずれの調整用）
    public float OnLineTime;
    //! 場に出ているユニットの数（種類別）
    public int[] P01Unit;
    public int[] P02Unit;
    //! 結果とポーズで出すボタン
    public GameObject ViewResult;
    public GameObject Battle_CS_Btn;

    public GameObject Puzzle;
    //! ステージ背景を置く場所
    public GameObject Stage;
    //! プレイヤーの立ち位置（Player01側、Player02は左右反転）
    public Vector2 PlayerPos = new Vector2(-780f, -180f);
    //! 場に出ているユニットの表示（種類別）
    [SerializeField]
    public List<GameObject> P01UnitDisp = new List<GameObject>();
    [SerializeField]
    public List<GameObject> P02UnitDisp = new List<GameObject>();
    public GameObject StartImage;
    public GameObject CutIn;
    //! 勝ち負けの表示 0:勝ち 1:負け
    public GameObject ResultImage;
    //! エンドレスの結果（シェアボタン付き）
    public GameObject ViewEndlessResult;
    public UnityEngine.UI.Text EndlessResultText;

    private bool FlgGameOver;

    void Awake()
    {
        CreateGLOBAL();
        _GLOBAL G = _GLOBAL.GetComponent<_GLOBAL>();

        UnitList = G.UnitList;
        // Both counters have one slot per unit kind in UnitList. P01UnitDisp and P02UnitDisp must
        // hold at least UnitList.Count entries, or the loop in Start throws
        // ArgumentOutOfRangeException.
        P01Unit = new int[UnitList.Count];
        P02Unit = new int[UnitList.Count];
        Instantiate(G.SelectStage, Stage.transform);

        //! ボードが動き出す前にプレイヤーを配置
        Player01 = PlacePlayer(G.Player01Chara, 1);
        // A PType of -1 mirrors x: with PlayerPos (-780, -180), Player02 stands at (780, -180).
        Player02 = PlacePlayer(G.Player02Chara, -1);
    }

    private GameObject PlacePlayer(GameObject Chara, int PType)
    {
        GameObject P = Instantiate(Chara, new Vector2(PlayerPos.x * PType, PlayerPos.y), Quaternion.identity);
        P.GetComponent<CharacterSet>().PType = PType;
        P.GetComponent<CharacterSet>().FlgActive = true;
        return P;
    }

    void Start()
    {
        for (int i = 0; i < UnitList.Count; i++)
        {
            // Both sides show the same ZThumbnai for a given unit kind.
            P01UnitDisp[i].GetComponent<SpriteRenderer>().sprite = UnitList[i].GetComponent<CharacterSet>().ZThumbnai;
            P02UnitDisp[i].GetComponent<SpriteRenderer>().sprite = UnitList[i].GetComponent<CharacterSet>().ZThumbnai;
        }
        StartCoroutine(BattleStart());
    }

    //! 開始の合図の後にボードを動かす
    private IEnumerator BattleStart()
    {
        StartImage.GetComponent<ObjectControl>().FadeIn(StartImage, 0.2f);
        yield return new WaitForSeconds(1.0f);
        StartImage.GetComponent<ObjectControl>().FadeOut(StartImage, 0.2f);
        // The board only becomes active here, one second after the start image fades in.
        Puzzle.GetComponent<Puzzle>().FlgActive = true;
    }

    void Update()
    {
        if (_GLOBAL.GetComponent<_GLOBAL>().OnLine)
        {
            // OnLineTime only grows during online matches.
            OnLineTime += Time.deltaTime;
        }
    }

    //! ユニット表示の切り替え
    public void ChangeUnitDisp(int PType, int UIndex, bool Disp, bool Anim)
    {
        // PType 1 picks Player 1's display; any other value, -1 included, picks Player 2's.
        GameObject UnitDisp = PType == 1 ? P01UnitDisp[UIndex] : P02UnitDisp[UIndex];
        UnitDisp.SetActive(Disp);
        if (Anim)
        {
            UnitDisp.GetComponent<Animator>().SetTrigger("Summon");
        }
    }

    //! カットインの後に必殺技、終わったらボードを再開
    public IEnumerator ShowCutIn(int Ptype)
    {
        // Ptype 1 picks Player01 and any other value picks Player02.
        Character Chara = (Ptype == 1 ? Player01 : Player02).GetComponent<Character>();
        CutIn.GetComponent<SpriteRenderer>().sprite = Chara.CutIn;
        // An x scale of Ptype mirrors the cut-in for Player 2 (-1).
        CutIn.transform.localScale = new Vector2(Ptype, 1);
        CutIn.GetComponent<ObjectControl>().FadeIn(CutIn, 0.2f);
        yield return new WaitForSeconds(1.0f);
        CutIn.GetComponent<ObjectControl>().FadeOut(CutIn, 0.2f);
        Chara.SSkillAttack();
        // The board stays stopped for SSE_DispStart seconds after the special attack starts.
        yield return new WaitForSeconds(Chara.SSE_DispStart);
        // If GameOver ran during the cut-in or the wait, the board is not switched back on.
        if (!FlgGameOver)
        {
            Puzzle.GetComponent<Puzzle>().FlgActive = true;
        }
    }

    //! 対戦終了 Ptype:負けた側
    public void GameOver(int Ptype)
    {
        if (FlgGameOver)
        {
            return;
        }
        FlgGameOver = true;
        _GLOBAL G = _GLOBAL.GetComponent<_GLOBAL>();
        Puzzle P = Puzzle.GetComponent<Puzzle>();
        // Ptype is the side that lost, so the local player wins when it differs from PlayerSide:
        // with PlayerSide 1 and Ptype -1, Win is true.
        bool Win = Ptype != G.PlayerSide;

        (Ptype == 1 ? Player02 : Player01).GetComponent<Animator>().SetBool("Win", true);
        (Ptype == 1 ? Player01 : Player02).GetComponent<Animator>().SetBool("Lose", true);
        //! 負けた側のユニットは倒れ、どのユニットももう動かず攻撃も数えもされない
        foreach (Transform Unit in P.AllUnits.transform)
        {
            CharacterSet Set = Unit.GetComponent<CharacterSet>();
            if (Set)
            {
                Set.FlgActive = false;
                if (Set.PType == Ptype)
                {
                    Set.NetworkisBlow02 = 1;
                }
            }
        }

        ViewResult.SetActive(true);

        //! 使ったキャラクター
        int CIndex = (G.PlayerSide == 1 ? Player01 : Player02).GetComponent<CharacterSet>().CIndex;
        // Online and local games use separate keys, and the number is CIndex + 1: CIndex 2 in a
        // local game gives "L_UseC03".
        string UseC = (G.OnLine ? "UseC0" : "L_UseC0") + (CIndex + 1);
        PlayerPrefs.SetInt(UseC, PlayerPrefs.GetInt(UseC) + 1);
        int SIndex = G.SelectStage.GetComponent<StageSet>().StageIndex;
        // Endless mode, GameMode 2, shows its own result view instead of ResultImage and saves to
        // ServerDB with Update_user_local.
        if (G.GameMode == 2)
        {
            //! エンドレスは回数と最高記録
            PlayerPrefs.SetInt("CountBT_End", PlayerPrefs.GetInt("CountBT_End") + 1);
            PlayerPrefs.SetInt("MaxChain_End", Mathf.Max(PlayerPrefs.GetInt("MaxChain_End"), P.MaxChain));
            // CountUnit_End keeps the highest K.O count of a single run, not a running total.
            PlayerPrefs.SetInt("CountUnit_End", Mathf.Max(PlayerPrefs.GetInt("CountUnit_End"), P.UnitKOCount));
            // Lang 0 gets Japanese labels; every other value gets English ones.
            if (G.Lang == 0)
            {
                EndlessResultText.text = "【タイム】" + P.TimeText.text + "\n【倒したユニット】" + P.UnitKOCount + " 体\n【最高連鎖】" + P.MaxChain + " 連鎖";
            }
            else
            {
                EndlessResultText.text = "【Time】 " + P.TimeText.text + "\n【K.O】 " + P.UnitKOCount + "\n【MaxChain】 " + P.MaxChain;
            }
            ViewEndlessResult.SetActive(true);
            G.GetComponent<ServerDB>().Update_user_local(G.PlayerSide, CIndex, SIndex, P.KoUnit, UnitList);
        }
        else
        {
            // Index 0 shows the win image and index 1 the loss image.
            ResultImage.GetComponent<ChangeImage>().ChangeSpriteImage(Win ? 0 : 1);
            ResultImage.SetActive(true);
            if (G.OnLine)
            {
                //! オンライン対戦の成績と連勝・連敗
                PlayerPrefs.SetInt(Win ? "WinGame" : "LoseGame", PlayerPrefs.GetInt(Win ? "WinGame" : "LoseGame") + 1);
                // The streak that matches the result goes up and the other is reset to 0. The
                // maximums are read after this, so with NowWin 3, a win makes NowWin 4, NowLose 0
                // and MaxWin at least 4.
                PlayerPrefs.SetInt(Win ? "NowWin" : "NowLose", PlayerPrefs.GetInt(Win ? "NowWin" : "NowLose") + 1);
                PlayerPrefs.SetInt(Win ? "NowLose" : "NowWin", 0);
                PlayerPrefs.SetInt("MaxWin", Mathf.Max(PlayerPrefs.GetInt("MaxWin"), PlayerPrefs.GetInt("NowWin")));
                PlayerPrefs.SetInt("MaxLose", Mathf.Max(PlayerPrefs.GetInt("MaxLose"), PlayerPrefs.GetInt("NowLose")));
                // MaxChain is only updated in online games; local games that are not endless do
                // not save a chain.
                PlayerPrefs.SetInt("MaxChain", Mathf.Max(PlayerPrefs.GetInt("MaxChain"), P.MaxChain));
                G.GetComponent<ServerDB>().Update_user_online(G.PlayerSide, CIndex, SIndex, P.KoUnit, UnitList);
            }
            else
            {
                // Local games only count wins and losses, with the "L_" keys.
                PlayerPrefs.SetInt(Win ? "L_WinGame" : "L_LoseGame", PlayerPrefs.GetInt(Win ? "L_WinGame" : "L_LoseGame") + 1);
                G.GetComponent<ServerDB>().Update_user_local(G.PlayerSide, CIndex, SIndex, P.KoUnit, UnitList);
            }
        }
        //! ストーリーは勝てば進行を記録して次のお話へ
        if (G.StoryID != -1)
        {
            Battle_CS_Btn.SetActive(false);
            if (Win)
            {
                G.StoryID++;
                PlayerPrefs.SetInt("CountStory", Mathf.Max(PlayerPrefs.GetInt("CountStory"), G.StoryID));
                StartCoroutine(BackToStory());
            }
        }
    }

    private IEnumerator BackToStory()
    {
        yield return new WaitForSeconds(2.0f);
        ChangeScene("Story");
    }

    //! メニューへ（ポーズ中でも時間を戻す）
    public void TapMenuBtn()
    {
        Time.timeScale = 1f;
        ChangeScene("Menu");
    }

    //! キャラクター選択へ
    public void TapCharaSelectBtn()
    {
        // Time is reset in the same way as TapMenuBtn before going to AnySel.
        Time.timeScale = 1f;
        ChangeScene("AnySel");
    }
}
