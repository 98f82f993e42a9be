using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base of the scene scripts: finds or creates the persistent _GLOBAL object and changes scenes
/// through the persistent Loading screen.
/// </summary>
public class MySceneManager : MonoBehaviour
{
    //! _GLOBALのプレハブ（CreateGLOBALで実体に置き換える）
    public GameObject _GLOBAL;

    //! 実体の_GLOBALを探し、無ければプレハブから作る
    public void CreateGLOBAL()
    {
        GameObject _globalObj = GameObject.FindGameObjectWithTag("_GLOBAL");
        if (!_globalObj)
        {
            _globalObj = Instantiate(_GLOBAL);
        }
        _GLOBAL = _globalObj;
    }

    //! ロード画面を通してシーンを切り替える
    public void ChangeScene(string SceneName)
    {
        Loading LoadingObj = GameObject.FindGameObjectWithTag("Loading").GetComponent<Loading>();
        LoadingObj.SceneName = SceneName;
        LoadingObj.LoadStart();
    }

    //! 今のシーンを読み直す
    public void ReloadScene()
    {
        ChangeScene(SceneManager.GetActiveScene().name);
    }
}
