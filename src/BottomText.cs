/*
 * Shows a dialogue panel along the bottom of the screen. ShowText types text into it with DOTween,
 * and HideText or HideTextDelay animates it away, either by sliding or by scaling. Text longer
 * than 130 characters is typed in chunks: the rest waits in _cacheText and is picked up by the
 * typing tween's completion callback. _defaultDirection picks the side the head icon comes from
 * and mirrors the background. While enabled, the panel also answers the show and hide Messenger
 * events. The next button appears after the last chunk finishes typing, and tapping it hides the
 * panel and broadcasts EVENT_SKIP_TEXT.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BottomText : MonoBehaviour
{

    public Text bottomText;

    public Image bgImage;

    public UITouchScale btnNext;

    public Image headIcon;

    public RectTransform content;

    private Image _btnNextImage;

    private RectTransform _curRectTransform;

    public bool autoShowNext;
    /// <summary>
    /// Raised after the next button is tapped, once the panel has started hiding and
    /// EVENT_SKIP_TEXT has been dispatched.
    /// </summary>
    public event Action OnNextClick;

    public enum AppearAniamtion
    {
        MOVE,

        SCALE
    }

    public AppearAniamtion appearAnimation = AppearAniamtion.MOVE;

    //默认对话方向
    private bool _defaultDirection = true;

    //缓存大于某字数的文本
    private string _cacheText = string.Empty;

    public static string EVENT_SKIP_TEXT="EVENT_SKIP_TEXT";

    public static string EVENT_SHOW_TIMELINE_TEXT="EVENT_SHOW_TIMELINE_TEXT";

    public static string EVENT_HIDE_TIMELINE_TEXT = "EVENT_HIDE_TIMELINE_TEXT";

    public static string EVENT_HIDE_TIMELINE_TEXT_DELAY = "EVENT_HIDE_TIMELINE_TEXT_DELAY";


    // Use this for initialization
    private void Start()
    {

        if (appearAnimation == AppearAniamtion.MOVE)
        {
            _curRectTransform = gameObject.GetComponent<RectTransform>();
            // Starts hidden at y = -250. ShowText slides the panel to 50, and hiding slides it
            // back to -250.
            _curRectTransform.DOAnchorPosY(-250, 0);
        }
        else if (appearAnimation == AppearAniamtion.SCALE)
        {
            // In SCALE mode _curRectTransform is never assigned, so it is only read in the MOVE
            // branches.
            content.localScale=Vector3.zero;
        }

        if (btnNext != null)
        {
            btnNext.animable = false;
            btnNext.onTouchClick.AddListener(NextClick);

            _btnNextImage = btnNext.GetComponent<Image>();
            // The button stays invisible at scale zero until ShowNext or the end of typing pops it
            // in.
            _btnNextImage.rectTransform.localScale = Vector3.zero;
        }

        if (headIcon != null)
        {
            var headPos = headIcon.rectTransform.anchoredPosition;
            // Matches the hidden left-side position that ShowText and HideTextDelay use when
            // _defaultDirection is true.
            headPos.x = -470;
            headIcon.rectTransform.anchoredPosition = headPos;
            bottomText.color = new Color32(181, 102, 37, 255);
        }


    }

    void NextClick()
    {
        // Blocks further taps until a pop-in animation finishes and turns raycasts back on.
        _btnNextImage.raycastTarget = false;
        HideText();
        Messenger.DispatchEvent(EVENT_SKIP_TEXT);
        if (OnNextClick != null)
        {
            OnNextClick();
        }
    }

    public void ShowText(string text, float time)
    {

        float animationTime=0;

        int maxLength = 130;

        if (text.Length > maxLength)
        {
            // The rest is stored and typed in the next pass, which splits it again while it is
            // still over 130 characters.
            _cacheText = text.Substring(maxLength, text.Length - maxLength);
            // Gives the chunk its share of the time by character count. For example, 260
            // characters over 10 s gives the first 130 characters 5 s, and the completion callback
            // passes the remaining 5 s on with the rest.
            animationTime = time / text.Length * maxLength;
            text = text.Substring(0, maxLength);
        }
        else
        {
            animationTime = time;
        }

        var scalex = _defaultDirection ? 1 : -1;
        // A scale of -1 mirrors the background for right-side dialogue.
        bgImage.rectTransform.DOScaleX(scalex, 0);

        var headPosition = _defaultDirection ? -470 : 470;
        var headIconPos = _defaultDirection ? 230 : -230;

        if (headIcon != null)
        {
            headIcon.rectTransform.DOKill();
            headIcon.rectTransform.DOAnchorPosX(headPosition, 0f);
            // Snaps the icon to ±470 and then, after 0.5 s, moves it 230 toward the centre. That
            // ends at -240 on the left or at 240 on the right.
            headIcon.rectTransform.DOAnchorPosX(headIconPos, 0.5f).SetEase(Ease.OutBack).SetRelative().SetDelay(0.5f);
        }

        bottomText.text = string.Empty;
        bgImage.DOFade(1, 0.3f);

        if (appearAnimation == AppearAniamtion.MOVE)
        {
            _curRectTransform.DOAnchorPosY(50, 0.3f);
        }
        else if (appearAnimation == AppearAniamtion.SCALE)
        {
            content.DOKill(true);
            content.DOScale(Vector3.one, 0.3f);
        }

        bottomText.DOKill();
        // The text was emptied just above, so typing starts from nothing and begins 0.2 s after
        // the panel starts appearing.
        bottomText.DOText(text, animationTime).SetRelative().SetEase(Ease.Linear).SetDelay(0.2f).OnComplete(
            () =>
            {
                if (_cacheText.Length != 0)
                {
                    // Cleared before the next pass, which may store a further rest of its own.
                    string rest = _cacheText;
                    _cacheText = string.Empty;
                    // Types the rest with whatever time is left. A rest that is still over 130
                    // characters splits again and fills _cacheText anew.
                    ShowText(rest, time - animationTime);
                }
                else
                {
                    // When autoShowNext is false, the button appears only if ShowNext is called.
                    if (autoShowNext && _btnNextImage != null)
                    {
                        _btnNextImage.rectTransform.DOKill();
                        _btnNextImage.rectTransform.localScale = Vector3.zero;
                        _btnNextImage.rectTransform.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack)
                            .SetDelay(0.5f)
                            .OnComplete(()=>{
                                _btnNextImage.raycastTarget = true;
                            });
                    }
                }
            }
        );
    }

    public void ShowNext()
    {
        if (_btnNextImage != null)
        {
            _btnNextImage.rectTransform.DOKill();
            _btnNextImage.rectTransform.localScale = Vector3.zero;
            _btnNextImage.rectTransform.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack)
              .OnComplete(()=>{
                  _btnNextImage.raycastTarget = true;
              });
        }

    }

    public void HideNext()
    {
        if (_btnNextImage != null)
        {
            _btnNextImage.raycastTarget = false;
            _btnNextImage.rectTransform.DOKill();
            _btnNextImage.rectTransform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// A right value of true mirrors the panel and brings the head icon in from +470. Unlike the
    /// two-argument overload that the Messenger event calls, this one also throws away any leftover
    /// chunk from an earlier text.
    /// </summary>
    public void ShowText(string text, float animationTime, bool right = true)
    {
        _defaultDirection = !right;

        _cacheText = string.Empty;
        ShowText(text, animationTime);
    }

    public void HideText()
    {

        HideTextDelay(0f);
    }

    /// <summary>
    /// The delay applies only to the background fade and the MOVE slide. The head icon, the SCALE
    /// shrink and the next button hide at once.
    /// </summary>
    public void HideTextDelay(float delay)
    {

        if (_btnNextImage != null)
        {
            _btnNextImage.raycastTarget = false;
        }

        var headPosition = _defaultDirection ? -470 : 470;
        if (headIcon != null)
        {
            headIcon.rectTransform.DOKill();
            headIcon.rectTransform.DOAnchorPosX(headPosition, 0.2f).SetEase(Ease.InBack);

        }

        // Killing the typing tween stops it without running its completion callback, so pending
        // chunks are not typed and the button does not pop in.
        bottomText.DOKill();
        bgImage.DOKill();

        bgImage.DOFade(0, 0.1f).SetDelay(delay);

        if (appearAnimation == AppearAniamtion.MOVE)
        {
            _curRectTransform.DOAnchorPosY(-250, 0.2f).OnComplete(() =>
            {
                // The text is only cleared in MOVE mode. In SCALE mode it stays until the next
                // ShowText.
                bottomText.text = string.Empty;
            }).SetDelay(delay);
            
        }
        else if (appearAnimation == AppearAniamtion.SCALE)
        {
            content.DOKill(true);
            content.DOScale(Vector3.zero, 0.2f);
        }


        if (_btnNextImage != null)
        {
            _btnNextImage.rectTransform.DOKill();
            _btnNextImage.rectTransform.localScale = Vector3.zero;
        }
    }

    void OnEnable()
    {
        // Each subscription here is matched by a removal in OnDisable, so a disabled panel ignores
        // these events.
        Messenger.AddListener<String, float>(EVENT_SHOW_TIMELINE_TEXT, ShowText);
        Messenger.AddListener(EVENT_HIDE_TIMELINE_TEXT, HideText);

        Messenger.AddListener<float>(EVENT_HIDE_TIMELINE_TEXT_DELAY, HideTextDelay);
       
    }


    void OnDisable()
    {
        Messenger.RemoveListener<String, float>(EVENT_SHOW_TIMELINE_TEXT, ShowText);
        Messenger.RemoveListener(EVENT_HIDE_TIMELINE_TEXT, HideText);

        Messenger.RemoveListener<float>(EVENT_HIDE_TIMELINE_TEXT_DELAY,HideTextDelay);
      
    }
}
