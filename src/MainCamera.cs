using UnityEngine;

/// <summary>
/// Keeps the whole 16:9 width in view: on a wider screen the viewport is narrowed and centred; on a
/// narrower one it spills past both edges and the orthographic size grows to match.
/// </summary>
public class MainCamera : MonoBehaviour
{
    //! 初期化処理
    private void Start()
    {
        //! メインカメラ取得
        Camera MainCamera = gameObject.GetComponent<Camera>();

        //! カメラ比率による計算
        float targetAspect = 16.0f / 9.0f;
        // Example: on a 4:3 screen windowAspect is 1.333, scaleHeight is 0.75 and scaleWidth is
        // 1.333.
        float windowAspect = ((float)Screen.width / Screen.height);
        float scaleHeight = windowAspect / targetAspect;

        //! (必要であれば)レターボックスを黒で描く
        float scaleWidth = 1.0f / scaleHeight;

        // In that example rectX is -0.167 and the width is 1.333, so the rect spills past both
        // edges.
        float rectX = (1 - scaleWidth) / 2;
        MainCamera.rect = new Rect(rectX, 0, scaleWidth, 1);

        //! 1 より大きい場合のみ設定する
        if (scaleWidth > 1.0f)
        {
            // Grows the vertical size by the same factor so the 16:9 content is not clipped.
            MainCamera.orthographicSize = MainCamera.orthographicSize * scaleWidth;
        }
    }
}
