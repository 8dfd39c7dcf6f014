// Stand-in for the engine's UI system (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events):
// graphics keep their state and draw nothing; the host sends pointer events to a button's
// components while the scene's EventSystem is enabled (Engine.Click).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray()) listener();
        }

        /// <summary>For a copied object: listeners bound to copied objects are bound to their copies.</summary>
        internal UnityEvent CopyFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            foreach (UnityAction listener in listeners)
            {
                var target = listener.Target as Object;
                copy.listeners.Add(target != null && map.ContainsKey(target)
                    ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), map[target], listener.Method)
                    : listener);
            }
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }

    public class PointerEventData
    {
        /// <summary>
        /// Only Left exists in this stub; Unity's InputButton also has Right and Middle.
        /// </summary>
        public enum InputButton
        {
            Left
        }

        public InputButton button = InputButton.Left;
        public GameObject pointerPress;
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
    }

    public class Button : MonoBehaviour, EventSystems.IPointerClickHandler
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public bool interactable = true;
        public SpriteState spriteState;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>The button's own image.</summary>
        public Image image { get { return GetComponent<Image>(); } }

        /// <summary>
        /// Returns only the field here; Unity's IsInteractable is also false while a parent
        /// CanvasGroup blocks interaction.
        /// </summary>
        public bool IsInteractable() { return interactable; }

        public void OnPointerClick(EventSystems.PointerEventData eventData)
        {
            if (eventData.button != EventSystems.PointerEventData.InputButton.Left) return;
            if (!enabled || !gameObject.activeInHierarchy || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public float matchWidthOrHeight;
    }

    public class InputField : MonoBehaviour
    {
        public string text = string.Empty;
    }
}
