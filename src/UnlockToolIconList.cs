/*
 * While enabled, listens for "event_unlock_content" and calls Unlock(false) on every direct child
 * that has a ToolIconButton.
 */
using UnityEngine;

public class UnlockToolIconList : MonoBehaviour {
    private void Start() {
    }

    void OnEnable() {
        Messenger.AddListener("event_unlock_content", OnUnlockContents);
    }

    /// <summary>
    /// Matches the OnEnable registration, so a disabled list receives no unlock events.
    /// </summary>
    void OnDisable() {
        Messenger.RemoveListener("event_unlock_content", OnUnlockContents);
    }

    void OnUnlockContents() {
        for(var i = 0; i < transform.childCount; i++) {
            var icon = transform.GetChild(i);
            var button = icon.GetComponent<ToolIconButton>();
            if(button != null) {
                button.Unlock(false);
            }
        }
    }
}
