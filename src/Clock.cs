using UnityEngine;

/// <summary>
/// Компонент на объекте часов.
/// Два SpriteRenderer для двух цифр + публичное состояние цифр.
/// </summary>
public class Clock : MonoBehaviour
{
    [Header("Два SpriteRenderer-а цифр (десятки, единицы)")]
    [SerializeField] private SpriteRenderer digit1;
    [SerializeField] private SpriteRenderer digit2;

    [Tooltip("Спрайты цифр 0..9 по порядку")]
    [SerializeField] private Sprite[] digitSprites = new Sprite[10];

    /// <summary>
    /// Tens digit at index 0, ones at index 1; updated on every display refresh.
    /// </summary>
    public int[] Digits { get; private set; } = new int[2];

    private float timeLeft;
    private bool running;

    public float TimeLeft => timeLeft;

    /// <summary>
    /// True when either shown digit equals d, e.g. 7 for a display of 07 or 70.
    /// </summary>
    public bool HasDigit(int d)
    {
        return Digits[0] == d || Digits[1] == d;
    }

    public void StartTimer(float seconds)
    {
        // Negative input starts at zero.
        timeLeft = Mathf.Max(0f, seconds);
        running = true;
        UpdateDisplay();
    }

    public void StopTimer()
    {
        // Leaves the current digits on screen.
        running = false;
    }

    private void Update()
    {
        // Keeps running at zero; the display stays at 00 until StopTimer.
        if (!running) return;

        // Scaled time, so the countdown pauses with timeScale zero.
        timeLeft -= Time.deltaTime;
        if (timeLeft < 0f) timeLeft = 0f;

        UpdateDisplay();
    }

    private void UpdateDisplay()
    {
        // Округляем вверх — показываем секунду, пока она не кончилась полностью
        int seconds = Mathf.CeilToInt(timeLeft);
        // Values above 99 show as 99 until they drop below it; 4.2 seconds shows 05.
        if (seconds > 99) seconds = 99;

        int d1 = (seconds / 10) % 10;
        int d2 = seconds % 10;

        Digits[0] = d1;
        Digits[1] = d2;

        SetSprite(digit1, d1);
        SetSprite(digit2, d2);
    }

    private void SetSprite(SpriteRenderer sr, int digit)
    {
        if (sr == null) return;
        // A missing sprite leaves the previous digit shown.
        if (digit < 0 || digit >= digitSprites.Length) return;
        sr.sprite = digitSprites[digit];
    }
}
