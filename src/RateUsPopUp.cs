using UnityEngine;

/// <summary>
/// Asks the player to rate the game; Rate opens the store page and closes the popup.
/// </summary>
public class RateUsPopUp : BasePopUp
{
    public string rateUrl;

    public void OnClickRate()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        Application.OpenURL(rateUrl);
        Close();
    }
}
