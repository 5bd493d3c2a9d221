/*
 * Plays a squash-and-stretch with a button sound when the logo is clicked. The scale goes to
 * (1.05, 0.95), then (0.95, 1.05), then back to m_sc over 0.5 seconds, and the component is
 * re-enabled when the sequence completes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

public class LogoController : MonoBehaviour, IPointerClickHandler {
    float m_sc;

    void Start() {
        m_sc = 1;
    }
    public void OnPointerClick(PointerEventData eventData) {
        this.enabled = false;
        var s = DOTween.Sequence();
        s.Append(transform.DOScale(new Vector3(m_sc + 0.05f, m_sc - 0.05f, 1), 0.15f));
        s.Append(transform.DOScale(new Vector3(m_sc - 0.05f, m_sc + 0.05f, 1), 0.2f));
        s.Append(transform.DOScale(new Vector3(m_sc, m_sc, 1), 0.15f));
        s.Play();
        s.OnComplete(() => {
            this.enabled = true;
        });
        AudioManager.Instance.PlaySoundEffect("button");
    }
}
