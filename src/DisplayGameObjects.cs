/*
 * Keeps at most one direct child active, chosen by displayIndex, and hides the rest; Update polls
 * the public field, so setting it from the inspector or another script, also in edit mode,
 * switches the shown child.
 */
using UnityEngine;

/// <summary>
/// 只展示子物体的一个，和其他的隐藏
/// </summary>
[ExecuteInEditMode()]
public class DisplayGameObjects : MonoBehaviour
{
    public int displayIndex;

    private int _displayIndex;
    // Use this for initialization
    void Start()
    {
        //显示第一个当前激活的
        for (int i = 0; i < transform.childCount; i++)
        {
            // If no child is active, the loop finds nothing and both index fields keep their
            // earlier values.
            if (transform.GetChild(i).gameObject.activeSelf)
            {
                displayIndex = _displayIndex = i;
                break;
            }
        }
    }

    public void ChangeDisplayWithIndex(int index)
    {
        if (index >= 0 && index < transform.childCount)
        {
            _displayIndex = displayIndex = index;
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                child.gameObject.SetActive(index == i);
            }
        }
        else
        {
            // An out-of-range index such as -1 hides every child and is still stored, so Update
            // sees the fields equal and does not reapply it each frame.
            _displayIndex = displayIndex = index;
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                child.gameObject.SetActive(false);
            }
        }
    }

    public static int GetIndexInParent(GameObject go)
    {
        return go.transform.GetSiblingIndex();
    }

    // Update is called once per frame
    void Update()
    {
        if (_displayIndex != displayIndex)
        {
            ChangeDisplayWithIndex(displayIndex);
        }
    }
}
