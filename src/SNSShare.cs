/*
 * Builds a share post for the endless-mode result shown in ViewPuzzle and opens it as a tweet
 * intent. ShareImage reads the global object's Lang to pick a result-page URL, result text and
 * hashtags in one language. It builds them from the Puzzle component's character index, endless
 * level, time, KO count and max chain, plus the selected stage name. It then reads Device to
 * decide how the intent URL is opened. It needs an object tagged "_GLOBAL" in the scene and a
 * Puzzle component on ViewPuzzle.
 */
using UnityEngine;
using UnityEngine.Networking;

public class SNSShare : MonoBehaviour
{
    public GameObject ViewPuzzle;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void ShareImage()
    {
        // The global object is looked up by tag on every call rather than cached; if nothing
        // carries the tag, _G is null and the first GetComponent call throws.
        GameObject _G = GameObject.FindGameObjectWithTag("_GLOBAL");

        string ShareUrl;
        string ShareText;
        string ShareHashTag;

        if (_G.GetComponent<_GLOBAL>().Lang == 0)
        {
            // The character index is made one-based in the path, so CIndex 2, EndlessLv 3 and a
            // stage named "Stage01" give ".../c3/rank3/Stage01.html". Any Lang other than 0 or 1
            // falls through to the third branch.
            ShareUrl = "http://game-server.example/games/tsukumono/endless/tweet/c" + (ViewPuzzle.GetComponent<Puzzle>().Player01.CIndex + 1) + "/rank" + ViewPuzzle.GetComponent<Puzzle>().EndlessLv + "/" + _G.GetComponent<_GLOBAL>().SelectStage.name + ".html"; ;
            ShareText = "【タイム】" + ViewPuzzle.GetComponent<Puzzle>().TimeText.text + " 【倒したユニット】" + ViewPuzzle.GetComponent<Puzzle>().UnitKOCount + " 体 【最高連鎖】" + ViewPuzzle.GetComponent<Puzzle>().MaxChain + " 連鎖";
            ShareHashTag = "つくもの,エンドレスモード";
        }
        else if(_G.GetComponent<_GLOBAL>().Lang == 1)
        { 
            ShareUrl = "http://game-server.example/games/tsukumono/endless/tweet_en/c" + (ViewPuzzle.GetComponent<Puzzle>().Player01.CIndex + 1) + "/rank" + ViewPuzzle.GetComponent<Puzzle>().EndlessLv + "/" + _G.GetComponent<_GLOBAL>().SelectStage.name + ".html";
            ShareText = "【Time】 " + ViewPuzzle.GetComponent<Puzzle>().TimeText.text + " 【K.O】 " + ViewPuzzle.GetComponent<Puzzle>().UnitKOCount + " 【MaxChain】 " + ViewPuzzle.GetComponent<Puzzle>().MaxChain;
            ShareHashTag = "Tsukumono,EndlessMode";
        }
        else
        {
            ShareUrl = "http://game-server.example/games/tsukumono/endless/tweet_cn/c" + (ViewPuzzle.GetComponent<Puzzle>().Player01.CIndex + 1) + "/rank" + ViewPuzzle.GetComponent<Puzzle>().EndlessLv + "/" + _G.GetComponent<_GLOBAL>().SelectStage.name + ".html";
            ShareText = "【Time】 " + ViewPuzzle.GetComponent<Puzzle>().TimeText.text + " 【K.O】 " + ViewPuzzle.GetComponent<Puzzle>().UnitKOCount + " 【MaxChain】 " + ViewPuzzle.GetComponent<Puzzle>().MaxChain;
            ShareHashTag = "付者,无尽模式";
        }

        // Device 0 and 1 escape each query value and open the URL directly, and Device 2 escapes
        // the same way but opens it from page script. Any other Device value joins the parts as
        // they are.
        if (_G.GetComponent<_GLOBAL>().Device == 0 || _G.GetComponent<_GLOBAL>().Device == 1)
        {
            // The hashtags parameter takes a comma-separated list, so each ShareHashTag value
            // yields two tags.
            string URL = "https://twitter.com/intent/tweet?text=" + WWW.EscapeURL(ShareText) + "&url=" + WWW.EscapeURL(ShareUrl) + "&hashtags=" + WWW.EscapeURL(ShareHashTag);

            Application.OpenURL(URL);
        }
        else if (_G.GetComponent<_GLOBAL>().Device == 2)
        {
            string URL = "https://twitter.com/intent/tweet?text=" + WWW.EscapeURL(ShareText) + "&url=" + WWW.EscapeURL(ShareUrl) + "&hashtags=" + WWW.EscapeURL(ShareHashTag);

            // ExternalEval runs the string as script in the hosting web page, so window.open shows
            // the intent in a new tab.
            Application.ExternalEval(string.Format("window.open('{0}','_blank')", URL));
        }
        else
        {
            string URL = "https://twitter.com/intent/tweet?text=" + ShareText + "&url=" + ShareUrl + "&hashtags=" + ShareHashTag;

            Application.OpenURL(URL);
        }

    }
}
