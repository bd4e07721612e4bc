/*
 * Runs one timed round of the final button: StartRoutine picks a random colour, sets the matching
 * caption, waits delayBeforeStart, starts the clock and arms the button. The button callback and
 * the clock's OnTimerFinished both lead to OnButtonPressed, where isActive lets only the first of
 * them count. It stops the clock, disables the button, picks a rule from colour and caption and
 * reports success through OnGameFinished.
 */
using System;
using System.Collections;
using UnityEngine;

public class FinalGameManager : MonoBehaviour
{
    [Header("Ссылки")]
    [SerializeField] private Clock clock;
    [SerializeField] private FinalButton button;

    [Header("Настройки")]
    [SerializeField] private float timerDuration   = 60f;
    [SerializeField] private float redWindowMin    = 10f;
    [SerializeField] private float redWindowMax    = 20f;
    [SerializeField] private float delayBeforeStart = 1f;

    public Action<bool> OnGameFinished;

    private bool isActive;

    public enum Rule
    {
        Blue7,      
        Orange2,     
        RedWindow,   
        Default4     
    }

    public void StartGame()
    {
        StartCoroutine(StartRoutine());
    }

    private IEnumerator StartRoutine()
    {
        // Range with integer bounds excludes the maximum, so the value is 0 to 3.
        ButtonColor color = (ButtonColor)UnityEngine.Random.Range(0, 4);
        ConfigureButton(color);

        yield return new WaitForSeconds(delayBeforeStart);

        clock.StartTimer(timerDuration);
        isActive = true;

        button.SetInteractable(true);
        button.SetCallback(OnButtonPressed);
        // Время вышло — заканчиваем так же, как при нажатии: при 0 с ни одно правило не выполняется
        clock.OnTimerFinished = OnButtonPressed;
    }

    private void ConfigureButton(ButtonColor color)
    {
        button.SetColor(color);
        switch (color)
        {
            case ButtonColor.Blue:   button.SetText("ЖДИ");         break;
            case ButtonColor.Orange: button.SetText("НЕ НАЖИМАЙ"); break;
            case ButtonColor.Red:    button.SetText("");             break;
            case ButtonColor.Green:  button.SetText("");             break;
        }
    }

    /// <summary>
    /// ConfigureButton pairs blue with "ЖДИ" and orange with "НЕ НАЖИМАЙ", so in this flow blue
    /// always gets Blue7, orange Orange2, red RedWindow, and green falls through to Default4.
    /// </summary>
    private Rule GetEffectiveRule()
    {
        // Синяя кнопка с надписью "ЖДИ" -> 7
        if (button.ColorType == ButtonColor.Blue && button.Text == "ЖДИ")
            return Rule.Blue7;
        // Оранжевая кнопка с надписью "НЕ НАЖИМАЙ" -> 2
        if (button.ColorType == ButtonColor.Orange && button.Text == "НЕ НАЖИМАЙ")
            return Rule.Orange2;

        if (button.ColorType == ButtonColor.Red)
            return Rule.RedWindow;

        return Rule.Default4;
    }

    private void OnButtonPressed()
    {
        if (!isActive) return;

        isActive = false;
        clock.StopTimer();
        button.SetInteractable(false);

        Rule rule    = GetEffectiveRule();
        bool success = CheckRule(rule);

        Debug.Log($"[FinalGame] Правило: {rule}, Успех: {success}, timeLeft: {clock.TimeLeft:F2}");
        OnGameFinished?.Invoke(success);
    }

    private bool CheckRule(Rule rule)
    {
        switch (rule)
        {
            case Rule.Blue7:
                return clock.HasDigit(7);

            case Rule.Orange2:
                return clock.HasDigit(2);

            case Rule.RedWindow:
                // Both bounds are inclusive: with the defaults 10 and 20, a press at 15.3 s left
                // succeeds and one at 20.01 s fails.
                return clock.TimeLeft >= redWindowMin
                    && clock.TimeLeft <= redWindowMax;

            case Rule.Default4:
                return clock.HasDigit(4);

            default:
                return false;
        }
    }
}
