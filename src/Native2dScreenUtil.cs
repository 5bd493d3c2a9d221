using UnityEngine;

/// <summary>
/// Screen size in world units as the main orthographic camera sees it.
/// </summary>
public static class Native2dScreenUtil
{
    public static float GetScreenWidth()
    {
        return GetScreenHeight() * Screen.width / Screen.height;
    }

    public static float GetScreenHeight()
    {
        return Camera.main.orthographicSize * 2f;
    }
}
