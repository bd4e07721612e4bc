// Stand-in for Unity's Input System package: the mouse and keyboard state of the current frame. The Player
// sets what is held (Set, MoveTo); Engine.Tick turns that into this frame's presses and releases.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        Escape,
        R
    }

    public class ButtonControl
    {
        private bool held;
        private bool wanted;

        public bool wasPressedThisFrame { get; private set; }
        public bool wasReleasedThisFrame { get; private set; }

        /// <summary>The Player's hook: hold the button down, or let it go, from the next frame on.</summary>
        public void Set(bool down)
        {
            wanted = down;
        }

        internal void NextFrame()
        {
            wasPressedThisFrame = wanted && !held;
            wasReleasedThisFrame = !wanted && held;
            held = wanted;
        }
    }

    public class KeyControl : ButtonControl
    {
    }

    public class Vector2Control
    {
        public Vector2 value { get; private set; }

        public Vector2 ReadValue()
        {
            return value;
        }

        /// <summary>The Player's hook: where the pointer is, in screen pixels.</summary>
        public void MoveTo(Vector2 position)
        {
            value = position;
        }
    }

    public class Mouse
    {
        public static Mouse current { get; internal set; } = new Mouse();

        public Vector2Control position { get; } = new Vector2Control();
        public ButtonControl leftButton { get; } = new ButtonControl();
    }

    public class Keyboard
    {
        private readonly Dictionary<Key, KeyControl> keys = new Dictionary<Key, KeyControl>();

        public static Keyboard current { get; internal set; } = new Keyboard();

        public KeyControl this[Key key]
        {
            get
            {
                if (!keys.TryGetValue(key, out KeyControl control))
                {
                    control = new KeyControl();
                    keys[key] = control;
                }
                return control;
            }
        }

        public KeyControl rKey => this[Key.R];

        internal void NextFrame()
        {
            foreach (KeyControl control in keys.Values)
            {
                control.NextFrame();
            }
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    /// <summary>Named by VolumeSlider's usings only; the stand-in has no UI event routing.</summary>
    public class InputSystemUIInputModule
    {
    }
}
