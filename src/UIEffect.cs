using DG.Tweening;
using UnityEngine;

/// <summary>
/// Keeps its object hidden at zero scale until show() pops it in to its own scale.
/// </summary>
public class UIEffect : MonoBehaviour
{
    public float duration = 0.5f;

    private Vector3 m_scale;

    void Awake()
    {
        m_scale = transform.localScale;
        transform.localScale = Vector3.zero;
    }

    public void show()
    {
        gameObject.SetActive(true);
        transform.DOKill();
        transform.localScale = Vector3.zero;
        transform.DOScale(m_scale, duration).SetEase(Ease.OutBack);
    }
}
