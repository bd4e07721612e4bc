/*
 * Makes a sprite with a 2D collider act as a button that loads the scene named in sceneName. Each
 * Update converts the mouse position to a world point and shows the hover sprite while the cursor
 * overlaps the collider. On the first left click it plays the press sound and calls LoadScene
 * after loadDelay seconds. The clicked flag then shuts off all further input. LoadScene goes
 * through SceneFader when one exists and loads the scene directly otherwise.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;

/// <summary>
/// Кнопка-спрайт, которая загружает заданную сцену при клике.
/// Использует новый Input System.
/// </summary>
public class PlayButton : MonoBehaviour
{
    [Header("Спрайты")]
    [SerializeField] private SpriteRenderer sr;
    [SerializeField] private Sprite normalSprite;
    [SerializeField] private Sprite hoverSprite;

    [Header("Звук клика (опционально)")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip pressSound;

    [Header("Что загружать")]
    [Tooltip("Имя сцены. Должно быть добавлено в File → Build Settings → Scenes In Build")]
    [SerializeField] private string sceneName = "Game";
    [Tooltip("Пауза перед загрузкой, чтобы звук успел проиграть")]
    [SerializeField] private float loadDelay = 0.3f;

    private Collider2D myCollider;
    private Camera cam;
    private bool isHovering;
    private bool clicked;

    private void Awake()
    {
        if (sr == null) sr = GetComponent<SpriteRenderer>();
        myCollider = GetComponent<Collider2D>();
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
                audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
        }
        cam = Camera.main;
    }

    private void Start()
    {
        ApplySprite();
    }

    private void Update()
    {
        // Once a load is scheduled nothing else is handled, so repeated clicks during loadDelay
        // cannot queue more loads.
        if (clicked) return;
        if (Mouse.current == null || cam == null || myCollider == null) return;

        // Новый Input System — Vector2 из mouse, конвертим в world point.
        Vector3 mousePos = Mouse.current.position.value;
        mousePos.z = Mathf.Abs(cam.transform.position.z - transform.position.z);
        Vector3 worldPos = cam.ScreenToWorldPoint(mousePos);

        bool hit = myCollider.OverlapPoint(worldPos);

        if (hit != isHovering)
        {
            isHovering = hit;
            ApplySprite();
        }

        // A press counts only when the cursor is over the collider in that same frame.
        if (hit && Mouse.current.leftButton.wasPressedThisFrame)
        {
            clicked = true;
            if (audioSource != null && pressSound != null)
                audioSource.PlayOneShot(pressSound);
            Invoke(nameof(LoadScene), loadDelay);
        }
    }

    private void ApplySprite()
    {
        if (sr == null) return;
        // If hoverSprite is unassigned, the normal sprite stays on while hovering.
        sr.sprite = (isHovering && hoverSprite != null) ? hoverSprite : normalSprite;
    }
    private void LoadScene()
    {
        // An empty name is only logged. Because clicked stays true, the button stays unresponsive
        // after that.
        if (string.IsNullOrEmpty(sceneName))
        {
            Debug.LogError("[PlayButton] Не задано имя сцены!");
            return;
        }

        // Если SceneFader есть на сцене — используем его через статический доступ
        if (SceneFader.Instance != null)
        {
            SceneFader.Instance.FadeToScene(sceneName);
        }
        else
        {
            SceneManager.LoadScene(sceneName);
        }
    }
}
