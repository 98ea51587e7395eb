// Stand-in for the game engine's UI, events and text (namespaces UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems, TMPro): only the members that src/ calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        /// <summary>Listeners bound in a prefab file.</summary>
        internal readonly List<Action<object>> persistent = new List<Action<object>>();
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction call) => m_Calls.Remove(call);
        public void Invoke()
        {
            foreach (var p in persistent.ToList()) p(null);
            foreach (var c in m_Calls.ToList()) c();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_Calls.Remove(call);
        public void Invoke(T0 arg)
        {
            foreach (var p in persistent.ToList()) p(arg);
            foreach (var c in m_Calls.ToList()) c(arg);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

    public class PointerEventData
    {
        public enum InputButton { Left, Right, Middle }
        public InputButton button;
        public Vector2 position, delta;
        public int clickCount;
        public GameObject pointerDrag;
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
    }
}

namespace UnityEngine.UI
{
    public class UIVertex
    {
        public Vector3 position;
        public Color color;
        public Vector2 uv0;
        public static UIVertex simpleVert => new UIVertex { color = Color.white };
    }

    public class VertexHelper
    {
        public readonly List<UIVertex> vertices = new List<UIVertex>();
        public readonly List<int> indices = new List<int>();
        public void Clear() { vertices.Clear(); indices.Clear(); }
        public void AddVert(UIVertex v) => vertices.Add(new UIVertex { position = v.position, color = v.color, uv0 = v.uv0 });
        public void AddTriangle(int a, int b, int c) => indices.AddRange(new[] { a, b, c });
    }

    public class Graphic : UIBehaviour
    {
        internal bool dirty;
        /// <summary>
        /// Setting color does not mark the graphic dirty here, unlike Unity, so the mesh keeps old
        /// vertex colours until something calls SetAllDirty.
        /// </summary>
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;
        /// <summary>
        /// Null here, where Unity's Graphic gives a white texture.
        /// </summary>
        public virtual Texture mainTexture => null;
        /// <summary>The mesh of the last rebuild.</summary>
        public VertexHelper mesh { get; } = new VertexHelper();
        /// <summary>Rebuilt at the end of the frame.</summary>
        public virtual void SetAllDirty() => dirty = true;
        public virtual void UpdateGeometry() { dirty = false; OnPopulateMesh(mesh); }
        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
    }

    public class MaskableGraphic : Graphic { }
    /// <summary>
    /// Image, Text and TextMeshProUGUI keep the base OnPopulateMesh, so their mesh stays empty and
    /// their sprite or text is never drawn, unlike Unity.
    /// </summary>
    public class Image : MaskableGraphic { public Sprite sprite { get; set; } }
    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public FontStyle fontStyle { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>False also under a CanvasGroup that is not interactable.</summary>
        public bool IsInteractable()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.components.OfType<CanvasGroup>().Any(g => !g.interactable)) return false;
            return interactable;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();
        /// <summary>
        /// Fires for any pointer button, where Unity's Button reacts to the left button only;
        /// Toggle's click below does the same.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) onClick.Invoke(); }
    }

    public class ToggleGroup : UIBehaviour { internal readonly List<Toggle> toggles = new List<Toggle>(); }

    public class Toggle : Selectable, IPointerClickHandler
    {
        ToggleGroup m_Group;
        bool m_IsOn;
        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();

        public ToggleGroup group
        {
            get => m_Group;
            set { m_Group?.toggles.Remove(this); m_Group = value; value?.toggles.Add(this); }
        }

        /// <summary>Switching on turns the group's others off first, then onValueChanged fires.</summary>
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        /// <summary>
        /// There is no allowSwitchOff here: clicking an on toggle in a group turns it off and can
        /// leave none on, which Unity's group forbids by default.
        /// </summary>
        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            if (value && m_Group != null)
            {
                m_Group.toggles.RemoveAll(t => t.destroyed);
                foreach (Toggle other in m_Group.toggles.ToList()) if (other != this) other.Set(false, notify);
            }
            m_IsOn = value;
            if (notify) onValueChanged.Invoke(value);
        }

        public void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) isOn = !isOn; }
    }
}

namespace TMPro
{
    using UnityEngine.UI;

    public class TextMeshProUGUI : MaskableGraphic
    {
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;

        /// <summary>The links of the text's &lt;link="id"&gt; tags, by the visible characters they span.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                var links = new List<TMP_LinkInfo>();
                int visible = 0;
                foreach (Match m in Regex.Matches(text, "<(/?)([a-z]+)(?:=\"([^\"]*)\")?>|[^<]+|<"))
                {
                    if (m.Groups[2].Value == "link" && m.Groups[1].Value == "")
                        links.Add(new TMP_LinkInfo { id = m.Groups[3].Value, linkTextfirstCharacterIndex = visible });
                    else if (m.Groups[2].Value == "link" && links.Count > 0)
                        links[links.Count - 1].linkTextLength = visible - links[links.Count - 1].linkTextfirstCharacterIndex;
                    else if (m.Groups[2].Value == "")
                        visible += m.Length;
                }
                return new TMP_TextInfo { linkInfo = links.ToArray() };
            }
        }
    }

    public class TMP_TextInfo { public TMP_LinkInfo[] linkInfo; }

    public class TMP_LinkInfo
    {
        internal string id;
        public int linkTextfirstCharacterIndex, linkTextLength;
        public string GetLinkID() => id;
    }

    public static class TMP_TextUtilities
    {
        /// <summary>One line, each character a cell of half the font size from the rect's left edge.</summary>
        public static int FindIntersectingLink(TextMeshProUGUI text, UnityEngine.Vector3 position, UnityEngine.Camera camera)
        {
            UnityEngine.Vector2 local = text.transform.InverseTransformPoint(position);
            UnityEngine.Rect rect = text.rectTransform.rect;
            if (local.y < rect.yMin || local.y > rect.yMin + rect.height) return -1;
            // Cells are of fixed width, unlike TMP's glyph measuring, and camera is ignored: with
            // fontSize 36 a cell is 18 wide, so a point 40 right of the rect's left edge falls in
            // cell 2.
            int cell = (int)Math.Floor((local.x - rect.xMin) / (text.fontSize / 2f));
            TMP_LinkInfo[] links = text.textInfo.linkInfo;
            for (int i = 0; i < links.Length; i++)
                if (cell >= links[i].linkTextfirstCharacterIndex && cell < links[i].linkTextfirstCharacterIndex + links[i].linkTextLength) return i;
            return -1;
        }
    }
}
