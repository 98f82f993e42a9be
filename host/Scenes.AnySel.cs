// The AnySel scene: character select for both players, then the stage, its units and the CPU
// level.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The character view is active at start and the stage view starts hidden. The Next, Back
        /// and OK buttons lie outside both views.
        /// </summary>
        static void AnySel()
        {
            Camera();
            ButtonSound();
            AnySel sel = Make.Obj("AnySel", tag: "MainCS").Add<AnySel>(a => a._GLOBAL = Assets.Global);
            sel.CharaList = Assets.CharaList;
            sel.StageList = Assets.StageList;
            sel.EndlessChara = Data.EndlessChara;

            sel.ViewCharacterSelect = Make.Picture("ViewCharacterSelect", null, "character_select");
            sel.ViewCharacterSelect.Add<ObjectControl>();
            sel.HintText = Make.Label("HintText", sel.ViewCharacterSelect, "Player01 Select...", 0, 450);
            sel.CSelectList = Make.Obj("CSelectList", sel.ViewCharacterSelect, 0, -350);
            for (int i = 0; i < Data.Characters.Count; i++)
            {
                // Thumbnails sit at x = -700 + 150 * i, so there are eight from -700 to 350. The
                // child text holds i.
                GameObject thumb = Thumbnail("CThumb_" + (i + 1), sel.CSelectList, Data.Characters[i].GetComponent<CharacterSet>().SThumbnail, i, -700 + 150 * i);
                // thumb is declared inside the loop, so each listener passes its own thumbnail.
                thumb.GetComponent<Button>().onClick.AddListener(() => sel.TapCThumbnail(thumb));
                if (i == 0)
                {
                    sel.DefaultChara = thumb;
                }
            }
            // The random thumbnail comes after the last character, at x 500 for eight characters,
            // and its index text is -1.
            GameObject random = Thumbnail("CThumb_Random", sel.CSelectList, Make.Art("random_thumbnail"), -1, -700 + 150 * Data.Characters.Count);
            random.Add<ChangeImage>(c =>
            {
                c.NotStart = true;
                c.ImageList = new List<Sprite> { Make.Art("random_thumbnail"), Make.Art("random_thumbnail_lit") };
            });
            random.GetComponent<Button>().onClick.AddListener(() => sel.TapCThumbnail(random));
            sel.Character = Make.Obj("Character", sel.ViewCharacterSelect, -500, 0);
            sel.Character02 = Make.Obj("Character02", sel.ViewCharacterSelect, 500, 0);
            sel.P01CharaType = CharaType("P01CharaType", sel.ViewCharacterSelect, -500);
            sel.P02CharaType = CharaType("P02CharaType", sel.ViewCharacterSelect, 500);
            // Both random marks start hidden.
            sel.P01Random = Make.Picture("P01Random", sel.ViewCharacterSelect, "random_mark", -500, 0, false);
            sel.P02Random = Make.Picture("P02Random", sel.ViewCharacterSelect, "random_mark", 500, 0, false);

            sel.ViewStageSelect = Make.Picture("ViewStageSelect", null, "stage_select", active: false);
            sel.ViewStageSelect.Add<ObjectControl>();
            sel.Stage = Make.Obj("Stage", sel.ViewStageSelect, 200, 100);
            GameObject scroll = Make.Obj("StageScroll", sel.ViewStageSelect, 0, -350);
            sel.ScrollRect2 = scroll.Add<ScrollRect>();
            sel.content2 = Make.Obj("Content", scroll);
            // The stage thumbnail prefab has no sprite and index 0.
            sel.textPrefab = Player.MakePrefab(Thumbnail("StageThumb", null, null, 0, 0));
            Make.Button("Btn_PrevStage", sel.ViewStageSelect, "previous", sel.ClickPrevStage, -800, -350);
            sel.Btn_NextStage = Make.Button("Btn_NextStage", sel.ViewStageSelect, "next", sel.ClickNextStage, 800, -350);
            // Make.Button's listener checks for an AudioSource at click time. Adding one here
            // after the button is built therefore still replaces the scene's button sound with
            // se_stage.
            sel.Btn_NextStage.Add<AudioSource>(a => a.clip = new AudioClip("se_stage"));
            // Five unit slots sit from x 100 to 580 and start with no sprite.
            for (int i = 0; i < 5; i++)
            {
                sel.UnitList.Add(Make.Picture("Unit" + i, sel.ViewStageSelect, null, 100 + 120 * i, -150));
            }
            sel.SelectChara = Make.Obj("SelectChara", sel.ViewStageSelect, -500, 0);
            sel.SCharaRandom = Make.Picture("SCharaRandom", sel.ViewStageSelect, "random_mark", -500, 0, false);
            sel.CPULvView = Make.Obj("CPULvView", sel.ViewStageSelect, 200, 350);
            for (int lv = 1; lv <= 5; lv++)
            {
                // The copy gives each lambda its own level. Capturing lv would leave every button
                // seeing 6, the value after the loop.
                int level = lv;
                GameObject button = Make.Button("Btn_CPULv_" + lv, sel.CPULvView, "cpu_level_" + lv, () => sel.ChangeCPULv(level), 120 * lv);
                button.Add<_2dxFX_GrayScale>();
                sel.CPULv.Add(button);
            }

            sel.Btn_Next = Make.Button("Btn_Next", null, "next_step", sel.TapNextBtn, 800, -500);
            sel.Btn_Back = Make.Button("Btn_Back", null, "back", sel.TapBackBtn, -800, -500);
            // The OK button starts hidden.
            sel.Btn_OK = Make.Button("Btn_OK", null, "ok", sel.OnLineCharaOK, 800, -500, false);
        }

        /// <summary>A thumbnail button whose child text holds its index.</summary>
        static GameObject Thumbnail(string name, GameObject parent, Sprite sprite, int index, float x)
        {
            // The thumbnail gets its Button through Add rather than Make.Button, so no scene
            // button sound is wired. It plays its own se_button clip instead.
            GameObject thumb = Make.Obj(name, parent, x);
            thumb.Add<Image>(i => i.sprite = sprite);
            thumb.Add<Button>();
            thumb.Add<AudioSource>(a => a.clip = new AudioClip("se_button"));
            // The index is kept as child text of the thumbnail.
            Make.Label("Index", thumb, index.ToString());
            return thumb;
        }

        /// <summary>A character's type image: [0] random, then one a type, each in three languages.</summary>
        static GameObject CharaType(string name, GameObject parent, float x)
        {
            // The type image starts with no sprite. Its DefaultImageList holds four entries in the
            // order random, stop, shooter, leaper, each with ja, en and cn images.
            GameObject type = Make.Picture(name, parent, null, x, 300);
            type.Add<ChangeImage>(c =>
            {
                c.NotStart = true;
                c.DefaultImageList = new List<ChangeImage.ValueList>();
                foreach (string kind in new[] { "random", "stop", "shooter", "leaper" })
                {
                    c.DefaultImageList.Add(Make.Languages("type_" + kind));
                }
            });
            return type;
        }
    }
}
