using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Inspector event with the dragged object and the target object.
/// </summary>
[Serializable]
public class UnityEventExt2 : UnityEvent<GameObject, GameObject>
{
}
