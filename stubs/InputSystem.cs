// Stand-in for the Unity engine's Input System package: keys, the mouse pointer and actions, whose
// states the host sets.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class KeyControl
    {
        private bool isDown;

        /// <summary>
        /// Went down since the last frame ended.
        /// </summary>
        public bool wasPressedThisFrame { get; private set; }

        public bool isPressed
        {
            get => isDown;
            set
            {
                wasPressedThisFrame |= value && !isDown;
                isDown = value;
            }
        }

        internal void EndFrame()
        {
            wasPressedThisFrame = false;
        }
    }

    public class Keyboard
    {
        public static Keyboard current { get; internal set; } = new Keyboard();

        public KeyControl backquoteKey { get; } = new KeyControl();
        public KeyControl enterKey { get; } = new KeyControl();
        public KeyControl leftShiftKey { get; } = new KeyControl();
        public KeyControl rightArrowKey { get; } = new KeyControl();
        public KeyControl upArrowKey { get; } = new KeyControl();
        public KeyControl downArrowKey { get; } = new KeyControl();

        internal void EndFrame()
        {
            foreach (KeyControl key in new[] { backquoteKey, enterKey, leftShiftKey, rightArrowKey, upArrowKey, downArrowKey })
            {
                key.EndFrame();
            }
        }
    }

    public class Vector2Control
    {
        public Vector2 value { get; set; }

        public Vector2 ReadValue()
        {
            return value;
        }
    }

    public class Mouse
    {
        public static Mouse current { get; internal set; } = new Mouse();

        /// <summary>
        /// In screen pixels from the bottom left.
        /// </summary>
        public Vector2Control position { get; } = new Vector2Control();
    }

    public class InputAction
    {
        private float value;

        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public TValue ReadValue<TValue>() where TValue : struct
        {
            return (TValue)(object)value;
        }

        /// <summary>
        /// The host's press: the action takes the value and performed is raised.
        /// </summary>
        public void Perform(float value = 1)
        {
            this.value = value;
            performed?.Invoke(new CallbackContext { performed = true });
        }

        /// <summary>
        /// The host's release: the value goes back to zero and canceled is raised.
        /// </summary>
        public void Cancel()
        {
            value = 0;
            canceled?.Invoke(new CallbackContext { canceled = true });
        }

        public struct CallbackContext
        {
            public bool performed { get; internal set; }
            public bool canceled { get; internal set; }
        }
    }

    public class InputActionAsset
    {
        private readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>();

        public InputAction this[string actionNameOrId] => actions[actionNameOrId];

        public InputAction AddAction(string name)
        {
            return actions[name] = new InputAction();
        }
    }

    public class PlayerInput : MonoBehaviour
    {
        public InputActionAsset actions { get; } = new InputActionAsset();
    }
}

namespace UnityEngine.InputSystem.LowLevel
{
    public struct KeyboardState
    {
    }
}
