// Stand-in for the Unity engine: the frame loop. It calls the scripts' private Awake, Start, Update and
// OnMouseDown, resumes coroutines and Invokes, and applies Destroy and scene loads at the end of a frame.
// Tick, Reset, Find and Objects are the hooks the Player uses to drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Frames a game second.</summary>
        public const int FramesPerSecond = 60;

        /// <summary>Fixed frame step.</summary>
        public const float FrameTime = 1f / FramesPerSecond;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static bool building;

        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Unity's frames follow the real frame rate and vary in length; here every frame lasts
        /// exactly 1/60 s, so timed waits and Invokes land on whole frames.
        /// </summary>
        internal static int Frame { get; private set; }

        /// <summary>Game time in seconds, counted in whole frames.</summary>
        internal static double Now => (double)Frame / FramesPerSecond;

        /// <summary>The live objects, active or not, in the order they were made.</summary>
        public static IEnumerable<GameObject> Objects => objects.Where(o => !o.destroyed).ToList();

        public static GameObject Find(string name)
        {
            return Objects.LastOrDefault(o => o.name == name);
        }

        /// <summary>The scripts on an object, for the Player's listener calls.</summary>
        public static IEnumerable<MonoBehaviour> ScriptsOf(GameObject go)
        {
            return go.components.OfType<MonoBehaviour>().ToList();
        }

        /// <summary>Destroys everything and forgets all state, as a fresh start of the program.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                MarkDestroyed(go);
            }
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            toDestroy.Clear();
            Frame = 0;
            SceneManager.Reset();
            PlayerPrefs.Reset();
            Mouse.current = new Mouse();
            Keyboard.current = new Keyboard();
            AudioListener.volume = 1f;
            Application.HasQuit = false;
        }

        /// <summary>Runs one frame: input, Start, OnMouseDown, Update, coroutines, Invokes, end of frame.</summary>
        public static void Tick()
        {
            Frame++;
            Mouse.current.leftButton.NextFrame();
            Keyboard.current.NextFrame();

            List<MonoBehaviour> pending;
            while ((pending = Scripts().Where(s => !s.started && s.enabled).ToList()).Count > 0)
            {
                foreach (MonoBehaviour s in pending.Where(Alive))
                {
                    s.started = true;
                    Call(s, "Start");
                }
            }

            // Every active object whose collider contains the point gets OnMouseDown on all its
            // scripts, whereas Unity sends it only to the object whose collider the mouse ray hits
            // first.
            if (Mouse.current.leftButton.wasPressedThisFrame && Camera.main != null)
            {
                Vector2 point = Camera.main.ScreenToWorldPoint(Mouse.current.position.value);
                foreach (GameObject go in Objects.Where(o => o.activeSelf))
                {
                    Collider2D col = go.GetComponent<Collider2D>();
                    if (col != null && col.OverlapPoint(point))
                    {
                        foreach (MonoBehaviour s in ScriptsOf(go))
                        {
                            Call(s, "OnMouseDown");
                        }
                    }
                }
            }

            foreach (MonoBehaviour s in Scripts().ToList())
            {
                if (Alive(s) && s.enabled && s.started)
                {
                    Call(s, "Update");
                }
            }

            foreach (Coroutine co in coroutines.ToList())
            {
                if (!co.done && Frame > co.yieldFrame && Now >= co.resumeAt - 1e-6)
                {
                    Step(co);
                }
            }
            coroutines.RemoveAll(c => c.done);

            foreach (Invocation inv in invokes.Where(i => Now >= i.at - 1e-6).ToList())
            {
                invokes.Remove(inv);
                if (Alive(inv.owner))
                {
                    Call(inv.owner, inv.method);
                }
            }

            EndOfFrame();
        }

        private static void EndOfFrame()
        {
            while (toDestroy.Count > 0 || SceneManager.pending != null)
            {
                foreach (Object obj in toDestroy.ToList())
                {
                    toDestroy.Remove(obj);
                    if (obj is Component c && !(obj is Transform))
                    {
                        c.gameObject.components.Remove(c);
                        StopRoutines(c);
                    }
                    MarkDestroyed(obj as GameObject ?? (obj as Component)?.gameObject);
                }
                objects.RemoveAll(o => o.destroyed);

                if (SceneManager.pending != null)
                {
                    string scene = SceneManager.pending;
                    SceneManager.pending = null;
                    foreach (GameObject go in objects.Where(o => !o.keepOnLoad).ToList())
                    {
                        MarkDestroyed(go);
                    }
                    objects.RemoveAll(o => o.destroyed);
                    SceneManager.Build(scene);
                }
            }
        }

        /// <summary>Builds a scene's objects with Awake held back, then wakes them once their fields are set.</summary>
        internal static void BuildScene(Action build)
        {
            int first = objects.Count;
            building = true;
            try
            {
                build();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in objects.Skip(first).ToList())
            {
                Wake(go);
            }
        }

        /// <summary>Calls Awake, once, on each component of an active object, even a disabled one.</summary>
        internal static void Wake(GameObject go)
        {
            if (building)
            {
                return;
            }
            foreach (Component c in go.components.ToList())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (!c.awakened)
                {
                    c.awakened = true;
                    Call(c, "Awake");
                }
            }
        }

        internal static void StopRoutines(Object owner)
        {
            GameObject go = owner as GameObject;
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == owner || (!(go is null) && co.owner.gameObject == go))
                {
                    co.done = true;
                }
            }
            invokes.RemoveAll(i => i.owner == owner || (!(go is null) && i.owner.gameObject == go));
        }

        /// <summary>Runs a coroutine until it yields something to wait for; a yielded IEnumerator runs first to its end.</summary>
        internal static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    co.done = true;
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    co.done = co.stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.yieldFrame = Frame;
                co.resumeAt = top.Current is WaitForSeconds wait ? Now + wait.seconds : 0;
                return;
            }
        }

        private static IEnumerable<MonoBehaviour> Scripts()
        {
            return objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<MonoBehaviour>())
                .Where(s => s.awakened);
        }

        private static bool Alive(Component c)
        {
            return c != null && c.gameObject.activeInHierarchy && c.gameObject.components.Contains(c);
        }

        private static void MarkDestroyed(GameObject go)
        {
            if (go is null)
            {
                return;
            }
            StopRoutines(go);
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
        }

        private static void Call(Component target, string method)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo info))
            {
                info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, Type.EmptyTypes, null);
                methods[(type, method)] = info;
            }
            try
            {
                // Only parameterless methods are found and their return value is dropped. So a
                // Start written as an IEnumerator only returns an unrun enumerator here, while
                // Unity runs it as a coroutine.
                info?.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        private static void Report(Exception e)
        {
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal sealed class Invocation
        {
            public readonly MonoBehaviour owner;
            public readonly string method;
            public readonly double at;

            public Invocation(MonoBehaviour owner, string method, double at)
            {
                this.owner = owner;
                this.method = method;
                this.at = at;
            }
        }
    }
}
