using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

#if UNITY_IOS || UNITY_ANDROID
using UnityEngine.EventSystems;

using UnityEngine.Advertisements;
#endif


public class Loading : MonoBehaviour
{
    //! シーンの名前
    public string SceneName;

    //! ロード中か
    private bool FlgLoading = false;
    private float FadeTime = 0.2f;

    //! ネットワークエラー
    public Text NetworkMessTxt;
    //! アプリバージョン異常
    public GameObject AppVersionView;
    public GameObject Btn_Store;

    public void Awake()
    {
        //! シーンの切り替わりイベントに処理を追加する
        SceneManager.activeSceneChanged += ChangedActiveScene;
        //! オブジェクトがシーンを跨いでも消えないようにする
        DontDestroyOnLoad(gameObject);
        //! メンテ確認
        CheckApp();
    }

    //! ロード画面の呼び出し
    public void LoadStart()
    {
        if (FlgLoading == false)
        {
            //! ロード中判定
            FlgLoading = true;

            //! ロード画像を変更
            if (SceneManager.GetActiveScene().name == "Title")
            {
                //! ファーストロード
                gameObject.GetComponent<ChangeImage>().ChangeSpriteImage(0);
                _GLOBAL _globalObj = GameObject.FindGameObjectWithTag("_GLOBAL").GetComponent<_GLOBAL>();
            }
            else
            {
                gameObject.GetComponent<ChangeImage>().ChangeSpriteImage(1);
            }

            //! 子要素を全部表示する
            foreach (Transform ChildObject in gameObject.transform)
            {
                if (ChildObject.GetComponent<Canvas>())
                {
                    ChildObject.gameObject.SetActive(true);
                }
            }

            //! ロード画面を表示
            gameObject.GetComponent<ObjectControl>().FadeIn(gameObject, FadeTime);

            //! ロード画面表示完了を待ってシーンを切り替える
            StartCoroutine(LoadScene(SceneName, FadeTime));
        }
    }

    //! シーンを切り替える前に待機する
    private IEnumerator LoadScene(string SceneName, float FadeTime)
    {
        //! フェード完了まで待機
        yield return new WaitForSeconds(FadeTime * 2.0f);

        GameObject _globalObj = GameObject.FindGameObjectWithTag("_GLOBAL");

        //! クレジット画面以外ならBGMをフェードアウト
        if (SceneManager.GetActiveScene().name != "Cregit")
        {
            _globalObj.GetComponent<_GLOBAL>().BGMFadeOut(LoadNextBGM(SceneName), FadeTime);
        }

        //! 非同期でイチからシーンデータを読み込み
        AsyncOperation asyncope = SceneManager.LoadSceneAsync(SceneName);
        //! 読み終わってもすぐには切り替えない
        asyncope.allowSceneActivation = false;

        //! シーンに読み込み部分を終わらせるためシーンのロード時の処理フレーム分待つ？
        yield return new WaitForSeconds(FadeTime);

        //! 画面遷移の準備が整った
        asyncope.allowSceneActivation = true;
    }

    //! シーンの切り替わりのタイミングで呼ばれる
    private void ChangedActiveScene(Scene PrevScene, Scene NextScene)
    {
        //! ガベージコレクション実行
        System.GC.Collect();
        Resources.UnloadUnusedAssets();

		//! ロード画像の非表示
        this.gameObject.GetComponent<ObjectControl>().FadeOutActive(gameObject, FadeTime);
        //! 子要素を全部非表示する
        foreach (Transform ChildObject in gameObject.transform)
        {
            if (ChildObject.GetComponent<Canvas>())
            {
                ChildObject.gameObject.SetActive(false);
            }
        }


        //! 次のシーンのBGMをフェードイン
        GameObject _globalObj = GameObject.FindGameObjectWithTag("_GLOBAL");
        _globalObj.GetComponent<_GLOBAL>().BGMFadeIn(LoadNextBGM(NextScene.name), FadeTime);


        //! 次のシーンのメインオブジェクトをネットワークマネージャーに渡す
        GameObject NetworkObject = GameObject.FindGameObjectWithTag("NetworkManager");
        NetworkObject.GetComponent<MyNetworkManager>().MainCS = GameObject.FindGameObjectWithTag("MainCS");
        //! ネットワークの切断
        if (_globalObj.GetComponent<_GLOBAL>().OnLine == true && NextScene.name == "Menu")
        {
            if (NetworkObject.GetComponent<MyNetworkManager>().NowMatch != null)
            {
                NetworkObject.GetComponent<MyNetworkManager>().MatchMakerStop(); 
            }
        }

        //! ロード画面イベントが多重で呼び出されるので処理の最後にロード中判定を戻す
        FlgLoading = false;
    }

    //! メンテナンス確認
    public void CheckApp()
    {
        //! メンテ確認
        CheckMaintenance();
        //! アプリバージョン判定
        CheckAppVersion();
    }

    //! メンテナンス確認
    public void CheckMaintenance()
    {
        StartCoroutine(IECheckMaintenance());
    }
    //! メンテナンス確認
    private IEnumerator IECheckMaintenance()
    {
        WWWForm form = new WWWForm();
        string URL = "http://app-server.example/games/app/check_maintenance.php";

        using (WWW www = new WWW(URL, form))
        {
            //! 通信の完了を待つ
            yield return www;

            //! エラーがあれば取れなくていいので終了
            if (!string.IsNullOrEmpty(www.error))
            {
                yield break;
            }
            else
            {
                //! 特にデータが無い場合は取れなくていいので終了
                if(www.text.Length==1)
                {
                    yield break;
                }
                else
                {
                    //! メンテナンス中！ 言語ごとに分けて表示
                    GameObject _globalObj = GameObject.FindGameObjectWithTag("_GLOBAL");
                    if (_globalObj.GetComponent<_GLOBAL>().Lang == 0)
                    {
                        NetworkMessTxt.text = "ただいまメンテナンス中です。\n\rしばらくお待ち下さい。";
                    }
                    else if (_globalObj.GetComponent<_GLOBAL>().Lang == 1)
                    {
                        NetworkMessTxt.text = "Currently undergoing maintenance.\n\rPlease wait.";
                    }
                    else
                    {
                        NetworkMessTxt.text = "它正在调整中。\n\r请等一会儿。";
                    }
                    AppVersionView.GetComponent<ObjectControl>().FadeIn(AppVersionView, 0.1f);
                    Btn_Store.SetActive(false);
                }
            }
        }
    }

    //! アプリバージョン確認
    public void CheckAppVersion()
    {
        StartCoroutine(IECheckAppVersion());
    }
    //! アプリバージョン確認
    private IEnumerator IECheckAppVersion()
    {
        WWWForm form = new WWWForm();
        GameObject _globalObj = GameObject.FindGameObjectWithTag("_GLOBAL");

        string URL = "";
        if (_globalObj.GetComponent<_GLOBAL>().Device == 0)
        {
            URL = "http://app-server.example/games/app/check_appver.php?device=iOS&ver=" + Application.version;
        }
        else if (_globalObj.GetComponent<_GLOBAL>().Device == 1)
        {
            URL = "http://app-server.example/games/app/check_appver.php?device=Android&ver=" + Application.version;
        }
        else if (_globalObj.GetComponent<_GLOBAL>().Device == 2)
        {
            URL = "http://app-server.example/games/app/check_appver.php?device=WebGL&ver=" + Application.version;
        }
        else
        {
            URL = "http://app-server.example/games/app/check_appver.php?device=PC&ver=" + Application.version;
        }

        using (WWW www = new WWW(URL, form))
        {
            //! 通信の完了を待つ
            yield return www;

            //! エラーがあれば取れなくていいので終了
            if (!string.IsNullOrEmpty(www.error))
            {
                yield break;
            }
            else
            {
                //! 特にデータが無い場合は取れなくていいので終了
                if (www.text.Length == 1)
                {
                    yield break;
                }
                else
                {
                    //! 最新版アプリ！ 言語ごとに分けて表示
                    if (_globalObj.GetComponent<_GLOBAL>().Lang == 0)
                    {
                        NetworkMessTxt.text = "アプリの最新バージョンがあります。\n\rアップデートして下さい。";
                    }
                    else if (_globalObj.GetComponent<_GLOBAL>().Lang == 1)
                    {
                        NetworkMessTxt.text = "The latest version of the application.\n\rPlease update.";
                    }
                    else
                    {
                        NetworkMessTxt.text = "最新版本的应用程序。\n\r请更新。";
                    }
                    AppVersionView.GetComponent<ObjectControl>().FadeIn(AppVersionView, 0.1f);
                    if (_globalObj.GetComponent<_GLOBAL>().Device == 0 || _globalObj.GetComponent<_GLOBAL>().Device == 1)
                    {
                        Btn_Store.SetActive(true);
                        if (_globalObj.GetComponent<_GLOBAL>().Device == 1 && _globalObj.GetComponent<_GLOBAL>().Lang == 2)
                        {
                            Btn_Store.SetActive(false);
                        }
                    }
                    else
                    {
                        Btn_Store.SetActive(false);
                    }
                }
            }
        }
    }
    //! 次のBGMを確認する
    public AudioClip LoadNextBGM(string NextSceneName)
    {
        GameObject _globalObj = GameObject.FindGameObjectWithTag("_GLOBAL");

        //! 次のBGM情報
        AudioClip NextBGM = new AudioClip();
        //! スタート画面
        if (NextSceneName == "Menu")
        {
            NextBGM = Resources.Load("Audio/Title") as AudioClip;
        }
        //! エンディング
        else if (NextSceneName == "Story" && (_globalObj.GetComponent<_GLOBAL>().StoryID < 1 || 15 < _globalObj.GetComponent<_GLOBAL>().StoryID))
        {
            NextBGM = Resources.Load("Audio/ED") as AudioClip;
            return NextBGM;
        }
        else if (NextSceneName == "Battle")
        {
            if (_globalObj.GetComponent<_GLOBAL>().SelectStage.name!=_globalObj.GetComponent<_GLOBAL>().NowAudio.name)
            {
                NextBGM = gameObject.GetComponent<BGMList>().AllBGMList[_globalObj.GetComponent<_GLOBAL>().SelectStage.GetComponent<StageSet>().StageIndex - 1];
            }
        }
        else
        {
            NextBGM = Resources.Load("Audio/" + NextSceneName) as AudioClip;
        }

        return NextBGM;
    }

    //! ストアボタンタップ
    public void TapStoreBtn()
    {
        GameObject _globalObj = GameObject.FindGameObjectWithTag("_GLOBAL");
        if (_globalObj.GetComponent<_GLOBAL>().Device == 0)
        {
            if (_globalObj.GetComponent<_GLOBAL>().Lang == 0)
            {
                Application.OpenURL("https://itunes.apple.com/jp/app/apple-store/idYOUR_APP_ID?mt=" + WWW.EscapeURL("8"));
            }
            else if (_globalObj.GetComponent<_GLOBAL>().Lang == 1)
            {
                Application.OpenURL("https://itunes.apple.com/us/app/apple-store/idYOUR_APP_ID?mt=" + WWW.EscapeURL("8"));
            }
            else 
            {
                Application.OpenURL("https://itunes.apple.com/cn/app/apple-store/idYOUR_APP_ID?mt=" + WWW.EscapeURL("8"));
            }
        }
        else if (_globalObj.GetComponent<_GLOBAL>().Device == 1)
        {
            if (_globalObj.GetComponent<_GLOBAL>().Lang != 2)
            {
                Application.OpenURL("https://play.google.com/store/apps/details?id=" + WWW.EscapeURL("YOUR_PACKAGE_ID"));
            }
        }
    }
}
