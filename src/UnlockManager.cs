using NativePlugins;
using UnityEngine;

/// <summary>
/// Unlock state. Purchases are asked of the store every time and never saved; unlocked ids, the
/// unlock-all-level flag and the map progress are kept in PlayerPrefs.
/// </summary>
public class UnlockManager
{
    public static UnlockManager instance = new UnlockManager();

    /// <summary>
    /// Store product ids; LaunchPageManager sets them for the platform.
    /// </summary>
    public static string full_version = string.Empty;
    public static string all_content = string.Empty;
    public static string no_ads = string.Empty;

    /// <summary>
    /// ChooseType values whose "lockNum" + type progress a reset clears.
    /// </summary>
    private const int MAX_CHOOSE_TYPE = 4;

    public void Init()
    {
        Debug.Log("UnlockManager Init: " + full_version + ", " + all_content + ", " + no_ads);
    }

    /// <summary>
    /// All content is unlocked when all_content or full_version is bought; then
    /// "event_unlock_content" is sent.
    /// </summary>
    public bool GetUnlockAllContent()
    {
        bool unlocked = IsAllContentBought();
        if (unlocked)
        {
            Messenger.DispatchEvent("event_unlock_content");
        }
        return unlocked;
    }

    /// <summary>
    /// An icon is unlocked by its saved id or by all content bought.
    /// </summary>
    public bool GetSideIconUnlockStatus(ToolIconButton icon)
    {
        return IsAllContentBought() || GetIDUnlockStatus(icon.id);
    }

    public void SaveSideIconUnlock(ToolIconButton icon)
    {
        SaveById(icon.id);
    }

    public bool GetIDUnlockStatus(string id)
    {
        return PlayerPrefs.GetInt("unlock_" + id, 0) == 1;
    }

    public void SaveById(string id)
    {
        PlayerPrefs.SetInt("unlock_" + id, 1);
        PlayerPrefs.Save();
    }

    public bool GetUnlockAllLevel()
    {
        return PlayerPrefs.GetInt("unlock_all_level", 0) == 1;
    }

    public void SaveUnlockAllLevel()
    {
        PlayerPrefs.SetInt("unlock_all_level", 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Levels unlocked on the current map.
    /// </summary>
    public int GetUnlockRoleIndex()
    {
        return PlayerPrefs.GetInt("lockNum" + PlayerPrefs.GetString("ChooseType", "1"), 0);
    }

    /// <summary>
    /// Puts the map back to a first start for every type; purchases and unlocked ids stay.
    /// </summary>
    public void ResetUnlockRoleIndex()
    {
        PlayerPrefs.DeleteKey("lockNum");
        for (int type = 0; type <= MAX_CHOOSE_TYPE; type++)
        {
            PlayerPrefs.DeleteKey("lockNum" + type);
        }
        PlayerPrefs.Save();
    }

    public void SaveLvCompleteCount()
    {
        PlayerPrefs.SetInt("lv_complete_count", PlayerPrefs.GetInt("lv_complete_count", 0) + 1);
        PlayerPrefs.Save();
    }

    private bool IsAllContentBought()
    {
        return NativeStore.IsPurchased(all_content) || NativeStore.IsPurchased(full_version);
    }
}
