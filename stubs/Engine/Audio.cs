// Stand-in of the Unity engine: audio (AudioClip, AudioSource, AudioMixer); nothing is heard, the state is kept.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip() : this("AudioClip") { }
        public AudioClip(string name) { this.name = name; }
    }

    // Playing lasts until Stop; a source needs a clip, and to be enabled and active, to play.
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (clip != null && enabled && gameObject.activeInHierarchy) isPlaying = true;
        }

        /// <summary>
        /// The delay is ignored and playing starts at once; Unity waits that many samples first.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public AudioMixer(params string[] groupNames)
        {
            name = "AudioMixer";
            foreach (string g in groupNames) groups.Add(new AudioMixerGroup(this, g));
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath) =>
            groups.Where(g => g.name.Contains(subPath ?? "")).ToArray();

        /// <summary>
        /// Always returns true; Unity returns false when no exposed parameter has that name.
        /// </summary>
        public bool SetFloat(string name, float value) { floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) => floats.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; }
        public AudioMixer audioMixer { get; }
    }
}
