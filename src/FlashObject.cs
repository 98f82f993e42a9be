/*
 * Blinks this object by alternating a 0.2-second fade-out with a 0.1-second fade-in from
 * ObjectControl, toggling whenever the fixed-step counter passes FlashFrame.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlashObject : ObjectControl
{
    //! 何フレームごとに点滅させるか
    public float FlashFrame = 30;
    //! 点滅のフレーム管理
    private float NowFrame = 0;
    //! 出ている状態かどうか
    private bool FlgDisp = true;

    //! 固定フレームごとに呼ばれる
    private void FixedUpdate () 
    {
		//! 点滅カウンターが上限を越したら切り替え
        if (NowFrame > FlashFrame)
        {
            //! 状態による分岐
            if (FlgDisp)
            {
                // After the first toggle, toggles come every FlashFrame + 1 fixed steps, because
                // the reset to 0 is followed by the increment. With 30, the counter is checked at
                // 1 through 31.
                FadeOutActive(gameObject, 0.2f);
            }
            else
            {
                FadeIn(gameObject, 0.1f);
            }
            
            //! 状態反転
            FlgDisp = !FlgDisp;

            //! カウンターリセット
            NowFrame = 0;
        }

        //! 点滅カウンターを進める
        NowFrame++;
    }
}
