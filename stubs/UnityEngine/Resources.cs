// Stand-in for the Unity engine: Resources (read from the Resources folder beside the build's
// output), Font, AudioClip, AudioSource, Animator and Animation. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            // Only AudioClip is loaded, and only from a .wav file. Any other type, or a missing
            // file, gives null, unlike Unity, which loads any asset type from Resources.
            if (!type.IsAssignableFrom(typeof(AudioClip))) return null;
            string file = Path.Combine(Root, path + ".wav");
            if (!File.Exists(file)) return null;
            if (!loaded.TryGetValue(file, out var clip)) loaded[file] = clip = AudioClip.FromWav(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
            return clip;
        }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir, "*.wav").OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load(Path.GetRelativePath(Root, f)[..^4], type)).Where(o => o != null).ToArray();
        }

        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            if (typeof(T) != typeof(Font)) return null;
            if (!loaded.TryGetValue("builtin:" + path, out var font)) loaded["builtin:" + path] = font = new Font { name = Path.GetFileNameWithoutExtension(path) };
            return (T)font;
        }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return loaded.Values.OfType<T>().ToArray(); }
    }

    public class Font : Object { }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        // Reads the length from the WAV header: the data chunk's size over the bytes per second.
        internal static AudioClip FromWav(string name, byte[] data)
        {
            var clip = new AudioClip { name = name };
            int bytesPerSecond = 0;
            for (int pos = 12; pos + 8 <= data.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(data, pos, 4);
                int size = BitConverter.ToInt32(data, pos + 4);
                if (id == "fmt ") bytesPerSecond = BitConverter.ToInt32(data, pos + 16);
                else if (id == "data" && bytesPerSecond > 0) clip.length = size / (float)bytesPerSecond;
                pos += 8 + size + (size & 1);
            }
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, spatialBlend;
        public bool loop, playOnAwake = true;
        [NonSerialized] bool playing, paused;
        [NonSerialized] float startedAt, pausedAt;
        [NonSerialized] internal readonly List<(AudioClip clip, float volume)> oneShots = new List<(AudioClip, float)>();

        public bool isPlaying
        {
            get
            {
                if (!playing || paused || clip == null) return false;
                return loop || Time.unscaledTime - startedAt < clip.length;
            }
        }
        public void Play() { playing = true; paused = false; startedAt = Time.unscaledTime; }
        public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.unscaledTime; } }
        public void UnPause() { if (paused) { paused = false; startedAt += Time.unscaledTime - pausedAt; } }
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) oneShots.Add((clip, volumeScale)); }
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        /// <summary>
        /// The state info is always default, so its length is 0, unlike Unity, which reports the
        /// current state's length.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        [NonSerialized] float startedAt = -1f;
        public bool isPlaying { get { return clip != null && startedAt >= 0f && Time.time - startedAt < clip.length; } }
        public bool Play() { if (clip == null) return false; startedAt = Time.time; return true; }
    }
}
