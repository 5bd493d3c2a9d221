/*
 * Batch tool that runs in edit mode: once StartCheck is called, it walks each Data entry's parent
 * and rewrites the lock type, lock id and name of every child's ToolIconButton, so that
 * alternating icons become video-locked with sequential ids.
 */
using UnityEngine;


[ExecuteInEditMode]
public class LockIconChecker : MonoBehaviour
{
    [System.Serializable]
    public class Data
    {
        public GameObject iconsParent;
        public string lockIDPrefix;
        public string iconNamePrefix = "item_";
    }

    [Space]
    [Header("【批量设置icon列表解锁id以及重命名。id在reward.csv里面获取】")]
    [Header("【先点搜索icons，然后在上面的Datas里面确认需要设置的icon列表，id填好，然后点击设置】")]
    public Data[] datas;
    private int lockIndex;
    private void Start()
    {
        name = "[LockIconChecker]";
    }
    public void StartCheck()
    {
        if (datas == null)
        {
            return;
        }

        foreach (Data data in datas)
        {
            // The counter restarts for each entry, so each parent's ids start at prefix plus 1.
            lockIndex = 1;
            for (int j = 0; j < data.iconsParent.transform.childCount; j++) {
                Transform child = data.iconsParent.transform.GetChild(j);
                ToolIconButton toolIcon = child.GetComponent<ToolIconButton>();
                // Only odd indices get a lock: with prefix "p" and four children, indices 1 and 3
                // get "p1" and "p2", while indices 0 and 2 are cleared.
                if (j % 2 == 1) {
                    toolIcon.lockType = ToolIconButton.LockType.Video;
                    toolIcon.id = data.lockIDPrefix + lockIndex++;
                } else {
                    toolIcon.lockType = ToolIconButton.LockType.None;
                    toolIcon.id = string.Empty;
                }
                // Names follow 1-based position, giving item_1 to item_4 for four children.
                toolIcon.name = data.iconNamePrefix + (j + 1);
            }
            Debug.Log("设置完成");
        }
    }
}
