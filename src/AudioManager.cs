using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays sound effects and music on child AudioSources. Each child is named after the path (or
/// clip name) it was started with, so sounds can be stopped by it; an effect's child goes away
/// when the clip ends.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager m_instance;
    public static AudioManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                // AddComponent runs Awake at once, which stores the new component in m_instance.
                GameObject go = new GameObject("[AudioManager]");
                return go.AddComponent<AudioManager>();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Volume of the background music and of PlayMusic.
    /// </summary>
    public float bgMusicVolume = 1f;

    private AudioSource m_bgMusic;

    void Awake()
    {
        if (m_instance)
        {
            Destroy(gameObject);
        }
        else
        {
            name = "[AudioManager]";
            m_instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void PlaySoundEffect(string path, float volume = 1f, float delay = 0f)
    {
        PlaySoundEffectWithCallBack(path, volume, delay);
    }

    public void PlaySoundEffect(AudioClip clip, float volume, float delay)
    {
        PlaySoundEffectWithCallBack(clip, volume, delay, null);
    }

    /// <summary>
    /// Returns the clip length; callback runs when the clip ends, or at once when the clip is
    /// missing.
    /// </summary>
    public float PlaySoundEffectWithCallBack(string path, float volume = 1f, float delay = 0f, Action callback = null)
    {
        AudioClip clip = LoadClip(path);
        if (clip == null)
        {
            if (callback != null)
            {
                callback();
            }
            return 0;
        }
        StartCoroutine(PlayEffect(AddSource(path, clip, volume, false), delay, callback));
        return clip.length;
    }

    public float PlaySoundEffectWithCallBack(AudioClip clip, float volume, float delay, Action callback)
    {
        StartCoroutine(PlayEffect(AddSource(clip.name, clip, volume, false), delay, callback));
        return clip.length;
    }

    /// <summary>
    /// Stops every sound started with this path or clip name, also one still waiting for its delay.
    /// </summary>
    public void StopSoundEffect(string path)
    {
        foreach (Transform child in transform)
        {
            if (child.name == path)
            {
                child.GetComponent<AudioSource>().Stop();
                Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// The background music loops; the same path keeps playing, another one replaces it.
    /// </summary>
    public void PlayBgMusic(string path)
    {
        if (m_bgMusic != null && m_bgMusic.name == path)
            return;

        if (m_bgMusic != null)
        {
            m_bgMusic.Stop();
            Destroy(m_bgMusic.gameObject);
        }
        m_bgMusic = StartMusic(path);
    }

    /// <summary>
    /// Loops a music beside the background music until StopMusicByPath.
    /// </summary>
    public void PlayMusic(string path)
    {
        StartMusic(path);
    }

    public void StopMusicByPath(string path)
    {
        StopSoundEffect(path);
    }

    private AudioSource StartMusic(string path)
    {
        AudioClip clip = LoadClip(path);
        if (clip == null)
            return null;

        var source = AddSource(path, clip, bgMusicVolume, true);
        source.Play();
        return source;
    }

    private AudioClip LoadClip(string path)
    {
        AudioClip clip = Resources.Load<AudioClip>(path);
        if (clip == null)
        {
            Debug.LogWarning("Sound not found: " + path);
        }
        return clip;
    }

    private AudioSource AddSource(string key, AudioClip clip, float volume, bool loop)
    {
        var go = new GameObject(key);
        go.transform.SetParent(transform);
        var source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.loop = loop;
        return source;
    }

    /// <summary>
    /// A sound stopped during its delay or while playing gives no callback.
    /// </summary>
    private IEnumerator PlayEffect(AudioSource source, float delay, Action callback)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        if (source == null)
            yield break;

        source.Play();
        yield return new WaitForSeconds(source.clip.length);
        if (source == null)
            yield break;

        Destroy(source.gameObject);
        if (callback != null)
        {
            callback();
        }
    }
}
