using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The match on the Battle scene: the two players, the units of the stage, the battle clock and
/// the result.
/// </summary>
public class Battle : MonoBehaviour
{
    [SerializeField]
    public List<GameObject> UnitList = new List<GameObject>();
    public GameObject Player01;
    public GameObject Player02;
    //! 対戦開始からの時間
    public float OnLineTime;
    //! 場に出ているユニットの数（種類別）
    public int[] P01Unit = new int[5];
    public int[] P02Unit = new int[5];
    public GameObject ViewResult;
    public GameObject Battle_CS_Btn;

    //! ユニット表示の切り替え
    public void ChangeUnitDisp(int PType, int UIndex, bool Disp, bool Anim)
    {
    }

    //! 対戦終了
    public void GameOver(int Ptype)
    {
    }

    //! カットイン表示
    public IEnumerator ShowCutIn(int Ptype)
    {
        yield break;
    }
}
