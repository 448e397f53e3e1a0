/*
 * Keeps one audio manager alive across scene loads and serves static helpers for sound effects and
 * looping background music. Awake indexes the inspector clip list by name and adds two sources,
 * one shared for one-shot effects and one looping for music. Volumes live in static fields backed
 * by PlayerPrefs, and every static helper reaches the live component through ins, so it needs a
 * manager that has finished Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour {

    public static string PlayerPrefsSEVolumeKey = "SEVolume";
    public static string PlayerPrefsBGMVolumeKey = "BGMVolume";
    public static float SEVolume = 1.0f;
    public static float BGMVolume = 1.0f;
    public static string BGMCLIP = string.Empty;
    /// <summary>
    /// Clip lookup keyed by AudioClip.name, filled once in Awake and read by GetAudioClip and
    /// DoChangeBGM.
    /// </summary>
    Dictionary<string, AudioClip> aclips = new Dictionary<string, AudioClip>();

    public AudioSource aus;
    public AudioSource bgm;
    public AudioClip[] members;

    public static AudioManager ins;

    void Awake() {
        // A scene loaded again brings a second manager; the persistent one stays and the new one goes.
        if (ins) { Destroy(gameObject); return; }
        aus = gameObject.AddComponent<AudioSource>();
        bgm = gameObject.AddComponent<AudioSource>();

        // Load saved volumes into the static fields, keeping 1.0 when no key exists; bgm.volume is
        // first set from BGMVolume when DoChangeBGM starts a track.
        GetSEVolume();
        GetBGMVolume();

        aus.playOnAwake = false;
        bgm.playOnAwake = false;
        bgm.loop = true;

        // Every member slot must be assigned; an empty one throws and ends Awake before ins is
        // set.
        foreach (var item in members) {
            if (!item) {
                throw new System.Exception("error! cant left empty member! please adjust member list!");
            }
            if (aclips.ContainsKey(item.name)) {
                Debug.Log("AudioManager dumplicate clip: " + item.name);
            }
            aclips.Add(item.name, item);
        }

        ins = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update() {
    }


    public static void SetSEVolume(float v) {
        PlayerPrefs.SetFloat(PlayerPrefsSEVolumeKey,v);
        PlayerPrefs.Save();
        SEVolume = v;
    }

    public static void SetBGMVolume(float v) {
        PlayerPrefs.SetFloat(PlayerPrefsBGMVolumeKey, v);
        PlayerPrefs.Save();
        BGMVolume = v;
        ins.bgm.volume = v;
    }

    public static float GetSEVolume() {
        if (PlayerPrefs.HasKey(PlayerPrefsSEVolumeKey)) {
            SEVolume = PlayerPrefs.GetFloat(PlayerPrefsSEVolumeKey);
        }
        return SEVolume;
    }

    public static float GetBGMVolume() {
        if (PlayerPrefs.HasKey(PlayerPrefsBGMVolumeKey)) {
            BGMVolume = PlayerPrefs.GetFloat(PlayerPrefsBGMVolumeKey);
        }
        return BGMVolume;
    }

    public static void ChangeBGM(string clip) {
        // Compares with the name recorded when a switch last finished, so asking for the current
        // track again does nothing.
        if (BGMCLIP != clip) {
            ins.StartCoroutine(DoChangeBGM(clip));
        }
    }

    public static IEnumerator DoChangeBGM(string clip) {
        AudioSource bgm = ins.bgm;
        float v = bgm.volume;
        if (bgm.clip) {
            // Fades only when a track is loaded: about ten 0.1 s steps lerp from the starting
            // volume toward zero, e.g. from 0.8 the step at t = 0.5 sets 0.4, so a switch takes
            // roughly one second.
            for (float t = 0; t < 1; t += 0.1f) {
                bgm.volume = Mathf.Lerp(v, 0, t);
                yield return new WaitForSeconds(0.1f);
            }
        }
        if (clip != string.Empty) {
            // The new track starts at the saved BGMVolume, undoing the fade.
            bgm.volume = BGMVolume;
            bgm.clip = ins.aclips[clip];
            BGMCLIP = clip;
            bgm.Play();
        }
        else {
            bgm.Stop();
            BGMCLIP = clip;
        }
    }

    public static AudioObject CreateAndPlay(string clip,
        Vector3 position,
        Quaternion rotation,
        float duration = 0,
        bool destroy_when_finish_play = true) {
        if (ins) {
            AudioSource aus = ins.aus;

            aus.volume = SEVolume;
            aus.PlayOneShot(GetAudioClip(clip));
        }


        return null;
    }

    public static AudioObject CreateAndPlay(string clip) {
        return CreateAndPlay(clip, Vector3.zero, Quaternion.identity);
    }

    public static AudioClip GetAudioClip(string clip) {

        // A missing name is logged, then the dictionary indexer throws KeyNotFoundException.
        if (!ins.aclips.ContainsKey(clip)) {
            Debug.LogError("[AudioManager] havent got clip: " + clip);
        }
        return ins.aclips[clip];
    }

}
