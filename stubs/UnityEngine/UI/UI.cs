// Stand-in for the Unity engine's UI: graphics keep their colour, sprite, text and fill; a Button
// invokes onClick when clicked; layout and scroll components keep their settings, and a scroll view
// shows its content (see ScrollRect).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;

        public Material material { get; set; }

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        public virtual Texture mainTexture { get { return null; } }

        public void SetNativeSize() { }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }

        /// <summary>Shown instead of the sprite while set; the sprite itself stays.</summary>
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; } set { m_OverrideSprite = value; } }

        Sprite m_OverrideSprite;

        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

        float m_FillAmount = 1f;

        /// <summary>As Unity's: the sprite's texture; without a sprite, the material's texture, or
        /// a white one.</summary>
        public override Texture mainTexture
        {
            get
            {
                if (sprite != null) return sprite.texture;
                if (material != null && material.mainTexture != null) return material.mainTexture;
                return s_WhiteTexture;
            }
        }

        static readonly Texture2D s_WhiteTexture = new Texture2D(4, 4, TextureFormat.ARGB32, false) { name = "UnityWhite" };
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }

        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public override Texture mainTexture { get { return texture; } }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = string.Empty;
    }

    /// <summary>A text field: typing sets its text, which raises onValueChanged when the text
    /// changes (the host has no keyboard: a test sets the text as typing would).</summary>
    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }

        string m_Text = string.Empty;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                string changed = value ?? string.Empty;
                if (changed == m_Text) return;
                m_Text = changed;
                onValueChanged.Invoke(m_Text);
            }
        }
    }

    public class Mask : UIBehaviour { }

    public class CanvasScaler : UIBehaviour { }

    public class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);

        public Vector2 spacing { get; set; }

        public int constraintCount { get; set; } = 2;

        // Puts the active children in the cells, constraintCount to a row, from the top left.
        internal void LayOut()
        {
            Vector2 size = ((RectTransform)transform).sizeDelta;
            int columns = System.Math.Max(1, constraintCount);
            int i = 0;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf) continue;
                int column = i % columns, row = i / columns;
                child.localPosition = new Vector3(-size.x / 2f + cellSize.x / 2f + column * (cellSize.x + spacing.x),
                    size.y / 2f - cellSize.y / 2f - row * (cellSize.y + spacing.y), child.localPosition.z);
                i++;
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        public Transition transition { get; set; } = Transition.ColorTint;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled) onClick.Invoke();
        }
    }

    /// <summary>A scroll view that shows its content as Unity's settles it after a change: each
    /// frame it lays out the content's grid (if it has one) and, unless the movement is
    /// unrestricted, brings the content (a child of the view) back within the view, along each
    /// axis: centred when it is shorter, its edge at the view's when it is longer. A drag moves the
    /// content with the finger; a normalized position that the scripts set moves it too (0: its
    /// left or bottom edge at the view's, 1: its right or top edge).</summary>
    public class ScrollRect : UIBehaviour, IDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content { get; set; }

        public MovementType movementType { get; set; } = MovementType.Elastic;

        public Vector2 velocity { get; set; }

        public ScrollRectEvent onValueChanged { get; } = new ScrollRectEvent();

        public float horizontalNormalizedPosition
        {
            get { return m_Position.x; }
            set { m_Position.x = value; Scroll(0, value); onValueChanged.Invoke(m_Position); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_Position.y; }
            set { m_Position.y = value; Scroll(1, value); onValueChanged.Invoke(m_Position); }
        }

        Vector2 m_Position;

        // Along the axis (0 x, 1 y), the content's centre at (0.5 - n) times the part of it that
        // the view does not show.
        void Scroll(int axis, float normalized)
        {
            if (content == null) return;
            Vector2 view = ((RectTransform)transform).sizeDelta;
            float excess = axis == 0 ? content.sizeDelta.x - view.x : content.sizeDelta.y - view.y;
            Vector3 position = content.localPosition;
            float at = excess > 0f ? (0.5f - normalized) * excess : 0f;
            if (axis == 0) position.x = at;
            else position.y = at;
            content.localPosition = position;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (content != null) content.localPosition += (Vector3)eventData.delta;
        }

        void LateUpdate()
        {
            if (content == null) return;
            GridLayoutGroup grid = content.GetComponent<GridLayoutGroup>();
            if (grid != null) grid.LayOut();
            if (movementType == MovementType.Unrestricted || content.parent != transform) return;
            Vector2 view = ((RectTransform)transform).sizeDelta;
            Vector3 position = content.localPosition;
            position.x = Settle(position.x, (content.sizeDelta.x - view.x) / 2f);
            position.y = Settle(position.y, (content.sizeDelta.y - view.y) / 2f);
            content.localPosition = position;
        }

        static float Settle(float at, float excess) { return excess <= 0f ? 0f : Mathf.Clamp(at, -excess, excess); }
    }
}
