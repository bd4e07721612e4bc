/*
 * A clickable sprite button used by two games: SetupForMemory or SetupForQuest sets its index,
 * callback and mode, and the last of these calls decides which callback a click reaches. Update
 * polls the mouse, shows the pressed sprite on a press over the collider, reports myIndex, and
 * restores the normal sprite on any release. PlayFlash shows the highlight sprite with the
 * button's sound for 0.4 s, and input is ignored until the flash ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class MemoryButton : MonoBehaviour
{
    [Header("Спрайты состояний")]
    [SerializeField] private SpriteRenderer sr;
    [SerializeField] private Sprite normalSprite;   
    [SerializeField] private Sprite pressedSprite;  
    [SerializeField] private Sprite highlightSprite; 
    [SerializeField] private AudioClip sound;

    private Collider2D myCollider;
    private Camera mainCamera;
    private AudioSource audioSource;

    // Настройки режима
    public enum Mode { None, Memory, Quest }

    private Mode mode = Mode.None;
    private int myIndex;

    private bool isFlashing = false;

    private System.Action<int> memoryCallback;
    private System.Action<int> questCallback;

    void Start()
    {
        myCollider = GetComponent<Collider2D>();
        if (sr == null) sr = GetComponent<SpriteRenderer>();

        audioSource = GetComponent<AudioSource>();

        if (audioSource == null)
            audioSource = gameObject.AddComponent<AudioSource>();

        audioSource.playOnAwake = false;

        mainCamera = Camera.main;

        if (sr != null) sr.sprite = normalSprite;
    }

    // Вызывается GameManager-ом перед запуском МЕМОРИ
    public void SetupForMemory(int index, System.Action<int> callback)
    {
        myIndex = index;
        memoryCallback = callback;
        // The quest callback stays stored but is not used while mode is Memory; ClearMode drops
        // both callbacks.
        mode = Mode.Memory;
    }

    // Вызывается QuestManager-ом перед запуском ВИКТОРИНЫ
    public void SetupForQuest(int index, System.Action<int> callback)
    {
        myIndex = index;
        questCallback = callback;
        mode = Mode.Quest;
    }

    // Отключает реакцию на клик
    public void ClearMode()
    {
        mode = Mode.None;
        memoryCallback = null;
        questCallback = null;
    }

    void Update()
    {
        if (Mouse.current == null || mainCamera == null) return;

        // Без режима клик не обрабатывается, но отпускание возвращает обычный спрайт
        if (mode == Mode.None && !Mouse.current.leftButton.wasReleasedThisFrame) return;
        // A click during a flash is ignored entirely, so the player cannot answer while a sequence
        // plays.
        if (isFlashing) return;

        Vector3 worldPos = GetMouseWorldPosition();

        bool hovered = myCollider.OverlapPoint(worldPos);

        // ЛЕВАЯ КНОПКА МЫШИ - НАЖАТИЕ
        if (Mouse.current.leftButton.wasPressedThisFrame && hovered)
        {
            if (sr != null) sr.sprite = pressedSprite;

            // Only Memory mode plays the button's own sound on a press.
            if (mode == Mode.Memory)
                if (audioSource != null && sound != null)
                    audioSource.PlayOneShot(sound);

            if (mode == Mode.Memory)
                memoryCallback?.Invoke(myIndex);

            else if (mode == Mode.Quest)
                questCallback?.Invoke(myIndex);
        }

        // ЛЕВАЯ КНОПКА МЫШИ - ОТПУСКАНИЕ
        else if (Mouse.current.leftButton.wasReleasedThisFrame)
        {
            // Release restores the normal sprite wherever the cursor is, so moving off the button
            // after a press does not leave it pressed.
            if (sr != null) sr.sprite = normalSprite;
        }
    }

// Обращение к Игре памяти 
    public void PlayFlash()
    {
        StartCoroutine(FlashRoutine());
    }

    private IEnumerator FlashRoutine()
    {
        isFlashing = true;

        sr.sprite = highlightSprite;
        if (audioSource != null && sound != null)
            audioSource.PlayOneShot(sound);

        // With the memory manager's default 0.6 s between flashes, each flash ends before the next
        // one starts.
        yield return new WaitForSeconds(0.4f); 

        sr.sprite = normalSprite;
        isFlashing = false;
    }

    // функция перевода координат мыши в игровые
    Vector3 GetMouseWorldPosition()
    {
        Vector3 mousePos = Mouse.current.position.ReadValue();
        // Screen z is the camera-to-button distance so the projection lands on the button's plane.
        mousePos.z = Mathf.Abs(mainCamera.transform.position.z - transform.position.z);
        return mainCamera.ScreenToWorldPoint(mousePos);
    }
}
