/*
 * Shows the online error panel and resets shared match state when a match fails or a connection
 * drops. OnLineError takes the caller's text, while the client and server disconnect overrides
 * pick a message from the _GLOBAL object's Lang. All three stop matchmaking through the
 * MyNetworkManager on this object, fade in ViewNetworkError, and clear BattleReady, CharaSelect
 * and OnLine on _GLOBAL. Close fades the panel out and asks the MySceneManager on
 * MyNetworkManager.MainCS to load Menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Networking.Types;
using UnityEngine.Networking.Match;

//! オンラインエラー表示用のクラス

public class MNMError : NetworkManager
{
    /// <summary>
    /// Panel faded in on errors and out by Close; it needs an ObjectControl component.
    /// </summary>
    public GameObject ViewNetworkError;
    public Text NetworkErrorText;

    //! エラー文章を表示する
    public void OnLineError(string ErrorText)
    {
        Debug.Log("タイムアウトしたとき");

        // The text is set before the panel fades in, so the panel appears with its message already
        // shown.
        NetworkErrorText.text = ErrorText;
        //! マッチングをやめる
        gameObject.GetComponent<MyNetworkManager>().MatchMakerStop();
        //! 表示
        ViewNetworkError.GetComponent<ObjectControl>().FadeIn(ViewNetworkError, 0.05f);

        GameObject _globalObj = GameObject.FindGameObjectWithTag("_GLOBAL");
        //! スタートボタン押したりマッチングした情報をリセット
        _globalObj.GetComponent<_GLOBAL>().BattleReady = 0;
        //! キャラ選択画面情報初期化
        _globalObj.GetComponent<_GLOBAL>().CharaSelect = 0;
        //! オンライン対戦フラグを下す
        _globalObj.GetComponent<_GLOBAL>().OnLine = false;
    }

    //! Closeボタンタップ
    public void Close()
    {
        //! エラー画面を非表示にして・・・
        ViewNetworkError.GetComponent<ObjectControl>().FadeOut(ViewNetworkError, 0.05f);
        //! メインメニューに遷移する
        gameObject.GetComponent<MyNetworkManager>().MainCS.GetComponent<MySceneManager>().ChangeScene("Menu");
    }

    //! サーバーが切断されたことをクライアント上で終了
    public override void OnClientDisconnect(NetworkConnection conn)
    {
        Debug.Log("サーバーが切断されたときにクライアント上で呼び出されます。");

        GameObject _globalObj = GameObject.FindGameObjectWithTag("_GLOBAL");
        // Lang 0 and 1 each get their own message, and any other value gets the third.
        if (_globalObj.GetComponent<_GLOBAL>().Lang == 0)
        {
            NetworkErrorText.text = "ネットワークエラーが発生しました。\r\nメインメニューに戻ります。";
        }
        else if (_globalObj.GetComponent<_GLOBAL>().Lang == 1)
        {
            NetworkErrorText.text = "Network error.\r\nWill return to the main menu.";
        }
        else 
        {
            NetworkErrorText.text = "网络错误。\r\n您将返回主菜单。";
        }
        //! マッチングをやめる
        gameObject.GetComponent<MyNetworkManager>().MatchMakerStop();
        //! 表示
        ViewNetworkError.GetComponent<ObjectControl>().FadeIn(ViewNetworkError, 0.05f);

        //! スタートボタン押したりマッチングした情報をリセット
        _globalObj.GetComponent<_GLOBAL>().BattleReady = 0;
        //! キャラ選択画面情報初期化
        _globalObj.GetComponent<_GLOBAL>().CharaSelect = 0;
        //! オンライン対戦フラグを下す
        _globalObj.GetComponent<_GLOBAL>().OnLine = false;
        
    }

    //! サーバーでクライアントの接続が失われたか切断されたとき。
    public override void OnServerDisconnect(NetworkConnection conn)
    {
        Debug.Log("クライアントの接続が失われたか切断されたときにサーバー上で呼び出されます。");

        // Matches the client-side handling, so either end of a dropped match lands on the error
        // panel with the shared flags cleared.
        GameObject _globalObj = GameObject.FindGameObjectWithTag("_GLOBAL");
        if (_globalObj.GetComponent<_GLOBAL>().Lang == 0)
        {
            NetworkErrorText.text = "ネットワークエラーが発生しました。\r\nメインメニューに戻ります。";
        }
        else if (_globalObj.GetComponent<_GLOBAL>().Lang == 1)
        {
            NetworkErrorText.text = "Network error.\r\nWill return to the main menu.";
        }
        else
        {
            NetworkErrorText.text = "网络错误。\r\n您将返回主菜单。";
        }
        //! マッチングをやめる
        gameObject.GetComponent<MyNetworkManager>().MatchMakerStop();
        //! 表示
        ViewNetworkError.GetComponent<ObjectControl>().FadeIn(ViewNetworkError, 0.05f);

        //! スタートボタン押したりマッチングした情報をリセット
        _globalObj.GetComponent<_GLOBAL>().BattleReady = 0;
        //! キャラ選択画面情報初期化
        _globalObj.GetComponent<_GLOBAL>().CharaSelect = 0;
        //! オンライン対戦フラグを下す
        _globalObj.GetComponent<_GLOBAL>().OnLine = false;
    }
}
