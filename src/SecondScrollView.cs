/*
 * Drives the close button and dimming mask of a secondary bar. Start hooks the button's click to
 * OnCloseClick, finds an optional Mask child and hides the button; CloseBtnAnimation pops it in,
 * and a click shrinks it away and asks the game page's UI controller to hide both second bars.
 * Show and Hide fade the mask in and out on their own.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class SecondScrollView : MonoBehaviour
{
    public RectTransform content;
    public RectTransform closeBtn;
    private Image _maskImage;

    // Use this for initialization
    private void Start()
    {
        UITouchScale touchScale = closeBtn.GetComponent<UITouchScale>();
        touchScale.onTouchClick.AddListener(OnCloseClick);

        // Without a Mask child, _maskImage stays null and Show and Hide do nothing; the same holds
        // if they run before Start.
        Transform maskTransform = transform.Find("Mask");
        if (maskTransform)
        {
            _maskImage = maskTransform.GetComponent<Image>();
        }

        closeBtn.gameObject.SetActive(false);
    }


    /// <summary>
    /// Pops the close button in once an icon is picked; it stays until OnCloseClick hides it.
    /// </summary>
    public void CloseBtnAnimation()
    {
        // The button stays active while OnCloseClick's close-out tween plays, so a call in that
        // window is ignored.
        if (closeBtn.gameObject.activeSelf)
        {
            return;
        }
        closeBtn.gameObject.SetActive(true);
        // OnCloseClick turned raycasts off, so they come back with the button.
        closeBtn.GetComponent<Image>().raycastTarget = true;
        closeBtn.localScale = Vector3.zero;
        closeBtn.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
    }

    private void OnCloseClick()
    {
        // Stops any pop-in still playing so two scale tweens don't run on the button at once.
        closeBtn.DOKill();
        closeBtn.GetComponent<Image>().raycastTarget = false;
        // Waits 0.3s, grows to 1.2 over 0.2s, then shrinks to 0 over 0.5s, so the button is
        // deactivated 1 second after the click.
        closeBtn.DOScale(1.2f, 0.2f).SetEase(Ease.InOutSine).OnComplete(() =>
        {
            closeBtn.DOScale(0.0f, 0.5f).OnComplete(() =>
            {
                closeBtn.gameObject.SetActive(false);      
            });
        }).SetDelay(0.3f);
        // The controller's flag decides whether hiding the second bars brings the first bar back;
        // both calls get the same value.
        var hideSecondBarAutoShowFirstBar = GamePageManager.gamePageInstance.baseGameUIController.hideSecondBarAutoShowFirstBar;
        GamePageManager.gamePageInstance.baseGameUIController.HideSecondBar(hideSecondBarAutoShowFirstBar);
        GamePageManager.gamePageInstance.baseGameUIController.HideBottomSecondBar(hideSecondBarAutoShowFirstBar);
    }

    public void Show(float delay)
    {
        if (_maskImage != null)
        {
            _maskImage.color = new Color(0, 0, 0, 0);
            _maskImage.gameObject.SetActive(true);
            // Starts fully transparent and reaches 40% black 0.3 seconds after delay.
            _maskImage.DOFade(0.4f, 0.3f).SetDelay(delay);
        }
    }

    public void Hide()
    {
        if (_maskImage != null)
        {
            // Deactivated only once the 0.5-second fade ends.
            _maskImage.DOFade(0, 0.5f).OnComplete(() => { _maskImage.gameObject.SetActive(false); });
        }
    }
}
