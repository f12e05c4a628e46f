// Stand-in for the Unity engine: the UI widgets, TextMeshPro, and the serialization and visual
// scripting members that the scripts use. Nothing is drawn; the host clicks and slides by name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn;
    }

    public class Button : MonoBehaviour
    {
        [NonSerialized] public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private readonly List<Action> _calls = new List<Action>();

            public void AddListener(Action call) => _calls.Add(call);

            public void Invoke() => _calls.ForEach(call => Host.Guard(call));
        }
    }

    public class Slider : MonoBehaviour
    {
        [SerializeField] private float m_Value;
        [NonSerialized] public SliderEvent onValueChanged = new SliderEvent();

        /// <summary>Kept within 0 to 1; a change tells the listeners.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                var v = Math.Clamp(value, 0f, 1f);
                if (v == m_Value)
                    return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }

        public class SliderEvent
        {
            private readonly List<Action<float>> _calls = new List<Action<float>>();

            public void AddListener(Action<float> call) => _calls.Add(call);

            public void Invoke(float v) => _calls.ForEach(call => Host.Guard(() => call(v)));
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}

namespace Unity.VisualScripting
{
    public static class ComponentHolderProtocol
    {
        public static T AddComponent<T>(this Component component) where T : Component, new() => component.gameObject.AddComponent<T>();
    }
}
