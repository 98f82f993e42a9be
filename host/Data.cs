// The game's data in its plainest working form: the player characters, the units, the stages and
// the endless opponent, built as prefabs.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static class Data
    {
        public const int CharacterCount = 8;
        /// <summary>The player characters, in CharaList order (CIndex).</summary>
        public static readonly List<GameObject> Characters = new List<GameObject>();
        public static readonly List<GameObject> Units = new List<GameObject>();
        /// <summary>The stages; entry 0 is the random stage.</summary>
        public static readonly List<GameObject> Stages = new List<GameObject>();
        public static GameObject EndlessChara;

        static readonly string[] languages = { "ja", "en", "cn" };

        public static void Register()
        {
            Characters.Clear();
            Units.Clear();
            Stages.Clear();
            Assets.StageBGM.Clear();
            for (int i = 1; i <= CharacterCount; i++)
            {
                Characters.Add(Character(i.ToString("00") + "_Chara", i, i - 1, 1, 1 + (i - 1) % 3, "Player"));
            }
            EndlessChara = Character("00_Endless", 0, CharacterCount, 1, 2, "Player");
            int[] unitNumbers = { 9, 10, 11, 21, 22, 23, 24 };
            int[] unitTypes = { 1, 1, 3, 2, 2, 2, 2 };
            for (int i = 0; i < unitNumbers.Length; i++)
            {
                Units.Add(Character(unitNumbers[i].ToString("00") + "_Unit", unitNumbers[i], CharacterCount + i, 2, unitTypes[i], "Unit"));
            }
            Stages.Add(Stage("Stage00", 0, Units[0], Units[1], Units[2], Units[3], Units[4]));
            Stages.Add(Stage("Stage01", 1, Units[0], Units[1], Units[2], Units[3], Units[4]));
            Stages.Add(Stage("Stage02", 2, Units[0], Units[1], Units[2], Units[5], Units[6]));
            Stages.Add(Stage("Stage03", 3, Units[1], Units[0], Units[2], Units[4], Units[6]));
        }

        /// <summary>A character prefab: a player character (CType 1) or a unit (CType 2); CIndex is
        /// its place in the gallery's list of characters, then units.</summary>
        static GameObject Character(string name, int number, int cindex, int ctype, int atype, string tag)
        {
            GameObject go = Make.Picture(name, null, "chara" + number.ToString("00"));
            go.tag = tag;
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
            return Player.MakePrefab(go);
        }

        static GameObject Stage(string name, int index, params GameObject[] units)
        {
            GameObject go = Make.Picture(name, null, name.ToLower() + "_background");
            go.Add<StageSet>(s =>
            {
                s.StageIndex = index;
                s.SThumbnail = Make.Art(name.ToLower() + "_thumbnail");
                s.UnitList = new List<GameObject>(units);
            });
            if (index > 0)
            {
                Assets.StageBGM.Add(new AudioClip(name));
            }
            return Player.MakePrefab(go);
        }
    }
}
