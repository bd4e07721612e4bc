/*
 * Turns an object with a 2D collider into a one-shot scene button. Update polls the mouse each
 * frame, projects it into world space and tests it against the collider, and on a hover change
 * ApplySprite swaps the sprite. The first click sets a latch that stops all further polling, plays
 * the click sound and starts a coroutine. That coroutine waits loadDelay, optionally plays a
 * second clip for its full length, then hands the scene name to LoadTargetScene, which goes
 * through SceneFader.Instance when it exists and otherwise calls SceneManager directly.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using System.Collections;

public class ClickToLoadScene : MonoBehaviour
{
    [Header("Спрайты")]
    [SerializeField] private SpriteRenderer sr;
    [SerializeField] private Sprite normalSprite;
    [SerializeField] private Sprite hoverSprite;

    [Header("Сцена")]
    [Tooltip("Катсцена / финальная сцена, которую грузим после клика")]
    [SerializeField] private string cutscene = "Cutscene";

    [Header("Звук клика (опционально)")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip pressSound;

    [Header("Звук перед катсценой (опционально)")]
    [Tooltip("Оставь пустым — если звук не нужен")]
    [SerializeField] private AudioClip beforeCutsceneSound;

    [Header("Прочее")]
    [Tooltip("Пауза после клика, чтобы звук клика успел проиграть")]
    [SerializeField] private float loadDelay = 0.3f;

    private Collider2D myCollider;
    private Camera cam;
    private bool isHovering = false;
    /// <summary>
    /// Once set, Update returns at once, so a second click cannot start another coroutine or scene
    /// load.
    /// </summary>
    private bool clicked = false;

    private void Awake()
    {
        if (sr == null)
        {
            sr = GetComponent<SpriteRenderer>();
        }

        myCollider = GetComponent<Collider2D>();

        // After Awake there is always an AudioSource: the assigned one, one found on this object,
        // or a newly added one. playOnAwake is cleared only when none was assigned in the
        // inspector.
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }
            audioSource.playOnAwake = false;
        }

        // Camera.main is cached once; if it is null here, cam stays null and Update never reacts
        // to the mouse.
        cam = Camera.main;
    }

    private void Start()
    {
        ApplySprite();
    }

    private void Update()
    {
        if (clicked)
        {
            return;
        }

        if (Mouse.current == null || cam == null || myCollider == null)
        {
            return;
        }

        Vector3 mousePos = Mouse.current.position.ReadValue();
        // ScreenToWorldPoint needs the distance from the camera as z. Using the absolute z
        // difference puts the point on this object's plane, so a camera at z=-10 and an object at
        // z=0 give 10.
        mousePos.z = Mathf.Abs(cam.transform.position.z - transform.position.z);
        Vector3 mouseWorldPos = cam.ScreenToWorldPoint(mousePos);

        bool nowHovering = myCollider.OverlapPoint(mouseWorldPos);

        if (nowHovering != isHovering)
        {
            isHovering = nowHovering;
            ApplySprite();
        }

        // Hover and press must fall in the same frame, so a press while the cursor is off the
        // collider is ignored.
        if (nowHovering && Mouse.current.leftButton.wasPressedThisFrame)
        {
            clicked = true;

            if (audioSource != null && pressSound != null)
            {
                audioSource.PlayOneShot(pressSound);
            }

            StartCoroutine(HandleClickRoutine());
        }
    }

    private void ApplySprite()
    {
        if (sr == null)
        {
            return;
        }

        // Without a hoverSprite, the normal sprite stays shown even while hovering.
        sr.sprite = (isHovering && hoverSprite != null) ? hoverSprite : normalSprite;
    }

    private IEnumerator HandleClickRoutine()
    {
        if (loadDelay > 0f)
        {
            yield return new WaitForSeconds(loadDelay);
        }

        // Delays add up. With loadDelay 0.3 and a 2 s clip, the scene loads about 2.3 s after the
        // click.
        if (beforeCutsceneSound != null && audioSource != null)
        {
            audioSource.PlayOneShot(beforeCutsceneSound);
            yield return new WaitForSeconds(beforeCutsceneSound.length);
        }

        LoadTargetScene(cutscene);
    }

    private void LoadTargetScene(string sceneName)
    {
        // On an empty name the latch stays set, so the button does nothing from then on.
        if (string.IsNullOrEmpty(sceneName))
        {
            Debug.LogError("[ClickToLoadScene] Не задано имя сцены для загрузки!");
            return;
        }

        Debug.Log("[ClickToLoadScene] Грузим сцену: '" + sceneName + "'");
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
