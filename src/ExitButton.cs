/*
 * Turns a sprite with a 2D collider into a quit button driven by the Input System mouse. Awake
 * finds the renderer, collider, audio source and main camera. Each Update projects the cursor into
 * the world, swaps between the normal and hover sprites when the hover state flips, and on a left
 * click over the collider plays the press sound and schedules DoExit after exitDelay seconds. The
 * clicked flag then stops all further hover and click handling.
 */
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Кнопка выхода из игры. При нажатии закрывает билд (или просто игру в редакторе).
/// </summary>
public class ExitButton : MonoBehaviour
{
    [Header("Спрайты")]
    [SerializeField] private SpriteRenderer sr;
    [SerializeField] private Sprite normalSprite;
    [SerializeField] private Sprite hoverSprite;

    [Header("Звук (опционально)")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip pressSound;

    [Header("Настройки")]
    [Tooltip("Пауза перед выходом, чтобы звук успел проиграть")]
    [SerializeField] private float exitDelay = 0.3f;

    private Collider2D myCollider;
    private Camera cam;
    private bool isHovering;
    /// <summary>
    /// Set on the first accepted click. Update returns early from then on, so a second click cannot
    /// schedule another exit.
    /// </summary>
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
        if (clicked) return;
        if (Mouse.current == null || cam == null || myCollider == null) return;

        Vector3 mousePos = Mouse.current.position.value;
        // The depth for ScreenToWorldPoint is the distance from the camera to the button along z.
        // With the camera at -10 and the button at 0 it is 10, which puts the point on the
        // button's plane.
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
            clicked = true;
            if (audioSource != null && pressSound != null)
                audioSource.PlayOneShot(pressSound);
            Invoke(nameof(DoExit), exitDelay);
        }
    }

    private void ApplySprite()
    {
        if (sr == null) return;
        sr.sprite = (isHovering && hoverSprite != null) ? hoverSprite : normalSprite;
    }

    private void DoExit()
    {
        Debug.Log("[ExitButton] Выход из игры");
        Application.Quit();
    }
}
