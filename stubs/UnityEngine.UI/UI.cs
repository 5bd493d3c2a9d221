// Stands in for Unity's UI components (UnityEngine.UI): graphics, buttons, toggles, layout groups. Nothing is drawn; layout groups place their children.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [SerializeField] Material m_Material;

        public Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public Material material { get => m_Material; set => m_Material = value; }
        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }

        /// <summary>Takes the sprite's pixel size.</summary>
        public override void SetNativeSize()
        {
            if (m_Sprite != null) rectTransform.sizeDelta = m_Sprite.rect.size;
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get => m_Texture; set => m_Texture = value; }

        public override void SetNativeSize()
        {
            if (m_Texture != null) rectTransform.sizeDelta = new Vector2(m_Texture.width, m_Texture.height);
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;

        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        /// <summary>
        /// Unity also returns false when a parent CanvasGroup is not interactable; this stub reads
        /// only its own flag.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Unity ignores clicks from any button but the left one; this event data carries no
            // button, so every click counts here.
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get => m_Group;
            // Unlike Unity, joining a group while on does not switch that group's other toggles
            // off.
            set
            {
                if (m_Group != null) m_Group.m_Toggles.Remove(this);
                m_Group = value;
                if (m_Group != null && IsActive()) Register();
            }
        }

        /// <summary>Unity's rule: a toggle in an active group that allows no switch-off stays on while no other is on.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                bool prev = m_IsOn;
                m_IsOn = value;
                if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
                {
                    if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                    {
                        m_IsOn = true;
                        m_Group.NotifyToggleOn(this);
                    }
                }
                if (prev != m_IsOn) onValueChanged.Invoke(m_IsOn);
            }
        }

        void Register()
        {
            if (!m_Group.m_Toggles.Contains(this)) m_Group.m_Toggles.Add(this);
        }

        protected virtual void OnEnable() { if (m_Group != null) Register(); }
        protected virtual void OnDisable() { if (m_Group != null) m_Group.m_Toggles.Remove(this); }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        internal readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }
        public bool AnyTogglesOn() => m_Toggles.Any(t => t.isOn);

        /// <summary>
        /// Unity throws when the toggle is not a member of this group; this stub does not check.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in m_Toggles.ToArray()) if (t != toggle) t.isOn = false;
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] RectOffset m_Padding = new RectOffset();

        public RectOffset padding { get => m_Padding; set => m_Padding = value; }

        /// <summary>Lays out the children of every active group, as the engine does before a frame is drawn.</summary>
        internal static void LayoutAll()
        {
            foreach (var g in Engine.AllObjects(false).SelectMany(o => o.GetComponents<HorizontalOrVerticalLayoutGroup>()))
            {
                if (g.isActiveAndEnabled) g.Layout();
            }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] float m_Spacing;

        public float spacing { get => m_Spacing; set => m_Spacing = value; }

        /// <summary>The active children in sibling order along the axis, each at its own size, from the upper left
        /// (the default child alignment) inside the padding, with spacing between them.</summary>
        internal void Layout()
        {
            bool horizontal = this is HorizontalLayoutGroup;
            var size = ((RectTransform)transform).sizeDelta;
            float left = padding.left - size.x / 2, top = size.y / 2 - padding.top, along = horizontal ? left : top;
            foreach (RectTransform child in transform)
            {
                if (!child.gameObject.activeSelf) continue;
                var c = child.sizeDelta;
                if (horizontal)
                {
                    child.anchoredPosition = new Vector2(along + c.x / 2, top - c.y / 2);
                    along += c.x + spacing;
                }
                else
                {
                    child.anchoredPosition = new Vector2(left + c.x / 2, along - c.y / 2);
                    along -= c.y + spacing;
                }
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    /// <summary>
    /// Only stores the ratio; Unity's fitter also resizes the rect to match it, which never happens
    /// here.
    /// </summary>
    public class AspectRatioFitter : UIBehaviour
    {
        [SerializeField] float m_AspectRatio = 1f;

        public float aspectRatio { get => m_AspectRatio; set => m_AspectRatio = value; }
    }
}
