// The Battle scene: the board with its floor, shadows and buttons, the HP, SP and chain-point
// pips, the balloons, the chain digits, the timer, the pause and result views and the unit
// display, with the prefabs the board makes.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The board, gauges, buttons and views are created in the scene. The block, panel and
        /// effect objects become prefabs that Puzzle holds.
        /// </summary>
        static void Battle()
        {
            Camera();
            ButtonSound();
            // The scene script is tagged MainCS and handed the shared _GLOBAL prefab.
            Battle battle = Make.Obj("Battle", tag: "MainCS").Add<Battle>(b => b._GLOBAL = Assets.Global);
            battle.Stage = Make.Obj("Stage", null, 0, 200);
            GameObject puzzleObj = Make.Obj("Puzzle");
            puzzleObj.tag = "Puzzle";
            puzzleObj.Add<AudioSource>(a => a.clip = new AudioClip("se_clear"));
            // Puzzle gets both the global object and the Battle object, and Battle gets Puzzle
            // back below.
            Puzzle puzzle = puzzleObj.Add<Puzzle>(p => { p._GLOBAL = Assets.Global; p.Battle = battle.gameObject; });
            battle.Puzzle = puzzleObj;
            puzzle.AllUnits = Make.Obj("AllUnits");

            // The floor is a solid 720x48 box, not a trigger, for the blocks to land on.
            Make.Obj("Floor", null, 0, 0).Add<BoxCollider2D>(b => b.size = new Vector2(720, 48));
            GameObject panel = Make.Picture("PuzzleBlockPanel", null, "panel");
            // The panel's 48x48 trigger matches the block's size.
            panel.Add<BoxCollider2D>(b => { b.isTrigger = true; b.size = new Vector2(48, 48); });
            panel.Add<PuzzleBlockPanel>();
            puzzle.PuzzleBlockPanel = Player.MakePrefab(panel);
            // The block has no sprite, and its Rigidbody2D is left dynamic, so it falls. Its
            // collider is solid, not a trigger.
            GameObject block = Make.Picture("PuzzleBlock", null, null);
            block.Add<Rigidbody2D>();
            block.Add<BoxCollider2D>(b => b.size = new Vector2(48, 48));
            block.Add<AudioSource>(a => a.clip = new AudioClip("se_block_land"));
            block.Add<PuzzleBlock>(b =>
            {
                b.Effect_Destroy = Visual("effect_block_clear");
                b.Effect_Destroy2 = Visual("effect_board_clear");
                b.Effect_Destroy3 = Visual("effect_chain_skill_clear");
            });
            puzzle.PuzzleBlock = Player.MakePrefab(block);
            puzzle.Effect_Summon = Visual("effect_summon");
            puzzle.Effect_PuzzleCreate = Visual("effect_next_block");
            // The penalty is a real attack through Data.Effect: 1 damage, starting at (780, -180)
            // with a 300x300 box.
            puzzle.Effect_Penalty = Data.Effect("effect_penalty", typeof(AttackEffect), 1, 0, new Vector2(780, -180), new Vector2(300, 300));
            GameObject chainEffect = Make.Picture("ChainEffect", null, "effect_chain_skill");
            chainEffect.Add<AudioSource>(a => a.clip = new AudioClip("se_chain_skill"));
            chainEffect.Add<ObjectControl>();
            puzzle.ChainEffect = Player.MakePrefab(chainEffect);

            // All three shadows sit at y 384 with a move sound.
            puzzle.PanelShadow01 = Shadow("PanelShadow01");
            puzzle.PanelShadow02 = Shadow("PanelShadow02");
            puzzle.PanelShadow03 = Shadow("PanelShadow03");
            // The balloons start hidden at x -700 and 700.
            puzzle.P01Balloon = Balloon("P01Balloon", -700);
            puzzle.P02Balloon = Balloon("P02Balloon", 700);
            // Each side gets HP, SP and chain-point gauges at x -800 or 800. SP pips start
            // inactive, and chain-point pips are active but at alpha 0, so they are invisible.
            foreach (string side in new[] { "P01", "P02" })
            {
                float x = side == "P01" ? -800 : 800;
                Pips(side + "HP", x, 400, "hp_pip", true, 1);
                Pips(side + "SP", x, 350, "sp_pip", false, 1);
                Pips(side + "CP", x, 300, "chain_point_pip", true, 0);
            }

            // The footer buttons are children of the Canvas object, spaced 150 apart from x -400
            // to 650.
            puzzle.FooterBtn = Make.Obj("FooterBtn", null, 0, -480).Add<Canvas>();
            GameObject footer = puzzle.FooterBtn.gameObject;
            Make.Button("Btn_Left", footer, "left", puzzle.SelectPanelLeftBtn, -400);
            Make.Button("Btn_Right", footer, "right", puzzle.SelectPanelRightBtn, -250);
            Make.Button("Btn_Change", footer, "change", puzzle.ChangeBlockArrayBtn, -100);
            puzzle.Fall_Btn = Make.Button("Fall_Btn", footer, "drop", puzzle.CreateBlockBtn, 50);
            Make.Button("Btn_ChainSkill", footer, "chain_skill", puzzle.ChainSkill, 200);
            // Each image button lists its images in state order: index 0 is the first name given
            // (ready, on, three blocks) and index 1 the second.
            puzzle.Skill_Btn = ImageButton("Skill_Btn", footer, 350, () => puzzle.SkillBtn(), "skill_ready", "skill_wait");
            puzzle.AutoSkill_Btn = ImageButton("AutoSkill_Btn", footer, 500, puzzle.AutoSkillBtn, "auto_skill_on", "auto_skill_off");
            puzzle.Block3_Btn = ImageButton("Block3_Btn", footer, 650, puzzle.Block3Btn, "blocks_3", "blocks_2");
            puzzle.Pause_Btn = Make.Button("Pause_Btn", null, "pause", puzzle.PauseBtn, 850, 480);
            // These two buttons get their own se_button source, so Make.Button's listener skips
            // the scene's button sound for them.
            foreach (GameObject button in new[] { puzzle.Fall_Btn, puzzle.Pause_Btn })
            {
                button.Add<AudioSource>(a => a.clip = new AudioClip("se_button"));
            }

            // The chain display starts hidden. It holds four digits at x -120, -80, -40 and 0, a
            // bonus mark and a time mark.
            puzzle.ChainText = Make.Picture("ChainText", null, "chain_label", 0, 430, false);
            puzzle.ChainText.Add<ObjectControl>();
            puzzle.ChainText_X000 = Digit("ChainText_X000", puzzle.ChainText, -120);
            puzzle.ChainText_X00 = Digit("ChainText_X00", puzzle.ChainText, -80);
            puzzle.ChainText_X0 = Digit("ChainText_X0", puzzle.ChainText, -40);
            puzzle.ChainText_0X = Digit("ChainText_0X", puzzle.ChainText, 0);
            puzzle.ChainBonus = Make.Picture("ChainBonus", puzzle.ChainText, "chain_bonus", 100, 0, false);
            puzzle.chain_time = Make.Picture("chain_time", puzzle.ChainText, "chain_time", 0, -30);

            // The timer starts hidden. Its frame has eight images, timer_frame_0 to timer_frame_7,
            // at index equal to the level.
            puzzle.Timer = Make.Obj("Timer", null, 0, 470, false);
            puzzle.TimerBG = Make.Picture("TimerBG", puzzle.Timer, "timer_frame_0");
            puzzle.TimerBG.Add<ChangeImage>(c =>
            {
                c.NotStart = true;
                for (int lv = 0; lv <= 7; lv++)
                {
                    c.ImageList.Add(Make.Art("timer_frame_" + lv));
                }
            });
            // This is only the starting text.
            puzzle.TimeText = Make.Label("TimeText", puzzle.Timer, "00：00.00");
            puzzle.KOText = Make.Label("KOText", puzzle.Timer, "0  K.O", 200);

            puzzle.ViewPause = Make.Picture("ViewPause", null, "pause_view", 0, 100, false);
            puzzle.PauseText = Make.Label("PauseText", puzzle.ViewPause);
            puzzle.Btn_Close = Make.Button("Btn_Close", puzzle.ViewPause, "close", puzzle.PauseClose, 300, 200);
            puzzle.Btn_Close.Add<AudioSource>(a => a.clip = new AudioClip("se_button"));
            // The result buttons, result image, endless result, start image and cut-in all start
            // hidden.
            battle.ViewResult = Make.Obj("ViewResult", null, 0, -200, false);
            Make.Button("Btn_Menu", battle.ViewResult, "menu", battle.TapMenuBtn, -200);
            battle.Battle_CS_Btn = Make.Button("Battle_CS_Btn", battle.ViewResult, "character_select", battle.TapCharaSelectBtn, 200);
            battle.ResultImage = Make.Picture("ResultImage", null, null, 0, 200, false);
            // In the result image, index 0 is win and index 1 is lose.
            battle.ResultImage.Add<ChangeImage>(c =>
            {
                c.NotStart = true;
                c.ImageList = new List<Sprite> { Make.Art("result_win"), Make.Art("result_lose") };
            });
            battle.ViewEndlessResult = Make.Picture("ViewEndlessResult", null, "endless_result", 0, 200, false);
            battle.EndlessResultText = Make.Label("EndlessResultText", battle.ViewEndlessResult);
            // The share button calls ShareImage on the SNSShare that sits on the endless result
            // view.
            SNSShare share = battle.ViewEndlessResult.Add<SNSShare>(s => s.ViewPuzzle = puzzleObj);
            Make.Button("Btn_Share", battle.ViewEndlessResult, "share", share.ShareImage, 0, -120);
            battle.StartImage = Make.Picture("StartImage", null, "battle_start", 0, 200, false);
            battle.StartImage.Add<ObjectControl>();
            battle.CutIn = Make.Picture("CutIn", null, null, 0, 200, false);
            battle.CutIn.Add<ObjectControl>();
            // Five unit icons per side: P01 from x -800 to -560, and P02 from 560 to 800.
            for (int i = 0; i < 5; i++)
            {
                battle.P01UnitDisp.Add(UnitIcon("P01UnitDisp" + i, -800 + 60 * i));
                battle.P02UnitDisp.Add(UnitIcon("P02UnitDisp" + i, 560 + 60 * i));
            }
        }

        /// <summary>A prefab that only shows itself.</summary>
        static GameObject Visual(string art)
        {
            return Player.MakePrefab(Make.Picture(art, null, art));
        }

        static GameObject Shadow(string name)
        {
            GameObject shadow = Make.Picture(name, null, null, 0, 384);
            shadow.Add<AudioSource>(a => a.clip = new AudioClip("se_move"));
            return shadow;
        }

        static GameObject Balloon(string name, float x)
        {
            GameObject balloon = Make.Picture(name, null, "balloon", x, 0, false);
            Make.Label("BalloonText", balloon);
            return balloon;
        }

        /// <summary>Five pips under an object tagged with the gauge's name.</summary>
        static void Pips(string tag, float x, float y, string art, bool active, float alpha)
        {
            // The gauge object is tagged with its own name, such as "P01HP", and its pips are
            // named P01HP_1 to P01HP_5.
            GameObject gauge = Make.Obj(tag, null, x, y, tag: tag);
            for (int i = 0; i < 5; i++)
            {
                // Pips run toward the centre 40 apart: P01's from -800 to -640, and P02's from 800
                // to 640.
                Make.Picture(tag + "_" + (i + 1), gauge, art, (x < 0 ? 1 : -1) * 40 * i, 0, active).GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
            }
        }

        /// <summary>A button that shows its state by an image from its ImageList.</summary>
        static GameObject ImageButton(string name, GameObject parent, float x, UnityAction onClick, params string[] images)
        {
            // The Image starts on images[0], and ChangeImage holds all of them in the given order.
            // The Button is added directly, so no scene button sound is wired.
            GameObject go = Make.Obj(name, parent, x);
            go.Add<Image>(i => i.sprite = Make.Art(images[0]));
            go.Add<ChangeImage>(c =>
            {
                c.NotStart = true;
                c.ImageList = new List<Sprite>(System.Array.ConvertAll(images, Make.Art));
            });
            go.Add<Button>().onClick.AddListener(onClick);
            go.Add<AudioSource>(a => a.clip = new AudioClip("se_button"));
            return go;
        }

        static GameObject Digit(string name, GameObject parent, float x)
        {
            // Each digit image sits at the index equal to the digit, digit_0 to digit_9.
            GameObject digit = Make.Picture(name, parent, null, x);
            digit.Add<ChangeImage>(c =>
            {
                c.NotStart = true;
                for (int n = 0; n <= 9; n++)
                {
                    c.ImageList.Add(Make.Art("digit_" + n));
                }
            });
            return digit;
        }

        static GameObject UnitIcon(string name, float x)
        {
            // Unit icons start hidden and have an Animator.
            GameObject icon = Make.Picture(name, null, null, x, 250, false);
            icon.Add<Animator>();
            return icon;
        }
    }
}
