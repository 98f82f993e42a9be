using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One story entry: its characters and stage, whether it ends in a battle, and per line the side,
/// pose, speaker, text and illustration.
/// </summary>
public class StorySet : MonoBehaviour
{
    public GameObject Player01;
    public GameObject Player02;
    public GameObject Stage;
    public bool BattleFlg;
    //! 0:左（Player01） 1:右（Player02）
    [SerializeField]
    public List<int> TookSide = new List<int>();
    //! ポーズ番号（空は変えない）
    [SerializeField]
    public List<string> TookAnimation = new List<string>();
    //! 話す人の名前（言語別）
    [SerializeField]
    public List<ChangeText.ValueList> TookAboutList = new List<ChangeText.ValueList>();
    //! せりふ（言語別）
    [SerializeField]
    public List<ChangeText.ValueList> TookDetailList = new List<ChangeText.ValueList>();
    //! イラスト（nullは変えない）
    [SerializeField]
    public List<Sprite> TookImage = new List<Sprite>();
}
