/*
 * Sends the player profile and match statistics to the game server as HTTP POST forms. Each public
 * method fills a WWWForm from PlayerPrefs, and for match results also from the lists passed in. It
 * then picks a server script URL and hands the form to a single coroutine that posts it and only
 * logs the outcome. Calls return at once, and nothing waits for or reads the server's reply.
 * Because StartCoroutine is used, the component must sit on an active GameObject.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

public class ServerDB : MonoBehaviour
{
    /// <summary>
    /// Yields until the request finishes; the using block disposes the request after either log
    /// line runs. The response body is never read, so a failure shows up only in the log.
    /// </summary>
    IEnumerator IE_Update_ServerDB(string url, WWWForm form)
    {
        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                Debug.Log("Form upload complete!");
            }
        }
    }

    /// <summary>
    /// create picks the script that registers a new user instead of the one that updates an
    /// existing user; both receive the same eight fields. Title passes true on first launch and
    /// false on later launches.
    /// </summary>
    public void Update_user_basic(bool create = false)
    {
        WWWForm form = new WWWForm();
        string URL;

        if (create)
        {
            URL = "http://game-server.example/games/tsukumono/app/create_userdata.php";
        }
        else
        {
            URL = "http://game-server.example/games/tsukumono/app/update_user_basic.php";
        }

        // PlayerPrefs getters return "" or 0 for missing keys, so absent values are sent as empty
        // strings or zeros rather than omitted.
        form.AddField("uid", PlayerPrefs.GetString("UID"));
        form.AddField("user_name", PlayerPrefs.GetString("UserName"));
        form.AddField("auto_skill", PlayerPrefs.GetInt("AutoSkill"));
        form.AddField("block3", PlayerPrefs.GetInt("Block3"));
        form.AddField("appver", PlayerPrefs.GetString("Appver"));
        form.AddField("device", PlayerPrefs.GetString("Device"));
        form.AddField("count_story", PlayerPrefs.GetInt("CountStory"));
        form.AddField("language", PlayerPrefs.GetInt("Language"));
        StartCoroutine(IE_Update_ServerDB(URL, form));
    }

    /// <summary>
    /// The local and online variants differ only in the target script and in which stored win, loss
    /// and record counters are appended.
    /// </summary>
    public void Update_user_local(int PlayerSide, int cindex, int sindex, List<int> KoUnit, List<GameObject> UnitList)
    {
        Update_user_local_online(false, PlayerSide, cindex, sindex, KoUnit, UnitList);
    }

    public void Update_user_online(int PlayerSide, int cindex, int sindex, List<int> KoUnit, List<GameObject> UnitList)
    {
        Update_user_local_online(true, PlayerSide, cindex, sindex, KoUnit, UnitList);
    }

    /// <summary>
    /// KoUnit and UnitList must each hold at least five entries, because indices 0 to 4 are read
    /// unconditionally and a shorter list throws ArgumentOutOfRangeException. Entry i of KoUnit is
    /// sent as unitNN_downed, paired with the CharacterSet.CIndex of unit i.
    /// </summary>
    public void Update_user_local_online(bool online, int PlayerSide, int cindex, int sindex, List<int> KoUnit, List<GameObject> UnitList)
    {
        WWWForm form = new WWWForm();
        form.AddField("uid", PlayerPrefs.GetString("UID"));
        form.AddField("use_chara", cindex);
        form.AddField("selet_stage", sindex);
        form.AddField("unit00_cindex", UnitList[0].GetComponent<CharacterSet>().CIndex);
        form.AddField("unit00_downed", KoUnit[0]);
        form.AddField("unit01_cindex", UnitList[1].GetComponent<CharacterSet>().CIndex);
        form.AddField("unit01_downed", KoUnit[1]);
        form.AddField("unit02_cindex", UnitList[2].GetComponent<CharacterSet>().CIndex);
        form.AddField("unit02_downed", KoUnit[2]);
        form.AddField("unit03_cindex", UnitList[3].GetComponent<CharacterSet>().CIndex);
        form.AddField("unit03_downed", KoUnit[3]);
        form.AddField("unit04_cindex", UnitList[4].GetComponent<CharacterSet>().CIndex);
        form.AddField("unit04_downed", KoUnit[4]);
        form.AddField("player_side", PlayerSide);

        string URL;
        if (online)
        {
            URL = "http://game-server.example/games/tsukumono/app/update_user_online.php";
            // Online results send the unprefixed counters: wins, losses, draws, the two Max
            // records, max chain and the two Now counters.
            form.AddField("win_game", PlayerPrefs.GetInt("WinGame"));
            form.AddField("lose_game", PlayerPrefs.GetInt("LoseGame"));
            form.AddField("draw_game", PlayerPrefs.GetInt("DrawGame"));
            form.AddField("max_win", PlayerPrefs.GetInt("MaxWin"));
            form.AddField("max_lose", PlayerPrefs.GetInt("MaxLose"));
            form.AddField("max_chain", PlayerPrefs.GetInt("MaxChain"));
            form.AddField("now_win", PlayerPrefs.GetInt("NowWin"));
            form.AddField("now_lose", PlayerPrefs.GetInt("NowLose"));
        }
        else
        {
            URL = "http://game-server.example/games/tsukumono/app/update_user_local.php";
            // Local results read the "L_"-prefixed counters that Title initialises separately,
            // plus the three keys ending in _End.
            form.AddField("win_game", PlayerPrefs.GetInt("L_WinGame"));
            form.AddField("lose_game", PlayerPrefs.GetInt("L_LoseGame"));
            form.AddField("draw_game", PlayerPrefs.GetInt("L_DrawGame"));
            form.AddField("count_bt_end", PlayerPrefs.GetInt("CountBT_End"));
            form.AddField("max_chain_end", PlayerPrefs.GetInt("MaxChain_End"));
            form.AddField("count_unit_end", PlayerPrefs.GetInt("CountUnit_End"));
        }
        StartCoroutine(IE_Update_ServerDB(URL, form));
    }
}
