/*
 * Waits for the first left mouse click anywhere on screen. It then plays an optional click sound
 * and, at once or after actionDelay, hides a canvas and enables a chosen script. The clicked latch
 * makes it one-shot, and Apply is the single place where the effects happen.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class HideCanvasOnClick : MonoBehaviour
{
    [Header("Что скрыть")]
    [Tooltip("Canvas, который надо скрыть при клике")]
    [SerializeField] private Canvas canvasToHide;

    [Tooltip("Полностью выключить объект Canvas? Если нет — только рендер")]
    [SerializeField] private bool deactivateGameObject = false;

    [Header("Что включить")]
    [Tooltip("Скрипт (MonoBehaviour), который надо включить после клика")]
    [SerializeField] private MonoBehaviour scriptToEnable;

    [Header("Опционально")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip clickSound;

    [Tooltip("Пауза перед применением (чтобы звук успел проиграть)")]
    [SerializeField] private float actionDelay = 0f;

    /// <summary>
    /// Set on the first click so later clicks are ignored.
    /// </summary>
    private bool clicked = false;

    private void Awake()
    {
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }
            audioSource.playOnAwake = false;
        }
    }

    private void Update()
    {
        if (clicked)
        {
            return;
        }

        if (Mouse.current == null)
        {
            return;
        }

        // There is no hit test: any left click counts, including one on unrelated UI.
        if (Mouse.current.leftButton.wasPressedThisFrame)
        {
            clicked = true;

            if (audioSource != null && clickSound != null)
            {
                audioSource.PlayOneShot(clickSound);
            }

            if (actionDelay > 0f)
            {
                // Invoke schedules Apply by name; nameof keeps the string in step with the method
                // name.
                Invoke(nameof(Apply), actionDelay);
            }
            else
            {
                Apply();
            }
        }
    }

    private void Apply()
    {
        if (canvasToHide != null)
        {
            // Deactivating the GameObject also stops its children and their scripts. Disabling
            // only the Canvas component stops drawing but keeps the object active.
            if (deactivateGameObject)
            {
                canvasToHide.gameObject.SetActive(false);
            }
            else
            {
                canvasToHide.enabled = false;
            }

            Debug.Log("[HideCanvasOnClick] Canvas '" + canvasToHide.name + "' скрыт");
        }

        // The script is enabled after the canvas is hidden, so its OnEnable sees the canvas
        // already hidden.
        if (scriptToEnable != null)
        {
            scriptToEnable.enabled = true;
            Debug.Log("[HideCanvasOnClick] Скрипт '" + scriptToEnable.GetType().Name + "' включён");
        }
    }
}
