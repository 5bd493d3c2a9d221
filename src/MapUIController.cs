/*
 * Controls the map screen's top buttons and sound toggle, and exposes itself through the static
 * Instance set in Awake. ShowUI first applies the one-time unlock of all levels and unlocks the
 * icons listed in btn. It then drops the buttons in with rope sounds and syncs the toggle with the
 * stored "audio" preference. A toggle that is on means muted: the "audio" preference stores 0 for
 * that, and the listener volume goes to 0.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class MapUIController : MonoBehaviour
{
    public static MapUIController Instance;

    public Toggle btnSound;

    public RectTransform btnHome;


    public RectTransform btnMoregame;

    public RectTransform btnStore;

    //Sequence 动画序列
    Sequence m_HandTipQue;

    public Transform[] btn;
    public void Init()
    {
    }

    void Awake()
    {
        // Set in Awake, so the most recently awakened controller wins.
        Instance = this;
    }

    public IEnumerator ShowUI()
    {
        UnlockAllLevel();
        UnlockToolsAndDecoras();

        yield return new WaitForSeconds(0.1f);

        btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");

        (btnSound.transform as RectTransform).DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);

        btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);

        int audio = PlayerPrefs.GetInt("audio", 1);
        // audio 1, the default, means sound on, shown as the toggle off.
        btnSound.GetComponent<Toggle>().isOn = audio == 0;
        btnSound.GetComponent<Toggle>().onValueChanged.AddListener(OnAudioChange);
    }

    private void UnlockAllLevel()
    {
        if (!UnlockManager.instance.GetUnlockAllLevel())
        {
            UnlockManager.instance.SaveUnlockAllLevel();
            // The saved flag makes this dispatch happen only once; the map page's OnUnlockAllLevel
            // receives it.
            Messenger.DispatchEvent("event_unlock_level");
        }
    }

    public void UnlockToolsAndDecoras()
    {
        for (int i = 0; i < btn.Length; i++)
        {
            UnlockToolIcons(btn[i]);
        }
    }

    /// <summary>
    /// 解锁某个工具或者装饰
    /// </summary>
    /// <param name="icons"></param>
    private void UnlockToolIcons(Transform icons)
    {
        // Unity's bool conversion skips empty or destroyed entries.
        if (icons)
            icons.GetComponent<ToolIconButton>().Unlock(false);
    }
    private void OnAudioChange(bool isMuted)
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");

        // Setting the same value does not fire onValueChanged again.
        btnSound.GetComponent<Toggle>().isOn = isMuted;
        PlayerPrefs.SetInt("audio", isMuted ? 0 : 1);
        AudioListener.volume = isMuted ? 0 : 1;
        PlayerPrefs.Save();
    }

}
