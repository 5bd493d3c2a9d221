using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 不属于背景音的辅助类
/// </summary>
public class AudioHelper : MonoBehaviour
{
    private static AudioHelper m_instance;
    public static AudioHelper Instance
    {
        get
        {
            if (m_instance == null)
            {
                // AddComponent runs Awake at once, which stores the new component in m_instance,
                // so later calls return it.
                GameObject go = new GameObject();
                go.name = "AudioHelper";
                return go.AddComponent<AudioHelper>();
            }
            return m_instance;
        }
    }

    public BottomText bottomText;

    void Awake()
    {
        if (m_instance != null)
        {
            // A second AudioHelper removes itself and the first one stays the instance.
            Destroy(gameObject);
            return;
        }
        name = "[AudioHelper]";
        m_instance = this;
    }

    public float PlaySoundEffect(string resourcePath, float volume = 1f, float delay = 0f)
    {
        AudioClip clip = Resources.Load<AudioClip>(resourcePath);
        if (clip)
        {
            clip.name = resourcePath;
            AudioManager.Instance.PlaySoundEffect(clip, volume, delay);
            return clip.length;
        }
        Debug.LogWarning("Sound not found: " + resourcePath);
        return 0;
    }

    private Dictionary<string, System.Action> _soundEffectCallBack = new Dictionary<string, System.Action>();

    public float PlaySoundEffectWithText(string resourcePath, string text, bool dirRight = true, System.Action callBack = null)
    {
        // Registered before loading so every path, found or not, reaches ExcuteCallBack. Add
        // throws if the same path is still pending.
        _soundEffectCallBack.Add(resourcePath, callBack);
        AudioClip clip = Resources.Load<AudioClip>(resourcePath);
        if (clip)
        {
            clip.name = resourcePath;
            AudioManager.Instance.PlaySoundEffectWithCallBack(clip, 1, 0.3f, () => { ExcuteCallBack(resourcePath); });
            if (bottomText != null)
            {
                // The subtitle lasts half the clip. An empty text shows nothing here, but still
                // goes to the event below when bottomText is unset.
                if (text != string.Empty)
                {
                    bottomText.ShowText(text, clip.length / 2.0f, dirRight);
                }
            }
            else
            {
                Messenger.DispatchEvent<string, float>("EVENT_SHOW_TIMELINE_TEXT", text, clip.length / 2.0f);
            }
            return clip.length;
        }
        Debug.LogWarning("Sound not found: " + resourcePath);
        // A missing clip still fires the callback at once, so the caller is not left waiting.
        ExcuteCallBack(resourcePath);
        return 0;
    }

    private void ExcuteCallBack(string key)
    {
        System.Action callBack = null;
        bool hasCallBack = _soundEffectCallBack.TryGetValue(key, out callBack);

        // The entry is removed before its callback runs, so the callback may play the same path
        // again. It is removed even when its callback is null, so Skip never finds it again.
        if (hasCallBack)
        {
            _soundEffectCallBack.Remove(key);
        }

        if (null != callBack)
        {
            callBack();
        }
    }

    private void OnEnable()
    {
        Messenger.AddListener("EVENT_SKIP_TEXT", Skip);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("EVENT_SKIP_TEXT", Skip);
    }

    public void Skip()
    {
        if (_soundEffectCallBack.Count == 0)
        {
            return;
        }
        // Skips one pending clip: the sound is stopped by the same path that was used as the clip
        // name, then its callback runs and the key is dropped, so the callback may replay it.
        string key = _soundEffectCallBack.Keys.First<string>();
        AudioManager.Instance.StopSoundEffect(key);
        ExcuteCallBack(key);
    }
}
