/*
 * Swaps the sprite on this object's UI Image, or on its SpriteRenderer when no Image is attached,
 * choosing by device and language. Start reads Device and Lang from the _GLOBAL-tagged object, or
 * from the Device and Language preferences (default 0) when that object is absent, and then picks
 * a sprite from DefaultImageList. The public methods later apply DefaultImage, an ImageList entry
 * or no sprite. Every change goes through ChangeObjectImage, so the choice between Image and
 * SpriteRenderer lives in one place.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChangeImage : MonoBehaviour
{
    /// <summary>
    /// Device and language indexes read in Start. When there are several device entries, Device 0
    /// or 1 selects the first and any other value selects the second.
    /// </summary>
    int Device;
    int Lang;

    //! デフォルトイメージ
    public Sprite DefaultImage;

    //! デバイス別デフォルトイメージリスト
    [SerializeField]
    public List<ValueList> DefaultImageList = new List<ValueList>();
    /// <summary>
    /// One entry per device group, each holding sprites indexed by language number.
    /// </summary>
    [System.Serializable]
    public class ValueList
    {
        public List<Sprite> Lang = new List<Sprite>();

        public ValueList(List<Sprite> list)
        {
            Lang = list;
        }
    }

    //! イメージリスト
    [SerializeField]
    public List<Sprite> ImageList = new List<Sprite>();

    //! 指定しないと初回実行
    public bool NotStart;

    // Use this for initialization
    public void Start()
    {
        // Setting NotStart skips the automatic selection, so the sprite stays as placed until a
        // public method changes it.
        if (NotStart == true)
        {
            return;
        }

        //! 画像が無ければ終了
        if (gameObject.GetComponent<UnityEngine.UI.Image>() != null)
        {
            // An object whose sprite is empty stays empty, and no default is applied to it.
            if (gameObject.GetComponent<UnityEngine.UI.Image>().sprite == null)
            {
                return;
            }
        }
        else
        {
            if (gameObject.GetComponent<SpriteRenderer>().sprite == null)
            {
                return;
            }
        }

        //! _Global呼び出し
        GameObject _globalObj = GameObject.FindGameObjectWithTag("_GLOBAL");
        if (_globalObj == null)
        {
            Device = PlayerPrefs.GetInt("Device", 0);
            Lang = PlayerPrefs.GetInt("Language", 0);
        }
        else
        {
            Device = _globalObj.GetComponent<_GLOBAL>().Device;
            Lang = _globalObj.GetComponent<_GLOBAL>().Lang;
        }

        //! デフォルトイメージ変更
        if (DefaultImageList.Count != 0)
        {
            // With a single device entry, that list serves every device. A one-sprite list is left
            // as placed; otherwise Lang indexes it, so Lang 2 picks the third sprite.
            if (DefaultImageList.Count == 1)
            {
                //! 言語別の画像が1つだけなら処理をスキップする
                if (DefaultImageList[0].Lang.Count == 1)
                {
                }
                else
                {
                    ChangeObjectImage(DefaultImageList[0].Lang[Lang]);
                }
            }
            else if (Device == 0 || Device == 1)
            {
                if (DefaultImageList[0].Lang.Count != 0)
                {
                    Sprite Image;
                    // A one-sprite list applies that sprite for every language, while longer lists
                    // are indexed by Lang.
                    if (DefaultImageList[0].Lang.Count == 1)
                    {
                        Image = DefaultImageList[0].Lang[0];
                    }
                    else
                    {
                        Image = DefaultImageList[0].Lang[Lang];
                    }
                    ChangeObjectImage(Image);
                }
            }
            else
            {
                // Devices other than 0 and 1 use the second entry, and an empty list there leaves
                // the sprite unchanged.
                if (DefaultImageList[1].Lang.Count != 0)
                {
                    Sprite Image;
                    if (DefaultImageList[1].Lang.Count == 1)
                    {
                        Image = DefaultImageList[1].Lang[0];
                    }
                    else
                    {
                        Image = DefaultImageList[1].Lang[Lang];
                    }
                    ChangeObjectImage(Image);
                }
            }
        }
    }
    //! デフォルトイメージに戻す
    public void ChangeDefaultImage()
    {
        ChangeObjectImage(DefaultImage);
    }
    //! 画像を消す
    public void DeleteImage()
    {
        ChangeObjectImage(null);
    }
    //! 指定したイメージに変更
    //! イメージはインデックスで指定する。存在しないインデックスはデフォルト画像に変更する。
    public void ChangeSpriteImage(int Index=0)
    {
        // Any index at or beyond ImageList.Count falls back to DefaultImage; for example, index 3
        // with three sprites does.
        if (Index < ImageList.Count)
        {
            ChangeObjectImage(ImageList[Index]);
        }
        else
        {
            ChangeObjectImage(DefaultImage);
        }
    }

    /* 引数のイメージに変更する関数 */
    private void ChangeObjectImage(Sprite Image)
    {
        //! 画像変更
        if (gameObject.GetComponent<UnityEngine.UI.Image>() != null)
        {
            gameObject.GetComponent<UnityEngine.UI.Image>().sprite = Image;
        }
        else
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = Image;
        }
    }
}
