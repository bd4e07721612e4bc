using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Persistent full-screen fade overlay; one instance survives scene loads and later duplicates
/// destroy themselves.
/// </summary>
public class SceneFader : MonoBehaviour
{
    public static SceneFader Instance { get; private set; }

    [Header("Затемнение")]
    [SerializeField] private Image fadeImage;
    [SerializeField] private float fadeDuration = 0.7f;

    private bool isFading = false;

    private void Awake()
    {
        // --- синглтон ---
        if (Instance != null && Instance != this)
        {
            // A second fader arriving with a new scene removes itself so only the first overlay
            // keeps fading.
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        // --- инициализация оверлея ---
        if (fadeImage != null)
        {
            SetAlpha(0f);
            fadeImage.raycastTarget = false;
            // A disabled Image receives no raycasts, so the overlay cannot swallow clicks before
            // the first fade.
            fadeImage.enabled = false; // <-- ГЛАВНОЕ: чтобы не блочил клики в начале
        }
    }

    public void FadeToScene(string sceneName)
    {
        // A request made while a fade is running is dropped, not queued.
        if (isFading) return;
        StartCoroutine(FadeToSceneRoutine(sceneName));
    }

    private System.Collections.IEnumerator FadeToSceneRoutine(string sceneName)
    {
        isFading = true;

        // The screen is fully black before the load, so the scene switch is never visible.
        yield return Fade(0f, 1f); // прозрачный → чёрный

        // проверка названия
        if (string.IsNullOrEmpty(sceneName))
        {
            Debug.LogError("[SceneFader] Имя сцены пустое!");
            isFading = false;
            // The overlay stays black here: only a fade ending at zero alpha re-enables clicks.
            yield break;
        }

        // грузим сцену
        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);

        // небольшая пауза, чтобы Unity переключила сцену
        yield return null;

        // Fades back in the new scene, since this object is kept across the load.
        yield return Fade(1f, 0f); // чёрный → прозрачный

        isFading = false;
    }

    private System.Collections.IEnumerator FadeFromBlackRoutine()
    {
        SetAlpha(1f); // сразу чёрный
        yield return Fade(1f, 0f);
    }

    private System.Collections.IEnumerator Fade(float from, float to)
    {
        if (fadeImage == null)
            yield break;

        // включаем Image только на время анимации
        fadeImage.enabled = true;

        // и блокируем клики на время анимации
        fadeImage.raycastTarget = true;

        float t = 0f;
        // Unscaled time keeps the fade moving when timeScale is zero, e.g. a paused game.
        while (t < fadeDuration)
        {
            t += Time.unscaledDeltaTime;
            // With 0.7 s and a 0.1 s frame, t/fadeDuration is about 0.14; it can exceed 1 on the
            // last frame, and Lerp clamps it.
            float a = Mathf.Lerp(from, to, t / fadeDuration);
            SetAlpha(a);
            yield return null;
        }

        // фиксируем финальное значение
        SetAlpha(to);

        // когда заканчиваем, если мы вернулись в полностью прозрачный — выключаем Image и сбрасываем блокировку кликов
        if (Mathf.Approximately(to, 0f))
        {
            // Only a fully transparent overlay is hidden; after a fade to black it keeps blocking
            // clicks.
            fadeImage.raycastTarget = false;
            fadeImage.enabled = false;
        }
    }

    private void SetAlpha(float a)
    {
        if (fadeImage == null) return;

        Color c = fadeImage.color;
        c.a = a;
        fadeImage.color = c;
    }
}
