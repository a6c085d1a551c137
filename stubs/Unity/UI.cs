// Stand-in for UnityEngine.UI, UnityEngine.EventSystems and TextMeshPro (TMPro): the widgets hold their values and
// raise their events; a graphic's rect is where it lies on the screen, for raycasts and pointer enter/exit.
// Nothing is drawn. Not Unity's code.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        /// <summary>Stand-in only: the screen rectangle the graphic covers.</summary>
        public Rect rect;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        private bool value;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => value;
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class Slider : Selectable
    {
        private float current;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get => current;
            set
            {
                // Unity's Slider clamps the value to its minValue..maxValue range (0 to 1 by
                // default) before this comparison, but this stub stores any float, because it has
                // no range.
                if (current != value)
                {
                    current = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    /// <summary>
    /// This Scrollbar derives from Slider, but Unity's Scrollbar derives from Selectable and not
    /// from Slider.
    /// </summary>
    public class Scrollbar : Slider
    {
        public float size;
    }

    public class RectOffset
    {
        public int right;
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize;
        public RectOffset padding = new RectOffset();
    }

    public class GraphicRaycaster : MonoBehaviour
    {
        /// <summary>The active graphics under this object whose rect holds the pointer, the last drawn first.</summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            // Hits are ordered by reversing the GetComponentsInChildren order, not by Unity's
            // depth sort, and raycastTarget and canvas settings are not checked.
            resultAppendList.AddRange(GetComponentsInChildren<Graphic>().Where(g => g.rect.Contains(eventData.position)).Reverse().Select(g => new RaycastResult { gameObject = g.gameObject }));
        }
    }
}

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType { PointerEnter, PointerExit }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    /// <summary>Sends pointer enter and exit to the event triggers whose graphic the mouse moves onto or off.</summary>
    public class EventSystem : MonoBehaviour
    {
        private readonly HashSet<EventTrigger> entered = new HashSet<EventTrigger>();

        private void Update()
        {
            foreach (EventTrigger trigger in GameObject.Live(false).SelectMany(g => g.components).OfType<EventTrigger>())
            {
                UI.Graphic graphic = trigger.GetComponent<UI.Graphic>();
                bool over = graphic && graphic.rect.Contains(Input.mousePosition);
                if (over ? entered.Add(trigger) : entered.Remove(trigger))
                {
                    EventTriggerType type = over ? EventTriggerType.PointerEnter : EventTriggerType.PointerExit;
                    trigger.triggers.Where(t => t.eventID == type).ToList().ForEach(t => t.callback.Invoke(new PointerEventData(this)));
                }
            }
        }
    }

    public class EventTrigger : MonoBehaviour
    {
        public List<Entry> triggers = new List<Entry>();

        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public string text = "";
    }
}
