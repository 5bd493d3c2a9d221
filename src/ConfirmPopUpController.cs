using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Yes/no popup. instance is set while one is shown; the answer goes to the Show callback, then
/// the popup closes.
/// </summary>
public class ConfirmPopUpController : BasePopUp
{
    public static ConfirmPopUpController instance;

    public Text txtInfo;

    private Action<bool> m_onResult;

    public static ConfirmPopUpController CreateAlert()
    {
        return Show<ConfirmPopUpController>("ConfirmPopUp");
    }

    /// <summary>
    /// 退出游戏的提示框，文字已在预制体里
    /// </summary>
    public static ConfirmPopUpController CreateAlert1()
    {
        return Show<ConfirmPopUpController>("QuitPopUp");
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// An empty message keeps the text of the prefab.
    /// </summary>
    public void Show(string message, Action<bool> onResult)
    {
        if (!string.IsNullOrEmpty(message))
        {
            txtInfo.text = message;
        }
        m_onResult = onResult;
    }

    public void OnClickYes()
    {
        Answer(true);
    }

    public void OnClickNo()
    {
        Answer(false);
    }

    void Answer(bool result)
    {
        // Close disables the popup, so a second tap during the close animation answers nothing.
        if (enabled == false)
            return;

        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        if (m_onResult != null)
        {
            m_onResult(result);
        }
        Close();
    }

    protected override void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
        base.OnDestroy();
    }
}
