using System.Collections.Generic;
using UnityEngine;

//: @brief キャラクター情報クラス　Local　Resources上で利用（未使用）
public class CharaList : MonoBehaviour {
    /// <summary>
    /// Counts are set in the editor and not derived from CharacterList.
    /// </summary>
    public int CharaCount; //:キャラクター数
    public int UnitCount;  //:ユニット数
    [SerializeField]
    public List<GameObject> CharacterList = new List<GameObject>();
}
