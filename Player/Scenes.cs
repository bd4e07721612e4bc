// The Player plays the engine's part: each scene laid out in code, as a scene file would hold it (objects,
// components, serialized field values set by name as the inspector does). Sprites and clips are blank
// placeholders with names; clips have a length.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static class Scenes
    {
        public const string Menu = "Menu";
        public const string Game = "Game";
        public const string GoodEnding = "GoodEnding";
        public const string BadEnding = "BadEnding";
        public const string DropdownSample = "DropdownSample";

        public static void Register()
        {
            SceneManager.Register(Menu, BuildMenu);
            SceneManager.Register(Game, BuildGame);
            SceneManager.Register(GoodEnding, () => BuildEnding("art_good"));
            SceneManager.Register(BadEnding, () => BuildEnding("art_bad"));
            SceneManager.Register(DropdownSample, BuildDropdownSample);
        }

        private static void BuildMenu()
        {
            MainCamera(0f, 0f);
            GameObject fader = Obj("Fader", 0f, 0f);
            Add<SceneFader>(fader, ("fadeImage", BlackImage(fader)));
            GameObject title = Obj("Title", 0f, 3f);
            Renderer(title, "title");
            GameObject volume = Obj("Volume", 0f, 3f);
            Add<VolumeSlider>(volume, ("slider", Add<Slider>(volume)));

            SpriteButton<PlayButton>("Play", 0f, 0.5f, ("sceneName", Game));
            SpriteButton<ExitButton>("Exit", 0f, -1.5f);
            GameObject settings = SpriteButton<SettingsButton>("Settings", 0f, -3.5f, ("settingsObject", volume), ("mainObject", title));
            Set(settings.GetComponent<SettingsButton>(), "collider", settings);

            EndingsText(-6.5f, 4.2f);
        }

        private static void BuildGame()
        {
            MainCamera(0f, 0f);
        }

        private static void BuildEnding(string art)
        {
            MainCamera(0f, 0f);
            EndingsText(-6.5f, 4.2f);
            GameObject artObject = Obj("Art", 0f, 0f);
            SpriteRenderer artRenderer = Renderer(artObject, art);
            artRenderer.enabled = false;
            GameObject subtitles = Obj("Subtitles", 0f, -4f);
            Canvas canvas = Add<Canvas>(subtitles);

            GameObject back = Obj("BackToMenu", 6.5f, -4f);
            Box(back, 3f, 1f);
            ClickToLoadScene toMenu = Add<ClickToLoadScene>(back, ("sr", Renderer(back, null)), ("normalSprite", Art("back")),
                ("hoverSprite", Art("back_hover")), ("pressSound", Clip("click", 0.2f)), ("cutscene", Menu));
            toMenu.enabled = false;

            Add<TimedReveal>(Obj("Reveal", 0f, 0f), ("spriteToEnable", artRenderer), ("canvasToDisable", canvas),
                ("scriptToEnable", toMenu), ("delaySeconds", 3f));
        }

        private static void BuildDropdownSample()
        {
            MainCamera(0f, 0f);
            TextMeshProUGUI text = Add<TextMeshProUGUI>(Obj("Text", 0f, 2f));
            TMP_Dropdown without = Add<TMP_Dropdown>(Obj("DropdownWithoutPlaceholder", -3f, 0f));
            TMP_Dropdown with = Add<TMP_Dropdown>(Obj("DropdownWithPlaceholder", 3f, 0f));
            with.value = -1;
            Add<DropdownSample>(Obj("Sample", 0f, -2f), ("text", text), ("dropdownWithoutPlaceholder", without),
                ("dropdownWithPlaceholder", with));
        }

        // ───────── helpers ─────────

        private static GameObject Obj(string name, float x, float y)
        {
            GameObject go = new GameObject(name);
            go.transform.position = new Vector3(x, y, 0f);
            return go;
        }

        private static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component, new()
        {
            T component = go.AddComponent<T>();
            foreach ((string field, object value) in fields)
            {
                Set(component, field, value);
            }
            return component;
        }

        /// <summary>As the inspector does: sets a serialized field by its name.</summary>
        private static void Set(object target, string field, object value)
        {
            FieldInfo info = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?? throw new MissingFieldException(target.GetType().Name, field);
            info.SetValue(target, value);
        }

        private static Sprite Art(string name)
        {
            return new Sprite(name);
        }

        private static AudioClip Clip(string name, float length)
        {
            return new AudioClip(name, length);
        }

        private static Camera MainCamera(float x, float y)
        {
            GameObject go = new GameObject("Main Camera");
            go.transform.position = new Vector3(x, y, -10f);
            Camera cam = go.AddComponent<Camera>();
            cam.orthographicSize = 5f;
            return cam;
        }

        private static SpriteRenderer Renderer(GameObject go, string sprite)
        {
            SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
            sr.sprite = sprite == null ? null : Art(sprite);
            return sr;
        }

        private static BoxCollider2D Box(GameObject go, float width, float height)
        {
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            return box;
        }

        private static Image BlackImage(GameObject go)
        {
            Image image = go.AddComponent<Image>();
            image.color = Color.black;
            return image;
        }

        /// <summary>A sprite button of the menu: its renderer, normal and hover sprites, press sound and collider.</summary>
        private static GameObject SpriteButton<T>(string name, float x, float y, params (string, object)[] fields) where T : Component, new()
        {
            GameObject go = Obj(name, x, y);
            Box(go, 3f, 1f);
            string art = name.ToLowerInvariant();
            T button = Add<T>(go, ("sr", Renderer(go, null)), ("normalSprite", Art(art)), ("hoverSprite", Art(art + "_hover")),
                ("pressSound", Clip("click", 0.2f)));
            foreach ((string field, object value) in fields)
            {
                Set(button, field, value);
            }
            return go;
        }

        private static void EndingsText(float x, float y)
        {
            GameObject endings = Obj("Endings", x, y);
            Add<EndingDisplay>(endings, ("progressText", Add<TextMeshProUGUI>(endings)),
                ("goodEndingSceneName", GoodEnding), ("badEndingSceneName", BadEnding));
        }
    }
}
