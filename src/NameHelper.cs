/*
 * In edit mode, ticking 开始更改 renames each direct child of this object in hierarchy order, then
 * resets the flag so the renaming runs once per tick.
 */
using UnityEngine;

/// <summary>
/// 改变该挂载物下所有子对象的名字，顺序按照Unity里的顺序（方便对象自动化读写）
/// </summary>
[ExecuteInEditMode()]
public class NameHelper : MonoBehaviour
{
    public bool 开始更改;
    public string namePrefix = string.Empty;
    public bool 连续编号 = true;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (开始更改)
        {
            开始更改 = false;
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                if (连续编号)
                {
                    // With prefix "Item" the children become Item1, Item2 and so on; with 连续编号 off
                    // they all take the bare prefix.
                    child.name = namePrefix + (i + 1);
                }
                else
                {
                    child.name = namePrefix;
                }
            }
            Debug.Log("更改完成");
        }
    }
}
