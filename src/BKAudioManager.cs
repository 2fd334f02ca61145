/*
 * Gives each clip its own AudioSource on this object in Awake, routes it to the mixer's BGM or
 * Effect group, and plays it by code, where the code's integer value is the index into its source
 * array. The clip arrays and the mixer must be set before Awake runs. Playing a BGM first stops
 * every BGM source, so only one track plays at a time, while UI and environment sounds may
 * overlap.
 */
using UnityEngine;
using UnityEngine.Audio;

public class BKAudioManager : MonoBehaviour
{
    public AudioClip[]      _bgmClip;
    public AudioClip[]      _uiClip;
    public AudioClip[]      _envClip;
    public AudioMixer       _masterMixer;

    private AudioSource[]   _bgmSource;
    private AudioSource[]   _uiSource;
    private AudioSource[]   _envSource;

    private void Awake()
    {
        _bgmSource = CreateSource(_bgmClip, "BGM", true);
        _uiSource = CreateSource(_uiClip, "Effect", false);
        _envSource = CreateSource(_envClip, "Effect", false);
    }

    private AudioSource[] CreateSource(AudioClip[] clip_, string group_, bool loop_)
    {
        AudioSource[] _source = new AudioSource[clip_.Length];

        for(int i = 0; i < clip_.Length; ++i)
        {
            _source[i] = this.gameObject.AddComponent<AudioSource>();

            _source[i].clip = clip_[i];
            // Takes the first group whose path matches, so the mixer needs both a BGM and an
            // Effect group; with no match the array is empty and indexing it throws.
            _source[i].outputAudioMixerGroup = _masterMixer.FindMatchingGroups(group_)[0];

            _source[i].playOnAwake = false;
            _source[i].loop = loop_;
        }

        return _source;
    }

    // delay_ is in samples at 44100 Hz, as AudioSource.Play takes it.
    public void PlayBGM(BKBGMCode code_, ulong delay_ = 0)
    {
        for(int i = 0; i < _bgmSource.Length; ++i)
        {
            _bgmSource[i].Stop();
        }

        // BKBGMCode_None is -1 and lies outside the array.
        _bgmSource[(int)code_].Play(delay_);
    }

    public void StopBGM(BKBGMCode code_)
    {
        _bgmSource[(int)code_].Stop();
    }

    public void PlayEffect(BKUIAudioCode code_)
    {
        _uiSource[(int)code_].Play();
    }

    public void PlayEnv(BKEnvAudioCode code_)
    {
        _envSource[(int)code_].Play();
    }

    // Music and sound are switched on the mixer's groups, so the sources of BKDefender and BKFoe
    // that go to the Effect group follow too.
    public void EnableBGMAudio(bool enable_)
    {
        // 0 dB leaves the group at full volume, and -80 dB, the mixer's floor, silences it.
        _masterMixer.SetFloat("BGMVolume", enable_ ? 0f : -80f);
    }

    public void EnableEffectAudio(bool enable_)
    {
        _masterMixer.SetFloat("EffectVolume", enable_ ? 0f : -80f);
    }
}
