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

        public static void Register()
        {
            Global = Player.MakePrefab(Make.Obj("_GLOBAL", tag: "_GLOBAL"));
            Global.Add<_GLOBAL>();
            Global.Add<ServerDB>();
            Global.Add<AudioSource>(a => a.loop = true);

            Data.Register();
            Global.GetComponent<_GLOBAL>().UnitList = new List<GameObject>(Data.Stages[1].GetComponent<StageSet>().UnitList);
            foreach (string bgm in new[] { "Title", "AnySel", "Story", "Book", "ED" })
            {
                Resources.Register("Audio/" + bgm, new AudioClip(bgm));
            }
        }
    }
}
