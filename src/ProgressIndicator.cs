using UnityEngine;

/// <summary>
/// Shows, fills and hides the ProgressBar on this object or a child; the key names the task and
/// does not change the bar.
/// </summary>
public class ProgressIndicator : MonoBehaviour
{
    private ProgressBar m_Bar;

    public void showProgress(string key)
    {
        m_Bar = GetComponentInChildren<ProgressBar>(true);
        m_Bar.gameObject.SetActive(true);
        m_Bar.progress = 0;
    }

    public void setProgress(string key, float value01)
    {
        m_Bar.progress = value01;
    }

    public void hideProgress()
    {
        m_Bar.gameObject.SetActive(false);
    }
}
