/*
 * Shows one sprite from displaySpriteList on whichever SpriteRenderer and Image sit on this
 * object, switching when displayIndex changes; Start shows frame 0, and Update applies any other
 * displayIndex on the next frame, also in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 把挂载帧动画直接进来，然后根据displayIndex动态改变
/// </summary>
[ExecuteInEditMode()]
public class DisplaySpriteFrames : MonoBehaviour
{
    public Sprite[] displaySpriteList;
    private int m_currentDisplayIndex;
    public int displayIndex;
    private SpriteRenderer displayRender;
    private Image displayImage;

    // Use this for initialization
    void Start()
    {
        displayRender = GetComponent<SpriteRenderer>();
        displayImage = GetComponent<Image>();
        changeDisplayWithIndex(0);
    }

    /// <summary>
    /// 编辑模式下，当手动改变sprite数组后，图片变化没有反应，可以通过此函数手动触发更新
    /// </summary>
    public void RefreshDisplay()
    {
        changeDisplayWithIndex(displayIndex);
    }

    // Update is called once per frame
    void Update()
    {
        if (m_currentDisplayIndex != displayIndex)
        {
            m_currentDisplayIndex = displayIndex;
            changeDisplayWithIndex(displayIndex);
        }
        // Components added after Start, as can happen in edit mode, are picked up here.
        if (displayRender == null)
        {
            displayRender = GetComponent<SpriteRenderer>();
        }
        if (displayImage == null)
        {
            displayImage = GetComponent<Image>();
        }
    }

    private void changeDisplayWithIndex(int index)
    {
        // A null or empty list leaves the sprites and both indices untouched.
        if (displaySpriteList == null) return;
        if (displaySpriteList.Length == 0) return;
        // With three frames, index 3 or -1 clears both sprites and sets both indices to -1, so
        // Update sees them equal and stops retrying.
        if (index > displaySpriteList.Length - 1 || index < 0)
        {
            if (displayRender)
            {
                displayRender.sprite = null;
            }
            if (displayImage)
            {
                displayImage.sprite = null;
            }
            m_currentDisplayIndex = -1;
            displayIndex = -1;
            return;
        }
        if (displayRender)
        {
            displayRender.sprite = displaySpriteList[index];
        }
        if (displayImage)
        {
            displayImage.sprite = displaySpriteList[index];
            // Resizes the Image to the sprite's pixel size, so frames of different sizes keep
            // their own dimensions.
            displayImage.SetNativeSize();
        }
        m_currentDisplayIndex = index;
    }
}
