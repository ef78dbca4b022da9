// Stand-in for UnityEngine.UI, UnityEngine.EventSystems and UnityEngine.SceneManagement: the UI as data
// (texts, images, buttons, toggles, scroll positions) and scene loading through the host's builder.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> calls = new List<Action>();
        public void AddListener(Action call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public GameObject selectedObject { get; set; }
    }
    public class PointerEventData : BaseEventData
    {
        public Vector2 delta { get; set; }
        public GameObject pointerEnter { get; set; }
    }
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;
    using UnityEngine.Events;

    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public void SetAllDirty() { }
    }
    public class MaskableGraphic : Graphic { }
    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public TextAnchor alignment { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
    }
    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }
    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public bool IsInteractable() => interactable && enabled;
    }
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
        /// <summary>
        /// This stub ignores eventData. Unity's Button clicks only for the left pointer button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (IsInteractable() && isActiveAndEnabled) onClick.Invoke(); }
    }
    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
        public UnityEvent onValueChanged { get; } = new UnityEvent();
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!IsInteractable() || !isActiveAndEnabled) return;
            isOn = !isOn;
            onValueChanged.Invoke();
        }
    }
    public class ScrollRect : EventSystems.UIBehaviour
    {
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; } = 1f;
        public void OnScroll(PointerEventData data)
        {
            // This stub divides the pointer delta by a fixed 1000. Unity's ScrollRect scales
            // scrolling by its sensitivity and the content size.
            horizontalNormalizedPosition = Mathf.Clamp01(horizontalNormalizedPosition - data.delta.x / 1000f);
            verticalNormalizedPosition = Mathf.Clamp01(verticalNormalizedPosition - data.delta.y / 1000f);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = EngineHost.activeScene };
        /// <summary>Loads at the end of the frame, as Unity does; the host's scene builder makes the roots.</summary>
        public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestScene(sceneBuildIndex);
    }
}
