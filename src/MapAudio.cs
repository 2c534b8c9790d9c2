/*
 * Plays background music, single effects and overlapping UI sounds through a shared instance. UI
 * sounds reuse the first idle AudioSource in the ui list and add a new one to this object when all
 * are busy, so the pool only grows. Start registers the instance and copies the inspector's sound
 * pairs into the static lookup that other scripts read, such as the check stamp.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapAudio : MonoBehaviour
{
    [System.Serializable]
    public struct SoundStruct
    {
        public Sound sound;
        public AudioClip clip;
    }
    /// <summary>
    /// Static, so it outlives this object; a second Start (a reloaded scene) replaces the clips.
    /// </summary>
    public static Dictionary<Sound, AudioClip> soundDic = new Dictionary<Sound, AudioClip>();
    public enum Sound
    {
        Drum1, Pen1
    }
    [Header("instance")]
    public static MapAudio instance = null;
    public AudioSource bgm;
    /// <summary>
    /// A single source, so each StartSound call replaces whatever clip it was playing.
    /// </summary>
    public AudioSource sound;
    public List<AudioSource> ui = new List<AudioSource>();

    [Header("Effect Sound")]
    public AudioClip buttonTouch;
    public AudioClip envelopeSound;
    public AudioClip paperSound;
    public AudioClip stampSound;
    public AudioClip[] hireSound;
    public AudioClip[] CardGetSound;

    [Header("Sound Enum")]
    public SoundStruct[] soundStruct;

    private void Awake()
    {
    }

    void Start()
    {
        instance = this;
        foreach (SoundStruct i in soundStruct)
        {
            soundDic[i.sound] = i.clip; // a reloaded scene replaces its clips
        }
    }

    public void StartBGM(AudioClip clips)
    {
        bgm.clip = clips;
        bgm.Play();
    }

    public void StopBGM()
    {
        bgm.Stop();
    }

    public void StartSound(AudioClip clip)
    {
        sound.clip = clip;
        sound.Play();
    }

    public void StartUISound(AudioClip clip)
    {
        // Example: with three sources and the first two playing, index 2 is chosen. With all three
        // playing, a fourth source is added and index 3 is used.
        int index = -1;
        if (ui.Count > 0)
        {
            for (int i = 0; i < ui.Count; i++)
            {
                if (!ui[i].isPlaying)
                {
                    index = i;
                    break;
                }
            }
        }
        if(index == -1)
        {
            ui.Add(gameObject.AddComponent<AudioSource>());
            index = ui.Count - 1;
            
        }
        ui[index].clip = clip;
        ui[index].Play();
    }

    public void StartUISound(AudioClip[] clip)
    {
        int index = -1;
        if (ui.Count > 0)
        {
            for (int i = 0; i < ui.Count; i++)
            {
                if (!ui[i].isPlaying)
                {
                    index = i;
                    break;
                }
            }
        }
        // An empty array plays nothing and adds no source.
        if (clip.Length > 0)
        {
            if (index == -1)
            {
                ui.Add(gameObject.AddComponent<AudioSource>());
                index = ui.Count - 1;

            }
            // Random.Range with int arguments excludes the upper bound, so the result is always a
            // valid clip index.
            ui[index].clip = clip[Random.Range(0, clip.Length)];
            ui[index].Play();
        }
    }

    public void ButtonTouch()
    {
        StartUISound(buttonTouch);
    }

    public void DecreaseSound(AudioSource source, float time)
    {
        StartCoroutine(DecreaseSoundCoroutine(source, time));
    }

    /// <summary>
    /// Lowers volume linearly from 1 toward 0 over time seconds, whatever the starting volume was.
    /// The source keeps playing afterwards.
    /// </summary>
    IEnumerator DecreaseSoundCoroutine(AudioSource source, float time)
    {
        float els = 0;
        while(els<time)
        {
            els += Time.deltaTime;
            source.volume = 1f - els / time;
            yield return null;
        }
    }
}
