// Stands in for the Unity engine's UI (UnityEngine.UI) and its events (UnityEngine.Events).
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent { }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        string t = "";
        public string text { get => t; set => t = value ?? ""; }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        /// <summary>
        /// Does nothing here, unlike Unity, which resizes the image's RectTransform to its sprite's
        /// size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new();
        internal override void OnCopy() { base.OnCopy(); onClick = new ButtonClickedEvent(); }
    }

    /// <summary>Off unless set: a blank toggle switches nothing on.</summary>
    public class Toggle : Selectable
    {
        public bool isOn;
    }

    /// <summary>The value is kept within minValue..maxValue.</summary>
    public class Slider : Selectable
    {
        float v;
        public float minValue = 0f, maxValue = 1f;
        public float value { get => Mathf.Clamp(v, minValue, maxValue); set => v = Mathf.Clamp(value, minValue, maxValue); }
    }

    public class InputField : Selectable
    {
        string t = "";
        public string text { get => t; set => t = value ?? ""; }
    }
}
