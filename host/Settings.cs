// The host's settings, given as NAME=VALUE arguments: prefs (the PlayerPrefs file, default
// player.prefs), version, platform (a RuntimePlatform name) and screen (WIDTHxHEIGHT).
using System;
using UnityEngine;

namespace Host
{
    public static class Settings
    {
        /// <summary>
        /// Each argument is split at its first '='. An argument without '=' gets an empty value,
        /// and an unknown name throws ArgumentException. For a repeated name, the last one wins.
        /// </summary>
        public static void Apply(string[] args)
        {
            string prefs = "player.prefs";
            foreach (string arg in args)
            {
                int eq = arg.IndexOf('=');
                string name = eq < 0 ? arg : arg.Substring(0, eq), value = eq < 0 ? "" : arg.Substring(eq + 1);
                switch (name)
                {
                    case "prefs": prefs = value; break;
                    case "version": Application.version = value; break;
                    // Enum.Parse throws if the value is not a RuntimePlatform name.
                    case "platform": Application.platform = Enum.Parse<RuntimePlatform>(value); break;
                    case "screen":
                        // "1920x1080" gives width 1920 and height 1080. A value without 'x' makes
                        // size[1] throw IndexOutOfRangeException, and non-digits make int.Parse
                        // throw FormatException.
                        string[] size = value.Split('x');
                        Screen.width = int.Parse(size[0]);
                        Screen.height = int.Parse(size[1]);
                        break;
                    default: throw new ArgumentException("unknown setting: " + arg);
                }
            }
            // FilePath is set after the loop, so it takes the last prefs argument, or player.prefs
            // if none was given.
            PlayerPrefs.FilePath = prefs;
        }
    }
}
