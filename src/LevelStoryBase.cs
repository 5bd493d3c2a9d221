/*
 * Runs a scripted dialogue read from a CSV asset. Start loads the lines, their speaker sides and
 * their interaction objects. After that, each Next click on the bottom text, or each click on an
 * interaction object, plays the next line. Playing a line pops the front of _datas and _direction
 * together, plays the matching skeletal or Spine animation, sound effects and voice, and may
 * reveal an interaction object when the animation ends. When no lines remain, or SkipAll is
 * called, the story removes its Next handler and raises OnStoryEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bone2D;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LevelStoryBase : MonoBehaviour
{
    /// <summary>
    /// Speaker side of a line. NONE and LEFT both count as the left side in StartDialogue; only
    /// RIGHT is treated differently.
    /// </summary>
    protected enum DD
    {
        NONE = -1,
        LEFT = 0,
        RIGHT = 1,
    }

    public BottomText bottomText;

    /// <summary>
    /// 角色头像的Sprite。
    /// </summary>
    public Dictionary<string, Sprite> headIconSprites = new Dictionary<string, Sprite>();

    public TextAsset dialogueCsv;

    public event Action OnStoryEnd;

    /// <summary>
    /// Holds one entry per dialogue line, in the same order as _datas. Both lists are consumed from
    /// the front together, so they must stay the same length.
    /// </summary>
    protected List<DD> _direction = new List<DD>();

    /// <summary>
    /// Set to the number of lines at load time; it is not decreased as lines are played.
    /// </summary>
    protected int _totalDialogueCount;

    /// <summary>
    /// Maps an interaction name from the CSV to its scene object. It is filled once in ReadData and
    /// read when a line's animation ends.
    /// </summary>
    protected Dictionary<string, GameObject> _interactionGo = new Dictionary<string, GameObject>();

    /// <summary>
    /// 场景中最主要角色的骨骼动画。
    /// </summary>
    [HideInInspector]
    public Bone2D.Armature mainArmature;

    /// <summary>
    /// 场景中包含动画的骨骼动画。
    /// </summary>
    [HideInInspector]
    public List<Bone2D.Armature> _armatures = new List<Bone2D.Armature>();

    /// <summary>
    /// 场景中最主要角色的Spine 2D动画。
    /// </summary>
    [HideInInspector]
    public Spine.Unity.SkeletonAnimation mainSkAnimation;

    /// <summary>
    /// 场景中包含动画的Spine 2D动画。
    /// </summary>
    [HideInInspector]
    public List<Spine.Unity.SkeletonAnimation> _skAnimations = new List<Spine.Unity.SkeletonAnimation>();

    /// <summary>
    /// 对白数据。
    /// </summary>
    protected List<SoundTimeLinePlayer.TimeLineData> _datas;

    /// <summary>
    /// Stores each animated object's original local scale, keyed by GameObject name. The scale is
    /// cached before the object is ever zero-scaled, so it can be restored later; objects with the
    /// same name share one entry.
    /// </summary>
    private Dictionary<string, Vector3> _armaturesScale = new Dictionary<string, Vector3>();

    public event Action<GameObject, string> OnPlayAnimationCallBack;

    protected virtual void Awake()
    {
        // Bone2D.Armature
        mainArmature = GetComponentInChildren<Bone2D.Armature>();
        // The lists are collected only once, so animated objects added later are never driven by
        // CheckRoleAnimation.
        _armatures = GetComponentsInChildren<Bone2D.Armature>().ToList();

        // Spine.Unity.SkeletonAnimation
        mainSkAnimation = GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        _skAnimations = GetComponentsInChildren<Spine.Unity.SkeletonAnimation>().ToList();
    }

    protected virtual void Start()
    {
        ReadData();
        // Every Next click advances the story through Skip; OnStoryFinish removes this handler.
        bottomText.OnNextClick += Skip;
    }

    public virtual void StartStory()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 读csv数据。
    /// </summary>
    protected virtual void ReadData()
    {

        _datas = SoundTimeLinePlayer.Instance.ReadVoiceData(dialogueCsv.ToString()).ToList();
        _totalDialogueCount = _datas.Count;

        foreach (var item in _datas)
        {
            // 获取角色头像。
            var name = item.role;
            // Each role's sprite is loaded once. Lines with a blank role load nothing and later
            // keep the previous head icon.
            if (name != string.Empty && !headIconSprites.ContainsKey(name))
            {
                var sprite = SpriteLoader.LoadSprite(name);
                headIconSprites.Add(name, sprite);
            }

            // An unknown direction is logged and still stored as NONE, which keeps _direction
            // aligned index for index with _datas.
            if (item.direction == "None" || item.direction == string.Empty)
            {
                _direction.Add(DD.NONE);
            }
            else if (item.direction == "Left")
            {
                _direction.Add(DD.LEFT);
            }
            else if (item.direction == "Right")
            {
                _direction.Add(DD.RIGHT);
            }
            else
            {
                Debug.LogError("无效的方向名字! " + item.direction);
                _direction.Add(DD.NONE);
            }
        }

        foreach (var item in _datas)
        {
            // Dictionary.Add throws on a repeated key, so each interaction name may appear on only
            // one line.
            if (item.interaction != string.Empty)
            {
                GameObject go = GameObject.Find(item.interaction);
                if (go == null)
                {
                    Debug.LogError("缺少交互对象: " + item.interaction);
                    Debug.LogError("已经创建好，编辑器状态下复制保存即可！ ");

                    // A missing object is created under this story with a trigger CircleCollider2D
                    // and a SpriteTouch using layer mask 1. Unlike a found object, it stays active
                    // and gets no onClick listener.
                    GameObject interactionObject = new GameObject();
                    interactionObject.transform.SetParent(transform);
                    interactionObject.name = item.interaction;

                    // 重置缩放
                    interactionObject.transform.localScale = Vector3.one;

                    // 添加SpriteTouch组件
                    var col = interactionObject.AddComponent<CircleCollider2D>();
                    col.isTrigger = true;
                    var spriteTouch = interactionObject.AddComponent<SpriteTouch>();
                    spriteTouch.layerMask = 1;
                    _interactionGo.Add(item.interaction, interactionObject);
                }
                else
                {
                    _interactionGo.Add(item.interaction, go);
                    // A found object stays hidden until its line's animation ends, and clicking it
                    // starts the next line through OnInteraction.
                    go.SetActive(false);
                    SpriteTouch touch = go.GetComponent<SpriteTouch>();
                    if (touch != null)
                    {
                        touch.onClick.AddListener(() =>
                        {
                            OnInteraction(touch);
                        });
                    }
                }
            }
        }
        Debug.Log("Data Readed!");
    }

    /// <summary>
    /// Removes every click listener so the object can fire only once, hides the object and the hand
    /// tip, then plays the next line.
    /// </summary>
    protected virtual void OnInteraction(SpriteTouch touch)
    {
        AudioManager.Instance.PlaySoundEffect("UI/button");
        touch.onClick.RemoveAllListeners();
        touch.gameObject.SetActive(false);
        GamePageManager.gamePageInstance.baseGameUIController.HideHandClickTip();
        StartCoroutine(StartDialogue());
    }

    /// <summary>
    /// 开始对白。
    /// </summary>
    /// <returns>The dialogue.</returns>
    protected virtual IEnumerator StartDialogue()
    {
        if (_datas.Count == 0)
        {
            SkipAll();
        }

        // Gives a short pause before each line starts.
        yield return new WaitForSeconds(0.1f);
        var data = _datas[0];
        _datas.RemoveAt(0);

        // Only RIGHT makes isLeft false, and its negation is what PlaySoundEffectWithText
        // receives.
        bool isLeft = _direction[0] != DD.RIGHT;
        _direction.RemoveAt(0);

        CheckRoleAnimation(data);

        foreach (var item in data.soundEffects)
        {
            AudioHelper.Instance.PlaySoundEffect(item.path, 1f, item.delay);
        }
        // t is the value returned by PlaySoundEffectWithText and stays 0 for lines without voice
        // and text. For example, t = 3 holds the coroutine for 3.5 s, but nothing runs after that
        // wait; the next line starts only from Next or an interaction click.
        float t = 0;
        if (data.filePath != string.Empty)
        {

            if (data.text != string.Empty)
            {
                // When the voice finishes, the callback shows the Next button for an ordinary
                // line. For a line with an interaction, it hides the text, so the player has to
                // click the revealed object instead.
                t = AudioHelper.Instance.PlaySoundEffectWithText(data.filePath, data.text, !isLeft, () =>
                {
                    if (data.interaction == string.Empty)
                    {
                        bottomText.ShowNext();
                    }
                    else
                    {
                        bottomText.HideText();
                    }
                });

            }
            else
            {
                AudioHelper.Instance.PlaySoundEffect(data.filePath, 1f, data.delay);
                if (data.delay > 0)
                {
                    yield return new WaitForSeconds(data.delay);
                }

            }
        }
        yield return new WaitForSeconds(t + 0.5f);
    }

    /// <summary>
    /// Each non-matching animation name zero-scales the object; a match restores the cached scale,
    /// plays, and ends that object's loop. With anims ["idle","talk"] and data.animation "talk",
    /// "idle" hides the armature and "talk" restores and plays it, while an armature without "talk"
    /// ends up hidden.
    /// </summary>
    protected virtual void CheckRoleAnimation(SoundTimeLinePlayer.TimeLineData data)
    {

        // 骨骼动画
        foreach (var armature in _armatures)
        {

            foreach (string animationName in armature.anims)
            {
                if (!_armaturesScale.ContainsKey(armature.name))
                {
                    _armaturesScale.Add(armature.name, armature.transform.localScale);
                }
                if (animationName == data.animation)
                {
                    armature.gameObject.SetActive(true);
                    armature.transform.localScale = _armaturesScale[armature.name];
                    if (OnPlayAnimationCallBack != null)
                    {
                        OnPlayAnimationCallBack(armature.gameObject, animationName);
                    }
                    // When the animation ends, endAnimation plays. The interaction object and the
                    // hand tip are shown only if the object is not already active.
                    armature.PlayAnimation(animationName, () =>
                    {
                        if (data.endAnimation != string.Empty)
                        {
                            armature.PlayAnimation(data.endAnimation);
                        }
                        if (data.interaction != string.Empty)
                        {
                            GameObject go = _interactionGo[data.interaction];

                            if (!go.activeSelf)
                            {
                                go.SetActive(true);
                                GamePageManager.gamePageInstance.baseGameUIController.ShowHandClickTip(go.transform.position);
                            }
                        }
                    }, 0);
                    break;
                }
                else
                {
                    armature.transform.localScale = Vector3.zero;
                }
            }
        }

        // SpineAnimation
        foreach (var skArm in _skAnimations)
        {

            // Spine uses no completion callback here. DelayCall waits anim.duration seconds
            // instead, and timeScale is reset to 1 so that wait matches the animation's length.
            foreach (var anim in skArm.skeleton.Data.Animations)
            {

                if (!_armaturesScale.ContainsKey(skArm.name))
                {
                    _armaturesScale.Add(skArm.name, skArm.transform.localScale);
                }
                if (anim.name == data.animation)
                {
                    skArm.gameObject.SetActive(true);

                    skArm.timeScale = 1;
                    skArm.transform.localScale = _armaturesScale[skArm.name];
                    if (OnPlayAnimationCallBack != null)
                    {
                        OnPlayAnimationCallBack(skArm.gameObject, anim.name);
                    }
                    skArm.state.SetAnimation(0, data.animation, false);
                    StartCoroutine(DelayCall(anim.duration, () =>
                    {
                        if (data.endAnimation != string.Empty)
                        {
                            skArm.state.SetAnimation(0, data.endAnimation, false);
                        }
                        if (data.interaction != string.Empty)
                        {
                            GameObject go = _interactionGo[data.interaction];

                            if (!go.activeSelf)
                            {
                                go.SetActive(true);
                                GamePageManager.gamePageInstance.baseGameUIController.ShowHandClickTip(go.transform.position);
                            }
                        }
                    }));
                    break;
                }
                else
                {
                    skArm.transform.localScale = Vector3.zero;
                }
            }
        }

        // 头像
        var name = data.role;
        if (name != string.Empty)
        {
            // The key is present because ReadData loaded a sprite for every non-blank role.
            bottomText.headIcon.sprite = headIconSprites[name];
        }
    }

    /// <summary>
    /// 跳过。
    /// </summary>
    public virtual void Skip()
    {
        // Stopping all coroutines also cancels any pending DelayCall, so a skipped Spine
        // animation's end step, including revealing its interaction object, never runs.
        StopAllCoroutines();
        if (_datas.Count == 0)
        {
            OnStoryFinish();
        }
        else
        {
            StartCoroutine(StartDialogue());
        }
    }

    /// <summary>
    /// 跳过所有。
    /// </summary>
    public virtual void SkipAll()
    {
        // Ends at once however many lines remain, and tells other listeners through
        // EVENT_SKIP_TEXT.
        StopAllCoroutines();
        bottomText.HideText();

        Messenger.DispatchEvent("EVENT_SKIP_TEXT");
        OnStoryFinish();
    }

    protected virtual void OnStoryFinish()
    {
        GamePageManager.gamePageInstance.baseGameUIController.HideHandClickTip();
        bottomText.OnNextClick -= Skip;
        bottomText.HideNext();
        // GameObject.Find returns only active objects, so a SkipBtn that is already hidden is
        // simply left alone.
        GameObject go = GameObject.Find("SkipBtn");
        if (go != null)
        {
            go.SetActive(false);
        }
        OnStoryEnd();
    }

    /// <summary>
    /// The callback runs after delay seconds of scaled time, because WaitForSeconds follows
    /// Time.timeScale.
    /// </summary>
    protected IEnumerator DelayCall(float delay, Action callback)
    {
        yield return new WaitForSeconds(delay);
        callback();
    }
}
