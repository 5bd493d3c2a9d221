using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Inspector event with the dragged object.
/// </summary>
[Serializable]
public class UnityEventExt1 : UnityEvent<GameObject>
{
}
