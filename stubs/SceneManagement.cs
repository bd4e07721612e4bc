// Stand-in for Unity's scene manager: the Player registers each scene by name with code that lays it out;
// LoadScene takes effect at the end of the frame (Engine.EndOfFrame).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static string active = "";
        internal static string pending;

        /// <summary>The Player's hook: the code that builds a scene's objects and sets their fields.</summary>
        public static void Register(string name, Action build)
        {
            scenes[name] = build;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = active };
        }

        public static void LoadScene(string sceneName)
        {
            if (sceneName == null || !scenes.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pending = sceneName;
        }

        internal static void Build(string name)
        {
            active = name;
            Engine.BuildScene(scenes[name]);
        }

        internal static void Reset()
        {
            scenes.Clear();
            active = "";
            pending = null;
        }
    }
}
