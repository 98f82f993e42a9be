using UnityEngine;
using UnityEngine.Networking.Match;
using UnityEngine.UI;

/// <summary>
/// The persistent network manager: matchmaking by random match or room name, and the network
/// message view.
/// </summary>
public class MyNetworkManager : MNMError
{
    //! 今のシーンのメインオブジェクト
    public GameObject MainCS;
    public MatchInfo NowMatch;
    public string NowRoomName = "";
    public GameObject ViewNetworkMess;
    public Text NetworkMessText;

    public void RandomMatch()
    {
    }

    public void CreateNameRoom()
    {
    }

    public void SearchNameRoom()
    {
    }

    //! マッチングをやめる
    public void MatchMakerStop()
    {
        NowMatch = null;
    }

    public void OpenViewNetworkMess()
    {
        ViewNetworkMess.GetComponent<ObjectControl>().FadeIn(ViewNetworkMess, 0.05f);
    }

    public void ChangeOnLineText(string Text, bool Close)
    {
        NetworkMessText.text = Text;
    }
}
