// Stand-in for the Unity engine's UI, TextMeshPro and profiling: state only, no drawing.
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private UnityAction calls;

        public void AddListener(UnityAction call)
        {
            calls += call;
        }

        public void RemoveListener(UnityAction call)
        {
            calls -= call;
        }

        public void Invoke()
        {
            calls?.Invoke();
        }
    }

    public class UnityEvent<T0>
    {
        private UnityAction<T0> calls;

        public void AddListener(UnityAction<T0> call)
        {
            calls += call;
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            calls -= call;
        }

        public void Invoke(T0 arg0)
        {
            calls?.Invoke(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        /// <summary>
        /// The button that Select was last called on.
        /// </summary>
        public static Button selected { get; private set; }

        public UnityEvent onClick { get; } = new UnityEvent();

        public void Select()
        {
            selected = this;
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition { get; set; } = 1;
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : MonoBehaviour
    {
        private string value = "";

        public UnityEvent<string> onValueChanged { get; } = new UnityEvent<string>();
        public int caretPosition { get; set; }
        public bool isFocused { get; private set; }

        /// <summary>
        /// A change raises onValueChanged.
        /// </summary>
        public string text
        {
            get => value;
            set
            {
                if (this.value == value)
                    return;

                this.value = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>
        /// Focus is given at once here. Unity's TMP_InputField only marks the field to activate on
        /// its next update.
        /// </summary>
        public void ActivateInputField()
        {
            isFocused = true;
        }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}
