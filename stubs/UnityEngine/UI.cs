// Stands in for Unity's UGUI and TextMeshPro: buttons, sliders and texts, with their events.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action call) => listeners.Add(call);
        public void Invoke() { foreach (Action listener in listeners.ToArray()) listener(); }
    }

    public class UnityEvent<T0>
    {
        private readonly List<Action<T0>> listeners = new List<Action<T0>>();
        public void AddListener(Action<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg) { foreach (Action<T0> listener in listeners.ToArray()) listener(arg); }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public bool interactable = true;
        public readonly Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Slider : Behaviour
    {
        public bool interactable = true;
        public readonly Events.UnityEvent<float> onValueChanged = new Events.UnityEvent<float>();
        private float sliderValue;

        // Tells the listeners when the value changes.
        public float value
        {
            get => sliderValue;
            set
            {
                // The value is not clamped here, unlike Unity, which keeps it between minValue and
                // maxValue.
                if (value == sliderValue) return;
                sliderValue = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
