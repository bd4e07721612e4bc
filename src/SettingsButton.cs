/*
 * Switches between a settings object and a main object, activating one and deactivating the other,
 * on a click on the sprite or a press of a keyboard key. The hit test uses the Collider2D of a
 * separate GameObject set in the Inspector, while the hover sprite and the sound stay on this
 * object. Start applies the initial open state. Toggle, Open and Close all go through ApplyState,
 * and only Toggle plays the press sound.
 */
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Кнопка-спрайт, которая показывает/скрывает прикреплённый к ней объект.
/// Работает как тогл: клик открывает, ещё раз закрывает.
/// </summary>
public class SettingsButton : MonoBehaviour
{
    [Header("Спрайты")]
    [SerializeField] private SpriteRenderer sr;
    [SerializeField] private Sprite normalSprite;
    [SerializeField] private Sprite hoverSprite;

    [Header("Звук клика (опционально)")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip pressSound;

    [Header("Что переключать")]
    [SerializeField] private GameObject settingsObject;
    [SerializeField] private GameObject mainObject;
    [SerializeField] private bool startWithSettingsOpen = false;

    [Header("Горячая клавиша")]
    [Tooltip("Клавиша для открытия/закрытия настроек")]
    [SerializeField] private Key toggleKey = Key.Escape;

    [SerializeField] private GameObject collider;
    private Collider2D myCollider;
    
    private Camera cam;
    private bool isOpen;
    private bool isHovering;

    private void Awake()
    {
        if (sr == null) sr = GetComponent<SpriteRenderer>();
        // collider must be assigned. If it has no Collider2D, mouse handling in Update is simply
        // switched off.
        myCollider = collider.GetComponent<Collider2D>();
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
        isOpen = startWithSettingsOpen;
        ApplyState();
        ApplySprite();
    }

    private void Update()
    {
        // Клавиша
        if (Keyboard.current != null && Keyboard.current[toggleKey].wasPressedThisFrame)
        {
            // The key is checked before the mouse guard below, so it still works when no mouse is
            // present.
            Toggle();
        }

        if (Mouse.current == null || cam == null || myCollider == null) return;

        Vector3 mousePos = Mouse.current.position.value;
        mousePos.z = Mathf.Abs(cam.transform.position.z - transform.position.z);
        Vector3 worldPos = cam.ScreenToWorldPoint(mousePos);

        bool hit = myCollider.OverlapPoint(worldPos);

        if (hit != isHovering)
        {
            isHovering = hit;
            ApplySprite();
        }

        if (hit && Mouse.current.leftButton.wasPressedThisFrame)
        {
            // There is no clicked latch here, unlike the play and exit buttons, so every click
            // toggles again.
            Toggle();
        }
    }

    private void ApplySprite()
    {
        if (sr == null) return;
        sr.sprite = (isHovering && hoverSprite != null) ? hoverSprite : normalSprite;
    }

    public void Toggle()
    {
        isOpen = !isOpen;
        if (audioSource != null && pressSound != null)
            audioSource.PlayOneShot(pressSound);
        ApplyState();
    }

    private void ApplyState()
    {
        // Сначала включаем/выключаем settings-объект, потом ставим mainObject.
        if (settingsObject != null)
            settingsObject.SetActive(isOpen);

        // Always the opposite of settingsObject. For example, isOpen true shows the settings and
        // hides the main object.
        if (mainObject != null)
            mainObject.SetActive(!isOpen);

        Debug.Log($"[SettingsButton] Настройки {(isOpen ? "открыты" : "закрыты")}");
    }

    /// <summary>
    /// Open and Close set the state directly and play no sound. Calling Open while already open
    /// just applies the same state again.
    /// </summary>
    public void Open()
    {
        isOpen = true;
        ApplyState();
    }

    public void Close()
    {
        isOpen = false;
        ApplyState();
    }
}
