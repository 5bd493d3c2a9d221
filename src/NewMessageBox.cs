/*
 * Gives each chat bubble a pop-in. Awake shrinks the head icon and text background to zero, and
 * Start grows both to full size over 0.5s.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NewMessageBox : MonoBehaviour
{
    [HideInInspector]
    public Image headIcon;

    [HideInInspector]
    public Text messageText;

    void Awake()
    {
        headIcon = transform.Find("HeadIcon").GetComponent<Image>();
        // Found in Awake, so MessageView can set the text right after Instantiate.
        messageText = transform.Find("TextBG").GetComponentInChildren<Text>();

        messageText.transform.parent.localScale = Vector3.zero;
        headIcon.transform.localScale = Vector3.zero;
    }

    // Use this for initialization
    void Start()
    {
        messageText.transform.parent.DOScale(Vector3.one, 0.5f);
        headIcon.transform.DOScale(Vector3.one, 0.5f);
    }
}
