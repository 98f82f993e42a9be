/*
 * Fades a GameObject by changing the alpha of its SpriteRenderer and UI Graphic over time, then
 * optionally hides or destroys it. The public fade methods differ only in the starting alpha and
 * what happens at the end. Each one goes through StartFade, which stops this component's previous
 * fade first, so a new fade takes over from an unfinished one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades an object in and out by the alpha of its own sprite, image or text.
/// </summary>
public class ObjectControl : MonoBehaviour
{
    //! 実行中のフェード
    private IEnumerator Fade;

    //! 表示してからフェードイン
    public void FadeIn(GameObject Obj, float FadeTime)
    {
        Obj.SetActive(true);
        // The alpha is zeroed before the fade so that IEFade reads 0 as its start.
        SetAlpha(Obj, 0f);
        StartFade(Obj, 1f, FadeTime, 0);
    }

    //! フェードアウトしてから非表示（次に表示したとき見えるようアルファを戻す）
    public void FadeOut(GameObject Obj, float FadeTime)
    {
        StartFade(Obj, 0f, FadeTime, 1);
    }

    //! フェードアウトして表示のまま
    public void FadeOutActive(GameObject Obj, float FadeTime)
    {
        StartFade(Obj, 0f, FadeTime, 0);
    }

    //! フェードアウトしてから削除
    public void FadeOutDestroy(GameObject Obj, float FadeTime)
    {
        StartFade(Obj, 0f, FadeTime, 2);
    }

    //! After 0:そのまま 1:非表示 2:削除
    private void StartFade(GameObject Obj, float Alpha, float FadeTime, int After)
    {
        if (Fade != null)
        {
            StopCoroutine(Fade);
        }
        Fade = IEFade(Obj, Alpha, FadeTime, After);
        StartCoroutine(Fade);
    }

    private IEnumerator IEFade(GameObject Obj, float Alpha, float FadeTime, int After)
    {
        float StartAlpha = GetAlpha(Obj);
        // Linear step from the alpha read at the start: with FadeTime 0.5 and frames of 0.1 s, a
        // fade from 1 to 0 sets 1, 0.8, 0.6 and so on, then the exact target. A FadeTime of 0 or
        // less skips the loop and jumps straight to the target.
        for (float t = 0f; t < FadeTime; t += Time.deltaTime)
        {
            SetAlpha(Obj, StartAlpha + (Alpha - StartAlpha) * t / FadeTime);
            yield return null;
        }
        SetAlpha(Obj, Alpha);
        if (After == 1)
        {
            Obj.SetActive(false);
            SetAlpha(Obj, 1f);
        }
        else if (After == 2)
        {
            Destroy(Obj);
        }
    }

    private float GetAlpha(GameObject Obj)
    {
        SpriteRenderer sprite = Obj.GetComponent<SpriteRenderer>();
        Graphic graphic = Obj.GetComponent<Graphic>();
        // The SpriteRenderer wins when both exist; an object with neither counts as fully opaque.
        return sprite ? sprite.color.a : graphic ? graphic.color.a : 1f;
    }

    private void SetAlpha(GameObject Obj, float Alpha)
    {
        SpriteRenderer sprite = Obj.GetComponent<SpriteRenderer>();
        if (sprite)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, Alpha);
        }
        Graphic graphic = Obj.GetComponent<Graphic>();
        if (graphic)
        {
            graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, Alpha);
        }
    }
}
