/*
 * Runs the map-selection page. The "ChooseType" preference picks the background frame, the visible
 * map child and the music. The "lockNum" count for that type picks how many level icons are lit,
 * and the icon for the current level keeps pulsing. Icon taps only work once the 3-second intro
 * scale finishes; they go through SendMessage to Choose, which locks input, plays a sound, and
 * half a second later starts loading the matching "Level1"–"Level5" scene.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapPageViewController : MonoBehaviour
{
    public Transform container;

    public SpriteRenderer bg;
    /// <summary>
    /// 解锁关卡列表
    /// </summary>
    public Transform chooseParent;

    /// <summary>
    /// 是否已解锁地图
    /// </summary>
    bool m_HaveUnlockMap = false;

    /// <summary>
    /// 正在解锁地图
    /// </summary>
    int m_CurrentUnlockMap = 0;

    /// <summary>
    /// 当前关卡
    /// </summary>
    int m_CurrentLv = 0;

    /// <summary>
    /// 下一个关卡编号
    /// </summary>
    int m_NextLv = 0;

    private int lvNum = 1;

    private int mapIndex;

    private int index;

    private string switchName;

    private int switchIndex;

    /// <summary>
    /// Static, so it lasts across scene loads. The first ShowAnim call skips the interstitial and
    /// later calls show one.
    /// </summary>
    private static bool _isAds;
    private List<Transform> m_PathNodes = new List<Transform>();

    private string[] bgmusic = { "bg_map1", "bg_map2", "bg_map3", "bg_map4" };

    private Vector3 cacheRolePosition;

    public GameObject choosePartical;

    private int lockLv = 0;

    private List<Transform> lockList = new List<Transform>();


    private string[] decorationSoundName = new string[]
    {
        "sweet",
        "yummy",
        "delicious"
    };

    private void Awake()
    {
        switchName = PlayerPrefs.GetString("ChooseType", "1");
        switchIndex = int.Parse(switchName) - 1;
        // A stored 0 gives map index 0, and any other n gives n - 1, so both "0" and "1" select
        // the first map. int.Parse throws if the stored value is not numeric.
        if (int.Parse(PlayerPrefs.GetString("ChooseType", "1")) == 0)
        {
            mapIndex = int.Parse(PlayerPrefs.GetString("ChooseType", "1"));
        }
        else
        {
            mapIndex = int.Parse(PlayerPrefs.GetString("ChooseType", "1")) - 1;
        }
        bg.GetComponent<DisplaySpriteFrames>().displayIndex = mapIndex;

        // Starts at 1, so child 0 is never toggled. Child mapIndex + 1 is the visible map; for
        // example, mapIndex 1 shows child 2.
        for (int i = 1; i < container.childCount; i++)
        {
            if (i == mapIndex + 1)
            {
                container.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                container.GetChild(i).gameObject.SetActive(false);
            }
        }

        container.DOScale(1, 3f);
        // Listeners are attached only after the 3-second tween completes, so taps during the intro
        // do nothing.
        chooseParent.DOScale(1, 3f).OnComplete(() =>
        {
            for (int i = 0; i < chooseParent.childCount; i++)
            {
                addListeners(chooseParent.GetChild(i));
            }
        });
        index = PlayerPrefs.GetInt("lockNum" + switchName, 0);
        // With nothing unlocked for this type, none of the icons are lit and mapDong never starts.
        if (index == 0)
        {
            Debug.Log(223232);

            return;
        }
        for (int i = 1; i < index + 1; i++)
        {
            // Caps lighting at icons 1–4. When i reaches 5 the loop exits, so an index of 3 lights
            // children 1, 2 and 3.
            if (i >= 5)
            {
                i = 4;
                break;
            }
            chooseParent.GetChild(i).GetComponent<Image>().color = Color.white;
            chooseParent.GetChild(i).GetComponent<ToolIconButton>().enabled = true;
            choosePartical.SetActive(true);
            // The particle ends on the last icon lit, and the magic sound plays once for each
            // icon.
            choosePartical.transform.position = chooseParent.GetChild(i).position;
            AudioManager.Instance.PlaySoundEffect("Vo/magic1");
        }
        StartCoroutine(DelayCallBack(2, () =>
        {
            choosePartical.SetActive(false);
        }));
        mapDong();
    }

    /// <summary>
    /// Pulses icon index forever. It scales to 1.2 twice, eases back to 1, then waits 3 s and
    /// repeats. An index of 5 is clamped to 4.
    /// </summary>
    private void mapDong()
    {
        if (index == 5)
        {
            index = 4;
        }
        chooseParent.GetChild(index).DOScale(1.2f, 0.3f).SetLoops(2).OnComplete(() =>
        {
            chooseParent.GetChild(index).DOScale(1f, 0.3f);
            StartCoroutine(DelayCallBack(3, () =>
            {
                mapDong();
            }));
        });
    }

    private void addListeners(Transform icon)
    {
        icon.GetComponent<ToolIconButton>().onClickEvent.AddListener(() =>
        {
            // SendMessage calls Choose on this GameObject's components, passing the tapped icon.
            SendMessage("Choose", icon.gameObject);
        });
    }

    public void Init()
    {
    }

    public IEnumerator ShowAnim()
    {
        if (!_isAds)
        {
            _isAds = true;
        }
        else
        {
            if (!PluginManager.Instance.IsAdRemovedByIAP)
            {
                AdsManager.Instance.ShowAds(AdType.Interstitial);
            }
        }

        // mapIndex must lie between 0 and 3 to index bgmusic.
        AudioManager.Instance.PlayBgMusic("Vo/" + bgmusic[mapIndex]);
        yield return new WaitForSeconds(0.2f);
    }

    private void OnStepClick(UITouchScale touch)
    {
        BlockLayer.Show("BlockLayer2");
    }

    private IEnumerator DelayCallBack(float delay, Action callback)
    {
        yield return new WaitForSeconds(delay);
        if (callback != null)
        {
            callback.Invoke();
        }
    }

    private void OnClick(SpriteLayerInputManager.TouchEvent evt)
    {
        BlockLayer.Show("BlockLayer2");
    }

    private void PlayRandomSounds(string name)
    {
        AudioManager.Instance.PlaySoundEffect("Vo/" + name);
    }

    public void Choose(GameObject go)
    {
        // The block layer stays up until LoadNextLv removes it, which stops double taps.
        BlockLayer.Show("BlockLayer2");
        lockLv++;
        // The icon's GameObject name must parse as the level number.
        int index = int.Parse(go.name);
        m_NextLv = index;
        go.transform.DOScale(1.2f, 0.5f).OnComplete(() =>
        {
            go.transform.DOScale(1, 0.5f);
        });

        AudioManager.Instance.PlaySoundEffect("Vo/magic1");
        choosePartical.SetActive(true);
        choosePartical.transform.position = go.transform.position;



        StartCoroutine(LoadNextLv(index));
    }

    IEnumerator LoadNextLv(int index)
    {
        yield return new WaitForSeconds(.5f);
        string sceneName = "Level1";
        // Levels 1–5 each get their own scene and voice clip. Any other value keeps "Level1" and
        // plays no clip.
        switch (m_NextLv)
        {
            case 1:
                {
                    sceneName = "Level1";
                    AudioManager.Instance.PlaySoundEffect("Vo/map_chosen");

                }
                break;
            case 2:
                {
                    sceneName = "Level2";
                    AudioManager.Instance.PlaySoundEffect("Vo/6");

                }
                break;
            case 3:
                {
                    sceneName = "Level3";
                    AudioManager.Instance.PlaySoundEffect("Vo/7");

                }
                break;
            case 4:
                {
                    sceneName = "Level4";
                    AudioManager.Instance.PlaySoundEffect("Vo/8");

                }
                break;
            case 5:
                {
                    sceneName = "Level5";
                    AudioManager.Instance.PlaySoundEffect("Vo/9");

                }
                break;
        }
        container.DOScale(1.3f, 1.5f);
        chooseParent.DOScale(1.3f, 1.5f);
        Loading.Create(sceneName);
        BlockLayer.Remove();

    }
    void OnEnable()
    {
        Messenger.AddListener("event_unlock_level", OnUnlockAllLevel);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("event_unlock_level", OnUnlockAllLevel);
    }

    int rateUsCount = 0;

    public void rateus()
    {
        rateUsCount++;

        // The rate-us popup appears on every second call, and the counter then resets.
        if (rateUsCount == 2)
        {
            BasePopUp.Show<RateUsPopUp>("RateUsPopUp");
            rateUsCount = 0;
        }

    }

    /// <summary>
    /// Handles "event_unlock_level", which MapUIController.UnlockAllLevel dispatches the first time
    /// all levels are unlocked.
    /// </summary>
    private void OnUnlockAllLevel()
    {
        int unlockRoleIndex = UnlockManager.instance.GetUnlockRoleIndex();
        for (int i = 0; i < unlockRoleIndex; i++)
        {

        }
    }
}
