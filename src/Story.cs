/*
 * Plays one story episode chosen by the global StoryID. Start calls CreateGLOBAL before any use of
 * _GLOBAL, loads that StorySet from StoryList, spawns the speakers' story animations under the
 * Player01 and Player02 anchors, sets the background and shows the first line. Each TapNextTextBtn
 * moves TextCount through the parallel Took* lists, updating speaker name, text, pose and
 * illustration. After the last line it swaps the next-text button for the next button. TapNextBtn
 * then starts a battle, reloads the scene for the next episode, or on the final episode shows a
 * review prompt or returns to the menu.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;


public class Story : MySceneManager
{
    /// <summary>
    /// Copied from the global object at Start and used to index every localized entry's Lang array:
    /// 0 Japanese, 1 English, 2 Chinese, matching how Title stores the language.
    /// </summary>
    private int Lang;
    public GameObject BackgroundImage;
    public GameObject StoryList;
    private StorySet NowStory;
    public GameObject Player01;
    public GameObject Player02;
    public GameObject Btn_Next;
    public GameObject Btn_NextText;
    public GameObject NameText01;
    public GameObject NameText02;
    public GameObject TextArea;
    public GameObject TookText;
    public GameObject IllustImage;
    public GameObject meramera;
    /// <summary>
    /// Index of the next line to show. It is only ever incremented, and it starts again at zero
    /// because each episode reloads the scene.
    /// </summary>
    private int TextCount;
    public UnityEngine.UI.Text ReviewText;

    public GameObject ViewReview;
    // Use this for initialization
    void Start()
    {
        CreateGLOBAL();
        Lang = _GLOBAL.GetComponent<_GLOBAL>().Lang;
        // Only Lang 1 gets the larger dialogue font and the shifted text position; the empty
        // branch keeps the scene's layout for 0 and 2.
        if (Lang == 0 || Lang == 2)
        {

        }else
        {
            TookText.GetComponent<UnityEngine.UI.Text>().fontSize = 40;
            TookText.transform.localPosition = new Vector2(-80,-270);
        }
        NowStory = StoryList.GetComponent<StoryList>().AllStoryList[_GLOBAL.GetComponent<_GLOBAL>().StoryID].GetComponent<StorySet>();
        if (NowStory.Player01)
        {
            // Player01 is reassigned from the anchor to the spawned instance, so later pose
            // changes go to the instance.
            Player01 = Instantiate(NowStory.Player01.GetComponent<CharacterSet>().StoryAnim, Player01.transform);
            Player01.GetComponent<ChangeImage>().ChangeSpriteImage(0);
        }

        if (NowStory.Player02)
        {
            Player02 = Instantiate(NowStory.Player02.GetComponent<CharacterSet>().StoryAnim, Player02.transform);
            Player02.GetComponent<ChangeImage>().ChangeSpriteImage(0);
        }
        
        BackgroundImage.GetComponent<SpriteRenderer>().sprite = NowStory.Stage.GetComponent<SpriteRenderer>().sprite;
        // Episode IDs 12 and 13 also switch on the meramera object.
        if (_GLOBAL.GetComponent<_GLOBAL>().StoryID == 12 || _GLOBAL.GetComponent<_GLOBAL>().StoryID == 13)
        {
            meramera.SetActive(true);
        }
        if(_GLOBAL.GetComponent<_GLOBAL>().StoryID == 0)
        {
            _GLOBAL.GetComponent<_GLOBAL>().SetSteamAchievement("story_start", "ゆきねちゃんのいちにち");
        }
        TapNextTextBtn();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void TapNextTextBtn()
    {
        // Once TextCount reaches the line count, further taps do nothing. TookSide, TookAnimation,
        // TookAboutList and TookImage share this counter, so each must be at least as long as
        // TookDetailList.
        if (NowStory.TookDetailList.Count > TextCount)
        {
            GameObject Character;
            GameObject myName;
            GameObject yourName;
            int side;
            // Side 0 speaks from Player01 and leaves the text area unflipped (x scale 1). Any
            // other value uses Player02 and mirrors the area with x scale -1.
            if (NowStory.TookSide[TextCount] == 0)
            {
                Character = Player01;
                myName = NameText01;
                yourName = NameText02;
                side = 1;
            }
            else
            {
                Character = Player02;
                myName = NameText02;
                yourName = NameText01;
                side = -1;
            }
            // An empty entry keeps the current pose. Otherwise the entry must parse as an int
            // sprite index, or int.Parse throws FormatException.
            if (NowStory.TookAnimation[TextCount] != string.Empty)
            {
                Character.GetComponent<ChangeImage>().ChangeSpriteImage(int.Parse(NowStory.TookAnimation[TextCount]));
            }
            // The flip and name fade run only when the label text changes. Because the other
            // speaker's label is cleared each line, the name fades back in whenever the speaker
            // alternates, but not for consecutive lines by the same speaker.
            if (myName.GetComponent<UnityEngine.UI.Text>().text != NowStory.TookAboutList[TextCount].Lang[Lang])
            {
                TextArea.transform.localScale = new Vector2(side, 1);
                myName.GetComponent<ObjectControl>().FadeIn(myName, 0.1f);
                myName.GetComponent<UnityEngine.UI.Text>().text = NowStory.TookAboutList[TextCount].Lang[Lang];
            }
            yourName.GetComponent<UnityEngine.UI.Text>().text = string.Empty;
            TookText.GetComponent<ObjectControl>().FadeIn(TookText, 0.1f);
            TookText.GetComponent<UnityEngine.UI.Text>().text = NowStory.TookDetailList[TextCount].Lang[Lang];
            // A null image keeps the previous illustration rather than clearing it.
            if (NowStory.TookImage[TextCount] != null)
            {
                IllustImage.GetComponent<SpriteRenderer>().sprite = NowStory.TookImage[TextCount];
            }

            TextCount++;

            // After the last line, only the button leading to TapNextBtn stays available.
            if (TextCount == NowStory.TookDetailList.Count)
            {
                Btn_NextText.SetActive(false);
                Btn_Next.SetActive(true);
                Btn_Next.GetComponent<ObjectControl>().FadeIn(Btn_Next, 0.1f);
            }
        }
    }

    public void TapNextBtn()
    {
        // The final episode is the one with ID AllStoryList.Count - 1; for example, with 20
        // episodes, StoryID 19 takes this branch.
        if (_GLOBAL.GetComponent<_GLOBAL>().StoryID + 1 == StoryList.GetComponent<StoryList>().AllStoryList.Count)
        {
            GameObject _G = GameObject.FindGameObjectWithTag("_GLOBAL");

            _GLOBAL.GetComponent<_GLOBAL>().SetSteamAchievement("story_end", "おつかい完了");

            // Device 2 or 3, or Device 1 with Lang 2, goes straight to the menu. Every other
            // combination shows the review prompt, with text chosen by Lang.
            if (_G.GetComponent<_GLOBAL>().Device == 2 || _G.GetComponent<_GLOBAL>().Device == 3)
            {
                TapMenuBtn();
            }
            else if (_G.GetComponent<_GLOBAL>().Device == 1 && _G.GetComponent<_GLOBAL>().Lang == 2)
            {
                TapMenuBtn();
            }
            else
            {
                
                ViewReview.GetComponent<ObjectControl>().FadeIn(ViewReview, 0.1f);
                if (Lang == 0)
                {
                    ReviewText.text = "ここまでプレイしていただきありがとうございます！\r\n開発者の励みになりますので、よければレビューおねがいします。\r\n（「次へ」ボタンを押すとメニューに戻ります）";
                }
                else if (Lang == 1)
                {
                    ReviewText.text = "Thank you for playing!\r\nI'd be grateful if you rate this game.\r\n(Press 'Next' button to return to menu)";
                }
                else
                {
                    ReviewText.text = "谢谢你来玩！\r\n如果你评价这个游戏，我将不胜感激。\r\n（按“下一步”按钮返回菜单）";
                }
            }
        }
        else
        {
            // If the current episode's BattleFlg is set, its characters and stage are handed to
            // the global object for the Battle scene, and StoryID is not advanced here. Otherwise
            // StoryID is incremented and the scene reloads to play the next episode.
            if (StoryList.GetComponent<StoryList>().AllStoryList[_GLOBAL.GetComponent<_GLOBAL>().StoryID].GetComponent<StorySet>().BattleFlg)
            {
                _GLOBAL.GetComponent<_GLOBAL>().Player01Chara = NowStory.Player01;
                _GLOBAL.GetComponent<_GLOBAL>().Player02Chara = NowStory.Player02;
                _GLOBAL.GetComponent<_GLOBAL>().SelectStage = NowStory.Stage;
                ChangeScene("Battle");
            }
            else
            {
                _GLOBAL.GetComponent<_GLOBAL>().StoryID++;
                ReloadScene();
            }
        }
    }

    public void TapReviewBtn()
    {
        GameObject _G = GameObject.FindGameObjectWithTag("_GLOBAL");
        // Device 0 opens an App Store page whose storefront depends on Lang 0, and Device 1 opens
        // a Google Play page. Any other Device value does nothing.
        if (_G.GetComponent<_GLOBAL>().Device == 0)
        {
            if(_G.GetComponent<_GLOBAL>().Lang == 0)
            {
                Application.OpenURL("https://itunes.apple.com/jp/app/apple-store/idYOUR_APP_ID?mt=" + WWW.EscapeURL("8"));
            }
            else
            {
                Application.OpenURL("https://itunes.apple.com/us/app/apple-store/idYOUR_APP_ID?mt=" + WWW.EscapeURL("8"));
            }
        }
        else if (_G.GetComponent<_GLOBAL>().Device == 1)
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=" + WWW.EscapeURL("YOUR_PACKAGE_NAME"));
        }
    }

    public void TapMenuBtn()
    {
        ChangeScene("Menu");
    }
}
