// The Player plays the engine's part: it registers the scenes, runs the frames and turns typed
// commands into mouse and keyboard input for the engine stand-in (stubs/).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Each input is separated by Frames calls because the engine samples buttons once per tick, so
    /// a press and release with no tick between them would never reach a frame.
    /// </summary>
    public static class Runner
    {
        /// <summary>Frames a drag takes to move from the object to its target.</summary>
        private const int DragSteps = 10;

        /// <summary>A fresh start of the game at the named scene.</summary>
        public static void Start(string scene)
        {
            // Reset comes first so objects, coroutines, Invokes, input devices and the quit flag
            // from an earlier run are gone before the scenes are registered and loaded. The engine
            // applies scene loads at the end of a frame, so the two frames give it time to build
            // the scene and then run Start on the new scripts.
            Engine.Reset();
            Scenes.Register();
            SceneManager.LoadScene(scene);
            Frames(2);
        }

        /// <summary>Runs one command; false when the Player should end.</summary>
        public static bool Execute(string line)
        {
            // Splitting drops empty entries, so repeated or leading spaces are harmless. A line
            // with no words does nothing and keeps the Player running.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            // An object's name may hold spaces ("Main Camera"): the longest run of words that names one wins.
            string name = words.Length > 1 ? words[1] : null;
            // Without a longer match, the name is the second word and the arguments start at the
            // third. Example: "click Main Camera" first tries "Main Camera" (end 3). If that
            // object exists, name is "Main Camera" and no arguments remain; otherwise name is
            // "Main", args is ["Camera"] and the click guard rejects the line. The loop never
            // tries a single word, because that is already the default.
            int next = Math.Min(2, words.Length);
            for (int end = words.Length; end > 2; end--)
            {
                string joined = string.Join(" ", words, 1, end - 1);
                if (Engine.Find(joined) != null)
                {
                    name = joined;
                    next = end;
                    break;
                }
            }
            string[] args = words.Skip(next).ToArray();
            // Each guard checks the word counts its action needs. A failed guard falls through to
            // default, which echoes the whole line as unknown.
            switch (words[0])
            {
                case "click" when name != null && args.Length == 0:
                    Click(name);
                    break;
                // Two arguments mean at least four words, so name is never null here. Adding the
                // two parsed numbers lets one NaN test cover both, since the sum is NaN if either
                // fails to parse.
                case "drag" when args.Length == 2 && !float.IsNaN(Number(args[0]) + Number(args[1])):
                    Drag(name, Number(args[0]), Number(args[1]));
                    break;
                case "key" when name != null && args.Length == 0:
                    PressKey(name);
                    break;
                // The seconds sit in the name slot. "wait 0.5" becomes Math.Round(0.5 * 60) = 30
                // frames, and a negative time gives a count the Frames loop never enters.
                case "wait" when name != null && args.Length == 0 && !float.IsNaN(Number(name)):
                    Frames((int)Math.Round(Number(name) * Engine.FramesPerSecond));
                    break;
                case "set" when args.Length == 1:
                    SetValue(name, args[0]);
                    break;
                // The second argument is optional; without it CallMethod looks for a method with
                // no parameters.
                case "call" when args.Length == 1 || args.Length == 2:
                    CallMethod(name, args[0], args.Length == 2 ? args[1] : null);
                    break;
                case "look" when name == null:
                    Look();
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("unknown command: " + line);
                    break;
            }
            // After any other command the Player continues only while the game has not quit;
            // "quit" itself returns false directly.
            return !Application.HasQuit;
        }

        private static float Number(string text)
        {
            // Invariant culture makes "0.5" parse the same under any machine locale. NaN is the
            // failure signal that every caller tests with float.IsNaN.
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : float.NaN;
        }

        private static void Frames(int count)
        {
            // Stops as soon as the game quits, so a long wait does not keep ticking a finished
            // game.
            for (int i = 0; i < count && !Application.HasQuit; i++)
            {
                Engine.Tick();
            }
        }

        private static GameObject Named(string name)
        {
            GameObject go = Engine.Find(name);
            if (go == null)
            {
                Console.WriteLine("no object named " + name);
            }
            return go;
        }

        private static void PointAt(Vector3 world)
        {
            Camera cam = Camera.main;
            // The Vector3 from WorldToScreenPoint converts to Vector2, dropping depth. With no
            // main camera the mouse goes to the screen centre instead of failing.
            Vector2 screen = cam != null ? cam.WorldToScreenPoint(world) : new Vector2(Camera.ScreenWidth / 2f, Camera.ScreenHeight / 2f);
            Mouse.current.position.MoveTo(screen);
        }

        private static void Click(string name)
        {
            GameObject go = Named(name);
            if (go == null)
            {
                return;
            }
            // Move, press and release each get their own frame. The pointer is in place before the
            // press is read, and the press frame is the one where Engine.Tick sees
            // wasPressedThisFrame and sends OnMouseDown.
            PointAt(go.transform.position);
            Frames(1);
            Mouse.current.leftButton.Set(true);
            Frames(1);
            Mouse.current.leftButton.Set(false);
            Frames(1);
        }

        private static void Drag(string name, float x, float y)
        {
            GameObject go = Named(name);
            if (go == null)
            {
                return;
            }
            Vector3 from = go.transform.position;
            PointAt(from);
            Frames(1);
            Mouse.current.leftButton.Set(true);
            Frames(1);
            // The pointer walks in ten equal steps from the start to (x, y), and the last step
            // lands exactly on the target. Example: from (0, 0) to (2, 1), step 5 has t = 0.5 and
            // points at (1, 0.5). Depth is always 0.
            for (int i = 1; i <= DragSteps; i++)
            {
                float t = (float)i / DragSteps;
                PointAt(new Vector3(from.x + (x - from.x) * t, from.y + (y - from.y) * t, 0f));
                Frames(1);
            }
            Mouse.current.leftButton.Set(false);
            Frames(1);
        }

        private static void PressKey(string name)
        {
            // Enum.TryParse also accepts a number such as "999", giving a Key that names no
            // member; IsDefined rejects that. Names are matched case-sensitively.
            if (!Enum.TryParse(name, out Key key) || !Enum.IsDefined(key))
            {
                Console.WriteLine("unknown key " + name);
                return;
            }
            Keyboard.current[key].Set(true);
            Frames(1);
            Keyboard.current[key].Set(false);
            Frames(1);
        }

        private static void SetValue(string name, string value)
        {
            GameObject go = Named(name);
            if (go == null)
            {
                return;
            }
            Slider slider = go.GetComponent<Slider>();
            TMP_Dropdown dropdown = go.GetComponent<TMP_Dropdown>();
            // When an object has both, a numeric value goes to the slider; the dropdown accepts
            // only a whole number. The printed value is read back from the component after the
            // assignment.
            if (slider != null && !float.IsNaN(Number(value)))
            {
                slider.value = Number(value);
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} slider {1:F2}", name, slider.value));
            }
            else if (dropdown != null && int.TryParse(value, out int option))
            {
                dropdown.value = option;
                Console.WriteLine(name + " dropdown " + dropdown.value);
            }
            else
            {
                Console.WriteLine(name + " has no slider or dropdown for " + value);
                return;
            }
            // A frame follows only a successful change, giving the scripts an Update in which to
            // react.
            Frames(1);
        }

        /// <summary>What a listener wired in the inspector does: calls a public method of a script on the object.</summary>
        private static void CallMethod(string name, string method, string arg)
        {
            GameObject go = Named(name);
            if (go == null)
            {
                return;
            }
            // Scripts are searched in component order, and the first public instance method with
            // this name and parameter count wins. Only that one is called.
            int count = arg == null ? 0 : 1;
            foreach (MonoBehaviour script in Engine.ScriptsOf(go))
            {
                MethodInfo info = script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == count);
                if (info != null)
                {
                    try
                    {
                        // The text argument is converted to the parameter's type in invariant
                        // culture, so a float parameter receives 0.5 from "0.5".
                        object[] args = count == 0 ? null
                            : new[] { Convert.ChangeType(arg, info.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
                        info.Invoke(script, args);
                    }
                    catch (Exception e)
                    {
                        // Invoke wraps the method's own exception, so its inner message is shown;
                        // a failed conversion has no inner exception and shows its own message.
                        // Either way a frame still runs.
                        Console.WriteLine("Error: " + name + "." + method + ": " + (e.InnerException ?? e).Message);
                    }
                    Frames(1);
                    return;
                }
            }
            Console.WriteLine(name + " has no public method " + method);
        }

        /// <summary>The active scene's name, then each active object: name, position and what it shows.</summary>
        private static void Look()
        {
            Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
            // Only objects whose own active flag is set are listed, in creation order. Each
            // component present adds one phrase, with numbers shown to two decimals.
            foreach (GameObject go in Engine.Objects.Where(o => o.activeSelf))
            {
                Vector3 p = go.transform.position;
                string line = string.Format(CultureInfo.InvariantCulture, "  {0} ({1:F2}, {2:F2})", go.name, p.x, p.y);
                SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                if (sr != null && sr.enabled && sr.sprite != null)
                {
                    line += " sprite " + sr.sprite.name;
                }
                Canvas canvas = go.GetComponent<Canvas>();
                if (canvas != null)
                {
                    line += canvas.enabled ? " canvas on" : " canvas off";
                }
                Image image = go.GetComponent<Image>();
                if (image != null)
                {
                    line += image.enabled ? string.Format(CultureInfo.InvariantCulture, " image alpha {0:F2}", image.color.a) : " image off";
                }
                TextMeshProUGUI text = go.GetComponent<TextMeshProUGUI>();
                if (text != null)
                {
                    // Newlines are escaped so each object stays on one output line.
                    line += " text \"" + text.text.Replace("\n", "\\n") + "\"";
                }
                Slider slider = go.GetComponent<Slider>();
                if (slider != null)
                {
                    line += string.Format(CultureInfo.InvariantCulture, " slider {0:F2}", slider.value);
                }
                TMP_Dropdown dropdown = go.GetComponent<TMP_Dropdown>();
                if (dropdown != null)
                {
                    line += " dropdown " + dropdown.value;
                }
                Console.WriteLine(line);
            }
        }
    }
}
