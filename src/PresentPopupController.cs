/*
 * Runs a reward-box popup. Awake gathers the configured entries whose ids are still locked, picks
 * one at random, marks it unlocked at once and loads its image. When the popup is shown, the boxes
 * jump and only then accept a touch. Opening a box reveals the reward with tweens and particles,
 * and four seconds later OnComplete runs and, with autoMap, the map loads. With nothing left
 * locked, setup completes right away and preloading is skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bone2D;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PresentPopupController : BasePopUp
{
    [Serializable]
    public class Data
    {
        /// <summary>
        /// img is loaded from StreamingAssets as Reward/&lt;img&gt;.png, and id is the unlock key.
        /// </summary>
        public string lv;
        public string id;
        public string img;
    }

    public Data[] datas;

    public static bool AllPresentGot;

    [Space]
    public Image bg;

    [Space]
    public Image btnSpin;

    [Space]
    public Image spinContent;

    public Transform content;

    public AnimationCurve spineCurveEase;
    public Armature animArmature;

    public Image rewardDisplay;

    public RectTransform chooseTitle;
    public RectTransform getTitle;

    [Space]
    public ParticleSystem[] particles;

    public Transform finishMask;

    public Transform lightImage;

    public Image rewardDirect;

    [Header("数据")]
    public TextAsset csv;

    List<Data> _datas = new List<Data>();
    int _rewardIndex;

    UITouchScale[] _touches;

    public Action OnComplete;

    public bool autoMap = true;

    public override void StartPreLoad()
    {
        // An empty list means SetupReward has already finished the popup, so there is nothing to
        // preload.
        if (_datas.Count == 0)
            return;

        base.StartPreLoad();
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnShow()
    {
        base.OnShow();
        StartBoxJumpAnimation();
    }

    void Awake()
    {
        rewardDisplay.color = Color.clear;
        getTitle.localScale = Vector3.zero;
        SetupReward();
    }

    void SetupReward()
    {
        _touches = animArmature.GetComponentsInChildren<UITouchScale>();
        foreach (var touch in _touches)
        {
            // Each listener captures its own touch. Boxes stay disabled until the jump animation
            // ends.
            touch.onTouchClick.AddListener(() => OnClickBox(touch));
            touch.enabled = false;
        }

        foreach (var d in datas)
        {
            var unlock = UnlockManager.instance.GetIDUnlockStatus(d.id);

            if (unlock == false)
            {
                _datas.Add(d);
            }
        }

        if (_datas.Count == 0)
        {
            if (OnComplete != null)
                OnComplete();

            if(autoMap)
                Loading.Create("MapPage", 1f);
            return;
        }

        List<int> leftIds = new List<int>();
        for (int i = 0; i < _datas.Count; i++) leftIds.Add(i);

        List<int> rewardIds = new List<int>();

        // Drawing indices without replacement gives a random order of all locked entries. For
        // example, with three entries, [0,1,2] might become [2,0,1], and only the first becomes
        // the reward.
        while (leftIds.Count != 0)
        {
            int idx = UnityEngine.Random.Range(0, leftIds.Count);
            rewardIds.Add(leftIds[idx]);
            leftIds.RemoveAt(idx);

        }

        for (int i = 0; i < 1; i++)
        {
            var d = _datas[rewardIds[i]];

            var path = "Reward/" + d.img + ".png";

            var img = rewardDisplay;
            img.color = Color.clear;
            StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, path, (spr) =>
            {
                img.sprite = spr;
            }));
        }

        _rewardIndex = 0;

        // The reward is saved as unlocked during setup, before any box is opened.
        UnlockManager.instance.SaveById(_datas[rewardIds[_rewardIndex]].id);
    }

    void StartBoxJumpAnimation()
    {
        animArmature.PlayAnimation("1jump", () =>
        {
            SetBoxTouchEnable(true);
        });
    }

    public void OnClickBox(UITouchScale touch)
    {
        // Disabling every box allows only one pick. The reward image starts at the chosen box's
        // position.
        SetBoxTouchEnable(false);
        chooseTitle.localScale = Vector3.zero;
        rewardDisplay.transform.position = touch.transform.position;
        var arm = touch.GetComponentInChildren<Armature>();

        arm.PlayAnimation("1open", () =>
        {
            StartCoroutine(OnBoxAnimComplete());
        });
    }

    void SetBoxTouchEnable(bool enable)
    {
        foreach (var touch in _touches)
        {
            touch.enabled = enable;
        }
    }

    IEnumerator OnBoxAnimComplete()
    {
        AudioManager.Instance.PlaySoundEffect("UI/reward");

        getTitle.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack);
        var imgRt = rewardDisplay.transform;
        imgRt.localScale = Vector3.zero;
        rewardDisplay.color = Color.white;
        // The reward rises 120 units over 1.5s, then bobs 20 units down and back forever.
        rewardDisplay.rectTransform.DOAnchorPosY(120, 1.5f).SetRelative(true).OnComplete(() =>
        {
            rewardDisplay.rectTransform.DOAnchorPosY(-20, 1).SetRelative(true).SetLoops(-1, LoopType.Yoyo);
        });

        Vector3 startScale = Vector3.one;
        float scaleTime = 1f;
        float enlargeRatio = 0.2f;

        // Scale goes from 0 to 1 in 0.3s, to 1.2 in 0.5s and back to 1 in 0.5s, so the particles
        // start about 1.3s in.
        Sequence seq = DOTween.Sequence();
        seq.Append(imgRt.DOScale(startScale, 0.3f));
        seq.Append(imgRt.DOScale((1 + enlargeRatio) * (startScale), scaleTime / 2));
        seq.Append(imgRt.DOScale(new Vector3(startScale.x, startScale.y, 1), scaleTime / 2));
        seq.Play().OnComplete(ShowRewardAnimation);

        // The four seconds are counted from the start of the reveal, well after the scale sequence
        // ends.
        yield return new WaitForSeconds(4f);

        if (OnComplete != null)
            OnComplete();

        if (autoMap)
            Loading.Create("MapPage", 1f);
    }

    void ShowRewardAnimation()
    {
        PlayParticles(true);
    }

    void PlayParticles(bool play)
    {
        if (play)
        {
            foreach (var particle in particles)
            {
                particle.Play();
            }
        }
        else
        {
            foreach (var particle in particles)
            {
                particle.Stop();
            }
        }
    }

    public void OnClickClose()
    {
        // The unlock saved in SetupReward stays even when the popup is closed early. The map loads
        // here without the 1-second argument that the other calls pass.
        if (OnComplete != null)
            OnComplete();

        if (autoMap)
            Loading.Create("MapPage");
    }
}
