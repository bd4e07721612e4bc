/*
 * A sprite button for the final round: the caller sets its colour and caption, enables it and
 * gives it a callback, and Update then polls the mouse itself. A press over the collider plays the
 * press sound, swaps in the pressed sprite for the current colour, turns interactable off and
 * invokes the callback, so each enable yields at most one callback.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

public class FinalButton : MonoBehaviour
{
    [Header("Спрайты самой кнопки (по цвету)")]
    [SerializeField] private Sprite blueSprite;
    [SerializeField] private Sprite orangeSprite;
    [SerializeField] private Sprite redSprite;
    [SerializeField] private Sprite greenSprite;

    [Header("Спрайты надписей")]
    [SerializeField] private Sprite waitSprite;
    [SerializeField] private Sprite dontPressSprite;
    [SerializeField] private Sprite blankTextSprite;

    [Header("Компоненты")]
    [SerializeField] private SpriteRenderer sr;
    [SerializeField] private SpriteRenderer textRenderer;
    [SerializeField] private Collider2D col;

    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip pressSound;

    [SerializeField] private Sprite pressSprite_r;
    [SerializeField] private Sprite pressSprite_b;
    [SerializeField] private Sprite pressSprite_g;
    [SerializeField] private Sprite pressSprite_o;

    private Camera cam;
    private Action onClick;
    private bool interactable;

    /// <summary>
    /// Set even when no renderer is found, so rule checks that read ColorType and Text still work.
    /// </summary>
    public ButtonColor ColorType { get; private set; }
    public string Text { get; private set; } = "";

    private void Awake()
    {
        if (sr == null) sr = GetComponent<SpriteRenderer>();
        if (col == null) col = GetComponent<Collider2D>();

        // An AudioSource is added when none is assigned, so PlayOneShot has a target.
        if (audioSource == null)
            audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.playOnAwake = false;

        cam = Camera.main;
    }

    public void SetColor(ButtonColor c)
    {
        ColorType = c;
        if (sr == null) return;

        switch (c)
        {
            case ButtonColor.Blue:   sr.sprite = blueSprite;   break;
            case ButtonColor.Orange: sr.sprite = orangeSprite; break;
            case ButtonColor.Red:    sr.sprite = redSprite;    break;
            case ButtonColor.Green:  sr.sprite = greenSprite;  break;
        }
    }

    public void SetText(string text)
    {
        // Only the two exact strings below pick a caption sprite; any other value, including
        // empty, shows the blank sprite, and null is stored as an empty string.
        Text = text ?? "";
        if (textRenderer == null) return;

        if (Text == "ЖДИ")            textRenderer.sprite = waitSprite;
        else if (Text == "НЕ НАЖИМАЙ") textRenderer.sprite = dontPressSprite;
        else                          textRenderer.sprite = blankTextSprite;

        textRenderer.enabled = true;
    }

    public void SetInteractable(bool v) => interactable = v;
    public void SetCallback(Action cb)  => onClick = cb;

    private void Update()
    {
        if (!interactable) return;

        if (Mouse.current == null || cam == null || col == null) return;

        Vector3 mp = Mouse.current.position.value;
        // Screen z is set to the camera-to-button distance so ScreenToWorldPoint lands on the
        // button's plane.
        mp.z = Mathf.Abs(cam.transform.position.z - transform.position.z);
        Vector3 worldPos = cam.ScreenToWorldPoint(mp);

        if (Mouse.current.leftButton.wasPressedThisFrame && col.OverlapPoint(worldPos))
        {
            if (audioSource != null && pressSound != null)
                audioSource.PlayOneShot(pressSound);

            switch (ColorType)
            {
                case ButtonColor.Blue:   sr.sprite = pressSprite_b; break;
                case ButtonColor.Orange: sr.sprite = pressSprite_o; break;
                case ButtonColor.Red:    sr.sprite = pressSprite_r; break;
                case ButtonColor.Green:  sr.sprite = pressSprite_g; break;
            }

            // Interactable is cleared before the callback runs, so a callback that calls
            // SetInteractable(true) re-arms the button.
            interactable = false;
            onClick?.Invoke();
        }
    }
}
