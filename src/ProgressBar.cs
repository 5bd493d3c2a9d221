/*
 * Animates a progress bar from a 0–1 value. Each set moves the bar, resizes the fill and restarts
 * the light sweep once the previous sweep has ended.
 */
using UnityEngine;
using DG.Tweening;

public class ProgressBar : MonoBehaviour
{
    const float Light_POS = 270;
    const float BAR_POS = 335;
    const float MIN_Pro = 30;
    const float MAX_pro = 367;
    public RectTransform bar;
    public RectTransform lights;
    public RectTransform probar;

    float m_Progress;

    public float progress
    {
        get
        { return m_Progress; }

        set
        {
            m_Progress = value;
            m_Progress = Mathf.Clamp01(m_Progress);

            if (lights.anchoredPosition.x >= Light_POS - 1)
            {
                lights.DOKill(false);
                lights.anchoredPosition = new Vector2(-Light_POS, lights.anchoredPosition.y);
                lights.DOAnchorPosX(Light_POS, 0.5f).SetDelay(1);
            }

            bar.DOKill(false);
            bar.DOAnchorPosX(BAR_POS * m_Progress, 0.15f);

            // The fill width is 367p + 15, dropping the 15 above 183.5 and clamped to 30–367. For
            // example, p = 0.1 gives 51.7, p = 0.5 gives 183.5 and p = 0 gives 30.
            float phaseProgress = MAX_pro * m_Progress + 15;
            if (phaseProgress > 183.5f) phaseProgress -= 15;
            Vector2 size = new Vector2(Mathf.Clamp(phaseProgress, MIN_Pro, MAX_pro), probar.sizeDelta.y);
            probar.DOSizeDelta(size, 0.15f);
        }
    }
}
