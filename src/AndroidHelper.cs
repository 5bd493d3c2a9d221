using UnityEngine;

/// <summary>
/// Java side of the Android build.
/// </summary>
public static class AndroidHelper
{
    private const string IAP_MANAGER_CLASS = "com.game.iap.IapManager";

    /// <summary>
    /// The IAP manager class; its static "platformCode" tells the store (32 is Google Play).
    /// </summary>
    public static AndroidJavaObject getIapManagerAndroidObject()
    {
        return new AndroidJavaClass(IAP_MANAGER_CLASS);
    }
}
