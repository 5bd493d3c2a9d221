using UnityEngine;

/// <summary>
/// 资源路径
/// </summary>
public static class ResManager
{
    /// <summary>
    /// URL of the StreamingAssets folder for WWW, ending in "/" so names append directly.
    /// </summary>
    public static string streamingAssetPath
    {
        get { return "file://" + Application.streamingAssetsPath + "/"; }
    }
}
