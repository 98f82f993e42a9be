// Stand-ins for the plugins the scripts name: the 2DxFX grayscale effect, the Live2D Cubism
// render controller and the Steam client's user stats. They keep what the scripts set; nothing is
// drawn or sent. See README.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>2DxFX grayscale: 0 shows the colours, 1 fully gray.</summary>
public class _2dxFX_GrayScale : MonoBehaviour
{
    public float _EffectAmount;
}

namespace Live2D.Cubism.Rendering
{
    public class CubismRenderController : MonoBehaviour
    {
        public string SortingLayer = "Default";
        public int SortingOrder;
    }
}

namespace Steamworks
{
    /// <summary>The Steam client's achievements: unlocked ones are recorded and printed.</summary>
    public static class SteamUserStats
    {
        public static readonly List<string> Achievements = new List<string>();
        public static bool SetAchievement(string pchName) { Achievements.Add(pchName); Console.WriteLine("achievement: " + pchName); return true; }
        public static bool StoreStats() { return true; }
    }
}
