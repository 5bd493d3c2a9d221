using UnityEngine.EventSystems;

/// <summary>
/// Tells whether a touch belongs to the UI rather than to the scene.
/// </summary>
public static class InputUtil
{
    /// <summary>
    /// Set while an overlay such as Loading covers the screen.
    /// </summary>
    public static bool isOnUI;

    public static bool CheckMouseOnUI()
    {
        return isOnUI || EventSystem.current.IsPointerOverGameObject();
    }
}
