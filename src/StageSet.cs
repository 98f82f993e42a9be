using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One stage: its number, thumbnail and the five units it summons; the background is the
/// SpriteRenderer beside it.
/// </summary>
public class StageSet : MonoBehaviour
{
    //! ステージ番号（0:ランダム）
    public int StageIndex;
    public Sprite SThumbnail;
    [SerializeField]
    public List<GameObject> UnitList = new List<GameObject>();
}
