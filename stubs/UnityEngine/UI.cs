// Stand-in for the UnityEngine engine: UI (Canvas, Graphic, Text, Image, RawImage, RectTransformUtility) and
// the event-system types. The stand-in renderer prints each new text of an active Text in the scene.

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen point relative to the rect's screen position, divided by its scale.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector2 at = WorldToScreenPoint(cam, rect.position);
            var s = rect.lossyScale;
            localPoint = new Vector2((screenPoint.x - at.x) / (s.x == 0 ? 1 : s.x), (screenPoint.y - at.y) / (s.y == 0 ? 1 : s.y));
            return true;
        }
        /// <summary>Through the camera when there is one; otherwise the world x,y are screen pixels.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam != null ? (Vector2)cam.WorldToScreenPoint(worldPoint) : new Vector2(worldPoint.x, worldPoint.y);
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        public bool raycastTarget = true;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public sealed class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public int fontSize = 14;

        /// <summary>A new text on an active object in the scene is printed as "[text] path: text".</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value) return;
                m_Text = value;
                if (!destroyed && go.inScene && go.activeInHierarchy) EngineHost.Emit("[text] " + go.Path + ": " + value);
            }
        }
        /// <summary>Half the font size per character.</summary>
        public float preferredWidth { get { return (m_Text ?? "").Length * fontSize * 0.5f; } }
    }

    public sealed class Image : Graphic
    {
        public Sprite sprite;
    }

    public sealed class RawImage : Graphic
    {
        public Texture texture;
        /// <summary>Sizes the rect to the texture.</summary>
        public void SetNativeSize() { if (texture != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }

    public class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    /// <summary>Receives pointer events; the host presses the scripts' methods directly.</summary>
    public class EventTrigger : MonoBehaviour { }

    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
