/*
 * Drives a tool icon that can be locked behind a purchase or a video ad. At Start, if
 * UnlockManager reports the icon locked, a lock image is added and any Toggle is made
 * non-interactive. Clicks on a locked icon open the video-unlock or purchase popup, and clicks
 * that are part of a drag are ignored. A video unlock runs OnUnlock, which saves the unlock,
 * removes the lock image and plays a pulse and particle effect. Once unlocked, onClickEvent fires
 * on a plain click when there is no Toggle, or when the Toggle turns on.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ToolIconButton : MonoBehaviour, IPointerClickHandler
{
	public enum LockType
	{
		None = 0,
		Iap = 1,
		Video = 2,
	}

	[Header("Unlock Setting")]
	public string id;

	public LockType lockType;
	public IapPopUp.IapShopType iapShopType = IapPopUp.IapShopType.Full_Decora;
	public Sprite iapUnlockSprite;
	public Sprite adUnlockSprite;
	public Material unlockMat;
	public Vector2 lockImgPos;
	public float lockImgScale = 1;

	private Toggle m_tg;
	/// <summary>
	/// Last seen toggle value, used to tell an off-to-on change apart.
	/// </summary>
	private bool m_tg_default;

	/// <summary>
	/// Non-null only while the icon is shown as locked; click handling tests it.
	/// </summary>
	private Image m_lockImg;

	[Header("Call Funtions")]
	[SerializeField]
	private UnityEvent m_onClick = new UnityEvent();

	public UnityEvent onClickEvent
	{
		get { return m_onClick; }
	}

	// Use this for initialization
	private void Start()
	{
		m_tg = GetComponent<Toggle>();
		if (m_tg)
		{
			m_tg.onValueChanged.AddListener(OnToggleChange);
			m_tg_default = m_tg.isOn;
		}

		if (lockType != LockType.None)
		{
			var currLockSprite = lockType == LockType.Iap ? iapUnlockSprite : adUnlockSprite;

			if (!UnlockManager.instance.GetSideIconUnlockStatus(this))
			{
				var go = new GameObject("lockImg");
				m_lockImg = go.AddComponent<Image>();
				m_lockImg.raycastTarget = false;
				m_lockImg.sprite = currLockSprite;
				m_lockImg.material = unlockMat;
				m_lockImg.rectTransform.SetParent(transform);
				// The small negative z puts the lock image just in front of the icon.
				m_lockImg.transform.localPosition = new Vector3(lockImgPos.x, lockImgPos.y, -0.01f);
				m_lockImg.transform.localScale = Vector3.one * lockImgScale;
				// SetNativeSize sizes the image to the sprite's pixels, and lockImgScale then
				// multiplies that size.
				m_lockImg.SetNativeSize();

				if (m_tg) m_tg.interactable = false;
			}
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (m_lockImg != null && lockType != LockType.None)
		{
			AudioManager.Instance.PlaySoundEffect("UI/button_common", 1, 0);
			// The sprite chosen in Start decides which popup opens.
			if (lockType == LockType.Video && m_lockImg.sprite == adUnlockSprite)
			{
				if (!eventData.dragging) ShowVideoAlert();
			}
			else if (lockType == LockType.Iap && m_lockImg.sprite == iapUnlockSprite)
			{
				if (!eventData.dragging) ShowIapPopUp();
			}
		}
		else if (m_tg == null)
		{
			onClickEvent.Invoke();
		}
	}

	private void ShowVideoAlert()
	{
		var popup = BasePopUp.Show<IapPopUp>("MiniIapPopup");
		popup.shopType = iapShopType;
		popup.SetVideoUnlockCallback(id, OnUnlock);
	}

	private void ShowIapPopUp()
	{
		// The purchase popup gets no unlock callback, so this icon stays locked until Unlock is
		// called.
		var instance = Object.Instantiate(Resources.Load<Transform>("IapPopUp"));
		instance.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
		instance.localScale = Vector3.one;
		instance.localPosition = Vector3.zero;
	}

	private void OnUnlock()
	{
		Unlock();
		AudioManager.Instance.PlaySoundEffect("UI/KeyUnlock", 1, 0);
		var iconLight = Object.Instantiate(Resources.Load<Transform>("IconParticle"));
		iconLight.transform.SetParent(transform);
		iconLight.transform.localScale = Vector3.one;
		iconLight.transform.localPosition = Vector3.zero;
		Destroy(iconLight.gameObject, 3f);

		var seq = DOTween.Sequence();
		// Both targets are read when the sequence is built, so the icon grows by 0.2 and returns
		// to its starting scale, for example 1 to 1.2 to 1. The float overload scales every axis
		// to the same value.
		seq.Append(transform.DOScale(transform.localScale.x + 0.2f, 0.2f));
		seq.Append(transform.DOScale(transform.localScale.x, 0.2f));
		seq.Play();
	}

	/// <summary>
	/// Passing save as false clears the lock without writing it to UnlockManager.
	/// </summary>
	public void Unlock(bool save = true)
	{
		if (save) UnlockManager.instance.SaveSideIconUnlock(this);
		if (m_lockImg) Destroy(m_lockImg.gameObject);
		if (m_tg) m_tg.interactable = true;
		m_lockImg = null;
	}

	private void OnToggleChange(bool isOn)
	{
		// Fires only when the toggle goes from off to on; turning it off just records the new
		// value.
		if (isOn && m_tg_default != isOn)
		{
			onClickEvent.Invoke();
		}
		m_tg_default = isOn;
	}
}
