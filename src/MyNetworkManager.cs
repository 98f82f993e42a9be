/*
 * Finds or hosts an online match and then hands off to the game. RandomMatch and SearchNameRoom
 * list matches through the inherited matchMaker and join one. CreateNameRoom, or a random search
 * that finds nothing, starts a local host and registers a match. The join and create callbacks
 * keep the MatchInfo in NowMatch, which MatchMakerStop needs in order to undo everything. The
 * match starts through OnLineStart: on the host when its server gets a second player, and on the
 * joiner from its OnLineControler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.UI;

/// <summary>
/// The persistent network manager: matchmaking by random match or room name, the start of an
/// online match, and the network message view.
/// </summary>
public class MyNetworkManager : MNMError
{
    //! 今のシーンのメインオブジェクト
    public GameObject MainCS;
    //! 作成または参加したマッチ
    public MatchInfo NowMatch;
    /// <summary>
    /// Room name typed by the player; an empty value stops both CreateNameRoom and SearchNameRoom.
    /// </summary>
    public string NowRoomName = "";
    //! 通信中メッセージ
    public GameObject ViewNetworkMess;
    public Text NetworkMessText;
    public GameObject Btn_NetworkMessClose;

    //! ランダムマッチのルーム名の頭
    private const string RandomRoom = "random_";

    //! ランダムマッチ：空いているランダムのルームに入り、無ければ作って待つ
    public void RandomMatch()
    {
        OpenViewNetworkMess();
        ChangeOnLineText(Mess("対戦相手を探しています…", "Searching for an opponent...", "正在寻找对手…"), true);
        StartMatchMaker();
        matchMaker.ListMatches(0, 20, RandomRoom, true, 0, 0, OnRandomMatchList);
    }

    private void OnRandomMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matches)
    {
        if (success && matches.Count > 0)
        {
            matchMaker.JoinMatch(matches[0].networkId, "", "", "", 0, 0, OnMatchJoined);
        }
        else
        {
            // A failed list and an empty list both end here: the player hosts a room named by the
            // prefix plus the UID saved in PlayerPrefs.
            CreateMatch(RandomRoom + PlayerPrefs.GetString("UID"));
        }
    }

    //! ルーム名でルームを作って待つ
    public void CreateNameRoom()
    {
        OpenViewNetworkMess();
        if (NowRoomName == string.Empty)
        {
            ChangeOnLineText(Mess("ルーム名を入力してください。", "Please enter a room name.", "请输入房间名称。"), true);
            return;
        }
        StartMatchMaker();
        CreateMatch(NowRoomName);
    }

    //! ルーム名でルームを探して入る
    public void SearchNameRoom()
    {
        OpenViewNetworkMess();
        if (NowRoomName == string.Empty)
        {
            ChangeOnLineText(Mess("ルーム名を入力してください。", "Please enter a room name.", "请输入房间名称。"), true);
            return;
        }
        ChangeOnLineText(Mess("ルームを探しています…", "Searching for the room...", "正在寻找房间…"), true);
        StartMatchMaker();
        matchMaker.ListMatches(0, 20, NowRoomName, true, 0, 0, OnSearchRoomList);
    }

    private void OnSearchRoomList(bool success, string extendedInfo, List<MatchInfoSnapshot> matches)
    {
        // Only a match whose name equals NowRoomName exactly is joined; after a failed list, Room
        // stays null and the not-found text shows.
        MatchInfoSnapshot Room = success ? matches.Find(m => m.name == NowRoomName) : null;
        if (Room != null)
        {
            matchMaker.JoinMatch(Room.networkId, "", "", "", 0, 0, OnMatchJoined);
        }
        else
        {
            ChangeOnLineText(Mess("ルームが見つかりません。", "Room not found.", "找不到房间。"), true);
        }
    }

    private void CreateMatch(string RoomName)
    {
        // The host starts first so that the port it returns goes into the address registered with
        // the match, which is sized for two players.
        int Port = StartHost();
        matchMaker.CreateMatch(RoomName, 2, true, "", "127.0.0.1:" + Port, "", 0, 0, OnMatchCreate);
    }

    private void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        if (!success)
        {
            // A failed creation stops the host that CreateMatch started and shows the matchmaker's
            // own text.
            StopHost();
            ChangeOnLineText(extendedInfo, true);
            return;
        }
        NowMatch = matchInfo;
        ChangeOnLineText(Mess("対戦相手を待っています…", "Waiting for an opponent...", "正在等待对手…"), true);
    }

    private void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        if (!success)
        {
            ChangeOnLineText(Mess("ルームが見つかりません。", "Room not found.", "找不到房间。"), true);
            return;
        }
        NowMatch = matchInfo;
        StartClient(matchInfo);
    }

    //! ホスト側は2人目のプレイヤーがそろったら開始
    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        base.OnServerAddPlayer(conn, playerControllerId);
        // numPlayers includes the host's own player, so 2 means the joiner has arrived; the host
        // always takes side 1.
        if (numPlayers == 2)
        {
            OnLineStart(1);
        }
    }

    //! オンライン対戦開始：ホストが1P、参加した側が2Pでキャラクター選択へ
    public void OnLineStart(int Side)
    {
        // Side 1 picks the controller tagged S, and any other value (the joiner's -1) picks R;
        // that controller becomes G.OLC. StoryID -1 leaves story mode, and the selection counters
        // start at 0.
        _GLOBAL G = GameObject.FindGameObjectWithTag("_GLOBAL").GetComponent<_GLOBAL>();
        G.OnLine = true;
        G.OLC = GameObject.FindGameObjectWithTag(Side == 1 ? "OnLineControlerS" : "OnLineControlerR").GetComponent<OnLineControler>();
        G.PlayerSide = Side;
        G.GameMode = 1;
        G.StoryID = -1;
        G.CharaSelect = 0;
        G.BattleReady = 0;
        ChangeOnLineText(Mess("対戦相手が見つかりました！", "Opponent found!", "找到对手了！"), false);
        ViewNetworkMess.GetComponent<ObjectControl>().FadeOut(ViewNetworkMess, 0.5f);
        MainCS.GetComponent<MySceneManager>().ChangeScene("AnySel");
    }

    //! マッチングをやめて切断し、オンラインの状態を戻す
    public void MatchMakerStop()
    {
        if (matchMaker && NowMatch != null)
        {
            // Runs only for a created or joined match while the matchmaker is up, and runs before
            // StopMatchMaker; its result is ignored.
            matchMaker.DestroyMatch(NowMatch.networkId, 0, (success, info) => { });
        }
        StopMatchMaker();
        StopHost();
        NowMatch = null;
        GameObject _globalObj = GameObject.FindGameObjectWithTag("_GLOBAL");
        _globalObj.GetComponent<_GLOBAL>().OnLine = false;
        _globalObj.GetComponent<_GLOBAL>().OLC = null;
        if (ViewNetworkMess.activeSelf)
        {
            ViewNetworkMess.GetComponent<ObjectControl>().FadeOut(ViewNetworkMess, 0.05f);
        }
    }

    public void OpenViewNetworkMess()
    {
        ViewNetworkMess.GetComponent<ObjectControl>().FadeIn(ViewNetworkMess, 0.05f);
    }

    //! Close:閉じるボタン（マッチングをやめる）を出すか
    public void ChangeOnLineText(string Text, bool Close)
    {
        NetworkMessText.text = Text;
        Btn_NetworkMessClose.SetActive(Close);
    }

    private string Mess(string JA, string EN, string CN)
    {
        int Lang = GameObject.FindGameObjectWithTag("_GLOBAL").GetComponent<_GLOBAL>().Lang;
        // Lang 0 gives Japanese, 1 gives English, and any other value gives Chinese.
        return Lang == 0 ? JA : Lang == 1 ? EN : CN;
    }
}
