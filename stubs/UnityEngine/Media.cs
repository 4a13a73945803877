// Stand-in for Unity's rendering and sound components: Sprite, SpriteRenderer, LineRenderer,
// ParticleSystem, AudioClip (its data loads over frames), AudioSource (it records what was played),
// UnityEngine.UI Text and Image, UnityEngine.Video VideoPlayer; UnityEngine.Audio is only named.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[0];
        public int positionCount
        {
            get { return positions.Length; }
            set { System.Array.Resize(ref positions, value); }
        }
        public void SetPositions(Vector3[] points) { System.Array.Copy(points, positions, Mathf.Min(points.Length, positions.Length)); }
        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
    }

    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public AudioDataLoadState loadState { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }

        /// <summary>Starts loading the clip's data, which is ready a few frames later.</summary>
        public bool LoadAudioData()
        {
            if (loadState == AudioDataLoadState.Unloaded)
            {
                loadState = AudioDataLoadState.Loading;
                new AsyncOperation(5, () => loadState = AudioDataLoadState.Loaded);
            }
            return true;
        }
    }

    public class AudioSource : Component
    {
        public struct Played
        {
            public float time;
            public AudioClip clip;
            public bool oneShot;
            public float from;
        }

        /// <summary>Each Play and PlayOneShot with the game time it sounded (not a Unity member).</summary>
        public readonly List<Played> played = new List<Played>();
        public AudioClip clip;
        public float time;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            played.Add(new Played { time = Time.time, clip = clip, from = time });
        }

        public void PlayDelayed(float delay)
        {
            isPlaying = true;
            played.Add(new Played { time = Time.time + delay, clip = clip, from = time });
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            played.Add(new Played { time = Time.time, clip = oneShot, oneShot = true });
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Only here so that the namespace exists; no script calls it.</summary>
    public class AudioMixer : Object { }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Component
    {
        public string url;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
    }
}
