using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Кнопка настроек: переключает два спрайта (обычный / под мышкой)
/// и включает / выключает объект при каждом клике.
///
/// ─ Как назначить спрайты ───────────────────────────────────────────────────
///   1. Перетащи SpriteRenderer в поле sr (или оставь пустым — возьмём с этого объекта).
///   2. Перетащи спрайты в поля normalSprite / hoverSprite.
///
/// ─ Как назначить объект настроек ──────────────────────────────────────────
///   В поле settingsObject перетащи объект, который нужно показать / скрыть.
/// </summary>
public class escButton : MonoBehaviour
{
    [Header("Спрайты")]
    [SerializeField] private SpriteRenderer sr;
    [SerializeField] private Sprite normalSprite;
    [SerializeField] private Sprite hoverSprite;

    [Header("Звук клика (опционально)")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip pressSound;

    [Header("Что показывать / скрывать")]
    [Tooltip("Панель настроек — она появляется и исчезает")]
    [SerializeField] private GameObject settingsObject;
    [Tooltip("Открывать настройки при старте сцены?")]
    [SerializeField] private bool startWithSettingsOpen = false;

    [Header("Горячая клавиша")]
    [SerializeField] private Key toggleKey = Key.Escape;

    // ─── internals ───────────────────────────────────────────
    private Collider2D myCollider;
    private Camera cam;
    private bool isOpen;     // текущее состояние
    private bool isHovering;

    private void Awake()
    {
        if (sr == null) sr = GetComponent<SpriteRenderer>();
        // Hover and clicks need a Collider2D on this object; without one only the hotkey works.
        myCollider = GetComponent<Collider2D>();

        // Adds an AudioSource when none is found, so the click sound plays without setup.
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
                audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
        }

        // Cached once; if the main camera changes later, hover keeps using the old one.
        cam = Camera.main;
    }

    private void Start()
    {
        // Set in Start so the panel state applies after every Awake has run.
        isOpen = startWithSettingsOpen;
        ApplyState();
        ApplySprite();
    }

    private void Update()
    {
        // Клавиша Escape — открыть/закрыть из любого места
        if (Keyboard.current != null && Keyboard.current[toggleKey].wasPressedThisFrame)
            Toggle();

        // Определяем hover через коллайдер
        if (Mouse.current == null || cam == null || myCollider == null) return;

        Vector3 mouseScreen = Mouse.current.position.ReadValue();
        // Uses the camera-to-button depth gap, so ScreenToWorldPoint lands on the button's plane
        // under a perspective camera as well.
        mouseScreen.z = Mathf.Abs(cam.transform.position.z - transform.position.z);
        Vector3 mouseWorld = cam.ScreenToWorldPoint(mouseScreen);

        bool hoveringNow = myCollider.OverlapPoint(mouseWorld);

        // The sprite is reassigned only when hover changes, not every frame.
        if (hoveringNow != isHovering)
        {
            isHovering = hoveringNow;
            ApplySprite();
        }

        // Клик
        if (hoveringNow && Mouse.current.leftButton.wasPressedThisFrame)
            Toggle();
    }

    // ─── Спрайты ────────────────────────────────────────────

    private void ApplySprite()
    {
        if (sr == null) return;
        // With no hover sprite assigned, hovering keeps the normal sprite.
        sr.sprite = (isHovering && hoverSprite != null) ? hoverSprite : normalSprite;
    }

    // ─── Toggle ──────────────────────────────────────────────

    public void Toggle()
    {
        isOpen = !isOpen;

        if (audioSource != null && pressSound != null)
            audioSource.PlayOneShot(pressSound);

        ApplyState();
    }

    private void ApplyState()
    {
        if (settingsObject != null)
            settingsObject.SetActive(isOpen);

        Debug.Log("[SettingsButton] Настройки " + (isOpen ? "открыты" : "закрыты"));
    }

    /// <summary>Открыть настройки (из кода).</summary>
    public void Open() { isOpen = true; ApplyState(); }

    /// <summary>Закрыть настройки (из кода).</summary>
    public void Close() { isOpen = false; ApplyState(); }
}
