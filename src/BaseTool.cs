using UnityEngine;

/// <summary>
/// A tool of the level UI bars; BaseGameUIController gives a video-locked tool its id.
/// </summary>
public class BaseTool : MonoBehaviour
{
    public enum LockType
    {
        None = 0,
        Iap = 1,
        Video = 2,
    }

    public LockType lockType;
    public string id;
}
