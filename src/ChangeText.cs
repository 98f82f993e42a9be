/*
 * Sets the string on this object's UI Text by device and language, and can deactivate the object
 * for a given language. Start reads Device and Lang from the _GLOBAL-tagged object, or from the
 * Device and Language preferences (default 0) when that object is absent. It then applies the
 * per-language visibility flags and picks a string from DefaultTextList. The public methods later
 * write DefaultText, a TextList entry or an empty string, and the first two go through
 * ChangeObjectText.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChangeText : MonoBehaviour
{
    /// <summary>
    /// Device and language indexes read in Start. When there are several device entries, Device 0
    /// or 1 selects the first and any other value selects the second.
    /// </summary>
    int Device;
    int Lang;

    //! デフォルト言語
    public string DefaultText;

    //! デバイス別デフォルト言語
    [SerializeField]
    public List<ValueList> DefaultTextList = new List<ValueList>();
    [System.Serializable]
    public class ValueList
    {
        public List<string> Lang = new List<string>();

        public ValueList(List<string> list)
        {
            Lang = list;
        }
    }

    //!テキスト
    [SerializeField]
    public List<string> TextList = new List<string>();

    //! 非表示
    public bool Visible_JA = true;
    /// <summary>
    /// Visible_JA, Visible_EN and Visible_CN apply to Lang 0, 1 and 2 in Start, and a false flag
    /// deactivates the object. A Lang outside 0 to 2 never hides it.
    /// </summary>
    public bool Visible_EN = true;
    public bool Visible_CN = true;

    //! 指定しないと初回実行
    public bool NotStart;

    // Use this for initialization
    public void Start()
    {
        // NotStart skips both the language selection and the visibility checks.
        if (NotStart == true)
        {
            return;
        }

        //! テキストが無ければ終了
        if (gameObject.GetComponent<UnityEngine.UI.Text>() != null)
        {
            // Only a null string stops the update, and an empty string is still replaced. Without
            // a Text component, Start carries on to the visibility checks.
            if (gameObject.GetComponent<UnityEngine.UI.Text>().text == null)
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

        //! 表示判定
        //! 日本語
        if (Lang == 0 && Visible_JA == false)
        {
            // Deactivating does not end Start, so the text below is still chosen and written to
            // the now inactive object.
            gameObject.SetActive(false);
        }
        //! 英語
        if (Lang == 1 && Visible_EN == false)
        {
            gameObject.SetActive(false);
        }
        //! 中国語
        if (Lang == 2 && Visible_CN == false)
        {
            gameObject.SetActive(false);
        }

        //! デフォルトテキスト変更
        if (DefaultTextList.Count != 0)
        {
            // With a single device entry, that list serves every device. A one-string list is left
            // as placed; otherwise Lang indexes it, so Lang 1 picks the second string.
            if (DefaultTextList.Count == 1)
            {
                //! 言語別のテキストが1つだけなら処理をスキップする
                if (DefaultTextList[0].Lang.Count == 1)
                {
                }
                else
                {
                    ChangeObjectText(DefaultTextList[0].Lang[Lang]);
                }
            }
            else if (Device == 0 || Device == 1)
            {
                if (DefaultTextList[0].Lang.Count != 0)
                {
                    string Text;
                    if (DefaultTextList[0].Lang.Count == 1)
                    {
                        Text = DefaultTextList[0].Lang[0];
                    }
                    else
                    {
                        Text = DefaultTextList[0].Lang[Lang];
                    }
                    ChangeObjectText(Text);
                }
            }
            else
            {
                // Devices other than 0 and 1 use the second entry, and an empty list there leaves
                // the text unchanged.
                if (DefaultTextList[1].Lang.Count != 0)
                {
                    string Text;
                    if (DefaultTextList[1].Lang.Count == 1)
                    {
                        Text = DefaultTextList[1].Lang[0];
                    }
                    else
                    {
                        Text = DefaultTextList[1].Lang[Lang];
                    }
                    ChangeObjectText(Text);
                }
            }
        }
    }
    //! デフォルトテキストに戻す
    public void ChangeDefaultText()
    {
        ChangeObjectText(DefaultText);
    }
    //! テキストを消す
    public void DeleteText()
    {
        gameObject.GetComponent<UnityEngine.UI.Text>().text = string.Empty;
    }
    //! 指定したテキストに変更
    //! テキストはインデックスで指定する。存在しないインデックスはデフォルトテキストに変更する。
    public void ChangeSpriteText(int Index = 0)
    {
        // Any index at or beyond TextList.Count falls back to DefaultText.
        if (Index < TextList.Count)
        {
            ChangeObjectText(TextList[Index]);
        }
        else
        {
            ChangeObjectText(DefaultText);
        }
    }

    /* 引数のテキストに変更する関数 */
    private void ChangeObjectText(string Text)
    {
        //! テキスト変更
        if (gameObject.GetComponent<UnityEngine.UI.Text>() != null)
        {
            // Without a Text component, the string is dropped and nothing else changes.
            gameObject.GetComponent<UnityEngine.UI.Text>().text = Text;
        }
    }
}
