/*
 * Makes its Button open a promotion page. When autoShow is set, it calls show on the attached
 * UIEffect after showDelay seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 推广
/// </summary>
public class MoreGameButton : MonoBehaviour
{
    public bool autoShow;
    public float showDelay;
    public string iosUrl = "http://moregames.example/SecretsiOS.html";
    public string androidUrl = "http://moregames.example/SecretsGoogle.html";

    UnityEngine.UI.Button _button;

    // Use this for initialization
    void Start()
    {
        _button = GetComponent<UnityEngine.UI.Button>();
        _button.onClick.AddListener(OnClick);


        if (autoShow)
        {
            StartCoroutine(DelayCallFunc(showDelay, () =>
            {
                GetComponent<UIEffect>().show();
            }));
        }
    }

    /// <summary>
    /// Waits delay seconds of scaled time, then runs callback.
    /// </summary>
    IEnumerator DelayCallFunc(float delay, System.Action callback)
    {
        yield return new WaitForSeconds(delay);
        callback();
    }

    public void OnClick()
    {
        // The Android address is used on every platform, and an empty address opens nothing.
        string url = androidUrl;

        if (url != string.Empty)
            Application.OpenURL(url);
    }
}
