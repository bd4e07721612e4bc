/*
 * Runs the stages list from the Inspector as one coroutine, so each stage finishes before the next
 * begins. Phrase stages wait out their clip, and mini-game stages start a manager and wait for its
 * OnGameFinished callback. Spawn and despawn stages wait for a spawner or despawner event, and
 * fade and camera stages wait on SceneFader2 or CameraSetter. The mini-game callbacks add errors
 * into totalErrors. The FinalGame stage compares that total with finalErrorThreshold and either
 * continues or plays a sound, loads the bad-ending scene and stops. Start needs all three game
 * managers assigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Главный менеджер: прогоняет последовательность этапов (фразы, мини-игры).
/// После финальной мини-игры подсчитывает ошибки и при их избытке грузит плохую концовку.
/// </summary>
public class MainGameManager : MonoBehaviour
{
    [Header("Менеджеры мини-игр")]
    [SerializeField] private GameManager gameManager;
    [SerializeField] private QuestManager questManager;
    [SerializeField] private FinalGameManager finalGameManager;

    /// <summary>
    /// RunSequence maps each Spawn stage type to one of these fields. A stage whose field is empty
    /// logs an error and is skipped rather than waited on.
    /// </summary>
    [Header("Спавнеры объектов (по одному на каждый)")]
    [SerializeField] private ButtonSpawner spawnerBlue;
    [SerializeField] private ButtonSpawner spawnerRed;
    [SerializeField] private ButtonSpawner spawnerGreen;
    [SerializeField] private ButtonSpawner spawnerOrange;
    [SerializeField] private ButtonSpawner spawnerFinal;
    [SerializeField] private ButtonSpawner spawnerPC;
    [SerializeField] private ButtonSpawner spawnerRules;

    /// <summary>
    /// Despawn stage types map to these fields the same way, and DespawnFinal uses depawnerFinal.
    /// </summary>
    [Header("Деспавнеры объектов (по одному на каждый)")]
    [SerializeField] private ButtonDespawner despawnerBlue;
    [SerializeField] private ButtonDespawner despawnerRed;
    [SerializeField] private ButtonDespawner despawnerGreen;
    [SerializeField] private ButtonDespawner despawnerOrange;
    [SerializeField] private ButtonDespawner depawnerFinal;
    [SerializeField] private ButtonDespawner despawnerRules;

    [Header("Аудио для фраз")]
    [SerializeField] private AudioSource voiceSource;

    [Header("Камера")]
    [SerializeField] private CameraSetter cameraSetter;

    // =======================================================
    // ПОСЛЕДОВАТЕЛЬНОСТЬ ЭТАПОВ
    // =======================================================
    public enum StageType
    {
        /// <summary>
        /// Each value has its own case in RunSequence's switch. A new value also needs a case
        /// there, or stages of that type do nothing and the sequence moves on.
        /// </summary>
        Phrase,
        MemoryGame,
        QuestGame,
        FinalGame,
        SpawnBlue,
        SpawnRed,
        SpawnGreen,
        SpawnOrange,
        SpawnFinal,
        SpawnPC,
        spawnerRules,
        DespawnBlue,
        DespawnRed,
        DespawnGreen,
        DespawnOrange,
        DespawnFinal,
        DespawnRules,
        FadeToScene2,
        SetCamera,
        ShowSprite,
        HideSprite
    }

    /// <summary>
    /// One entry in the sequence. Only the fields for its type are read, so a Phrase stage, for
    /// example, uses phrase and ignores the fade and camera values.
    /// </summary>
    [Serializable]
    public class Stage
    {
        public StageType type;

        [Tooltip("Только для Phrase: какая фраза играется")]
        public AudioClip phrase;

        [Header("Только для FadeToScene2")]
        [Tooltip("Сколько секунд ждать перед затемнением (экран обычный)")]
        public float delayBefore;

        /// <summary>
        /// Only SetCamera stages read this; it is passed to CameraSetter.ApplyCamera as the move
        /// duration.
        /// </summary>
        [Tooltip("0 = мгновенно, иначе плавно за N сек")]
        public float cameraMoveDuration;

        [Header("Только для ShowSprite / HideSprite")]
        [Tooltip("Объект со скриптом SpriteToggle")]
        public SpriteToggle spriteToggle;

        /// <summary>
        /// FadeToScene2 stages pass delayBefore, fadeInSeconds, holdBlackSeconds and
        /// fadeOutSeconds, in that order, to SceneFader2.FadeOutIn.
        /// </summary>
        [Tooltip("Сколько секунд идёт затемнение")]
        public float fadeInSeconds = 0.5f;
        
        [Tooltip("Сколько секунд держится чёрный экран")]
        public float holdBlackSeconds = 1f;
        
        [Tooltip("Сколько секунд идёт проявление")]
        public float fadeOutSeconds = 0.5f;

        [Header("Только для SetCamera")]
        public Vector2 cameraPosition = Vector2.zero;
        public float cameraZ = -10f;
        public float cameraSize = 5f;
    }
    [Header("Последовательность этапов")]
    [SerializeField] private List<Stage> stages = new List<Stage>();

    [Header("Плохая концовка (если ошибок много)")]
    [Tooltip("Больше этого числа — плохая концовка")]
    [SerializeField] private int finalErrorThreshold = 2;
    [Tooltip("Звук, который играет перед загрузкой плохой сцены")]
    [SerializeField] private AudioClip badEndingSound;
    [Tooltip("Сцена плохой концовки")]
    [SerializeField] private string badEndingScene = "BadEnding";

    // =======================================================
    // ВНУТРЕННЕЕ СОСТОЯНИЕ
    // =======================================================
    private int totalErrors;
    /// <summary>
    /// Index of the stage being run. It advances only after that stage's coroutine has completed.
    /// </summary>
    private int currentStageIndex;
    /// <summary>
    /// True from the start of RunSequence until every stage has run. It stays true if the bad
    /// ending ends the sequence early.
    /// </summary>
    public bool IsRunning => isRunning;
    private bool isRunning;

    // Статус мини-игр
    private bool memoryDone;
    /// <summary>
    /// Each of these flags is cleared by its Wait method and set by the matching OnGameFinished
    /// handler, which ends that wait.
    /// </summary>
    private bool questDone;
    private bool finalDone;

    private void Start()
    {
        // Если voiceSource не назначен — берём свой же или создаём
        if (voiceSource == null)
        {
            voiceSource = GetComponent<AudioSource>();
            if (voiceSource == null)
                voiceSource = gameObject.AddComponent<AudioSource>();
            // Only the fallback source gets playOnAwake turned off, so an assigned source keeps
            // its own settings.
            voiceSource.playOnAwake = false;
        }

        // The handlers are attached before the sequence starts, so they are in place before any
        // mini-game stage runs. They are never removed here.
        gameManager.OnGameFinished += OnMemoryFinished;
        questManager.OnGameFinished += OnQuestFinished;
        finalGameManager.OnGameFinished += OnFinalFinished;

        StartCoroutine(RunSequence());
    }

    // =======================================================
    // ОСНОВНОЙ ЦИКЛ
    // =======================================================
    private IEnumerator RunSequence()
    {
        isRunning = true;
        currentStageIndex = 0;

        while (currentStageIndex < stages.Count)
        {
            Stage stage = stages[currentStageIndex];
            Debug.Log($"[MainGameManager] Этап {currentStageIndex + 1}/{stages.Count}: {stage.type}");

            switch (stage.type)
            {
                case StageType.Phrase:
                    // Yielding a nested IEnumerator makes Unity run it as a sub-coroutine, so the
                    // loop resumes only when it has finished.
                    yield return PlayPhrase(stage.phrase);
                    break;

                case StageType.MemoryGame:
                    gameManager.Enable();
                    gameManager.StartNewGame();
                    yield return WaitForMemoryEnd();
                    break;

                case StageType.QuestGame:
                    questManager.Enable();
                    questManager.StartGame();
                    yield return WaitForQuestEnd();
                    break;

                case StageType.FinalGame:
                    finalGameManager.StartGame();
                    yield return WaitForFinalEnd();

                    // Example: memory reports 1 wrong, quest reports 1 wrong and the final game
                    // fails, so totalErrors is 3. With the threshold at 2, the bad ending is
                    // taken.
                    if (totalErrors > finalErrorThreshold)
                    {
                        Debug.Log($"[MainGameManager] Ошибок {totalErrors} > {finalErrorThreshold} → плохая концовка");

                        // Звук плохой концовки
                        if (badEndingSound != null && voiceSource != null)
                        {
                            voiceSource.PlayOneShot(badEndingSound);
                            // Waiting the clip's full length lets the sound finish before the
                            // scene changes.
                            yield return new WaitForSeconds(badEndingSound.length);
                        }

                        // Грузим сцену (с затемнением или без)
                        if (!string.IsNullOrEmpty(badEndingScene))
                        {
                            Debug.Log($"[MainGameManager] Грузим сцену: '{badEndingScene}'");
                            // SceneFader2 is used when an instance exists. Otherwise the scene is
                            // loaded directly, with no fade.
                            if (SceneFader2.Instance != null)
                                SceneFader2.Instance.FadeToScene(badEndingScene);
                            else
                                UnityEngine.SceneManagement.SceneManager.LoadScene(badEndingScene);
                        }
                        yield break; // конечный этап — выходим из последовательности
                    }
                    else
                    {
                        Debug.Log($"[MainGameManager] Ошибок {totalErrors} <= {finalErrorThreshold} → продолжаем");
                    }
                    break;
                case StageType.SpawnBlue:
                    yield return SpawnObject(spawnerBlue);
                    break;

                case StageType.SpawnRed:
                    yield return SpawnObject(spawnerRed);
                    break;

                case StageType.SpawnGreen:
                    yield return SpawnObject(spawnerGreen);
                    break;

                case StageType.SpawnOrange:
                    yield return SpawnObject(spawnerOrange);
                    break;

                case StageType.SpawnFinal:
                    yield return SpawnObject(spawnerFinal);
                    break;

                case StageType.SpawnPC:
                    yield return SpawnObject(spawnerPC);
                    break;
                
                case StageType.spawnerRules:
                    yield return SpawnObject(spawnerRules);
                    break;
                
                case StageType.DespawnBlue:
                    yield return DespawnObject(despawnerBlue);
                    break;

                case StageType.DespawnRed:
                    yield return DespawnObject(despawnerRed);
                    break;
                
                case StageType.DespawnGreen:
                    yield return DespawnObject(despawnerGreen);
                    break;
                
                case StageType.DespawnOrange:
                    yield return DespawnObject(despawnerOrange);
                    break;
                
                case StageType.DespawnFinal:
                    yield return DespawnObject(depawnerFinal);
                    break;
                
                case StageType.DespawnRules:
                    yield return DespawnObject(despawnerRules);
                    break;

                case StageType.FadeToScene2:
                    yield return FadeOutIn(stage.delayBefore, stage.fadeInSeconds, 
                        stage.holdBlackSeconds, stage.fadeOutSeconds);
                    break;
                case StageType.SetCamera:
                    yield return SetCamera(stage.cameraPosition, stage.cameraZ, stage.cameraSize, stage.cameraMoveDuration);
                    break;
                // Show and Hide happen at once with no wait, so the next stage starts in the same
                // frame.
                case StageType.ShowSprite:
                    if (stage.spriteToggle != null)
                        stage.spriteToggle.Show();
                    break;

                case StageType.HideSprite:
                    if (stage.spriteToggle != null)
                        stage.spriteToggle.Hide();
                    break;
            }

            // Reached only after the stage above has fully completed. The bad-ending path leaves
            // before this line.
            currentStageIndex++;
        }

        isRunning = false;
        Debug.Log("[MainGameManager] Все этапы завершены.");
    }

    /// <summary> Спавн объекта и ждём пока он упадёт на стол. </summary>
    private IEnumerator SpawnObject(ButtonSpawner spawner)
    {
        if (spawner == null)
        {
            Debug.LogError("[MainGameManager] Спавнер не назначен!");
            yield break;
        }
        // The handler is attached before SpawnButton, so a ready event raised during that call is
        // not missed. It is detached once the wait ends.
        bool ready = false;
        System.Action onReady = () => { ready = true; };
        spawner.OnButtonReady += onReady;

        spawner.SpawnButton();

        while (!ready) yield return null;

        spawner.OnButtonReady -= onReady;
        Debug.Log($"[MainGameManager] Объект от {spawner.name} упал на стол.");
    }

    /// <summary> Убираем объект и ждём пока он исчезнет. </summary>
    private IEnumerator DespawnObject(ButtonDespawner despawner)
    {
        if (despawner == null)
        {
            Debug.LogError("[MainGameManager] Деспавнер не назначен!");
            yield break;
        }

        // Same pattern as SpawnObject: subscribe, trigger, poll once per frame until
        // OnButtonRemoved fires, then unsubscribe.
        bool removed = false;
        System.Action onRemoved = () => { removed = true; };
        despawner.OnButtonRemoved += onRemoved;

        despawner.Despawn();

        while (!removed) yield return null;

        despawner.OnButtonRemoved -= onRemoved;
        Debug.Log($"[MainGameManager] Объект от {despawner.name} убран.");
    }

    // =======================================================
    // РЕАЛИЗАЦИЯ ЭТАПОВ
    // =======================================================
    private IEnumerator PlayPhrase(AudioClip clip)
    {
        if (clip == null)
        {
            Debug.LogWarning("[MainGameManager] Пустая фраза — пропускаем.");
            yield break;
        }

        // The wait uses the clip's length rather than the source's state, so other one-shots on
        // voiceSource do not lengthen it.
        voiceSource.PlayOneShot(clip);
        yield return new WaitForSeconds(clip.length);
    }

    private IEnumerator WaitForMemoryEnd()
    {
        // Cleared at the start of each wait, so a completion from an earlier MemoryGame stage
        // cannot end this wait.
        memoryDone = false;
        while (!memoryDone) yield return null;
    }

    /// <summary>
    /// Only the wrong count is used, and correct is ignored. Errors from every memory round add up,
    /// since totalErrors is never reset.
    /// </summary>
    private void OnMemoryFinished(int correct, int wrong)
    {
        totalErrors += wrong;
        memoryDone = true;
    }

    private IEnumerator WaitForQuestEnd()
    {
        questDone = false;
        while (!questDone) yield return null;
    }

    /// <summary>
    /// Adds the quest's wrong answers to the same total as the memory game.
    /// </summary>
    private void OnQuestFinished(int correct, int wrong)
    {
        totalErrors += wrong;
        questDone = true;
    }

    private IEnumerator WaitForFinalEnd()
    {
        finalDone = false;
        while (!finalDone) yield return null;
    }

    private void OnFinalFinished(bool success)
    {
        // A failed final game counts as exactly one error, whatever happened inside it.
        if (!success) totalErrors++;
        finalDone = true;
    }

    private IEnumerator FadeOutIn(float delayBefore, float fadeIn, float holdBlack, float fadeOut)
    {
        if (SceneFader2.Instance == null)
        {
            Debug.LogWarning("[MainGameManager] SceneFader2 не найден — затемнение пропущено");
            yield break;
        }

        Debug.Log($"[MainGameManager] Запускаю затемнение: delay={delayBefore}, in={fadeIn}, hold={holdBlack}, out={fadeOut}");

        // Подписываемся на событие, чтобы узнать момент перехода
        bool blackReached = false;
        System.Action handler = () => { blackReached = true; };
        // Subscribing before FadeOutIn is called means the black moment is caught even if it comes
        // straight away.
        SceneFader2.Instance.OnBlackReached += handler;

        SceneFader2.Instance.FadeOutIn(delayBefore, fadeIn, holdBlack, fadeOut);

        // Ждём именно момента, когда экран стал чёрным
        while (!blackReached && SceneFader2.Instance != null)
            yield return null;

        // The loop above also ends if the fader disappears, and the sequence then continues
        // anyway. The handler is removed only when the fader still exists.
        if (SceneFader2.Instance != null)
            SceneFader2.Instance.OnBlackReached -= handler;

        Debug.Log("[MainGameManager] Экран чёрный — продолжаю последовательность");
    }
    private IEnumerator SetCamera(Vector2 pos, float z, float size, float duration)
    {
        if (cameraSetter == null)
        {
            Debug.LogError("[MainGameManager] CameraSetter не назначен!");
            yield break;
        }
        // After the one-frame wait, the coroutine polls IsMoving each frame. It returns when the
        // move ends or when the CameraSetter is destroyed.
        cameraSetter.ApplyCamera(pos, z, size, duration);
        yield return null; // ждём один кадр, чтобы камера успела стартовать
        while (cameraSetter != null && cameraSetter.IsMoving) yield return null;
    }
}
