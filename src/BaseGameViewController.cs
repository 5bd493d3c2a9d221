using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the levels' play areas. StartPreLoad raises OnPreloaded once the preload is done, at
/// once when there is nothing to load.
/// </summary>
public class BaseGameViewController : BasePageManager
{
    public Transform container;

    public Transform bg;

    /// <summary>
    /// Tools of the level UI by name, filled by BaseGameUIController.
    /// </summary>
    public Dictionary<string, BaseTool> allToolsDic = new Dictionary<string, BaseTool>();

    [HideInInspector]
    public List<UIToolCompleteCheck> checkTools = new List<UIToolCompleteCheck>();

    public event Action OnPreloaded;

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
        if (OnPreloaded != null)
        {
            OnPreloaded();
        }
    }

    protected virtual void OnGameDone()
    {
    }

    protected virtual void OnAllToolsDone()
    {
    }

    protected IEnumerator DelayCallBack(float delay, Action callback)
    {
        yield return new WaitForSeconds(delay);
        if (callback != null)
        {
            callback.Invoke();
        }
    }
}
