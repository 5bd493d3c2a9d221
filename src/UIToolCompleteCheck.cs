using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Sits on a tool of the level UI; a click on the tool invokes OnClickToolClick when clickTool is
/// set.
/// </summary>
public class UIToolCompleteCheck : MonoBehaviour, IPointerClickHandler
{
    public bool clickTool;
    public UnityEvent OnClickToolClick = new UnityEvent();

    public void OnPointerClick(PointerEventData eventData)
    {
        // The release that ends a drag of the tool is not a click, as in ToolIconButton.
        if (clickTool && !eventData.dragging)
        {
            OnClickToolClick.Invoke();
        }
    }
}
