// The prefabs and resources the scripts load, in their plainest working form: blank placeholder
// sprites and clips named for what they show.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static class Assets
    {
        /// <summary>The _GLOBAL prefab: the game state, ServerDB and the BGM player.</summary>
        public static GameObject Global;
        /// <summary>The stages' music, at StageIndex - 1.</summary>
        public static readonly List<AudioClip> StageBGM = new List<AudioClip>();
        /// <summary>Character select's lists of characters and stages, which the online controller holds too.</summary>
        public static GameObject CharaList, StageList;

        public static void Register()
        {
            Global = Player.MakePrefab(Make.Obj("_GLOBAL", tag: "_GLOBAL"));
            Global.Add<_GLOBAL>();
            Global.Add<ServerDB>();
            Global.Add<AudioSource>(a => a.loop = true);

            Data.Register();
            Global.GetComponent<_GLOBAL>().UnitList = new List<GameObject>(Data.Stages[1].GetComponent<StageSet>().UnitList);
            CharaList = Player.MakePrefab(Make.Obj("CharaList"));
            CharaList.Add<CharaList>(c =>
            {
                c.CharacterList = new List<GameObject>(Data.Characters);
                c.CharaCount = Data.Characters.Count;
            });
            StageList = Player.MakePrefab(Make.Obj("StageList"));
            StageList.Add<StageList>(s => s.AllStageList = new List<GameObject>(Data.Stages));
            foreach (string bgm in new[] { "Title", "AnySel", "Story", "Book", "ED" })
            {
                Resources.Register("Audio/" + bgm, new AudioClip(bgm));
            }
        }
    }
}
