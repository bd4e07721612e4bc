/*
 * Runs full-screen real-time fades on a persistent singleton overlay Image. FadeOutIn waits, fades
 * to black, raises OnBlackReached, holds, then fades back. FadeToScene fades out over half a
 * second, loads the named scene and fades back in. Both share isFading, so a call made while
 * either sequence runs is ignored. Fade shows the overlay and makes it catch clicks, and hides it
 * again only when it ends transparent.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Фейдер сцены с callback после достижения чёрного экрана.
/// </summary>
public class SceneFader2 : MonoBehaviour
{
    public static SceneFader2 Instance { get; private set; }

    [Header("Затемнение")]
    [SerializeField] private Image fadeImage;

    // Callback — вызывается когда экран стал полностью чёрным.
    // Подпишись на него перед вызовом FadeOutIn.
    public System.Action OnBlackReached;

    /// <summary>
    /// Set only by the FadeOutIn sequence, between reaching black and starting the fade back.
    /// </summary>
    public bool IsFullyBlack { get; private set; }
    public bool IsFading     { get { return isFading; } }

    private bool isFading = false;

    private void Awake()
    {
        // --- синглтон ---
        if (Instance != null && Instance != this)
        {
            // Any later copy destroys its own GameObject, so Instance keeps pointing at the first
            // one.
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
            fadeImage.enabled = false;
        }
    }

    /// <summary>
    /// Полный цикл: yield delayBefore → fade to black → hold → fade back.
    /// Во время чёрного вызывает OnBlackReached.
    /// </summary>
    public void FadeOutIn(float delayBefore, float fadeIn, float holdBlack, float fadeOut)
    {
        if (isFading) return;
        StartCoroutine(Routine(delayBefore, fadeIn, holdBlack, fadeOut));
    }

    private System.Collections.IEnumerator Routine(float delayBefore, float fadeIn, float holdBlack, float fadeOut)
    {
        isFading      = true;
        IsFullyBlack  = false;

        Debug.Log(string.Format("[Fade] delay={0:F2}, in={1:F2}, hold={2:F2}, out={3:F2}",
            delayBefore, fadeIn, holdBlack, fadeOut));

        if (delayBefore > 0f)
            yield return new WaitForSecondsRealtime(delayBefore);

        yield return Fade(0f, 1f, fadeIn);

        IsFullyBlack = true;
        // Subscribers run while the screen is covered. The delegate is not cleared afterwards, so
        // it fires again on every later FadeOutIn.
        OnBlackReached?.Invoke();
        Debug.Log("[SceneFader2] OnBlackReached вызван");

        if (holdBlack > 0f)
            yield return new WaitForSecondsRealtime(holdBlack);

        yield return Fade(1f, 0f, fadeOut);

        IsFullyBlack = false;
        isFading     = false;
    }

    public void FadeToScene(string sceneName)
    {
        if (isFading) return;
        StartCoroutine(FadeToSceneRoutine(sceneName));
    }

    private System.Collections.IEnumerator FadeToSceneRoutine(string sceneName)
    {
        isFading = true;

        yield return Fade(0f, 1f, 0.5f);

        if (string.IsNullOrEmpty(sceneName))
        {
            Debug.LogError("[SceneFader] Имя сцены пустое!");
            isFading = false;
            yield break;
        }

        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
        // One frame passes so the loaded scene is in place before the overlay fades back.
        yield return null;

        yield return Fade(1f, 0f, 0.5f);
        isFading = false;
    }

    private System.Collections.IEnumerator Fade(float from, float to, float duration)
    {
        if (fadeImage == null)
            yield break;

        fadeImage.enabled      = true;
        fadeImage.raycastTarget = true;

        // A duration of 0 or less jumps straight to the end alpha in the same frame.
        if (duration <= 0f)
        {
            SetAlpha(to);
        }
        else
        {
            float t = 0f;
            while (t < duration)
            {
                t += Time.unscaledDeltaTime;
                // With duration 0.5 and t = 0.25, a fade from 0 to 1 is at alpha 0.5.
                SetAlpha(Mathf.Lerp(from, to, t / duration));
                yield return null;
            }
            SetAlpha(to);
        }

        // After a fade to black the overlay stays enabled and keeps blocking clicks until a later
        // fade ends at 0.
        if (Mathf.Approximately(to, 0f))
        {
            fadeImage.raycastTarget = false;
            fadeImage.enabled       = false;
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
