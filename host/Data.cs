// The game's data in its plainest working form: the player characters, the units, the stages and
// the endless opponent, built as prefabs.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Register rebuilds every list below in a fixed order: characters and units first, then the
    /// stages that pick units from Units, then the stories that read Characters and Stages.
    /// </summary>
    public static class Data
    {
        /// <summary>
        /// Player characters are numbered 1 to 8, and the endless opponent takes CIndex 8, right
        /// after the last of them.
        /// </summary>
        public const int CharacterCount = 8;
        /// <summary>The player characters, in CharaList order (CIndex).</summary>
        public static readonly List<GameObject> Characters = new List<GameObject>();
        /// <summary>
        /// Twenty units, numbered 9 to 28, kept at index number - 9 (see Unit).
        /// </summary>
        public static readonly List<GameObject> Units = new List<GameObject>();
        /// <summary>The stages; entry 0 is the random stage.</summary>
        public static readonly List<GameObject> Stages = new List<GameObject>();
        /// <summary>
        /// Built like a player character numbered 0, but kept out of Characters, so character
        /// select's list has only the eight.
        /// </summary>
        public static GameObject EndlessChara;
        /// <summary>The story in order of StoryID: entry 0 opens it, the even ones from 2 to 14 are
        /// battles, and the last one, 16, is the ending.</summary>
        public static readonly List<GameObject> Stories = new List<GameObject>();
        /// <summary>
        /// Story ids therefore run from 0 to 16.
        /// </summary>
        public const int StoryCount = 17;

        /// <summary>
        /// Every per-language list built here follows this order, so entry 0 is ja, 1 is en and 2
        /// is cn.
        /// </summary>
        static readonly string[] languages = { "ja", "en", "cn" };

        /// <summary>
        /// The lists are cleared first so that a second call rebuilds them instead of doubling
        /// them. StageBGM is cleared too, because Stage appends to it.
        /// </summary>
        public static void Register()
        {
            Characters.Clear();
            Units.Clear();
            Stages.Clear();
            Stories.Clear();
            Assets.StageBGM.Clear();
            for (int i = 1; i <= CharacterCount; i++)
            {
                // For i = 4 this gives name "04_Chara", CIndex 3, CType 1 and AType 1 + 3 % 3 = 1,
                // so the attack types cycle 1, 2, 3, 1 and so on.
                Characters.Add(Character(i.ToString("00") + "_Chara", i, i - 1, 1, 1 + (i - 1) % 3, "Player"));
            }
            // Character sets MaxHP 5 for CType 1, so the 9999 is written afterwards to override
            // it.
            EndlessChara = Character("00_Endless", 0, CharacterCount, 1, 2, "Player");
            EndlessChara.GetComponent<CharacterSet>().MaxHP = 9999;
            for (int n = 9; n <= 28; n++)
            {
                // Units 21 to 24 get AType 2. Of the rest, those with n % 4 == 3 (11, 15, 19, 27)
                // get 3, and all others get 1. Unit 23 is caught by the first test before the
                // modulo is checked.
                int atype = n >= 21 && n <= 24 ? 2 : n % 4 == 3 ? 3 : 1;
                // CIndex follows on from the endless opponent's 8, so unit 9 gets 8 and unit 28
                // gets 27.
                Units.Add(Character(n.ToString("00") + "_Unit", n, CharacterCount + n - 9, 2, atype, "Unit"));
            }
            // Stage00 is the random stage at index 0. Stage adds no music for it, so StageBGM[0]
            // holds Stage01's music.
            Stages.Add(Stage("Stage00", 0, Unit(9), Unit(10), Unit(11), Unit(21), Unit(22)));
            Stages.Add(Stage("Stage01", 1, Unit(9), Unit(10), Unit(11), Unit(21), Unit(22)));
            Stages.Add(Stage("Stage02", 2, Unit(9), Unit(10), Unit(11), Unit(23), Unit(24)));
            Stages.Add(Stage("Stage03", 3, Unit(10), Unit(9), Unit(11), Unit(22), Unit(24)));
            // Stories come last because Story reads from Characters and Stages, which must already
            // be filled.
            for (int id = 0; id < StoryCount; id++)
            {
                Stories.Add(Story(id));
            }
        }

        /// <summary>
        /// Maps unit numbers 9 to 28 onto Units[0] to Units[19]. Any other number throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        static GameObject Unit(int number) { return Units[number - 9]; }

        /// <summary>A story entry: two speakers, three lines each in three languages, a pose a line and
        /// an illustration on the first.</summary>
        static GameObject Story(int id)
        {
            GameObject go = Make.Obj("Story" + id.ToString("00"));
            StorySet story = go.Add<StorySet>();
            story.Player01 = Characters[0];
            // The opening (0) and the ending (16) have no second speaker. For other ids the
            // partner is Characters[1 + (id / 2) % 7]: id 2 gives Characters[2], and id 14 gives 7
            // % 7 = 0, so Characters[1]. Characters[0] is never picked here.
            story.Player02 = id == 0 || id == StoryCount - 1 ? null : Characters[1 + id / 2 % (CharacterCount - 1)];
            // Stages.Count is 4 here, so this reads Stages[1 + id % 3]: id 0 gives Stages[1] and
            // id 5 gives Stages[3]. The random Stage00 is never used.
            story.Stage = Stages[1 + id % (Stages.Count - 1)];
            story.BattleFlg = id % 2 == 0 && id >= 2 && id <= 14;
            for (int line = 0; line < 3; line++)
            {
                // Without a second speaker every line is side 0. Otherwise the lines alternate 0,
                // 1, 0.
                int side = story.Player02 == null ? 0 : line % 2;
                // The first two characters of the partner's name give its number for a name like
                // 03_Chara, which makes the speaker "chara03".
                string speaker = side == 0 ? "chara01" : "chara" + story.Player02.name.Substring(0, 2);
                story.TookSide.Add(side);
                // The first two lines get poses "0" and "1", and the third gets an empty string.
                story.TookAnimation.Add(line == 2 ? "" : line.ToString());
                story.TookAboutList.Add(new ChangeText.ValueList(new List<string>(System.Array.ConvertAll(languages, l => speaker + " (" + l + ")"))));
                story.TookDetailList.Add(new ChangeText.ValueList(new List<string>(System.Array.ConvertAll(languages, l => "story " + id + " line " + (line + 1) + " (" + l + ")"))));
                // Only the first line gets an illustration. The others get null so that every Took
                // list stays at three entries.
                story.TookImage.Add(line == 0 ? Make.Art("story" + id.ToString("00") + "_illustration") : null);
            }
            return Player.MakePrefab(go);
        }

        /// <summary>A character prefab: a player character (CType 1) or a unit (CType 2); CIndex is
        /// its place in the gallery's list of characters, then units.</summary>
        static GameObject Character(string name, int number, int cindex, int ctype, int atype, string tag)
        {
            GameObject go = Make.Picture(name, null, "chara" + number.ToString("00"));
            go.tag = tag;
            // A type named Chara_## in Assembly-CSharp is used when it exists, otherwise
            // Character. Either way the cast requires a CharacterSet.
            CharacterSet c = (CharacterSet)go.AddComponent(System.Type.GetType("Chara_" + number.ToString("00") + ", Assembly-CSharp") ?? typeof(Character));
            c.CIndex = cindex;
            c.CType = ctype;
            c.AType = atype;
            string art = "chara" + number.ToString("00");
            c.SThumbnail = Make.Art(art + "_thumbnail");
            c.SThumbnail2 = Make.Art(art + "_thumbnail_lit");
            c.CutIn = Make.Art(art + "_cutin");
            c.Block = Make.Art(art + "_block");
            c.ZThumbnai = Make.Art(art + "_unit_icon");
            foreach (string lang in languages)
            {
                c.Balloon_Attack01List.Add(art + " attack (" + lang + ")");
                c.Balloon_DamageList.Add(art + " damage (" + lang + ")");
                c.Balloon_Skill01List.Add(art + " skill (" + lang + ")");
                c.Balloon_SSkillList.Add(art + " special (" + lang + ")");
            }
            go.Add<Animator>();
            go.Add<AudioSource>(a => a.clip = new AudioClip(art + "_damage"));
            // Player characters get a 100x160 trigger box and units a 60x80 one.
            go.Add<BoxCollider2D>(b => { b.isTrigger = true; b.size = ctype == 1 ? new Vector2(100, 160) : new Vector2(60, 80); });
            go.Add<Rigidbody2D>(b => b.bodyType = RigidbodyType2D.Kinematic);
            go.Add<UnityEngine.Networking.NetworkIdentity>();
            // Player characters get 5 HP and move speed 0, while units get 2 HP and move speed 2.
            c.MaxHP = ctype == 1 ? 5 : 2;
            c.MoveSpeed = ctype == 1 ? 0 : 2;
            c.AttackInterval = atype == 2 ? 1.5f : 1f;
            c.AttackCount = 3;
            c.DamagedTime = 0.3f;
            c.AE01_DispStart = 0.2f;
            c.SE01_Interval = 1f;
            // Only units with AType 2 (numbers 21 to 24) take this branch. The endless opponent
            // also has AType 2, but it is CType 1, so it takes the plain branch.
            if (ctype == 2 && atype == 2)
            {
                // Here the number is not zero-padded, so unit 21 looks up C21_Effect_Attack01. Its
                // attack has EType 1, starts 40 ahead and is shown for 3 seconds.
                c.AttackEffect01 = Effect("C" + number + "_Effect_Attack01", System.Type.GetType("C" + number + "_Effect_Attack01, Assembly-CSharp"), 1, 1, new Vector2(40, 0), new Vector2(30, 30));
                c.AE01_DispTime = 3f;
            }
            else
            {
                // All other characters get a plain AttackEffect with EType 0, starting 50 ahead
                // and shown for 0.3 seconds.
                c.AttackEffect01 = Effect(art + "_attack", typeof(AttackEffect), 1, 0, new Vector2(50, 0), new Vector2(60, 80));
                c.AE01_DispTime = 0.3f;
            }
            // All player characters, including the endless opponent, get a CPUSet, story poses and
            // a skill.
            if (ctype == 1)
            {
                go.Add<CPUSet>();
                c.StoryAnim = StoryAnim(art);
                //! The prefab holds its skill, as the battle loads it again from C##_Skill_obj.
                GameObject skillObj = Skill(number);
                Skill skill = skillObj.GetComponent<Skill>();
                c.SSkillEffect_F = skill.SSkillEffect_F;
                c.SSkillEffect_B = skill.SSkillEffect_B;
                c.SSkill_SE = skill.SSkill_SE;
                c.SSE_DispStart = skill.SSE_DispStart;
                c.SSE_DispEnd = skill.SSE_DispEnd;
                c.SkillEffect01 = skill.SkillEffect01;
                c.SkillEffect01_Sub = skill.SkillEffect01_Sub;
                c.Skill01_SE = skill.Skill01_SE;
                c.SkillPoint = skill.SkillPoint;
                c.SE01_DispStart = skill.SE01_DispStart;
                c.SE01_DispTime = skill.SE01_DispTime;
                // Registering under the skill object's own name (C##_Skill_obj) lets it be loaded
                // by that name.
                Resources.Register(skillObj.name, skillObj);
            }
            else
            {
                // Units get no skill. Instead, an animator controller is registered for them as
                // Chara_##_Anim.
                Resources.Register("Chara_" + number.ToString("00") + "_Anim", new RuntimeAnimatorController(art + "_animation"));
            }
            // Every character and unit gets a detail prefab with one image per language,
            // registered as C##_ZDetail.
            GameObject detail = Make.Obj("C" + number.ToString("00") + "_ZDetail");
            detail.Add<ZDetail>(z => z.DetailImageList = new List<Sprite>(System.Array.ConvertAll(languages, l => Make.Art(art + "_detail_" + l))));
            Resources.Register(detail.name, Player.MakePrefab(detail));
            return Player.MakePrefab(go);
        }

        /// <summary>An attack effect prefab: a trigger that hurts the other side's units and player.</summary>
        public static GameObject Effect(string name, System.Type type, int damage, int etype, Vector2 start, Vector2 size)
        {
            GameObject go = Make.Picture(name, null, name.ToLower());
            go.tag = "AttackEffect";
            // The given type must be AttackEffect or a subclass of it, or this cast fails.
            AttackEffect effect = (AttackEffect)go.AddComponent(type);
            effect.Damage = damage;
            effect.EType = etype;
            effect.StartPos = start;
            // The speed is set to 5 only when the type has a public field named Speed. Otherwise
            // GetField returns null and the call is skipped.
            type.GetField("Speed")?.SetValue(effect, 5f);
            go.Add<BoxCollider2D>(b => { b.isTrigger = true; b.size = size; });
            go.Add<AudioSource>(a => a.clip = new AudioClip("se_" + name.ToLower()));
            return Player.MakePrefab(go);
        }

        /// <summary>A player character's skill and special move, as CharacterSet.Awake loads them.</summary>
        static GameObject Skill(int number)
        {
            string art = "chara" + number.ToString("00");
            System.Type type = System.Type.GetType("C" + number.ToString("00") + "_Effect_Skill01, Assembly-CSharp");
            // If the looked-up type derives from AttackEffect, it becomes the effect's component.
            // Otherwise a plain AttackEffect is used, dealing 2 damage from 200 ahead over a
            // 300x200 box.
            GameObject effect = Effect(art + "_skill", type != null && type.IsSubclassOf(typeof(AttackEffect)) ? type : typeof(AttackEffect), 2, 0, new Vector2(200, 0), new Vector2(300, 200));
            // A type that exists but is not an AttackEffect is added beside the plain AttackEffect
            // instead of replacing it.
            if (type != null && !type.IsSubclassOf(typeof(AttackEffect)))
            {
                effect.AddComponent(type);
            }
            // These checks find the component whichever of the two ways it was added.
            if (effect.GetComponent<C07_Effect_Skill01>())
            {
                effect.GetComponent<C07_Effect_Skill01>().EType = 1;
                effect.GetComponent<C07_Effect_Skill01>().Effect01 = Effect(art + "_skill_burst", typeof(C07_Effect_Skill01_02), 1, 0, Vector2.zero, new Vector2(150, 150));
            }
            // Three falling pieces, each with gravity scale 100 and a 40x40 box.
            if (effect.GetComponent<C08_Effect_Skill01>())
            {
                GameObject[] pieces = new GameObject[3];
                for (int i = 0; i < 3; i++)
                {
                    pieces[i] = Effect(art + "_skill_piece" + (i + 1), typeof(C08_Effect_Skill01_02), 1, 0, Vector2.zero, new Vector2(40, 40));
                    pieces[i].Add<Rigidbody2D>(b => b.gravityScale = 100);
                }
                effect.GetComponent<C08_Effect_Skill01>().Effect01 = pieces[0];
                effect.GetComponent<C08_Effect_Skill01>().Effect02 = pieces[1];
                effect.GetComponent<C08_Effect_Skill01>().Effect03 = pieces[2];
            }
            // The sub effect becomes a prefab only inside the Skill setup below.
            GameObject sub = Make.Picture(art + "_skill_sub", null, art + "_skill_sub");
            sub.Add<AttackEffect>();

            GameObject go = Make.Obj("C" + number.ToString("00") + "_Skill_obj");
            go.Add<Skill>(k =>
            {
                k.SSkillEffect_F = Player.MakePrefab(Make.Picture(art + "_special_front", null, art + "_special_front"));
                k.SSkillEffect_B = Player.MakePrefab(Make.Picture(art + "_special_back", null, art + "_special_back"));
                k.SSkill_SE = new AudioClip(art + "_special");
                k.SSE_DispStart = 1f;
                k.SSE_DispEnd = 1.5f;
                k.SkillEffect01 = effect;
                k.SkillEffect01_Sub = Player.MakePrefab(sub);
                k.Skill01_SE = new AudioClip(art + "_skill");
                // Character copies all of these values onto the CharacterSet.
                k.SkillPoint = 3;
                k.SE01_DispStart = 0.3f;
                k.SE01_DispTime = 2f;
            });
            return Player.MakePrefab(go);
        }

        /// <summary>The character as the story shows it: a pose a sprite.</summary>
        static GameObject StoryAnim(string art)
        {
            // The story figure starts on pose0. ChangeImage holds poses 0 to 2 in that order, with
            // NotStart set.
            GameObject go = Make.Picture(art + "_story", null, art + "_pose0");
            go.Add<ChangeImage>(c =>
            {
                c.NotStart = true;
                c.ImageList = new List<Sprite> { Make.Art(art + "_pose0"), Make.Art(art + "_pose1"), Make.Art(art + "_pose2") };
            });
            return Player.MakePrefab(go);
        }

        static GameObject Stage(string name, int index, params GameObject[] units)
        {
            GameObject go = Make.Picture(name, null, name.ToLower() + "_background");
            go.Add<StageSet>(s =>
            {
                s.StageIndex = index;
                s.SThumbnail = Make.Art(name.ToLower() + "_thumbnail");
                // The units array is copied into a new list, in the order it is passed.
                s.UnitList = new List<GameObject>(units);
            });
            // Music is added only for stages above 0, in the order the stages are built, which
            // keeps each stage's music at StageIndex - 1.
            if (index > 0)
            {
                Assets.StageBGM.Add(new AudioClip(name));
            }
            return Player.MakePrefab(go);
        }
    }
}
