/*
 * An audio quiz: StartGame draws distinct random questions from sounds_spisock, each question's
 * clip plays, and the player answers with a MemoryButton whose index is compared with tru for that
 * clip. Right or wrong, the answer is counted, its feedback sound plays and the next question
 * follows after a delay, so each drawn question is asked once and correct plus wrong always equals
 * the number drawn. isBusy blocks answers and the R replay key from the start of a game until the
 * current question's clip has finished. OnGameFinished reports both counts when the questions run
 * out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class QuestManager : MonoBehaviour
{
    [Header("Все аудио-вопросы (10 шт.)")]
    [SerializeField] private AudioClip[] sounds_spisock;
    
    [Tooltip("tru[i] — индекс правильной кнопки для sounds_spisock[i]")]
    [SerializeField] private List<int> tru = new List<int>();

    [Header("Сколько вопросов за игру")]
    [SerializeField] private int questionsPerGame = 5;

    [Header("Задержки (сек)")]
    [SerializeField] private float delayBeforeNextQuestion = 0.6f;
    [SerializeField] private float delayBeforeFirstQuestion = 0.4f;

    [Header("Звуки правильного / неправильного ответа")]
    [SerializeField] private AudioClip sounds_true;
    [SerializeField] private AudioClip sounds_false;
    
    [Header("Кнопки ответов")]
    [SerializeField] private MemoryButton[] buttons;

    public Action<int, int> OnGameFinished;

    public bool IsGameActive => isGameActive;

    private readonly List<int> currentQuestions = new List<int>();
    private int currentQuestionIndex;
    private int correctAnswers;
    private int wrongAnswers;

    private bool isGameActive;
    /// <summary>
    /// Set while a question is queued or playing, and cleared once its audio has finished.
    /// </summary>
    private bool isBusy; // защита от спама 

    private AudioSource audioSource;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
            audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.playOnAwake = false;

        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].SetupForQuest(i, OnButtonClicked);
        }
    }

    private void Update()
    {
        if (!isGameActive) return;
        if (isBusy) return; 
        if (Keyboard.current == null) return;

        if (Keyboard.current.rKey.wasPressedThisFrame)
        {
            isBusy = true;
            StartCoroutine(RepeatQuestionRoutine());
        }
    }
    private IEnumerator RepeatQuestionRoutine()
    {
        PlayCurrentQuestion();
        yield return WaitForQuestionAudio();
        isBusy = false;
    }


    // Запуск игры... 
    public void StartGame()
    {
        // On a length mismatch the game does not start, and isGameActive keeps its old value.
        if (sounds_spisock.Length != tru.Count)
        {
            Debug.LogError($"[QuestManager] sounds_spisock ({sounds_spisock.Length}) " +
                           $"и tru ({tru.Count}) должны быть одинаковой длины!");
            return;
        }

        currentQuestions.Clear();
        currentQuestionIndex = 0;
        correctAnswers = 0;
        wrongAnswers = 0;
        isGameActive = true;
        isBusy = true; 

        // Example: 10 clips with questionsPerGame 5 give 5 questions; with only 3 clips, 3 are
        // asked.
        int count = Mathf.Min(questionsPerGame, sounds_spisock.Length);

        var pool = new List<int>();
        for (int i = 0; i < sounds_spisock.Length; i++) pool.Add(i);

        // Each pick is removed from the pool, so no clip repeats within a game.
        for (int i = 0; i < count; i++)
        {
            int randomIdx = UnityEngine.Random.Range(0, pool.Count);
            currentQuestions.Add(pool[randomIdx]);
            pool.RemoveAt(randomIdx);
        }

        Debug.Log($"[QuestManager] Игра началась. Выбрано вопросов: {currentQuestions.Count}");

        StartCoroutine(PlayFirstQuestionRoutine());
    }

    private IEnumerator PlayFirstQuestionRoutine()
    {
        yield return new WaitForSeconds(delayBeforeFirstQuestion);
        PlayCurrentQuestion();

        yield return WaitForQuestionAudio();
        isBusy = false;
        }

    private void PlayCurrentQuestion()
    {
        // Past the last question this ends the game instead of playing a clip.
        if (!isGameActive) return;

        if (currentQuestionIndex >= currentQuestions.Count)
        {
            FinishGame();
            return;
        }

        int soundIdx = currentQuestions[currentQuestionIndex];
        audioSource.PlayOneShot(sounds_spisock[soundIdx]);

        Debug.Log($"[QuestManager] Вопрос {currentQuestionIndex + 1}/{currentQuestions.Count} " +
                  $"(индекс {soundIdx})");
    }

    // Обработка кнопок 
    private void OnButtonClicked(int buttonIndex)
    {
        if (!isGameActive) return;
        if (isBusy) return;                          
        if (currentQuestionIndex >= currentQuestions.Count) return;

        int soundIdx = currentQuestions[currentQuestionIndex];
        // tru is indexed by clip index, not by the question's position in this game.
        int correctIdx = tru[soundIdx];

        if (buttonIndex == correctIdx)
        {
            correctAnswers++;
            audioSource.PlayOneShot(sounds_true);
            Debug.Log($"[QuestManager] Верно! Правильных: {correctAnswers}, Ошибок: {wrongAnswers}");

            currentQuestionIndex++;

            isBusy = true;
            StartCoroutine(NextQuestionRoutine());
        }
        else
        {
            wrongAnswers++;
            audioSource.PlayOneShot(sounds_false);
            Debug.Log($"[QuestManager] Ошибка. Правильных: {correctAnswers}, Ошибок: {wrongAnswers}");

            // A wrong answer is not retried; the quiz moves on exactly as after a right one.
            currentQuestionIndex++;

            isBusy = true;
            StartCoroutine(NextQuestionRoutine());
        }
    }


    private IEnumerator NextQuestionRoutine()
    {
        yield return new WaitForSeconds(delayBeforeNextQuestion);

        if (currentQuestionIndex >= currentQuestions.Count)
        {
            FinishGame();
            yield break;
        }

        PlayCurrentQuestion();
        yield return WaitForQuestionAudio();

        isBusy = false;
    }

    private void FinishGame()
    {
        isGameActive = false;
        isBusy = false;
        Debug.Log($"[QuestManager] Игра окончена! " +
                  $"Правильных: {correctAnswers}, Ошибок: {wrongAnswers}");
        OnGameFinished?.Invoke(correctAnswers, wrongAnswers);
    }

    private IEnumerator WaitForQuestionAudio()
    {
        // One frame passes before isPlaying is read, and the loop then waits at most about 10 s of
        // frame time, so a long clip cannot block answers indefinitely. isPlaying covers any
        // one-shot on this source, so an answer sound that is still playing also extends the wait.
        yield return null;

        float safetyTimer = 0f;
        while (audioSource.isPlaying && safetyTimer < 10f)
        {
            safetyTimer += Time.deltaTime;
            yield return null;
        }
    }

    public void Enable()
    {
        // Rebinds the buttons to this quiz in Quest mode; this is needed again after another game
        // has set them to Memory, because the last setup call wins.
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].SetupForQuest(i, OnButtonClicked);
        }
    }
}
