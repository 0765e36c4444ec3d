// Stand-in for UnityEngine.UI: buttons, toggles, sliders, images and scrollbars with their events.
// Nothing is drawn; the console player shows and clicks them.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Toggle : Behaviour
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool on;

        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        public bool isOn
        {
            get => on;
            set
            {
                if (on != value)
                {
                    on = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        internal override void CopyFrom(Component source) => on = ((Toggle)source).on;
    }

    public class Slider : Behaviour
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float current;
        private float max = 1f;

        public SliderEvent onValueChanged { get; } = new SliderEvent();

        public float maxValue
        {
            get => max;
            set
            {
                max = value;
                this.value = current;
            }
        }

        // kept within 0..maxValue; listeners hear of a change
        public float value
        {
            get => current;
            set
            {
                float clamped = value < 0 ? 0 : value > max ? max : value;
                if (clamped != current)
                {
                    current = clamped;
                    onValueChanged.Invoke(clamped);
                }
            }
        }
    }

    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override void CopyFrom(Component source)
        {
            sprite = ((Image)source).sprite;
            color = ((Image)source).color;
        }
    }

    public class Scrollbar : Behaviour
    {
        public float value { get; set; }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        // console clicks on the map never land on the UI
        public bool IsPointerOverGameObject() => false;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // the named scene replaces the current one at the end of the frame
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}
