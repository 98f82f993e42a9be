// Starts the game and carries out the typed commands: tap, type, key, wait, look, quit.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Commands are single lines of a word followed by its argument. Each command returns the
    /// seconds the caller should wait before running the next one.
    /// </summary>
    public static class Game
    {
        /// <summary>Registers the resources and scenes and loads the first scene, Cregit.</summary>
        public static void Boot()
        {
            // The check keeps a second Boot from adding the two layers again.
            if (!LayerMask.Layers.Contains("Player01")) LayerMask.Layers.AddRange(new[] { "Player01", "Player02" });
            // Assets (and through it Data) must be registered before Scenes, because the scene
            // builders read Assets and Data.
            Assets.Register();
            Scenes.Register();
            SceneManager.LoadScene("Cregit");
        }

        /// <summary>Carries out one command; returns the seconds to wait before the next.</summary>
        public static double Run(string line)
        {
            // The line splits into at most two parts, the command and the rest, so "type Name a b"
            // gives the command "type" and the rest "Name a b".
            string[] words = line.Trim().Split(' ', 2);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "": return 0;
                case "tap": Tap(rest); return 0;
                case "type":
                    // The first word names the field, and the remainder, spaces included, is the
                    // text. "type Name hello world" enters "hello world". With no remainder the
                    // text is empty.
                    string[] parts = rest.Split(' ', 2);
                    Type(parts[0], parts.Length > 1 ? parts[1] : "");
                    return 0;
                case "key": Input.Press(rest); return 0;
                // The invariant culture makes "0.5" parse the same on every machine. Text that is
                // not a number throws FormatException.
                case "wait": return double.Parse(rest, CultureInfo.InvariantCulture);
                case "look": Look(rest); return 0;
                // This returns normally, and Program.Main then sees the quit request.
                case "quit": Application.Quit(); return 0;
                default: Console.WriteLine("unknown command: " + line); return 0;
            }
        }

        /// <summary>The active object NAME; NAME#N is the Nth of several with that name.</summary>
        static GameObject Active(string name)
        {
            // "Btn#2" means the second active "Btn". The check hash > 0 treats a leading '#' as
            // part of the name. A non-numeric suffix also leaves the whole name, with nth = 1.
            int hash = name.LastIndexOf('#'), nth;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth)) name = name.Substring(0, hash);
            else nth = 1;
            // "Nth" follows the order of Player.Objects. An nth of 0 or below skips nothing and
            // gives the first match.
            return Player.Objects.Where(g => g.name == name && g.activeInHierarchy).Skip(nth - 1).FirstOrDefault();
        }

        /// <summary>Presses the button of the active object NAME.</summary>
        public static bool Tap(string name)
        {
            Button button = Active(name)?.GetComponent<Button>();
            // Unity's bool conversion treats a missing or destroyed button as false. Disabled or
            // non-interactable buttons are refused too.
            if (!button || !button.enabled || !button.interactable)
            {
                Console.WriteLine("no active button " + name);
                return false;
            }
            Console.WriteLine("tap " + name);
            // The listeners run in the order they were added, so Make.Button's sound check runs
            // before the script's handler.
            button.onClick.Invoke();
            return true;
        }

        /// <summary>Enters TEXT in the input field NAME and ends the edit.</summary>
        public static bool Type(string name, string text)
        {
            InputField field = Active(name)?.GetComponent<InputField>();
            if (!field)
            {
                Console.WriteLine("no active input field " + name);
                return false;
            }
            // Setting the text and then raising onEndEdit with it works the way finishing an edit
            // does.
            field.text = text;
            field.onEndEdit.Invoke(text);
            return true;
        }

        /// <summary>One line an active object that shows something, under NAME if given.</summary>
        public static void Look(string name)
        {
            // With a name, only that object and what lies under it are listed. With an empty name,
            // every active object is listed.
            GameObject top = name == "" ? null : Active(name);
            if (name != "" && top == null) { Console.WriteLine("no active object " + name); return; }
            foreach (GameObject g in Player.Objects.Where(g => g.activeInHierarchy && (top == null || Under(g, top))))
            {
                string shown = Describe(g);
                // Objects with nothing to show are skipped. The position is cast to Vector2,
                // dropping z.
                if (shown != "") Console.WriteLine(g.name + ":" + shown + " at " + (Vector2)g.transform.position);
            }
        }

        static bool Under(GameObject g, GameObject top)
        {
            // This walks up from g itself, so top counts as under itself.
            for (Transform t = g.transform; t != null; t = t.parent) if (t.gameObject == top) return true;
            return false;
        }

        /// <summary>
        /// The result is a string of space-led fields such as " sprite=x alpha=0.50", or an empty
        /// string when nothing is shown.
        /// </summary>
        public static string Describe(GameObject g)
        {
            string s = "";
            SpriteRenderer sr = g.GetComponent<SpriteRenderer>();
            Image image = g.GetComponent<Image>();
            Text text = g.GetComponent<Text>();
            InputField field = g.GetComponent<InputField>();
            AudioSource audio = g.GetComponent<AudioSource>();
            Animator animator = g.GetComponent<Animator>();
            if (sr && sr.sprite) s += " sprite=" + sr.sprite.name + Alpha(sr.color);
            if (image && image.sprite) s += " image=" + image.sprite.name + Alpha(image.color);
            if (text && text.text != "") s += " text=\"" + text.text.Replace("\r", "").Replace("\n", "\\n") + "\"" + Alpha(text.color);
            if (field) s += " input=\"" + field.text + "\"";
            if (audio && audio.isPlaying) s += " plays=" + audio.clip.name + " volume=" + audio.volume.ToString("0.00", CultureInfo.InvariantCulture);
            // The last trigger comes first, followed by each bool that is true. A null LastTrigger
            // is filtered out.
            string anim = animator ? string.Join(" ", animator.Bools.Where(b => b.Value).Select(b => b.Key).Prepend(animator.LastTrigger).Where(a => a != null)) : "";
            if (anim != "") s += " anim=" + anim;
            // Gray and disabled are reported only for objects that already show something. An
            // object with nothing else to show returns "".
            if (s == "") return s;
            _2dxFX_GrayScale gray = g.GetComponent<_2dxFX_GrayScale>();
            if (gray) s += " gray=" + gray._EffectAmount.ToString("0.#", CultureInfo.InvariantCulture);
            Button button = g.GetComponent<Button>();
            if (button && !button.enabled) s += " disabled";
            return s;
        }

        static string Alpha(Color c)
        {
            // Alpha is only shown when it is below 1, for example 0.5 becomes " alpha=0.50".
            return c.a < 1f ? " alpha=" + c.a.ToString("0.00", CultureInfo.InvariantCulture) : "";
        }
    }
}
