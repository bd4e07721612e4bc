// Stand-in for Unity's UI, EventSystems and TextMeshPro packages: the fields the game's scripts read and
// write. Nothing is drawn; the Player's `look` prints them.
using System;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public class Slider : Behaviour
    {
        private float current;

        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public SliderEvent onValueChanged { get; } = new SliderEvent();

        /// <summary>Clamped to minValue..maxValue; a change fires onValueChanged.</summary>
        public float value
        {
            get { return current; }
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (clamped == current)
                {
                    return;
                }
                current = clamped;
                onValueChanged.Invoke(clamped);
            }
        }

        public class SliderEvent
        {
            private Action<float> listeners;

            public void AddListener(Action<float> call)
            {
                listeners += call;
            }

            internal void Invoke(float v)
            {
                listeners?.Invoke(v);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Named by VolumeSlider's usings only; the stand-in has no UI event routing.</summary>
    public class EventSystem
    {
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text { get; set; } = "";
    }

    public class TMP_Dropdown : UnityEngine.Behaviour
    {
        /// <summary>The picked option's index; -1 when nothing is picked.</summary>
        public int value { get; set; }
    }
}
