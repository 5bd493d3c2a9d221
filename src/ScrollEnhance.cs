using UnityEngine;

/// <summary>
/// 在原本NGUI的自由滑动基础上，增强几个功能
/// 暂时放弃
/// </summary>
public class ScrollEnhance : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
