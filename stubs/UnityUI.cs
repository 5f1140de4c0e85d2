// Stand-in for Unity's UI package (namespace UnityEngine.UI) and its events (UnityEngine.Events),
// written from what the game's scripts call: the widgets only hold their values. As in Unity, a
// slider, toggle or dropdown whose value changes calls the listeners that the scene added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (UnityAction call in listeners) call(); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onValueChanged = new UnityEvent();

        protected void Change<T>(ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            onValueChanged.Invoke();
        }
    }

    public class Button : Selectable { }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class Slider : Selectable
    {
        float current;
        public float value { get => current; set => Change(ref current, value); }
    }

    public class Toggle : Selectable
    {
        bool current;
        public bool isOn { get => current; set => Change(ref current, value); }
    }

    public class Dropdown : Selectable
    {
        int current;
        public int value { get => current; set => Change(ref current, value); }
    }
}
