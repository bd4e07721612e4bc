// The Player plays the engine's part: each scene laid out in code, as a scene file would hold it (objects,
// components, serialized field values set by name as the inspector does). Sprites and clips are blank
// placeholders with names; clips have a length.
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Each builder creates objects with Obj, attaches components with Add and fills serialized
    /// fields by name with Set, as a scene file would. When a build runs inside Engine.BuildScene,
    /// Awake is held back until the builder returns, so fields set late, like the Set calls that
    /// end BuildGame, are in place before any script wakes.
    /// </summary>
    public static class Scenes
    {
        public const string Menu = "Menu";
        public const string Game = "Game";
        public const string GoodEnding = "GoodEnding";
        public const string BadEnding = "BadEnding";
        public const string DropdownSample = "DropdownSample";

        public static void Register()
        {
            // The two ending scenes share BuildEnding and differ only in the art sprite name each
            // lambda passes.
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
            // The fader's black Image sits on the fader's own object and is handed in as
            // fadeImage.
            Add<SceneFader>(fader, ("fadeImage", BlackImage(fader)));
            GameObject title = Obj("Title", 0f, 3f);
            Renderer(title, "title");
            // The Volume object shares the Title's position, and both are handed to the Settings
            // button below as settingsObject and mainObject.
            GameObject volume = Obj("Volume", 0f, 3f);
            Add<VolumeSlider>(volume, ("slider", Add<Slider>(volume)));

            SpriteButton<PlayButton>("Play", 0f, 0.5f, ("sceneName", Game));
            SpriteButton<ExitButton>("Exit", 0f, -1.5f);
            GameObject settings = SpriteButton<SettingsButton>("Settings", 0f, -3.5f, ("settingsObject", volume), ("mainObject", title));
            // SpriteButton creates the script internally, so the collider field, which here holds
            // the button's own GameObject, is set afterwards on the component fetched back.
            Set(settings.GetComponent<SettingsButton>(), "collider", settings);

            EndingsText(-6.5f, 4.2f);
        }

        private static void BuildGame()
        {
            // This camera starts at y 2 with size 6. The SetCamera stage below carries position
            // (0, 0), size 5 and a 1.5 second duration.
            Camera cam = MainCamera(0f, 2f);
            cam.orthographicSize = 6f;
            // CameraSetter gets both the camera and its controller, which sit on the same object.
            CameraControler controler = Add<CameraControler>(cam.gameObject);
            CameraSetter cameraSetter = Add<CameraSetter>(cam.gameObject, ("targetCamera", cam), ("cameraController", controler));

            GameObject fader = Obj("Fader2", 0f, 0f);
            Add<SceneFader2>(fader, ("fadeImage", BlackImage(fader)));

            GameObject sequence = Obj("Sequence", 0f, 0f);
            AudioSource voice = Add<AudioSource>(sequence);
            MainGameManager main = Add<MainGameManager>(sequence);
            // The manager is added disabled because the engine runs Start and Update only for
            // enabled scripts, so the sequence waits. HideCanvasOnClick on the Intro receives it
            // as scriptToEnable, together with the intro Canvas.
            main.enabled = false;
            GameObject intro = Obj("Intro", 0f, 2f);
            Add<HideCanvasOnClick>(intro, ("canvasToHide", Add<Canvas>(intro)), ("scriptToEnable", main));

            // The four colored props sit 1.6 apart, from x -2.4 to 2.4, all at y 0.3 (set in
            // ColoredProp).
            GameObject blue = ColoredProp("Blue", -2.4f);
            GameObject red = ColoredProp("Red", -0.8f);
            GameObject green = ColoredProp("Green", 0.8f);
            GameObject orange = ColoredProp("Orange", 2.4f);
            // The array order Blue, Red, Green, Orange gives the indices 0 to 3 that QuizAnswer
            // returns. The same array instance goes to both the memory game and the quiz.
            MemoryButton[] buttons =
            {
                blue.GetComponent<MemoryButton>(), red.GetComponent<MemoryButton>(),
                green.GetComponent<MemoryButton>(), orange.GetComponent<MemoryButton>()
            };
            GameManager memory = Add<GameManager>(sequence, ("buttons", buttons), ("wrongSound", Clip("wrong", 0.5f)));

            // Ten clips, named question_1 to question_10, each 1.5 seconds long. Answer i is i %
            // 4, so the answers run 0, 1, 2, 3, 0, 1, 2, 3, 0, 1, that is Blue, Red, Green,
            // Orange, Blue and so on.
            AudioClip[] questions = new AudioClip[QuizQuestions];
            List<int> answers = new List<int>();
            for (int i = 0; i < QuizQuestions; i++)
            {
                questions[i] = Clip("question_" + (i + 1), 1.5f);
                answers.Add(QuizAnswer(i));
            }
            // Field names are passed exactly as the scripts declare them. A name that matches no
            // field makes Set throw, and the build stops.
            QuestManager quiz = Add<QuestManager>(sequence, ("sounds_spisock", questions), ("tru", answers),
                ("sounds_true", Clip("right", 0.5f)), ("sounds_false", Clip("wrong", 0.5f)), ("buttons", buttons));

            GameObject clock = Obj("Clock", 6f, 3.5f);
            // Three sets of ten digit sprites, one set per field.
            Clock clockScript = Add<Clock>(clock, ("spritesNormal", Digits("digit_")), ("spritesHalfSec", Digits("digit_half_")),
                ("spritesTenths", Digits("digit_tenth_")));
            // Four digit renderers, empty at first, sit at x 5.4, 5.8, 6.2 and 6.6 and go into the
            // clock fields digit0 to digit3.
            for (int i = 0; i < 4; i++)
            {
                Set(clockScript, "digit" + i, Renderer(Obj("ClockDigit" + i, 5.4f + 0.4f * i, 3.5f), null));
            }

            // The text renderer starts disabled and empty. FinalButton receives it as
            // textRenderer, together with the text sprites.
            GameObject finalText = Obj("FinalText", 0f, -1.6f);
            SpriteRenderer textRenderer = Renderer(finalText, null);
            textRenderer.enabled = false;
            // The final button is a full Prop, so it gets a collider, a drag script and a
            // ButtonSpawner. Its sprite starts as final_blue, the same art FinalButton receives as
            // blueSprite.
            GameObject final = Prop("FinalButton", 0f, -1f, "final_blue");
            Add<FinalButton>(final, ("blueSprite", Art("final_blue")), ("orangeSprite", Art("final_orange")),
                ("redSprite", Art("final_red")), ("greenSprite", Art("final_green")), ("waitSprite", Art("text_wait")),
                ("dontPressSprite", Art("text_dont_press")), ("blankTextSprite", Art("text_blank")),
                ("sr", final.GetComponent<SpriteRenderer>()), ("textRenderer", textRenderer), ("col", final.GetComponent<Collider2D>()),
                ("pressSound", Clip("final_press", 0.3f)), ("pressSprite_r", Art("final_red_pressed")),
                ("pressSprite_b", Art("final_blue_pressed")), ("pressSprite_g", Art("final_green_pressed")),
                ("pressSprite_o", Art("final_orange_pressed")));
            FinalGameManager finalGame = Add<FinalGameManager>(sequence, ("clock", clockScript), ("button", final.GetComponent<FinalButton>()));

            // The rules sheet starts hidden, with its renderer disabled, and is handed to the
            // Rules prop's script as Rulse.
            GameObject sheet = Obj("RulesSheet", 0f, 0.5f);
            Renderer(sheet, "rules_sheet").enabled = false;
            GameObject rules = Prop("Rules", 1.5f, 1.2f, "rules");
            Add<RulesNewMonoBehaviourScript>(rules, ("Rulse", sheet));

            // The PC prop's script receives its own renderer as sr and carries GoodEnding as
            // cutscene.
            GameObject pc = Prop("PC", 0f, -0.5f, "pc");
            Add<ClickToLoadScene>(pc, ("sr", pc.GetComponent<SpriteRenderer>()), ("normalSprite", Art("pc")),
                ("hoverSprite", Art("pc_hover")), ("pressSound", Clip("click", 0.2f)), ("cutscene", GoodEnding));

            GameObject lamp = Obj("Lamp", 0f, 4f);
            // The lamp's SpriteToggle is referenced by both the ShowSprite and the HideSprite
            // stages below.
            SpriteToggle lampToggle = Add<SpriteToggle>(lamp, ("sr", Renderer(lamp, "lamp_light")));

            // The pause panel's object goes to escButton as settingsObject. The Pause button has a
            // 1 by 1 box near the top right, at (8.2, 4.5).
            GameObject panel = Obj("PausePanel", 0f, 0f);
            Add<Canvas>(panel);
            GameObject pause = Obj("Pause", 8.2f, 4.5f);
            Box(pause, 1f, 1f);
            Add<escButton>(pause, ("sr", Renderer(pause, null)), ("normalSprite", Art("pause")), ("hoverSprite", Art("pause_hover")),
                ("pressSound", Clip("click", 0.2f)), ("settingsObject", panel));

            // Each stage sets only the fields written beside its type; the others keep their
            // defaults. The four colored spawn stages come before the memory and quiz stages, and
            // their despawn stages come after. The fade stage's times add up to 0.5 + 0.5 + 1 +
            // 0.5 = 2.5 seconds.
            List<MainGameManager.Stage> stages = new List<MainGameManager.Stage>
            {
                new MainGameManager.Stage { type = MainGameManager.StageType.Phrase, phrase = Clip("phrase_intro", 2f) },
                new MainGameManager.Stage
                {
                    type = MainGameManager.StageType.SetCamera, cameraPosition = new Vector2(0f, 0f), cameraSize = 5f, cameraMoveDuration = 1.5f
                },
                new MainGameManager.Stage { type = MainGameManager.StageType.ShowSprite, spriteToggle = lampToggle },
                new MainGameManager.Stage { type = MainGameManager.StageType.spawnerRules },
                new MainGameManager.Stage { type = MainGameManager.StageType.Phrase, phrase = Clip("phrase_rules", 3f) },
                new MainGameManager.Stage { type = MainGameManager.StageType.DespawnRules },
                new MainGameManager.Stage { type = MainGameManager.StageType.SpawnBlue },
                new MainGameManager.Stage { type = MainGameManager.StageType.SpawnRed },
                new MainGameManager.Stage { type = MainGameManager.StageType.SpawnGreen },
                new MainGameManager.Stage { type = MainGameManager.StageType.SpawnOrange },
                new MainGameManager.Stage { type = MainGameManager.StageType.MemoryGame },
                new MainGameManager.Stage { type = MainGameManager.StageType.QuestGame },
                new MainGameManager.Stage { type = MainGameManager.StageType.DespawnBlue },
                new MainGameManager.Stage { type = MainGameManager.StageType.DespawnRed },
                new MainGameManager.Stage { type = MainGameManager.StageType.DespawnGreen },
                new MainGameManager.Stage { type = MainGameManager.StageType.DespawnOrange },
                new MainGameManager.Stage { type = MainGameManager.StageType.SpawnFinal },
                new MainGameManager.Stage { type = MainGameManager.StageType.FinalGame },
                new MainGameManager.Stage { type = MainGameManager.StageType.DespawnFinal },
                new MainGameManager.Stage
                {
                    type = MainGameManager.StageType.FadeToScene2, delayBefore = 0.5f, fadeInSeconds = 0.5f, holdBlackSeconds = 1f, fadeOutSeconds = 0.5f
                },
                new MainGameManager.Stage { type = MainGameManager.StageType.HideSprite, spriteToggle = lampToggle },
                new MainGameManager.Stage { type = MainGameManager.StageType.SpawnPC }
            };
            // These references are set last because every object they point to (managers,
            // spawners, despawners, voice source, stages) exists by now. The names must match the
            // fields exactly as written.
            Set(main, "gameManager", memory);
            Set(main, "questManager", quiz);
            Set(main, "finalGameManager", finalGame);
            Set(main, "spawnerBlue", blue.GetComponent<ButtonSpawner>());
            Set(main, "spawnerRed", red.GetComponent<ButtonSpawner>());
            Set(main, "spawnerGreen", green.GetComponent<ButtonSpawner>());
            Set(main, "spawnerOrange", orange.GetComponent<ButtonSpawner>());
            Set(main, "spawnerFinal", final.GetComponent<ButtonSpawner>());
            Set(main, "spawnerPC", pc.GetComponent<ButtonSpawner>());
            Set(main, "spawnerRules", rules.GetComponent<ButtonSpawner>());
            // Despawner adds each ButtonDespawner here, on the same prop as its ButtonSpawner.
            Set(main, "despawnerBlue", Despawner(blue));
            Set(main, "despawnerRed", Despawner(red));
            Set(main, "despawnerGreen", Despawner(green));
            Set(main, "despawnerOrange", Despawner(orange));
            Set(main, "depawnerFinal", Despawner(final));
            Set(main, "despawnerRules", Despawner(rules));
            Set(main, "voiceSource", voice);
            Set(main, "cameraSetter", cameraSetter);
            Set(main, "stages", stages);
            Set(main, "badEndingSound", Clip("bad_ending", 2f));
            // The bad ending is given to the manager as a scene name, while the good ending is
            // reached through the PC prop's cutscene field.
            Set(main, "badEndingScene", BadEnding);
        }

        /// <summary>The quiz's question clips, and the right button (0 Blue, 1 Red, 2 Green, 3 Orange) for each.</summary>
        public const int QuizQuestions = 10;

        /// <summary>
        /// Example: question 5 (index 4) gives 4 % 4 = 0, which is Blue.
        /// </summary>
        public static int QuizAnswer(int question)
        {
            return question % 4;
        }

        private static void BuildEnding(string art)
        {
            // Both endings show the endings counter at the same top-left spot as the menu.
            MainCamera(0f, 0f);
            EndingsText(-6.5f, 4.2f);
            GameObject artObject = Obj("Art", 0f, 0f);
            // The ending art starts hidden.
            SpriteRenderer artRenderer = Renderer(artObject, art);
            artRenderer.enabled = false;
            GameObject subtitles = Obj("Subtitles", 0f, -4f);
            Canvas canvas = Add<Canvas>(subtitles);

            // SpriteButton returns the GameObject, so the script has to be fetched back. It is
            // disabled so that the engine holds its Start and Update until something enables it.
            ClickToLoadScene toMenu = SpriteButton<ClickToLoadScene>("BackToMenu", 6.5f, -4f, ("cutscene", Menu))
                .GetComponent<ClickToLoadScene>();
            toMenu.enabled = false;

            // TimedReveal is given the hidden art, the subtitle canvas, the disabled back button
            // and a delay of 3 seconds.
            Add<TimedReveal>(Obj("Reveal", 0f, 0f), ("spriteToEnable", artRenderer), ("canvasToDisable", canvas),
                ("scriptToEnable", toMenu), ("delaySeconds", 3f));
        }

        private static void BuildDropdownSample()
        {
            MainCamera(0f, 0f);
            TextMeshProUGUI text = Add<TextMeshProUGUI>(Obj("Text", 0f, 2f));
            TMP_Dropdown without = Add<TMP_Dropdown>(Obj("DropdownWithoutPlaceholder", -3f, 0f));
            TMP_Dropdown with = Add<TMP_Dropdown>(Obj("DropdownWithPlaceholder", 3f, 0f));
            // Only the second dropdown is set to -1; the first keeps its default value.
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

        /// <summary>
        /// Fields are set in the order given, right after AddComponent. A later tuple for the same
        /// field overwrites an earlier one.
        /// </summary>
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
            // The search covers public and non-public instance fields of the component's own type,
            // but a private field declared in a base class is not found. A missing field throws
            // MissingFieldException naming the type and the field.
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

        /// <summary>
        /// A prop of the table: its sprite, a collider sized for DragAndDropPhysics' small scale, drag, and a
        /// ButtonSpawner that drops it onto its own table point. The scripts after the spawner wake when it lands.
        /// </summary>
        private static GameObject Prop(string name, float x, float y, string sprite)
        {
            GameObject go = Obj(name, x, y);
            // At scale 0.06 the 14 by 14 box spans 14 × 0.06 = 0.84 world units a side. The
            // spawner's targetPosition is the prop's own starting point.
            go.transform.localScale = new Vector3(0.06f, 0.06f, 1f);
            Renderer(go, sprite);
            Box(go, 14f, 14f);
            DragAndDropPhysics drag = Add<DragAndDropPhysics>(go);
            Add<ButtonSpawner>(go, ("button", go), ("dragScript", drag), ("targetPosition", new Vector2(x, y)));
            return go;
        }

        /// <summary>The ButtonDespawner that takes a prop off the table again.</summary>
        private static ButtonDespawner Despawner(GameObject prop)
        {
            // The despawner shares the prop's DragAndDropPhysics with its spawner.
            return Add<ButtonDespawner>(prop, ("button", prop), ("dragScript", prop.GetComponent<DragAndDropPhysics>()));
        }

        /// <summary>A colored prop shared by the memory game and the quiz, with its own sound.</summary>
        private static GameObject ColoredProp(string name, float x)
        {
            // The art name is the lowercased name: "Blue" gives blue, blue_pressed, blue_lit and
            // the sound note_blue.
            string art = name.ToLowerInvariant();
            GameObject go = Prop(name, x, 0.3f, art);
            Add<MemoryButton>(go, ("sr", go.GetComponent<SpriteRenderer>()), ("normalSprite", Art(art)),
                ("pressedSprite", Art(art + "_pressed")), ("highlightSprite", Art(art + "_lit")), ("sound", Clip("note_" + art, 0.4f)));
            return go;
        }

        private static Sprite[] Digits(string prefix)
        {
            // Sprite i is named prefix followed by i, for example digit_half_7.
            Sprite[] digits = new Sprite[10];
            for (int i = 0; i < 10; i++)
            {
                digits[i] = Art(prefix + i);
            }
            return digits;
        }

        private static Camera MainCamera(float x, float y)
        {
            GameObject go = new GameObject("Main Camera");
            // The camera sits at depth -10, in front of the objects at depth 0. Size 5 is the
            // default that the Game scene raises to 6.
            go.transform.position = new Vector3(x, y, -10f);
            Camera cam = go.AddComponent<Camera>();
            cam.orthographicSize = 5f;
            return cam;
        }

        private static SpriteRenderer Renderer(GameObject go, string sprite)
        {
            SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
            // A null name leaves the renderer with no sprite; the clock digits, the final text and
            // the sprite buttons start this way.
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

        /// <summary>A sprite button: its renderer, normal and hover sprites, press sound and collider.</summary>
        private static GameObject SpriteButton<T>(string name, float x, float y, params (string, object)[] fields) where T : Component, new()
        {
            GameObject go = Obj(name, x, y);
            // The box is 3 by 1 at the object's unit scale. Sprites follow the lowercased name:
            // "Play" gives play and play_hover. The extra fields are applied after the common
            // ones, so they can replace any of them.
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
            // The counter sits at (-6.5, 4.2) and is told the names of both ending scenes.
            Add<EndingDisplay>(endings, ("progressText", Add<TextMeshProUGUI>(endings)),
                ("goodEndingSceneName", GoodEnding), ("badEndingSceneName", BadEnding));
        }
    }
}
