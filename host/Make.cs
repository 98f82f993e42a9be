// Helpers that build objects in code the way a scene or prefab would hold them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static class Make
    {
        static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        /// <summary>The scene's button sound (BtnAudioSource), which its buttons without a sound of their own play.</summary>
        public static AudioSource ButtonSound;

        /// <summary>A blank placeholder image named for what it shows.</summary>
        public static Sprite Art(string name)
        {
            if (!sprites.TryGetValue(name, out Sprite s)) sprites[name] = s = new Sprite(name);
            return s;
        }

        public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, bool active = true, string tag = null)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = new Vector2(x, y);
            if (tag != null) go.tag = tag;
            if (!active) go.SetActive(false);
            return go;
        }

        public static T Add<T>(this GameObject go, Action<T> init = null) where T : Component
        {
            T c = go.AddComponent<T>();
            init?.Invoke(c);
            return c;
        }

        /// <summary>An object showing a sprite.</summary>
        public static GameObject Picture(string name, GameObject parent, string sprite, float x = 0, float y = 0, bool active = true)
        {
            GameObject go = Obj(name, parent, x, y, active);
            go.Add<SpriteRenderer>(r => r.sprite = sprite == null ? null : Art(sprite));
            return go;
        }

        /// <summary>An object showing a text.</summary>
        public static Text Label(string name, GameObject parent, string text = "", float x = 0, float y = 0, bool active = true)
        {
            return Obj(name, parent, x, y, active).Add<Text>(t => t.text = text);
        }

        /// <summary>A button with a sprite, wired to the method the script offers for it and to the scene's button sound.</summary>
        public static GameObject Button(string name, GameObject parent, string sprite, UnityAction onClick, float x = 0, float y = 0, bool active = true)
        {
            GameObject go = Picture(name, parent, sprite, x, y, active);
            Button button = go.Add<Button>();
            AudioSource sound = ButtonSound;
            if (sound) button.onClick.AddListener(() => { if (!go.GetComponent<AudioSource>()) sound.Play(); });
            button.onClick.AddListener(onClick);
            return go;
        }

        /// <summary>One image a language (ja, en, cn), as ChangeImage's lists hold them.</summary>
        public static ChangeImage.ValueList Languages(string art)
        {
            return new ChangeImage.ValueList(new List<Sprite> { Art(art + "_ja"), Art(art + "_en"), Art(art + "_cn") });
        }
    }
}
