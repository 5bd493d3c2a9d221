/*
 * Drives the in-game UI layer. At Awake it finds the top buttons, the two hand hints and two bar
 * pairs (a left first/second bar and a bottom first/second bar), and wires each icon button in the
 * second-level icon groups to broadcast an "OnChange…" message to the view controller and to any
 * extra receivers. Start registers every tool under the first bars with the view controller and
 * turns their click and hover events into "OnTool…" messages. Showing a second bar parks the group
 * shown before, moves the chosen icon group into the bar's scroll content and slides it in with
 * DOTween while a block layer stops input; hiding it clears its toggles, can bring the first bar
 * back, and sends an "On…Confirmed" message. Static helpers slide any transform sideways by a
 * fixed 7.68 world units.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System;

public class BaseGameUIController : MonoBehaviour
{
    [HideInInspector]
    public RectTransform btnHome;

    [HideInInspector]
    public RectTransform btnStore;

    [HideInInspector]
    public RectTransform btnMoregame;

    [HideInInspector]
    public RectTransform btnShare;

    [HideInInspector]
    public RectTransform btnNext;

    [HideInInspector]
    public RectTransform firstBar;

    [HideInInspector]
    public RectTransform secondBar;

    [HideInInspector]
    public RectTransform m_SecondContent;

    [HideInInspector]
    public RectTransform handTip;

    [HideInInspector]
    public RectTransform handClickTip;

    [HideInInspector]
    public RectTransform bottomFirstBar;

    [HideInInspector]
    public RectTransform bottomSecondBar;

    [HideInInspector]
    public RectTransform m_BottomSecondContent;

    /// <summary>
    /// Kept so that ShowHandTip and HideHandTip can kill the running looped sequence before they
    /// start a new one or hide the hint.
    /// </summary>
    private Sequence m_HandTipQue;

    [Header("【自动查找Left_Anchor/SecondIcons】")]
    public List<VerticalLayoutGroup> SecondIcons = new List<VerticalLayoutGroup>();

    [Header("【自动查找Bottom_Anchor/SecondIcons】")]
    public List<HorizontalLayoutGroup> BottomSecondIcons = new List<HorizontalLayoutGroup>();

    /// <summary>
    /// Reassigned by each SetUpAllCollisionTriggerTools call, so once Start has run it holds the
    /// tools of the last bar set up, which is the bottom first bar when both bars exist.
    /// </summary>
    [Header("【自动查找Bottom_Anchor/BottomPlates】")]
    public BaseTool[] tools;

    /// <summary>
    /// Anchored X targets for the left bars: each first and second bar rests at its stay value when
    /// shown and slides to -130 when hidden.
    /// </summary>
    private float firstBarStayPosX = 103f;
    private float secondBarStayPosX = 90f;
    private float barHidePosX = -130f;

    /// <summary>
    /// Anchored Y targets for the bottom bars: the first bar moves between 30 and -280, and the
    /// second bar moves between 150 and 30.
    /// </summary>
    private float firstBottomBarStayPosY = 30f;
    private float secondBottomBarStayPosY = 150f;
    private float firstBottomBarHidePosY = -280f;
    private float secondBottomBarHidePosY = 30f;

    /// <summary>
    /// Each object here gets the same "OnChange…" and "On…Confirmed" messages that are sent to the
    /// view controller, with the same arguments.
    /// </summary>
    public List<GameObject> secondIconMessageReciever = new List<GameObject>();

    [HideInInspector]
    public bool hideSecondBarAutoShowFirstBar = true;

    /// <summary>
    /// Home parents for icon groups that are not on show; the Clear methods move groups back here,
    /// and AddSecondIcons puts new groups here.
    /// </summary>
    private Transform secondIconParent;
    private Transform secondIconParentBottom;

    protected virtual void Awake()
    {
        // GameObject.Find searches the whole scene by name. A missing Home, Store or More button
        // returns null, so the GetComponent call throws, while Share and Next are optional.
        btnHome = GameObject.Find("HomeBtn").GetComponent<RectTransform>();
        btnStore = GameObject.Find("StoreBtn").GetComponent<RectTransform>();
        btnMoregame = GameObject.Find("MoreBtnInGame").GetComponent<RectTransform>();

        var btnShareGo = GameObject.Find("ShareBtn");
        if (btnShareGo)
        {
            btnShare = btnShareGo.GetComponent<RectTransform>();
            // Share and Next start at zero scale so ShowShareBtn and ShowNextStepBtn can pop them
            // up with DOScale.
            btnShare.localScale = Vector3.zero;
        }

        var btnNextGo = GameObject.Find("NextBtn");
        if (btnNextGo)
        {
            btnNext = btnNextGo.GetComponent<RectTransform>();
            btnNext.localScale = Vector3.zero;
        }

        // The two hand hints are looked up under this object, not in the whole scene, and both
        // must exist.
        handTip = transform.Find("HandUITip").GetComponent<RectTransform>();
        handClickTip = transform.Find("HandClickTip").GetComponent<RectTransform>();

        var tempFirstBarAnchor = transform.Find("Left_Anchor/FirstBar");
        if (tempFirstBarAnchor)
        {
            firstBar = tempFirstBarAnchor.GetComponent<RectTransform>();
        }

        var tempSecondBarAnchor = transform.Find("Left_Anchor/SecondBar");
        if (tempSecondBarAnchor)
        {
            secondBar = tempSecondBarAnchor.GetComponent<RectTransform>();
        }

        if (secondBar)
        {
            // The scroll content is the parent that ShowSecondBar moves an icon group into;
            // HideSecondBar and ClearSecondBarContent check its child count.
            var tempUIContent = secondBar.Find("ScrollBar/Viewport/Content");
            if (tempUIContent)
            {
                m_SecondContent = tempUIContent.GetComponent<RectTransform>();
            }
        }

        if (btnNext)
        {
            btnNext.gameObject.SetActive(false);
        }

        secondIconParent = transform.Find("Left_Anchor/SecondIcons");
        if (secondIconParent != null)
        {
            // Adds every VerticalLayoutGroup found under the SecondIcons parent to any entries
            // already set in the inspector.
            SecondIcons.AddRange(secondIconParent.GetComponentsInChildren<VerticalLayoutGroup>());
        }

        if (SecondIcons.Count > 0)
        {
            foreach (var vg in SecondIcons)
            {
                SetupSecondIcon(vg);
            }
        }

        SetupBottomBar();
    }

    private void SetupBottomBar()
    {
        // Mirrors the left-bar lookups for Bottom_Anchor. The bottom second bar is switched off
        // here, and ShowBottomSecondBar uses that inactive state to decide whether to slide it in.
        var tempFirstBarAnchor = transform.Find("Bottom_Anchor/FirstBar");
        if (tempFirstBarAnchor)
        {
            bottomFirstBar = tempFirstBarAnchor.GetComponent<RectTransform>();
        }

        var tempSecondBarAnchor = transform.Find("Bottom_Anchor/SecondBar");
        if (tempSecondBarAnchor)
        {
            bottomSecondBar = tempSecondBarAnchor.GetComponent<RectTransform>();
            bottomSecondBar.gameObject.SetActive(false);
        }

        if (bottomSecondBar)
        {
            var tempUIContent = bottomSecondBar.Find("ScrollBar/Viewport/Content");
            if (tempUIContent)
            {
                m_BottomSecondContent = tempUIContent.GetComponent<RectTransform>();
            }
        }

        secondIconParentBottom = transform.Find("Bottom_Anchor/SecondIcons");
        if (secondIconParentBottom != null)
        {
            BottomSecondIcons.AddRange(secondIconParentBottom.GetComponentsInChildren<HorizontalLayoutGroup>());
        }

        if (BottomSecondIcons.Count > 0)
        {
            foreach (var hg in BottomSecondIcons)
            {
                SetupBottomSecondIcon(hg);
            }
        }
    }

    /// <summary>
    /// Hides the group and binds each child's ToolIconButton. RemoveAllListeners first means
    /// setting up the same group again does not stack handlers.
    /// </summary>
    private void SetupSecondIcon(VerticalLayoutGroup vg)
    {
        vg.gameObject.SetActive(false);
        foreach (Transform t in vg.transform)
        {
            var btn = t.GetComponent<ToolIconButton>();
            btn.onClickEvent.RemoveAllListeners();
            btn.onClickEvent.AddListener(() =>
            {
                // Drops the last five characters of the group name, so a group named "HatsIcons"
                // sends "OnChangeHats" with the clicked button as argument. A name shorter than
                // five characters makes Substring throw at click time.
                string methodName = "OnChange" + vg.name.Substring(0, vg.name.Length - 5);
                GamePageManager.gamePageInstance.baseGameViewController.SendMessage(methodName, btn.gameObject, SendMessageOptions.DontRequireReceiver);
                for(int i = 0; i < secondIconMessageReciever.Count; ++i)
                {
                    secondIconMessageReciever[i].SendMessage(methodName, btn.gameObject, SendMessageOptions.DontRequireReceiver);
                }
            });
            btn.onClickEvent.AddListener(() =>
            {
                // Any icon click also shows the second bar's close button.
                secondBar.GetComponent<SecondScrollView>().CloseBtnAnimation();
            });
        }
    }

    /// <summary>
    /// Sorts a new icon group by its layout type: a vertical group joins the left list and parent,
    /// and a horizontal group joins the bottom list and parent. Each is wired like the groups found
    /// at Awake.
    /// </summary>
    public void AddSecondIcons(RectTransform icons)
    {
        var veg = icons.GetComponent<VerticalLayoutGroup>();
        if (veg)
        {
            SecondIcons.Add(veg);
            icons.SetParent(secondIconParent);
            SetupSecondIcon(veg);
        }

        var heg = icons.GetComponent<HorizontalLayoutGroup>();
        if (heg)
        {
            BottomSecondIcons.Add(heg);
            icons.SetParent(secondIconParentBottom);
            SetupBottomSecondIcon(heg);
        }
    }

    /// <summary>
    /// Runs after every Awake, so the view controller and its collections can be filled from here.
    /// </summary>
    private void Start()
    {
        if (firstBar)
        {
            SetUpAllCollisionTriggerTools(firstBar);
        }

        if (bottomFirstBar)
        {
            SetUpAllCollisionTriggerTools(bottomFirstBar);
        }
    }

    /// <summary>
    /// Collects every BaseTool under p, including inactive ones, and adds each one to the view
    /// controller's allToolsDic under its name.
    /// </summary>
    protected void SetUpAllCollisionTriggerTools(Transform p)
    {
        tools = p.GetComponentsInChildren<BaseTool>(true);
        string levelName = "Level" + GamePageManager.gamePageInstance.currentLevelIndex;
        int index = 0;
        foreach (var tool in tools)
        {
            GamePageManager.gamePageInstance.baseGameViewController.allToolsDic.Add(tool.name, tool);
            var cTool = tool.GetComponent<CollisionTriggerTool>();
            // index counts the active tools met so far, including this one. With tools A (active),
            // B (inactive), C (active), A and B both get 1 and C gets 2.
            if (tool.gameObject.activeSelf)
            {
                index += 1;
            }

            string clickMethodName = string.Empty;
            string clickMethodstr = string.Empty;
            var checkTool = tool.GetComponent<UIToolCompleteCheck>();
            if (checkTool)
            {
                GamePageManager.gamePageInstance.baseGameViewController.checkTools.Add(checkTool);
                if (checkTool.clickTool)
                {
                    // Drops the last four characters of the tool name: a tool named "BrushTool" at
                    // index 2 gives "OnTool2BrushClick". The clickMethodstr text only serves as a
                    // flag that a click handler is wanted.
                    clickMethodName = "OnTool" + (index).ToString() + tool.name.Substring(0, tool.name.Length - 4) + "Click";
                    clickMethodstr += "public void " + clickMethodName + "(CollisionTriggerTool tool) {}\n";
                }
            }

            // Tools without a CollisionTriggerTool are still registered above but get no click or
            // hover wiring.
            if (cTool == null)
            {
                continue;
            }

            string hoverMethodName = "OnTool" + (index).ToString() + cTool.name.Substring(0, cTool.name.Length - 4) + "Hover";

            if (!string.IsNullOrEmpty(clickMethodstr))
            {
                // These SendMessage calls use the default options, so Unity logs an error when the
                // view controller has no method with the built name.
                checkTool.OnClickToolClick.AddListener(() =>
                {
                    GamePageManager.gamePageInstance.baseGameViewController.SendMessage(clickMethodName, cTool);
                });
            }

            cTool.onHoverCollisionsEvt.AddListener(() =>
            {
                GamePageManager.gamePageInstance.baseGameViewController.SendMessage(hoverMethodName, cTool);
            });

            if(cTool.lockType == BaseTool.LockType.Video)
            {
                // Only video-locked tools get an id, made of the level name, "_tool_" and the tool
                // name, for example "Level3_tool_BrushTool".
                cTool.id = levelName + "_tool_" + cTool.name;
            }
        }
    }

    public void UnlockToolsAndDecoras()
    {
        foreach (var vg in SecondIcons)
        {
            UnlockToolIcons(vg.GetComponent<RectTransform>());
        }

        foreach (var hg in BottomSecondIcons)
        {
            UnlockToolIcons(hg.GetComponent<RectTransform>());
        }
    }

    private void UnlockToolIcons(Transform icons)
    {
        if (icons)
        {
            // Passing true includes icons in inactive groups, so groups that are not on show are
            // unlocked too.
            var toolIcons = icons.GetComponentsInChildren<ToolIconButton>(true);
            foreach (var icon in toolIcons)
            {
                icon.Unlock(false);
            }
        }
    }

    public void UnlockLevels()
    {

    }

    public void HideHandTip()
    {
        // Kills both the stored sequence and any tweens targeting the hand object, so no running
        // fade or move keeps changing it once hidden.
        m_HandTipQue.Kill(false);
        DOTween.Kill(handTip.gameObject, false);

        handTip.gameObject.SetActive(false);
    }

    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
    {
        m_HandTipQue.Kill(false);
        DOTween.Kill(handTip.gameObject, false);

        handTip.gameObject.SetActive(true);
        // Resets the colour to opaque white in case an earlier fade-out was stopped part way.
        handTip.GetComponentInChildren<Image>().color = Color.white;
        handTip.position = startPos;
        // Moving it to the last sibling draws the hint above the other children of its parent.
        handTip.transform.SetAsLastSibling();

        // One cycle is a 0.2 s fade-in, the move over during seconds, a 0.2 s fade-out and a 0.2 s
        // pause, so during = 1 gives a 1.6 s cycle. SetLoops(-1) repeats it until HideHandTip or
        // the next ShowHandTip kills it.
        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1f, 0.2f));
        m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0f, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        m_HandTipQue.SetLoops(-1);
        m_HandTipQue.Play();
    }

    public void HideHandClickTip()
    {
        handClickTip.gameObject.SetActive(false);
    }

    public void ShowHandClickTip(Vector3 pos)
    {
        handClickTip.SetAsLastSibling();
        handClickTip.transform.position = pos;
        handClickTip.gameObject.SetActive(true);
    }

    /// <summary>
    /// Coroutine: after delay seconds it plays three swing sounds 0.2 s apart and drops Store, Home
    /// and More to anchored Y -70, staggered by 0.1 s, with Share dropping at the same time as
    /// Store.
    /// </summary>
    public IEnumerator ShowUI(float delay = 0.0f)
    {
        yield return new WaitForSeconds(delay);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.2f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.4f);
        btnStore.DOAnchorPosY(-70f, 0.2f).SetEase(Ease.OutBack);
        btnHome.DOAnchorPosY(-70f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        btnMoregame.DOAnchorPosY(-70f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);

        if (btnShare)
        {
            btnShare.DOAnchorPosY(-70f, 0.2f).SetEase(Ease.OutBack);
        }
    }

    public void HideFirstBar()
    {
        // DOKill stops any show tween still running, so the two slides don't fight over the bar's
        // position.
        firstBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/tray_out", 1f, 0f);
        firstBar.DOAnchorPosX(barHidePosX, 0.4f).OnComplete(() =>
        {
            firstBar.gameObject.SetActive(false);
        });
    }

    public void ShowFirstBar(Action callBack = null)
    {
        firstBar.gameObject.SetActive(true);
        firstBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.9f);
        // The bar waits 0.9 s, the same delay as the swing sound, and then takes 0.4 s to arrive.
        // callBack runs only once it has arrived.
        firstBar.DOAnchorPosX(firstBarStayPosX, 0.4f).SetDelay(0.9f).OnComplete(() =>
        {
            if(callBack != null)
            {
                callBack();
            }
        });
    }

    /// <summary>
    /// Shows every group whose name matches exactly; if none matches, nothing happens.
    /// </summary>
    public void ShowSecondBar(string barName)
    {
        foreach (var vg in SecondIcons)
        {
            if (vg.name == barName)
            {
                ShowSecondBar(vg.GetComponent<RectTransform>());
            }
        }
    }

    public void ShowSecondBar(int index)
    {
        // index refers to the SecondIcons list order, and an index out of range throws.
        ShowSecondBar(SecondIcons[index].GetComponent<RectTransform>());
    }

    public void ShowSecondBar(RectTransform bar)
    {
        // Input stays blocked until the second bar has arrived, about 1.4 s later, when the
        // OnComplete below removes the block layer.
        BlockLayer.Show("BlockLayer2");

        // Parks whichever group the content held before, so the content only has the new bar as
        // child.
        ClearSecondBarContent();

        firstBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/tray_out", 1f, 0.4f);
        // Timeline: the first bar leaves between 0.4 and 0.8 s, the second bar slides in between
        // 1.0 and 1.4 s, and then the icon group scrolls from 1.4 to 2.15 s.
        firstBar.DOAnchorPosX(barHidePosX, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            firstBar.gameObject.SetActive(false);
        });

        secondBar.gameObject.SetActive(true);
        bar.gameObject.SetActive(true);
        bar.SetParent(m_SecondContent);
        bar.localScale = Vector3.one;
        // Starts the group raised by half its height, and the tween at the end lowers it to Y 0.
        // For a 600-high group it moves from 300 to 0.
        bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y * 0.5f);
        // Makes the scroll content exactly as tall as the group and rewinds it to the top.
        m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
        m_SecondContent.anchoredPosition = Vector2.zero;

        secondBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 1f);
        secondBar.DOAnchorPosX(secondBarStayPosX, 0.4f).SetDelay(1f).OnComplete(() =>
        {
            BlockLayer.Remove();
        });

        bar.DOKill(false);
        bar.DOAnchorPosY(0, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
    }

    public void HideSecondBar(bool showFirstBar = true)
    {
        // An empty content means no second bar has been shown yet, so there is nothing to hide or
        // confirm.
        if(m_SecondContent.childCount == 0)
        {
            return;
        }
        BlockLayer.Show("BlockLayer2");
        secondBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/tray_out", 1f, 0.4f);
        secondBar.DOAnchorPosX(barHidePosX, 0.4f).SetDelay(0.4f).OnComplete(() =>
        {
            // Every child of the content needs a ToggleGroup, and every grandchild needs a Toggle.
            // Switch-off is allowed only while all toggles are turned off, so no choice stays
            // selected the next time the group is shown.
            foreach (Transform t in m_SecondContent)
            {
                var tg = t.GetComponent<ToggleGroup>();
                tg.allowSwitchOff = true;
                foreach (Transform t2 in t)
                {
                    t2.GetComponent<Toggle>().isOn = false;
                }
                tg.allowSwitchOff = false;
            }

            secondBar.gameObject.SetActive(false);
            secondBar.Find("CloseBtn").gameObject.SetActive(false);
        });

        // With showFirstBar the block layer is lifted once the first bar arrives, about 1.3 s
        // later; without it, input is freed right away, even though the second bar is still
        // sliding out.
        if (showFirstBar)
        {
            firstBar.gameObject.SetActive(true);
            firstBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.9f);
            firstBar.DOAnchorPosX(firstBarStayPosX, 0.4f).SetDelay(0.9f).OnComplete(() =>
            {
                BlockLayer.Remove();
            });
        } 
        else
        {
            BlockLayer.Remove();
        }

        // The group stays in the content after hiding, because clearing happens only on the next
        // show. Its name minus five characters builds the message, so "HatsIcons" sends
        // "OnHatsConfirmed" right away, before the slide-out ends.
        Transform toolColl = m_SecondContent.GetChild(0);
        string methodName = "On" + toolColl.name.Substring(0, toolColl.name.Length - 5) + "Confirmed";
        GamePageManager.gamePageInstance.baseGameViewController.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
        for (int i = 0; i < secondIconMessageReciever.Count; ++i)
        {
            secondIconMessageReciever[i].SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Parked groups go back to the left icon parent, moved to 2000,2000 and deactivated, until a
    /// later ShowSecondBar picks them again.
    /// </summary>
    private void ClearSecondBarContent()
    {
        if (m_SecondContent.childCount > 0)
        {
            foreach (Transform t in m_SecondContent)
            {
                RectTransform rt = t as RectTransform;
                rt.SetParent(secondIconParent);
                rt.anchoredPosition = new Vector2(2000f, 2000f);
                rt.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Thin pass-through to BasePopUp.Show with the same prefab name and start transform.
    /// </summary>
    public T ShowSecondPopup<T>(string prefabName, Transform startPos)
    {
        return BasePopUp.Show<T>(prefabName, startPos);
    }

    /// <summary>
    /// Returns early while the button is already showing, so the callback from the earlier call
    /// stays in effect.
    /// </summary>
    public void ShowNextStepBtn(Action clickCallBack)
    {
        if (btnNext != null)
        {
            if (btnNext.gameObject.activeSelf)
            {
                return;
            }

            GamePageManager.gamePageInstance.PlayQuanpingsmallParticleAt(btnNext.transform.position, false);
            btnNext.gameObject.SetActive(true);
            var nextTouch = btnNext.GetComponent<UITouchScale>();
            // Touch stays disabled while the 0.5 s pop to 0.8 scale runs, so the button can't be
            // pressed in the middle of its animation.
            nextTouch.enabled = false;
            btnNext.DOScale(Vector3.one * 0.8f, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                nextTouch.enabled = true;
            });
            nextTouch.onTouchClick.RemoveAllListeners();
            // The click handler hides the button, sets its scale back to zero for the next pop,
            // and removes itself, so clickCallBack runs at most once per show.
            nextTouch.onTouchClick.AddListener(() =>
            {
                nextTouch.enabled = false;
                btnNext.gameObject.SetActive(false);
                btnNext.transform.localScale = Vector3.zero;
                if (clickCallBack != null)
                {
                    clickCallBack();
                }
                nextTouch.onTouchClick.RemoveAllListeners();
            });
        }
    }

    public void ShowShareBtn()
    {
        if (btnShare != null)
        {
            // Unlike the Next button, Share pops to full scale and adds no click handler here.
            var shareTouch = btnShare.GetComponent<UITouchScale>();
            shareTouch.enabled = false;
            btnShare.gameObject.SetActive(true);
            btnShare.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                shareTouch.enabled = true;
            });
        }
    }

    #region Static Fuctions

    /// <summary>
    /// Pushes t 7.68 world units further from x = 0 with no animation: x = 3 becomes 10.68, and x =
    /// -2 becomes -9.68.
    /// </summary>
    public static void SetupTransform(Transform t)
    {
        float length = 7.68f;
        if (t.position.x < 0)
        {
            length = -length;
        }
        t.position += new Vector3(length, 0, 0);
    }

    public static void ShowTransform(Transform t, Action callback = null, bool sound = true)
    {
        if (sound)
        {
            AudioManager.Instance.PlaySoundEffect("UI/tray_in", 1f, 0f);
        }

        t.gameObject.SetActive(true);
        // Moves left by 7.68 only when x is greater than 7.68, and moves right otherwise. This
        // reverses SetupTransform: 10.68 returns to 3, and -9.68 returns to -2.
        float length = 7.68f;
        if (t.position.x - length > 0)
        {
            length = -length;
        }

        // SetRelative makes the value an offset from the current X instead of an absolute target,
        // over 0.7 s with an overshooting ease.
        t.DOMoveX(length, 0.7f).SetEase(Ease.OutBack).SetRelative().OnComplete(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Uses the same direction rule as SetupTransform, but animated with an in-ease, and leaves the
    /// object active when the move ends.
    /// </summary>
    public static void HideTransform(Transform t, Action callback = null, bool sound = true)
    {
        if (sound)
        {
            AudioManager.Instance.PlaySoundEffect("UI/tray_out", 1f, 0f);
        }

        float length = 7.68f;
        if (t.position.x < 0)
        {
            length = -length;
        }

        t.DOMoveX(length, 0.7f).SetEase(Ease.InBack).SetRelative().OnComplete(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }
    #endregion

    #region BottomBar

    /// <summary>
    /// Bottom counterpart of HideFirstBar: slides down to Y -280 over 0.4 s, then deactivates.
    /// </summary>
    public void HideBottomFirstBar()
    {
        bottomFirstBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/tray_out", 1f, 0f);
        bottomFirstBar.DOAnchorPosY(firstBottomBarHidePosY, 0.4f).OnComplete(() =>
        {
            bottomFirstBar.gameObject.SetActive(false);
        });
    }

    public void ShowBottomFirstBar(Action callBack = null)
    {
        bottomFirstBar.gameObject.SetActive(true);
        bottomFirstBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.9f);
        // Same 0.9 s wait and 0.4 s slide as ShowFirstBar, rising to Y 30.
        bottomFirstBar.DOAnchorPosY(firstBottomBarStayPosY, 0.4f).SetDelay(0.9f).OnComplete(() =>
        {
            if (callBack != null)
            {
                callBack();
            }
        });
    }

    /// <summary>
    /// Shows every bottom group whose name matches exactly; if none matches, nothing happens.
    /// </summary>
    public void ShowBottomSecondBar(string barName)
    {
        foreach (var hg in BottomSecondIcons)
        {
            if (hg.name == barName)
            {
                ShowBottomSecondBar(hg.GetComponent<RectTransform>());
            }
        }
    }
    public void ShowBottomSecondBar(int index)
    {
        // index refers to the BottomSecondIcons list order, and an index out of range throws.
        ShowBottomSecondBar(BottomSecondIcons[index].GetComponent<RectTransform>());
    }

    public void ShowBottomSecondBar(RectTransform bar)
    {
        BlockLayer.Show("BlockLayer2");

        ClearBottomSecondBarContent();

        // The bottom second bar is inactive only before its first show and after a hide completes,
        // so a switch between groups while it is open skips the slide-in.
        bool slidInFlag = !bottomSecondBar.gameObject.activeSelf;

        bottomSecondBar.gameObject.SetActive(true);
        bar.gameObject.SetActive(true);
        bar.SetParent(m_BottomSecondContent);
        bar.localScale = Vector3.one;
        // Starts the group shifted left by half its width; a 400-wide group slides from X -200 to
        // 0 over 0.75 s.
        bar.anchoredPosition = new Vector2(-bar.sizeDelta.x * 0.5f, 0);
        m_BottomSecondContent.sizeDelta = new Vector2(bar.sizeDelta.x, m_BottomSecondContent.sizeDelta.y);
        m_BottomSecondContent.anchoredPosition = Vector2.zero;

        float delay = 1.4f;
        // Unlike the left bars, the bottom first bar is not hidden here. On a first show the group
        // scrolls after the bar arrives at 1.4 s; when the bar is already open it scrolls at once
        // and input is unblocked right away.
        if (slidInFlag)
        {
            bottomSecondBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 1f);
            bottomSecondBar.DOAnchorPosY(secondBottomBarStayPosY, 0.4f).SetDelay(1f).OnComplete(() =>
            {
                BlockLayer.Remove();
            });
        } else
        {
            delay = 0f;
            BlockLayer.Remove();
        }

        bar.DOKill(false);
        bar.DOAnchorPosX(0, 0.75f).SetDelay(delay).SetEase(Ease.InOutSine);
    }

    public void HideBottomSecondBar(bool showFirstBar = true)
    {
        if (m_BottomSecondContent.childCount == 0)
        {
            return;
        }
        // Timing and steps match HideSecondBar, except the second bar drops to Y 30 instead of
        // sliding sideways.
        BlockLayer.Show("BlockLayer2");
        bottomSecondBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/tray_out", 1f, 0.4f);
        bottomSecondBar.DOAnchorPosY(secondBottomBarHidePosY, 0.4f).SetDelay(0.4f).OnComplete(() =>
        {
            foreach (Transform t in m_BottomSecondContent)
            {
                var tg = t.GetComponent<ToggleGroup>();
                tg.allowSwitchOff = true;
                foreach (Transform t2 in t)
                {
                    t2.GetComponent<Toggle>().isOn = false;
                }
                tg.allowSwitchOff = false;
            }

            bottomSecondBar.gameObject.SetActive(false);
            bottomSecondBar.Find("CloseBtn").gameObject.SetActive(false);
        });

        if (showFirstBar)
        {
            bottomFirstBar.gameObject.SetActive(true);
            bottomFirstBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.9f);
            bottomFirstBar.DOAnchorPosY(firstBottomBarStayPosY, 0.4f).SetDelay(0.9f).OnComplete(() =>
            {
                BlockLayer.Remove();
            });
        }
        else
        {
            BlockLayer.Remove();
        }

        // The confirm message uses the first child's name minus five characters, as HideSecondBar
        // does, and is sent before the slide-out ends.
        Transform toolColl = m_BottomSecondContent.GetChild(0);
        string methodName = "On" + toolColl.name.Substring(0, toolColl.name.Length - 5) + "Confirmed";
        GamePageManager.gamePageInstance.baseGameViewController.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
        for (int i = 0; i < secondIconMessageReciever.Count; ++i)
        {
            secondIconMessageReciever[i].SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Parks bottom groups under the bottom icon parent, offscreen at 2000,2000 and inactive.
    /// </summary>
    private void ClearBottomSecondBarContent()
    {
        if (m_BottomSecondContent.childCount > 0)
        {
            foreach (Transform t in m_BottomSecondContent)
            {
                RectTransform rt = t as RectTransform;
                rt.SetParent(secondIconParentBottom);
                rt.anchoredPosition = new Vector2(2000f, 2000f);
                rt.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Unlike SetupSecondIcon, this leaves the group active, and its second listener plays a random
    /// sound instead of the close-button animation.
    /// </summary>
    private void SetupBottomSecondIcon(HorizontalLayoutGroup hg)
    {
        foreach (Transform t in hg.transform)
        {
            var btn = t.GetComponent<ToolIconButton>();
            btn.onClickEvent.RemoveAllListeners();
            btn.onClickEvent.AddListener(() =>
            {
                string methodName = "OnChange" + hg.name.Substring(0, hg.name.Length - 5);
                GamePageManager.gamePageInstance.baseGameViewController.SendMessage(methodName, btn.gameObject, SendMessageOptions.DontRequireReceiver);
                for (int i = 0; i < secondIconMessageReciever.Count; ++i)
                {
                    secondIconMessageReciever[i].SendMessage(methodName, btn.gameObject, SendMessageOptions.DontRequireReceiver);
                }
            });
            btn.onClickEvent.AddListener(() =>
            {
                GamePageManager.gamePageInstance.PlayRandomSound();
            });
        }
    }

    #endregion
}
