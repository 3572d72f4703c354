/*
 * Persistent player with one AudioSource per channel (sound, music, voice) on a single GameObject,
 * plus per-channel volume and a global mute saved in PlayerPrefs. String overloads load clips from
 * the GameConfig sound bundle through BundleManager and pass them to the clip overloads. Sounds
 * play as one-shots, so they overlap; voice and music replace the source's clip. ChangeMusic fades
 * music out, swaps the clip and fades it back in through a coroutine, with at most one fade
 * running.
 */
using System.Collections;
using UnityEngine;

public class AudioManager : SingletonMonoBehaviour<AudioManager> {

    /// <summary>
    /// Count is not a channel; it sizes the source array and bounds every loop over channels.
    /// </summary>
    public enum E_AudioChanel {
        Sound,
        Music,
        Voice,
        Count
    }

    private AudioSource[] audioSources;

    /// <summary>
    /// The AudioListener and sources are created here, so this object must exist before any play
    /// call. Each source starts with its saved volume (default 0.5) and the saved mute flag.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        DontDestroyOnLoad(gameObject);
        gameObject.AddComponent<AudioListener>();

        audioSources = new AudioSource[(int)E_AudioChanel.Count];
        for(int i = 0; i < (int)E_AudioChanel.Count; i++) {
            audioSources[i] = gameObject.AddComponent<AudioSource>();
            audioSources[i].volume = GetVolume((E_AudioChanel)i);
            audioSources[i].mute = Mute;
        }
    }

    /// <summary>
    /// Resets all three channels to 0.5 and unmutes, writing both values to PlayerPrefs.
    /// </summary>
    public void Restart() {
        for(int i = 0; i < (int)E_AudioChanel.Count; i++) {
            SetVolume((E_AudioChanel)i, 0.5f);
        }
        Mute = false;
    }

    /// <summary>
    /// Stored as an int where 0 means unmuted and any other value muted; the setter saves it and
    /// applies it to every source.
    /// </summary>
    public bool Mute {
        get {
            if(PlayerPrefs.GetInt("audio_control_mute", 0) == 0) {
                return false;
            }
            return true;
        }
        set {
            PlayerPrefs.SetInt("audio_control_mute", value ? 1 : 0);
            for(int i = 0; i < (int)E_AudioChanel.Count; i++) {
                audioSources[i].mute = value;
            }
        }
    }

    public void SetVolume(E_AudioChanel audioChanel, float volume) {
        PlayerPrefs.SetFloat("audio_control_volume_" + audioChanel.ToString(), volume);
        audioSources[(int)audioChanel].volume = volume;
    }

    public float GetVolume(E_AudioChanel audioChanel) {
        return PlayerPrefs.GetFloat("audio_control_volume_" + audioChanel.ToString(), 0.5f);
    }

    public void PlaySound(string path) {
        var audioClip = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<AudioClip>(SingletonScriptableObject<GameConfig>.Instance.bundleSounds, path);
        PlaySound(audioClip);
    }

    public void PlaySound(AudioClip audioClip) {
        audioSources[(int)E_AudioChanel.Sound].PlayOneShot(audioClip);
    }

    public void PlayVoice(string path) {
        var audioClip = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<AudioClip>(SingletonScriptableObject<GameConfig>.Instance.bundleSounds, path);
        PlayVoice(audioClip);
    }

    public void PlayVoice(AudioClip audioClip) {
        audioSources[(int)E_AudioChanel.Voice].clip = audioClip;
        audioSources[(int)E_AudioChanel.Voice].loop = false;
        audioSources[(int)E_AudioChanel.Voice].Play();
    }

    public void StopVoice() {
        audioSources[(int)E_AudioChanel.Voice].Stop();
    }

    public bool IsPlayVoice() {
        return audioSources[(int)E_AudioChanel.Voice].isPlaying;
    }

    public void PlayMusic(string path, bool loop = true, float offset = 0f) {
        var audioClip = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<AudioClip>(SingletonScriptableObject<GameConfig>.Instance.bundleSounds, path);
        PlayMusic(audioClip, loop, offset);
    }


    public void PlayMusic(AudioClip audioClip, bool loop, float offset = 0f) {
        audioSources[(int)E_AudioChanel.Music].clip = audioClip;
        audioSources[(int)E_AudioChanel.Music].loop = loop;
        audioSources[(int)E_AudioChanel.Music].time = offset;
        audioSources[(int)E_AudioChanel.Music].Play();
    }

    Coroutine changeMusicCoroutine;
    public void ChangeMusic(string path, bool loop) {
        var audioClip = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<AudioClip>(SingletonScriptableObject<GameConfig>.Instance.bundleSounds, path);
        ChangeMusic(audioClip, loop);
    }

    /// <summary>
    /// When a change is already tracked, this call stops it and starts a new one. The
    /// coroutine started here is stored in changeMusicCoroutine.
    /// </summary>
    public void ChangeMusic(AudioClip audioClip, bool loop) {
        if(changeMusicCoroutine != null) {
            StopCoroutine(changeMusicCoroutine);
            changeMusicCoroutine = null;
        }
        changeMusicCoroutine = StartCoroutine(ChangeMusicProcess(audioClip, loop));
    }

    public bool IsPlayMusic() {
        return audioSources[(int)E_AudioChanel.Music].isPlaying;
    }

    public bool IsPlayMusic(string name) {
        // Matches on clip.name and returns false whenever music is not currently playing.
        if(audioSources[(int)E_AudioChanel.Music].isPlaying && audioSources[(int)E_AudioChanel.Music].clip.name == name) {
            return true;
        }
        return false;
    }

    public void StopMusic() {
        audioSources[(int)E_AudioChanel.Music].Stop();
    }

    public void PauseMusic(bool pause) {
        if(pause) {
            audioSources[(int)E_AudioChanel.Music].Pause();
        } else {
            audioSources[(int)E_AudioChanel.Music].Play();
        }
    }

    public float GetMusicTime() {
        return audioSources[(int)E_AudioChanel.Music].time;
    }

    /// <summary>
    /// Fades at 0.5 volume per second. From a saved volume of 0.5, the fade-out takes about one
    /// second, the clip switches starting at time 0, and the fade-in takes about another second.
    /// Reaching exactly 0 relies on AudioSource clamping volume to the 0–1 range. The final
    /// assignment corrects any overshoot past the saved level.
    /// </summary>
    IEnumerator ChangeMusicProcess(AudioClip audioClip, bool loop) {
        while(audioSources[(int)E_AudioChanel.Music].volume != 0) {
            audioSources[(int)E_AudioChanel.Music].volume -= Time.deltaTime * 0.5f;
            yield return null;
        }
        PlayMusic(audioClip, loop);

        while(audioSources[(int)E_AudioChanel.Music].volume < GetVolume(E_AudioChanel.Music)) {
            audioSources[(int)E_AudioChanel.Music].volume += Time.deltaTime * 0.5f;
            yield return null;
        }
        audioSources[(int)E_AudioChanel.Music].volume = GetVolume(E_AudioChanel.Music);
        changeMusicCoroutine = null;
    }
}
