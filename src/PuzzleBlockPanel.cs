/*
 * Grid cell with a fixed row and column that holds the index values a settled PuzzleBlock writes
 * into it. It resets them to -1 when any block's collider leaves.
 */
using UnityEngine;

public class PuzzleBlockPanel : MonoBehaviour 
{
    //! パネルの座標
    public int PanelRow;
    public int PanelCol;
    public int BlockIndex = -1;
    public int BlockListIndex = -1;

    private void OnTriggerExit2D(Collider2D collision)
    {
        //! ブロックが離れたら初期化
        if (collision.gameObject.GetComponent<PuzzleBlock>())
        {
            BlockIndex = -1;
            BlockListIndex = -1;
        }
    }
}
