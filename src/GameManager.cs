/*
 * A sequence-memory game: each round appends a random button index and flashes the whole sequence,
 * and the player must click the buttons in the same order. Enable must run first so that each
 * MemoryButton reports its array index to OnButtonClicked. isPlayingSequence blocks clicks while
 * flashes run, playerIndex tracks progress within the round, and attemptsLeft counts the mistakes
 * still allowed; a mistake replays the same sequence without adding a step.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{
    [Header("Настройки игры")]
    [SerializeField] private MemoryButton[] buttons;

    [SerializeField] private float delayBetweenFlashes = 0.6f;
    [Header("Попытки")]
    [Tooltip("Сколько раз можно ошибиться за партию")]
    [SerializeField] private int maxAttempts = 2;
    [Header("Звук ошибки")]
    [SerializeField] private AudioClip wrongSound;
    [SerializeField] private AudioSource audioSource;

    // Внутренние переменные
    private List<int> sequence = new List<int>(); 
    private int playerIndex = 0;                   
    private bool isPlayingSequence = false;        
    private bool isGameOver = false;               
    private int attemptsLeft;                      

    public System.Action<int, int> OnGameFinished;

    private void Awake()
    {
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
                audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
        }
    }

    public void StartNewGame()
    {
        sequence.Clear(); 
        isGameOver = false;
        attemptsLeft = maxAttempts;
        AddStepToSequence(); 
    }

    private void AddStepToSequence()
    {
        int randomButtonIndex = Random.Range(0, buttons.Length);
        sequence.Add(randomButtonIndex);

        StartCoroutine(PlaySequenceRoutine());
    }

    private System.Collections.IEnumerator PlaySequenceRoutine()
    {
        isPlayingSequence = true;
        playerIndex = 0; 

        yield return new WaitForSeconds(1f);

        foreach (int btnID in sequence)
        {
            // Indices in sequence are positions in buttons, the same indices Enable hands to each
            // button.
            buttons[btnID].PlayFlash(); 
            yield return new WaitForSeconds(delayBetweenFlashes);
        }

        isPlayingSequence = false;
    }

    private void OnButtonClicked(int buttonIndex)
    {
        if (isPlayingSequence || isGameOver) return;
        // This also blocks clicks during the one-second pause after a completed round, while
        // playerIndex still equals the count and the next step has not yet reset it.
        if (playerIndex >= sequence.Count) return;

        if (sequence[playerIndex] == buttonIndex)
        {
            playerIndex++;

            if (playerIndex >= sequence.Count)
            {
                // A completed sequence of 8 steps ends the game with score 7 instead of adding a
                // ninth step.
                if (sequence.Count - 1 == 7)
                {
                    GameOver();
                    return;
                }
                Debug.Log("Уровень пройден! Добавляем новый шаг...");
                Invoke(nameof(AddStepToSequence), 1f);
            }
        }
        else
        {
            OnWrongAnswer();
        }
    }

    private void OnWrongAnswer()
    {
        if (audioSource != null && wrongSound != null)
            audioSource.PlayOneShot(wrongSound);

        attemptsLeft--;
        Debug.Log($"[GameManager] Ошибка! Осталось попыток: {attemptsLeft}");

        // With maxAttempts 2, the first mistake replays the sequence and the second ends the game.
        if (attemptsLeft <= 0)
        {
            GameOver();
            return;
        }

        StartCoroutine(RepeatSequenceRoutine());
    }

    private System.Collections.IEnumerator RepeatSequenceRoutine()
    {
        isPlayingSequence = true;

        yield return new WaitForSeconds(1f);
        playerIndex = 0;

        foreach (int btnID in sequence)
        {
            buttons[btnID].PlayFlash();
            yield return new WaitForSeconds(delayBetweenFlashes);
        }

        isPlayingSequence = false;
    }

    private void GameOver()
    {
        isGameOver = true;
        // Score is the number of completed rounds: a game lost while the sequence has 3 steps
        // scores 2. The second argument is always 0.
        int finalScore = sequence.Count - 1;
        Debug.Log("Игра окончена! Ваш счет: " + finalScore);

        OnGameFinished?.Invoke(finalScore, 0);
    }

    public void Enable()
    {
       
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].SetupForMemory(i, OnButtonClicked);
        }
    }
}
