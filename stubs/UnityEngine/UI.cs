// Stand-in for Unity's UI, event system and UnityEvent (UnityEngine.UI, UnityEngine.EventSystems,
// UnityEngine.Events): Unity is not rebuilt. The host example sets field text, toggles and sends
// pointer events; listeners run as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction a) => _listeners.Add(a);
        public void RemoveListener(UnityAction a) => _listeners.Remove(a);
        public void RemoveAllListeners() => _listeners.Clear();
        public void Invoke() { foreach (var l in _listeners.ToArray()) l(); }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) => _listeners.Add(a);
        public void RemoveListener(UnityAction<T0> a) => _listeners.Remove(a);
        public void RemoveAllListeners() => _listeners.Clear();
        public void Invoke(T0 arg) { foreach (var l in _listeners.ToArray()) l(arg); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { public BaseEventData(EventSystem eventSystem) { } }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class EventSystem : MonoBehaviour
    {
        private static EventSystem _current;
        /// <summary>
        /// Here current creates an EventSystem on first use; in Unity it stays null until one
        /// exists in the scene.
        /// </summary>
        public static EventSystem current { get => _current ??= new GameObject("EventSystem").AddComponent<EventSystem>(); set => _current = value; }

        /// <summary>Host side: the UI objects under the pointer, topmost first.</summary>
        public List<GameObject> UnderPointer { get; } = new List<GameObject>();
        /// <summary>
        /// Pointer hits come only from the host's UnderPointer list, not from a raycast against the
        /// UI as in Unity.
        /// </summary>
        public bool IsPointerOverGameObject() => UnderPointer.Count > 0;
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var g in UnderPointer) raycastResults.Add(new RaycastResult { gameObject = g });
        }
    }

    public static class ExecuteEvents
    {
        /// <summary>Sends a pointer-down to every handler on the object, as a click on it would.</summary>
        public static void PointerDown(GameObject target)
        {
            foreach (var h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(new PointerEventData(EventSystem.current));
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Canvas : Behaviour { }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public virtual void Select() => Selected = this;
        public static Selectable Selected { get; private set; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        private bool _isOn;
        public ToggleEvent onValueChanged { get; } = new ToggleEvent();
        public bool isOn
        {
            get => _isOn;
            set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); }
        }
        public void SetIsOnWithoutNotify(bool value) => _isOn = value;
    }

    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        private string _text = "";
        public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; } = new SubmitEvent();
        public OnValidateInput onValidateInput { get; set; }
        public bool isFocused { get; private set; }
        public string text
        {
            get => _text;
            set { if (_text == value) return; _text = value ?? ""; onValueChanged.Invoke(_text); }
        }
        public void SetTextWithoutNotify(string value) => _text = value ?? "";
        public void ActivateInputField() => isFocused = true;
        public void DeactivateInputField() { isFocused = false; onEndEdit.Invoke(_text); }

        /// <summary>Host side: types characters as a user would, each passing onValidateInput.</summary>
        public void Type(string chars)
        {
            foreach (var ch in chars)
            {
                var c = onValidateInput == null ? ch : onValidateInput(_text, _text.Length, ch);
                if (c != '\0') text = _text + c;
            }
        }
    }
}
