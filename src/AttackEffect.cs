using UnityEngine;

/// <summary>
/// Base of the attack and skill effects: which side it belongs to, whether it hits yet, and the
/// damage it does to the units and players of the other side.
/// </summary>
public class AttackEffect : MonoBehaviour
{
    //! 1:プレイヤー1側 -1:プレイヤー2側
    public int PType = 1;
    //! 当たり判定を有効にするか
    public bool FlgActive;
    //! ダメージ量
    public int Damage = 1;
    //! 0:貫通 1:当たったら消える
    public int EType;
    //! 出現位置（プレイヤー1向き）
    public Vector2 StartPos;

    //! 出現位置に移動して向きを合わせる
    public void MoveStartPos()
    {
        gameObject.transform.position = new Vector2(gameObject.transform.position.x + StartPos.x * PType, gameObject.transform.position.y + StartPos.y);
        gameObject.transform.localScale = new Vector2(Mathf.Abs(gameObject.transform.localScale.x) * PType, gameObject.transform.localScale.y);
    }

    //! 当たった時の処理
    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (!FlgActive || EType != 1)
        {
            return;
        }
        //! 相手側のキャラに当たったら消える
        if ((collision.gameObject.tag == "Player" || collision.gameObject.tag == "Unit") && collision.gameObject.GetComponent<CharacterSet>().PType != PType)
        {
            FlgActive = false;
            Destroy(gameObject);
        }
    }
}
