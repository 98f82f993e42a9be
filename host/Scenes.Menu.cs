// The Menu scene: the main buttons and the views that Menu opens and closes.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the Menu scene. The Menu component comes first, then the ten main buttons from
        /// parallel arrays, then each view built by View() together with the controls that live
        /// inside it.
        /// </summary>
        static void Menu()
        {
            Camera();
            Menu menu = Make.Obj("Menu", tag: "MainCS").Add<Menu>(m => m._GLOBAL = Assets.Global);
            // Unlike Book and Story, Menu keeps the button sound object it gets back, as
            // BtnAudioSource.
            menu.BtnAudioSource = ButtonSound();
            GameObject voice = Make.Obj("BGMAudioSource");
            voice.Add<AudioSource>(a => a.clip = new AudioClip("voice_menu"));
            voice.Add<BGMAudioSource>();
            Make.Picture("MenuBackground", null, "menu_background");
            menu.verText = Make.Label("verText", null, "", 700, -520);

            // names and taps are parallel arrays: the button at each index calls the handler at
            // the same index. Adding or moving a button means changing both arrays at the same
            // position.
            string[] names = { "Btn_Local", "Btn_Story", "Btn_Online", "Btn_Book", "Btn_ToDo", "Btn_NT", "Btn_Setting", "Btn_Cregit", "Btn_Share", "Btn_Ranking" };
            UnityEngine.Events.UnityAction[] taps = { menu.TapLocalBtn, menu.TapStoryBtn, menu.TapOnlineBtn, menu.TapBookBtn, menu.TapToDoBtn, menu.TapNTBtn, menu.TapSettingBtn, menu.TapCregitBtn, menu.TapShareBtn, menu.TapRankingBtn };
            for (int i = 0; i < names.Length; i++)
            {
                // The art name is the button name without "Btn_", lowercased. Five buttons go on
                // each row: x = -600 + 300*(i%5) gives -600, -300, 0, 300 and 600, with y 100 for
                // the first five and -200 for the rest. For example, i = 7 gives "Btn_Cregit" at
                // (0, -200) with art "cregit".
                Make.Button(names[i], null, names[i].Substring(4).ToLower(), taps[i], -600 + 300 * (i % 5), i < 5 ? 100 : -200);
            }
            // The quit button is built inactive.
            menu.Btn_Quit = Make.Button("Btn_Quit", null, "quit", menu.QuitGame, 850, 480, false);

            menu.ViewLocal = View("ViewLocal", menu);
            // CPU and Endless call the same handler and differ only in the argument, 1 or 2.
            menu.Btn_CPU = Make.Button("Btn_CPU", menu.ViewLocal, "cpu_battle", () => menu.TapLocalGameBtn(1), -300);
            menu.Btn_Endless = Make.Button("Btn_Endless", menu.ViewLocal, "endless", () => menu.TapLocalGameBtn(2), 300);
            menu.Btn_KOsLocal = Make.Button("Btn_KOsLocal", menu.ViewLocal, "statistics", menu.TapKOsLocalBtn, 0, -300);

            menu.ViewStory = View("ViewStory", menu);
            List<GameObject> stories = new List<GameObject>();
            for (int i = 1; i <= 7; i++)
            {
                // Button 1 gets storyId 0 and button i gets 2i-1 otherwise, so the seven buttons
                // give 0, 3, 5, 7, 9, 11 and 13. storyId is declared inside the loop, so each
                // lambda keeps its own value rather than the last one.
                int storyId = i == 1 ? 0 : 2 * i - 1;
                GameObject button = Make.Button("Btn_Story_0" + i, menu.ViewStory, "story_0" + i, () => menu.TapStorySelectBtn(storyId), -600 + 200 * (i - 1));
                button.Add<_2dxFX_GrayScale>();
                stories.Add(button);
            }
            // The first story button is not stored on menu; only buttons 02 to 07 (stories[1] to
            // stories[6]) are.
            menu.Btn_Story_02 = stories[1];
            menu.Btn_Story_03 = stories[2];
            menu.Btn_Story_04 = stories[3];
            menu.Btn_Story_05 = stories[4];
            menu.Btn_Story_06 = stories[5];
            menu.Btn_Story_07 = stories[6];

            menu.ViewOnLine = View("ViewOnLine", menu);
            menu.Btn_RandomMatch = Make.Button("Btn_RandomMatch", menu.ViewOnLine, "random_match", menu.RandomMatch, -300, 100);
            menu.Btn_CreateRoom = Make.Button("Btn_CreateRoom", menu.ViewOnLine, "create_room", menu.CreateRoom, 0, 100);
            menu.Btn_SearchRoom = Make.Button("Btn_SearchRoom", menu.ViewOnLine, "search_room", menu.SearchRoom, 300, 100);
            menu.RoomNameInput = Make.Obj("RoomNameInput", menu.ViewOnLine, 0, -50).Add<InputField>();
            // The listener throws away the typed text and just calls ChangeRoomName.
            menu.RoomNameInput.onEndEdit.AddListener(text => menu.ChangeRoomName());
            menu.Btn_KOs = Make.Button("Btn_KOs", menu.ViewOnLine, "statistics", menu.TapKOsBtn, 0, -300);

            menu.ViewKOs = View("ViewKOs", menu);
            // This ChangeImage gets NotStart set to true and two language entries, in the order
            // stats_online and then stats_local.
            menu.ViewKOs.Add<ChangeImage>(c => c.NotStart = true).DefaultImageList = new List<ChangeImage.ValueList>
            {
                Make.Languages("stats_online"),
                Make.Languages("stats_local"),
            };
            menu.TextUserName = Make.Obj("TextUserName", menu.ViewKOs, 0, 300).Add<InputField>();
            menu.TextUserName.onEndEdit.AddListener(text => menu.OnChangeUserName());
            menu.TextGames = Make.Label("TextGames", menu.ViewKOs, "", 0, 200);
            menu.TextGames2 = Make.Label("TextGames2", menu.ViewKOs, "", 0, 150);
            menu.TextMax = Make.Label("TextMax", menu.ViewKOs, "", 0, 100);
            // Eight labels, TextUseC01 to TextUseC08, are placed 200 apart from x -700 to x 700
            // along y -100.
            Text[] uses = new Text[8];
            for (int i = 0; i < 8; i++)
            {
                uses[i] = Make.Label("TextUseC0" + (i + 1), menu.ViewKOs, "", -700 + 200 * i, -100);
            }
            menu.TextUseC01 = uses[0];
            menu.TextUseC02 = uses[1];
            menu.TextUseC03 = uses[2];
            menu.TextUseC04 = uses[3];
            menu.TextUseC05 = uses[4];
            menu.TextUseC06 = uses[5];
            menu.TextUseC07 = uses[6];
            menu.TextUseC08 = uses[7];

            menu.ViewToDo = View("ViewToDo", menu);
            // With art "howto" and count 3, the pages are howto_1 to howto_3. The buttons are
            // Btn_ToDoNext and Btn_ToDoBack, named from the view name "ViewToDo".
            menu.TurningPage = Pages("TurningPage", menu.ViewToDo, "howto", 3);
            menu.ViewNT = View("ViewNT", menu);
            menu.TurningPageNT = Pages("TurningPageNT", menu.ViewNT, "whats_new", 2);
            menu.ViewCregit = View("ViewCregit", menu);
            Make.Label("CreditText", menu.ViewCregit, "Credits");

            menu.ViewSetting = View("ViewSetting", menu);
            menu.Btn_BGMVolume = new List<GameObject>();
            menu.Btn_SEVolume = new List<GameObject>();
            // vol takes the values 0, 2, 4, 6, 8 and 10, giving six buttons per row at x = -500 +
            // 100*v, from -500 to 500. Each lambda captures its own copy v of the level.
            for (int vol = 0; vol <= 10; vol += 2)
            {
                int v = vol;
                menu.Btn_BGMVolume.Add(Make.Button("Btn_BGMVolume_" + v, menu.ViewSetting, "volume_" + v, () => menu.ChangeVolumeBGM(v), -500 + 100 * v, 100));
                menu.Btn_SEVolume.Add(Make.Button("Btn_SEVolume_" + v, menu.ViewSetting, "volume_" + v, () => menu.ChangeVolumeSE(v), -500 + 100 * v, -100));
            }
            // All twelve volume buttons, BGM and SE, get the grayscale effect.
            foreach (GameObject button in menu.Btn_BGMVolume.Concat(menu.Btn_SEVolume))
            {
                button.Add<_2dxFX_GrayScale>();
            }
        }

        /// <summary>A view that Menu fades in and out, with its own close button.</summary>
        static GameObject View(string name, Menu menu)
        {
            // The art name drops the first four characters and lowercases the rest: "ViewLocal"
            // gives "local" and "ViewOnLine" gives "online". Each view starts inactive, and every
            // view's close button calls the same menu.TapCloseBtn.
            GameObject view = Make.Picture(name, null, name.Substring(4).ToLower(), active: false);
            view.Add<ObjectControl>();
            Make.Button("Btn_Close", view, "close", menu.TapCloseBtn, 800, 450);
            return view;
        }

        /// <summary>A TurningPage with its pages as children and its next and back buttons beside it.</summary>
        static GameObject Pages(string name, GameObject view, string art, int count)
        {
            // The page pictures are made children of this object, in order from 1 to count, with
            // one ObjectControl each.
            GameObject pages = Make.Obj(name, view);
            TurningPage turning = pages.Add<TurningPage>();
            for (int i = 1; i <= count; i++)
            {
                Make.Picture(art + "_" + i, pages, art + "_" + i).Add<ObjectControl>();
            }
            // The prefix comes from the view object's own name with its first four characters
            // dropped, so "ViewNT" gives Btn_NTNext and Btn_NTBack. A view name shorter than four
            // characters makes Substring throw.
            string prefix = view.name.Substring(4);
            turning.Btn_Next = Make.Button("Btn_" + prefix + "Next", view, "next", turning.TapNextBtn, 700);
            turning.Btn_Back = Make.Button("Btn_" + prefix + "Back", view, "back", turning.TapBackBtn, -700);
            return pages;
        }
    }
}
