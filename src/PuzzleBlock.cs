/*
 * Drives one falling puzzle block. It falls under a heavy gravity scale until its first collision
 * and a lighter one after that, and each fixed step compares its integer height with a short
 * history to decide whether it has settled. While touching a PuzzleBlockPanel trigger, it copies
 * the panel's row and column and writes its indices into the panel once settled, or -1 while
 * moving. A block that settles on row 6 resets the whole Puzzle. The DestroyBlock variants spawn
 * one of three effects at the block, remove the effect after 0.55 seconds and destroy the block.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleBlock : MonoBehaviour
{
	//! 移動量とかで移動の判定にするのはミスを起こしやすいらしいので落下中を保持
	public bool FlgActive = true;
    /// <summary>
    /// Gravity scale from Start until the first collision. Every collision sets FallGravity2, and
    /// nothing restores this value.
    /// </summary>
    public float FallGravity = 100.0f;
    public float FallGravity2 = 20.0f;

	/// <summary>
	/// Found by the Puzzle tag in Start; it must carry a Puzzle component for the row-6 reset.
	/// </summary>
	private GameObject ViewPuzzle;
    public int BlockIndex = 0;
    public int HitPanelRow = 0;
    public int HitPanelCol = 0;
    public int BlockListIdex = 0;
    //! 過去フレームのブロックの位置
    private List<int> PastPosY;
    //! ブロックを消すときのエフェクト パターン別
    public GameObject Effect_Destroy;
    public GameObject Effect_Destroy2;
    public GameObject Effect_Destroy3;
    //! FixedUpdateは0.02秒(1/50秒)間隔で呼ばれる
    void Start()
    {
        //! 落下中
        FlgActive = true;
        //! パズル画面取得
        ViewPuzzle = GameObject.FindGameObjectWithTag("Puzzle");

        //! 最初の負荷を大きく
        gameObject.GetComponent<Rigidbody2D>().gravityScale = FallGravity;
        //! 位置を数個保持
        PastPosY = new List<int>();
        //! 5要素目までループ
        for (int i = 0; i < 5; i++)
        {
            //! 現在の位置を保持 +100して念のため誤差を抑える？
            PastPosY.Add((int)(gameObject.transform.position.y + 100));
        }
        //! ブロックパターン別に色設定
        switch (BlockIndex)
        {
            // Colour per BlockIndex 0 to 4; any other index keeps the renderer's existing colour.
            case 0:
                gameObject.GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, 1);
                break;
            case 1:
                gameObject.GetComponent<SpriteRenderer>().color = new Color(255, 0, 0, 1);
                break;
            case 2:
                gameObject.GetComponent<SpriteRenderer>().color = new Color(0, 0, 255, 1);
                break;
            case 3:
                gameObject.GetComponent<SpriteRenderer>().color = new Color(255, 255, 0, 1);
                break;
            case 4:
                gameObject.GetComponent<SpriteRenderer>().color = new Color(0, 255, 0, 1);
                break;
        }
    }
    /// <summary>
    /// A block counts as settled when its truncated height equals the last history entry, which is
    /// the height from five moving steps earlier. The strict bounds around an int leave only
    /// equality, so 3.7 now and 3.2 then both give 3. The history starts at the start height plus
    /// 100, so the first checks do not match. Once settled, the history stops shifting.
    /// </summary>
    void FixedUpdate()
    {
        //! 止まっていると判定したらSEならして終了
        if (PastPosY[PastPosY.Count - 1] - 1 < (int)gameObject.transform.position.y &&
            (int)gameObject.transform.position.y < PastPosY[PastPosY.Count - 1] + 1)
        {
            //! 一回だけ動かす
            if (FlgActive)
            {
                //! めりこみSE再生
                gameObject.GetComponent<AudioSource>().PlayOneShot(gameObject.GetComponent<AudioSource>().clip);
            }
            //! 動いてない。押し戻されて完全に動きが0になるかもだからこの条件分岐
            FlgActive = false;
        }
        else
        {
            //! 落下中
            FlgActive = true;

            //! 過去の位置情報を後ろへ送る
            for (int i = PastPosY.Count - 2; i >= 0; i--)
            {
                //! i+1番目要素にi番目を送る
                PastPosY[i + 1] = PastPosY[i];
            }
            //! 今回の位置情報は先頭に書き込み
            PastPosY[0] = (int)gameObject.transform.position.y;
        }
    }
    //! 最初の負荷が大きいからブロックの上で止まらないので、どっかから落ちたら少し小さく
    void OnCollisionEnter2D(Collision2D collision)
    {
        //! どっかに落っこちたら
        gameObject.GetComponent<Rigidbody2D>().gravityScale = FallGravity2;
    }
    /// <summary>
    /// Row and column are overwritten for every overlapping panel on each physics step, so with
    /// several panels the last one processed is kept.
    /// </summary>
    void OnTriggerStay2D(Collider2D collision)
    {
        //! パネルと接触中の情報を渡す
        if (collision.gameObject.GetComponent<PuzzleBlockPanel>())
        {
            //! パネルの座標を参照する
            HitPanelRow = collision.gameObject.GetComponent<PuzzleBlockPanel>().PanelRow;
            HitPanelCol = collision.gameObject.GetComponent<PuzzleBlockPanel>().PanelCol;
            //! 配置確定済み
            if (!FlgActive)
            {
                //! 固着したブロックの情報を記録
                collision.gameObject.GetComponent<PuzzleBlockPanel>().BlockIndex = BlockIndex;
                // Only a settled block stamps its indices.
                collision.gameObject.GetComponent<PuzzleBlockPanel>().BlockListIndex = BlockListIdex;
            }
            else
            {
                //! 初期化
                collision.gameObject.GetComponent<PuzzleBlockPanel>().BlockIndex = -1;
                // A moving block marks the panel with -1, the same value PuzzleBlockPanel sets
                // when a block leaves it.
                collision.gameObject.GetComponent<PuzzleBlockPanel>().BlockListIndex = -1;
            }

            //! 最上段で配置が確定したらパズルをリセット
            if (!FlgActive && collision.gameObject.GetComponent<PuzzleBlockPanel>().PanelRow == 6)
            {
                //! 配置リセット
                ViewPuzzle.GetComponent<Puzzle>().ResetPuzzle();
            }
        }
    }
    //! ブロックが横一行揃ったら消去
    public void DestroyBlock()
    {
        //! エフェクト生成
        Vector2 Temp = gameObject.transform.position;
        // The effect copy sits at the block's x and y with z 0, and it is destroyed 0.55 seconds
        // later independently of the block.
        GameObject Bom = Instantiate(Effect_Destroy, new Vector3(Temp.x, Temp.y), Quaternion.identity);
        //! 一定時間後消す
        Destroy(Bom, 0.55f);
        //! ブロックを消す
        Destroy(gameObject);
    }
    public void DestroyBlock2()
    {
        //! エフェクト生成
        Vector2 Temp = gameObject.transform.position;
        GameObject Bom = Instantiate(Effect_Destroy2, new Vector3(Temp.x, Temp.y), Quaternion.identity);
        //! 一定時間後消す
        Destroy(Bom, 0.55f);
        //! ブロックを消す
        Destroy(gameObject);
    }
    public void DestroyBlock3()
    {
        //! エフェクト生成
        Vector2 Temp = gameObject.transform.position;
        GameObject Bom = Instantiate(Effect_Destroy3, new Vector3(Temp.x, Temp.y), Quaternion.identity);
        //! 一定時間後消す
        Destroy(Bom, 0.55f);
        //! ブロックを消す
        Destroy(gameObject);
    }
}
