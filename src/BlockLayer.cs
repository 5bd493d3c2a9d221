using UnityEngine;

/// <summary>
/// Full-screen transparent image on top of the Canvas that swallows every touch. Only one is up
/// at a time: Show while one is up keeps it, and Remove takes it away.
/// </summary>
public static class BlockLayer
{
    private static GameObject m_layer;

    public static void Show(string prefabName)
    {
        if (m_layer)
            return;

        m_layer = Object.Instantiate(Resources.Load<GameObject>(prefabName));
        m_layer.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        m_layer.transform.SetAsLastSibling();
        m_layer.transform.localScale = Vector3.one;
        m_layer.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// A later Show makes a new layer even while this one waits out its delay.
    /// </summary>
    public static void Remove(float delay = 0f)
    {
        if (m_layer)
        {
            Object.Destroy(m_layer, delay);
        }
        m_layer = null;
    }
}
