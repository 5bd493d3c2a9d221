/*
 * Reads a chat script from a CSV asset and reveals one message per click as bubbles in a scrolling
 * content area. StartMessage must be called before the first click is accepted. Each bubble types
 * its text over 80% of its voice clip's length. When the clip ends, the click area comes back on,
 * or after the last message OnMessageFinished is raised.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class MessageView : MonoBehaviour
{
    [System.Serializable]
    public class MessageData
    {
        public int roleIndex;
        public string voFileName;
        public string voText;
    }

    public RectTransform handClickTip;

    public TextAsset messageCsv;
    public Sprite[] headIconSprites;

    public UnityEngine.Events.UnityEvent OnMessageFinished = new UnityEngine.Events.UnityEvent();

    MessageData[] messageDatas;

    RectTransform _messageContent;
    Image _messageClickView;
    float messageContentStartYPos;
    int _currentMessageIndex;

    // Use this for initialization
    void Start()
    {
        // The starting Y is the base for every scroll done in CheckMessageViewDisplay.
        if (_messageContent)
        {
            messageContentStartYPos = _messageContent.anchoredPosition.y;
        }

        if (_messageClickView)
        {
            _messageClickView.raycastTarget = false;
            _messageClickView.GetComponent<UITouchScale>().onTouchClick.AddListener(OnMessageViewClick);
        }

        handClickTip.anchoredPosition = new Vector2(24f, 120f);
    }

    void Awake()
    {
        // Awake finds the child views and reads the CSV before Start, which needs both.
        _messageContent = transform.Find("Mask/Content").GetComponent<RectTransform>();
        _messageClickView = transform.Find("Mask").GetComponent<Image>();

        ReadData();
    }

    void ReadData()
    {
        if (messageCsv == null)
        {
            return;
        }

        var rows = CSV.Decode(messageCsv.ToString());

        // Row 0 is a header, so a file of N rows gives N-1 messages. A non-numeric role index
        // makes int.Parse throw.
        messageDatas = new MessageData[rows.Count - 1];

        for (int i = 1; i < rows.Count; i++)
        {
            var row = rows[i];
            MessageData md = new MessageData();
            md.roleIndex = int.Parse(row[(int)NewMessageData.RoleIndex]);
            md.voFileName = row[(int)NewMessageData.Audio];
            md.voText = row[(int)NewMessageData.Message];

            messageDatas[i - 1] = md;
        }
    }

    //playmessage
    public void StartMessage()
    {
        StartCoroutine(_StartMessage());
    }

    IEnumerator _StartMessage()
    {
        yield return new WaitForEndOfFrame();

        _messageClickView.raycastTarget = true;
        handClickTip.gameObject.SetActive(true);
    }

    public void OnMessageViewClick()
    {
        // Input stays off until the voice clip's callback turns it back on in
        // CheckMessageFinished.
        _messageClickView.raycastTarget = false;
        handClickTip.gameObject.SetActive(false);

        AudioManager.Instance.PlaySoundEffect("Sounds/LV4/message");
        ShowNextMessage();
    }

    public void ShowNextMessage()
    {
        if (messageDatas == null)
        {
            return;
        }

        if (_currentMessageIndex < messageDatas.Length)
        {
            var data = messageDatas[_currentMessageIndex];
            AddNewMessage(data.roleIndex, data.voText, data.voFileName);

            _currentMessageIndex++;
        }
    }

    void AddNewMessage(int roleIndex, string text, string vofName)
    {
        int charCount = text.Length;
        // Integer division counts 22-character lines. For example, 50 characters give 50/22 + 1 =
        // 3 lines and a height of 82 + 30 = 112.
        float line = charCount / 22 + 1;
        float height = 82 + line * 10;

        // Role 1 uses the sent bubble, and every other role uses the received one.
        string resourcePath = roleIndex != 1 ? "MessageRecieve" : "MessageSend";

        var prefab = Resources.Load<Transform>(resourcePath);
        var bubble = Instantiate<Transform>(prefab);
        bubble.parent = _messageContent;
        // Scale is reset because setting parent keeps the world scale.
        bubble.localScale = Vector3.one;

        var rt = bubble.GetComponent<RectTransform>();

        var size = rt.sizeDelta;
        size.y = height;
        rt.sizeDelta = size;

        var messageBox = bubble.GetComponent<NewMessageBox>();
        messageBox.messageText.text = string.Empty;

        // The callback fires when the clip ends. The returned length also paces the typing, which
        // finishes at 80% of it.
        float audioTime = AudioManager.Instance.PlaySoundEffectWithCallBack(vofName, callback: () =>
        {
            CheckMessageFinished();
        });

        messageBox.messageText.DOText(text, audioTime * 0.8f);

        CheckMessageViewDisplay();
    }

    void CheckMessageViewDisplay()
    {
        var contentSize = _messageContent.sizeDelta;
        float messageHeight = 0;
        // When the active bubbles are taller than the content, the content moves up by the
        // overflow. For example, 520 in 400 moves it to the start Y plus 120.
        foreach (RectTransform item in _messageContent)
        {
            if (item.gameObject.activeSelf)
            {
                messageHeight += item.sizeDelta.y;
            }
        }
        if (messageHeight > contentSize.y)
        {
            _messageContent.DOAnchorPosY(messageHeight - contentSize.y + messageContentStartYPos, 0.5f);
        }
    }

    void CheckMessageFinished()
    {
        // ShowNextMessage has already advanced the index, so equality means the last clip just
        // ended.
        if (_currentMessageIndex == messageDatas.Length)
        {
            OnMessageFinished.Invoke();
        }
        else
        {
            _messageClickView.raycastTarget = true;
            handClickTip.gameObject.SetActive(true);
        }
    }
}
