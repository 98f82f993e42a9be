using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A player's object in an online match: carries the choices of character select and the
/// battle's commands between the two players.
/// </summary>
public class OnLineControler : NetworkBehaviour
{
    public GameObject MNM;
    public GameObject SelectChara01;
    public GameObject SelectChara02;
    public GameObject SelectStage;

    public void SetChara01(int CIndex)
    {
    }

    public void SetChara02(int CIndex)
    {
    }

    public void SetStage(int SIndex)
    {
    }

    public void CharaCountUp()
    {
    }

    public void OnLineBattleOK()
    {
    }

    public void BattleOLCSet()
    {
    }

    public void ChangeHPSP(int Ptype, int ListType, int Point, int Increa, bool Through = false)
    {
    }

    public void SummonUnit(int SummonId, float BasePosX, int PType)
    {
    }

    public void Penalty(int Ptype)
    {
    }

    public void Skill(int Ptype)
    {
    }

    public void UnitDown(NetworkInstanceId netId)
    {
    }
}
