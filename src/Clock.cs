/*
 * Counts a time value down in fixed real-time steps and draws it with sprite digits. StartTimer
 * sets TimeLeft and starts TimerRoutine, which redraws through TimeUpdate, waits one step,
 * subtracts it and clamps at zero. At zero the digits are hidden and OnTimerFinished is raised.
 * SetDigit turns each value into a sprite from one of three arrays, and HasDigit tests a number
 * against the remaining time.
 */
using System;
using System.Collections;
using UnityEngine;

public class Clock : MonoBehaviour
{
    [SerializeField] private SpriteRenderer digit0; 
    [SerializeField] private SpriteRenderer digit1; 
    [SerializeField] private SpriteRenderer digit2; 
    [SerializeField] private SpriteRenderer digit3; 

    [SerializeField] private Sprite[] spritesNormal;
    [SerializeField] private Sprite[] spritesHalfSec;
    [SerializeField] private Sprite[] spritesTenths;

    [Tooltip("true = посекундный режим (первая цифра полная, остальные половина)\n" +
             "false = десятичный режим (первая цифра полная, остальные десятые)")]
    [SerializeField] private bool isHalfSecondMode = true;

    [Tooltip("Таймаут игры в секундах")]
    [SerializeField] private float timeout = 30f;

    public float TimeLeft { get; private set; }
    public bool IsRunning { get; private set; }

    public Action OnTimerFinished;

    private void Awake()
    {
        HideDigits();
    }

    public void StartTimer(float duration)
    {
        StopAllCoroutines();
        TimeLeft = duration;
        IsRunning = true;
        StartCoroutine(TimerRoutine());
    }

    public void StopTimer()
    {
        IsRunning = false;
        // The routine is cut off at its wait, so the last digits stay drawn and OnTimerFinished is
        // not raised.
        StopAllCoroutines();
    }

    private IEnumerator TimerRoutine()
    {
        // With a duration of 0 or less the loop is skipped, and OnTimerFinished fires right away,
        // inside the StartTimer call.
        while (IsRunning && TimeLeft > 0f)
        {
            TimeUpdate(TimeLeft);

            // Ticks every 0.5 s of real time in half-second mode and every 0.1 s otherwise, so each
            // tick removes as much as has passed.
            yield return new WaitForSeconds(isHalfSecondMode ? 0.5f : 0.1f);
            if (isHalfSecondMode)
                TimeLeft -= 0.5f;
            else
                TimeLeft -= 0.1f;

            // For example, 0.3 left in half-second mode would become -0.2. Clamping makes it 0, so
            // the loop ends and the finish branch below runs.
            if (TimeLeft < 0f) TimeLeft = 0f;
        }

        HideDigits();

        if (TimeLeft <= 0f)
        {
            IsRunning = false;
            OnTimerFinished?.Invoke();
        }
    }

    private void TimeUpdate(float time)
    {
        HideDigits();

        if (time >= 10f)
        {
            // For 23.5, tens is (int)2.35 % 10 = 2 and units is 23 % 10 = 3; they are drawn on
            // digit2 and digit3.
            int tens = (int)(time / 10) % 10;
            int units = (int)time % 10;

            SetDigit(digit2, tens, false);
            SetDigit(digit3, units, false);
        }
        else
        {
            int sec = (int)time;

            int secUnits = sec % 10;
            SetDigit(digit3, secUnits, false);
            
            if (isHalfSecondMode)
            {
                if (time - sec < 0.5f)
                {
                    // Below 10 s, digit2 shows the half-second fraction instead of tens: 0 from the
                    // tenths sprites for a whole second, 5 for a half.
                    SetDigit(digit2, 0, true);
                }
                else
                {
                    SetDigit(digit2, 5, false);
                }
            }
            else
            {
                // Takes the tenths digit: 7.5 becomes 75, and 75 % 10 = 5.
                int fractional = (int)((time * 10)) % 10;
                SetDigit(digit2, fractional, true);
            }
        }
    }

    private void SetDigit(SpriteRenderer digitRenderer, int value, bool isDecimal)
    {
        if (digitRenderer == null) return;

        Sprite[] sprites;
        if (isDecimal)
            sprites = spritesTenths;
        else if (isHalfSecondMode)
            sprites = spritesHalfSec;
        else
            sprites = spritesNormal;

        digitRenderer.sprite = sprites[value];
        digitRenderer.enabled = true;
    }

    private void HideDigits()
    {
        if (digit0) digit0.enabled = false;
        if (digit1) digit1.enabled = false;
        if (digit2) digit2.enabled = false;
        if (digit3) digit3.enabled = false;
    }

    public bool HasDigit(int digit)
    {
        // Matches a digit in three ways: against the time in tenths, its whole seconds and its
        // rounded tenths part. For TimeLeft 3.5 these are 35, 3 and 5, so each of those returns
        // true.
        if (Mathf.RoundToInt(TimeLeft * 10) == digit) return true;
        if ((int)TimeLeft == digit) return true;
        int frac = Mathf.RoundToInt((TimeLeft - (int)TimeLeft) * 10);
        return frac == digit;
    }
}
