// State-only stand-ins for what the engine draws and sounds: sprites, renderers, the camera,
// animators and audio. They keep what the scripts set and draw or play nothing. Not the engine;
// see README.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A blank placeholder image, known by the name of what it shows.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Canvas : Behaviour
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public float orthographicSize = 5f;
    }

    public class RuntimeAnimatorController : Object
    {
        public RuntimeAnimatorController(string name) { this.name = name; }
    }

    /// <summary>Records the last trigger and the flags it is given; a copy starts with none.</summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [System.NonSerialized] public readonly Dictionary<string, bool> Bools = new Dictionary<string, bool>();
        [System.NonSerialized] public string LastTrigger;
        public void SetTrigger(string name) { LastTrigger = name; }
        public void SetBool(string name, bool value) { Bools[name] = value; }
    }

    /// <summary>A sound, known by the name of what it plays.</summary>
    public class AudioClip : Object
    {
        public AudioClip() { }
        public AudioClip(string name) { this.name = name; }
    }

    /// <summary>Records what plays and at what volume.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        public AudioClip LastOneShot;
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { LastOneShot = clip; }
    }
}
