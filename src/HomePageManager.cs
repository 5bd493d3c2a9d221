/*
 * Drives the home screen. After the loading overlay is removed, ShowAnim runs a timed intro: the
 * armature plays its opening and then standby animation while sounds play. Next the reset button
 * effect appears. Finally the Play button grows from zero scale and only then becomes clickable
 * and starts pulsing. Click handlers start Level1 loading, confirm a progress reset, open the rate
 * popup or open the platform privacy page. Update turns Escape into a quit confirmation.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Bone2D;
using UnityEngine.UI;
using System.Collections.Generic;

public class HomePageManager : GamePageManager {
    [Space]
    public RawImage btnPrivacy;
    [Space]
    public RawImage btnRateUs;
    [Space]
    public RawImage btnPlay;
    [Space]
    public RawImage btnStore;
    [Space]
    public RawImage btnReset;
    [Space]
    public RawImage btnMore;

    public SpriteRenderer bg;
    public string iosPrivacyUrl;
    public string androidPrivacyUrl;
    public GameObject logo;

    Texture m_logoTex;
    Texture m_cacheStartpageTex;

    public Armature mainAnimation;

    protected override void Init() {
        // Play starts at zero scale and is grown in by ShowAnim, which enables it at full size.
        btnPlay.transform.localScale = Vector3.zero;
        btnPlay.GetComponent<Button>().enabled = false;
    }

    /// <summary>
    /// Offsets rather than replaces the anchored position: (10, 20) with offset (5, -5) becomes
    /// (15, 15).
    /// </summary>
    public void SetAnchorPosOffset(RectTransform rt, Vector2 offset) {
        var o = rt.anchoredPosition;
        o += offset;
        rt.anchoredPosition = o;
    }

    public void displayTextures() {
    }

    protected override void PreLoadComplete() {
        base.PreLoadComplete();
    }

    /// <summary>
    /// loading移除后，开始主界面动画
    /// </summary>
    protected override void OnLoadingRemoved() {
        // The intro runs as a coroutine on this component, so it runs only while this object stays
        // active.
        StartCoroutine(ShowAnim());
    }

    IEnumerator ShowAnim() {
        // The callback chains the standby loop after the opening animation finishes.
        mainAnimation.PlayAnimation("1work", () => {
            //播幕完变为待机
            mainAnimation.PlayAnimation("2standby");
        });
        AudioManager.Instance.PlaySoundEffect("Vo/magic1", 1, 2);
        AudioManager.Instance.PlaySoundEffect("Vo/magic1", 1, 5);

        // Timings add up to 6 + 2 seconds, two frame ends and 0.5 seconds before the reset effect.
        // The Play scale-in then starts 1.5 seconds later, about 10 seconds after the intro
        // begins.
        yield return new WaitForSeconds(6);

        AudioManager.Instance.PlaySoundEffect("Sounds/Home/logo", 1, 1);
        AudioManager.Instance.PlaySoundEffect("Sounds/Home/logo1", 1, 1);
        yield return new WaitForSeconds(2);

        //动画下显示可以
        yield return new WaitForEndOfFrame();
        // Waits for two separate end-of-frame points, so at least one more frame is drawn before
        // continuing.
        yield return new WaitForEndOfFrame();

        yield return new WaitForSeconds(0.5f);
        
        // UIEffect.show is called on the reset button's UIEffect component.
        btnReset.GetComponent<UIEffect>().show();

        yield return new WaitForSeconds(1.5f);

        AudioManager.Instance.PlaySoundEffect("UI/button_close", 1);

        //缩放显示Start
        yield return btnPlay.transform.DOScale(Vector3.one * 1f, 0.5f).SetEase(Ease.OutBack).WaitForCompletion();

        // The button stays disabled until the 0.5 second scale-in completes, so taps during the
        // intro do nothing.
        btnPlay.GetComponent<Button>().enabled = true;
        // Loops forever, easing between scale 1 and 1.1 every 0.8 seconds.
        btnPlay.transform.DOScale(Vector3.one * 1.1f, 0.8f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
    }



    public void OnClickPlay() {
        AudioManager.Instance.PlaySoundEffect("Sounds/Home/play", 1);
        btnPlay.GetComponentInChildren<ParticleSystem>().Play();
        Loading.Create("Level1");
        // Every Play press stores lockNum as 0.
        PlayerPrefs.SetInt("lockNum", 0);
        //显示广告
        if(!PluginManager.Instance.IsAdRemovedByIAP) {
            // Banner and interstitial flags are combined into one request, skipped when ads were
            // removed by purchase.
            AdsManager.Instance.ShowAds(AdType.Banner | AdType.Interstitial);
        }
    }

    public void OnClickReset() {
        var popup = ConfirmPopUpController.CreateAlert();
        // Each popup is newly created, so the +5 applies once to its current font size.
        popup.txtInfo.fontSize += 5;
        popup.Show("Reset all progress?", confirmed => {
            if(confirmed) {
                // Progress is reset only when the user confirms; cancelling leaves it untouched.
                UnlockManager.instance.ResetUnlockRoleIndex();
            }
        });
    }

    public void OnClickRateus() {
        BasePopUp.Show<RateUsPopUp>("RateUsPopUp");
    }

    /// <summary>
    /// Opens iosPrivacyUrl on iOS and androidPrivacyUrl elsewhere.
    /// </summary>
    public void OnClickPrivacy() {
        Application.OpenURL(Application.platform == RuntimePlatform.IPhonePlayer ? iosPrivacyUrl : androidPrivacyUrl);
    }

    void OnDisable() {
    }

    void Update() {
        // Escape is ignored while a loading screen or a confirm popup exists, so repeated presses
        // cannot stack popups.
        if(Loading.current == null && Input.GetKeyDown(KeyCode.Escape) && ConfirmPopUpController.instance == null) {
            ConfirmPopUpController.CreateAlert1().Show(string.Empty, (result) => {
                if(result) {
                    PluginManager.Instance.QuitGame();
                }
            });
        }
    }
}
