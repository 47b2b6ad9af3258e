// Stand-in for the engine's (Unity's) assets and players: textures, sprites, meshes, sounds,
// animators and particles. Nothing is drawn or heard: a played sound and a particle burst are
// printed on one line each.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Reads the size from a PNG's header; no pixels are decoded.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public class Sprite : Object { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
    }

    public enum AudioType { UNKNOWN, WAV, OGGVORBIS, MPEG }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("[sound] play " + (clip ? clip.name : "nothing") + " on " + gameObject.name);
        }

        public void Stop()
        {
            if (isPlaying) Console.WriteLine("[sound] stop " + (clip ? clip.name : "nothing") + " on " + gameObject.name);
            isPlaying = false;
        }
    }

    public class ParticleSystem : Component
    {
        public void Emit(int count) { Console.WriteLine("[particles] " + gameObject.name + " " + count); }
    }

    /// <summary>The scene's controller: which state each state moves on to, and after how long.</summary>
    public class RuntimeAnimatorController : Object
    {
        public Dictionary<string, string> next = new Dictionary<string, string>();
        public float stateLength = 0.5f;
        /// <summary>What the state clips do to the scene on entering a state.</summary>
        public Action<string> enter;
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) { return state == name; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        string state = string.Empty;
        float enteredAt;

        public string currentState { get { return state; } }

        public void Play(string stateName)
        {
            state = stateName;
            enteredAt = Time.time;
            if (runtimeAnimatorController != null && runtimeAnimatorController.enter != null) runtimeAnimatorController.enter(stateName);
        }
        public void Play(string stateName, int layer) { Play(stateName); }
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { state = state }; }

        internal void Tick()
        {
            string to;
            var c = runtimeAnimatorController;
            if (c != null && c.next.TryGetValue(state, out to) && Time.time - enteredAt >= c.stateLength) Play(to);
        }
    }

    public class Animation : Behaviour
    {
        public string currentClip { get; private set; }
        public bool Play(string animation) { currentClip = animation; return true; }
    }

    /// <summary>The engine's asset-bundle format is not rebuilt: a fetched bundle holds no assets.</summary>
    public class AssetBundle : Object
    {
        public T LoadAsset<T>(string name) where T : Object { return null; }
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
