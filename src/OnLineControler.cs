/*
 * Relays each player's online actions to both clients through the server. A public method passes a
 * command name and arguments to CallCommand; the command passes an RPC name to CallRpc; the client
 * RPC applies the action locally. Choices land in this object's fields and in G, battle events go
 * to the board or units, and CmdSummonUnit spawns on the server. Readiness counts change G on the
 * server only.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A player's object in an online match (the host's is tagged OnLineControlerS, the other
/// player's OnLineControlerR): carries the choices of character select and the battle's commands
/// between the two players.
/// </summary>
public class OnLineControler : NetworkBehaviour
{
    public GameObject MNM;
    //! キャラクター選択の結果（Sが1Pとステージ、Rが2P）
    public GameObject SelectChara01;
    public GameObject SelectChara02;
    public GameObject SelectStage;
    //! 選択肢のリスト（どのシーンにいても相手の選択を受け取れるように）
    public GameObject CharaList;
    public GameObject StageList;

    public override void OnStartClient()
    {
        //! ホストのプレイヤーがS、参加したプレイヤーがR
        gameObject.tag = isLocalPlayer == isServer ? "OnLineControlerS" : "OnLineControlerR";
        MNM = GameObject.FindGameObjectWithTag("NetworkManager");
        DontDestroyOnLoad(gameObject);
    }

    public override void OnStartLocalPlayer()
    {
        //! 参加した側はここで対戦相手がそろう
        if (!isServer)
        {
            // Only the joining client starts here, as side -1; the host starts from
            // OnServerAddPlayer.
            MNM.GetComponent<MyNetworkManager>().OnLineStart(-1);
        }
    }

    /// <summary>
    /// G, MainCS and Board are looked up on each access, because the scene objects they reach
    /// change while this object persists.
    /// </summary>
    private _GLOBAL G
    {
        get { return GameObject.FindGameObjectWithTag("_GLOBAL").GetComponent<_GLOBAL>(); }
    }

    private GameObject MainCS
    {
        get { return MNM.GetComponent<MyNetworkManager>().MainCS; }
    }

    private Puzzle Board
    {
        get { return GameObject.FindGameObjectWithTag("Puzzle").GetComponent<Puzzle>(); }
    }

    /*===================== キャラクター選択 =====================*/
    public void SetChara01(int CIndex)
    {
        CallCommand("CmdSetChara01", CIndex);
    }
    [Command] void CmdSetChara01(int CIndex) { CallRpc("RpcSetChara01", CIndex); }
    /// <summary>
    /// CIndex indexes the CharacterList, so both clients must hold the list in the same order.
    /// </summary>
    [ClientRpc] void RpcSetChara01(int CIndex) { SelectChara01 = CharaList.GetComponent<CharaList>().CharacterList[CIndex]; }

    public void SetChara02(int CIndex)
    {
        CallCommand("CmdSetChara02", CIndex);
    }
    [Command] void CmdSetChara02(int CIndex) { CallRpc("RpcSetChara02", CIndex); }
    [ClientRpc] void RpcSetChara02(int CIndex) { SelectChara02 = CharaList.GetComponent<CharaList>().CharacterList[CIndex]; }

    //! ステージと一緒にそのユニットも両方で揃える
    public void SetStage(int SIndex)
    {
        CallCommand("CmdSetStage", SIndex);
    }
    [Command] void CmdSetStage(int SIndex) { CallRpc("RpcSetStage", SIndex); }
    [ClientRpc]
    void RpcSetStage(int SIndex)
    {
        SelectStage = StageList.GetComponent<StageList>().AllStageList[SIndex];
        // The stage's units are copied into G.UnitList on every client, so both sides summon from
        // the same list.
        G.UnitList = SelectStage.GetComponent<StageSet>().UnitList;
    }

    //! キャラクター決定、2人そろったらホストはステージ選択へ
    public void CharaCountUp()
    {
        CallCommand("CmdCharaCountUp");
    }
    [Command]
    void CmdCharaCountUp()
    {
        // Counted on the server only; each player's confirmation adds one, and the second one
        // moves the host's scene on.
        G.CharaSelect++;
        if (G.CharaSelect == 2)
        {
            StartCoroutine(NextToStage());
        }
    }

    //! 決定した側が待ちメッセージを出し終えた次のフレームでステージ選択へ
    private IEnumerator NextToStage()
    {
        yield return null;
        MainCS.GetComponent<AnySel>().TapNextBtn();
    }

    //! ホストがステージを決めたら2人ともバトルへ
    public void OnLineBattleOK()
    {
        CallCommand("CmdOnLineBattleOK");
    }
    [Command]
    void CmdOnLineBattleOK()
    {
        // BattleReady is set on the server; every client, host included, then moves to battle
        // through the RPC.
        G.BattleReady = 1;
        CallRpc("RpcMoveBattle");
    }
    [ClientRpc] void RpcMoveBattle() { MainCS.GetComponent<AnySel>().MoveBattle(); }

    /*===================== バトル =====================*/
    //! バトル開始時に選択の状態を戻す
    public void BattleOLCSet()
    {
        G.CharaSelect = 0;
        G.BattleReady = 0;
    }

    public void ChangeHPSP(int Ptype, int ListType, int Point, int Increa, bool Through = false)
    {
        // Through is not sent; the RPC always passes true to the board.
        CallCommand("CmdChangeHPSP", Ptype, ListType, Point, Increa);
    }
    [Command] void CmdChangeHPSP(int Ptype, int ListType, int Point, int Increa) { CallRpc("RpcChangeHPSP", Ptype, ListType, Point, Increa); }
    [ClientRpc] void RpcChangeHPSP(int Ptype, int ListType, int Point, int Increa) { Board.ChangeHPSP(Ptype, ListType, Point, Increa, true); }

    //! 召喚はサーバーが出して両方に出現させる
    public void SummonUnit(int SummonId, float BasePosX, int PType)
    {
        CallCommand("CmdSummonUnit", SummonId, BasePosX, PType);
    }
    [Command]
    void CmdSummonUnit(int SummonId, float BasePosX, int PType)
    {
        Battle B = Board.Battle.GetComponent<Battle>();
        // Integer ranges exclude the maximum, so a is -150 to -101 and b is -210 to -171;
        // multiplying a by PType mirrors the offset, e.g. BasePosX 0, a -120, PType -1 gives x
        // 120.
        int a = Random.Range(-150, -100);
        int b = Random.Range(-210, -170);
        if (SummonId > 2)
        {
            a = Random.Range(-10, -20);
        }
        GameObject unit = Instantiate(B.UnitList[SummonId], new Vector2(BasePosX + a * PType, b), Quaternion.identity);
        // SummonTime is set from the battle's online time before NetworkServer.Spawn creates the
        // unit on the clients.
        unit.GetComponent<CharacterSet>().SummonTime = B.OnLineTime;
        NetworkServer.Spawn(unit);
        CallRpc("RpcCountUnit", PType, SummonId);
    }
    [ClientRpc] void RpcCountUnit(int PType, int SummonId) { Board.CountUnit(PType, SummonId, 1); }

    //! 2P側は自分の分を先に出しているので、1P側にだけ届ける
    public void Penalty(int Ptype)
    {
        CallCommand("CmdPenalty", Ptype);
    }
    [Command] void CmdPenalty(int Ptype) { CallRpc("RpcPenalty", Ptype); }
    [ClientRpc]
    void RpcPenalty(int Ptype)
    {
        // PlayerSide is 1 on the host and -1 on the joiner, so the host applies every penalty
        // while the joiner applies only Ptype 1.
        if (G.PlayerSide == 1 || Ptype == 1)
        {
            Board.Penalty(Ptype, true);
        }
    }

    public void Skill(int Ptype)
    {
        CallCommand("CmdSkill", Ptype);
    }
    [Command] void CmdSkill(int Ptype) { CallRpc("RpcSkill", Ptype); }
    [ClientRpc]
    void RpcSkill(int Ptype)
    {
        // Same rule as RpcPenalty.
        if (G.PlayerSide == 1 || Ptype == 1)
        {
            Board.Skill(Ptype, true);
        }
    }

    public void UnitDown(NetworkInstanceId netId)
    {
        CallCommand("CmdUnitDown", netId);
    }
    [Command] void CmdUnitDown(NetworkInstanceId netId) { CallRpc("RpcUnitDown", netId); }
    [ClientRpc]
    void RpcUnitDown(NetworkInstanceId netId)
    {
        // A unit this client cannot find by netId is skipped.
        GameObject Unit = ClientScene.FindLocalObject(netId);
        if (Unit)
        {
            Unit.GetComponent<CharacterSet>().UnitDown(true);
        }
    }
}
