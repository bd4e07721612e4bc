using UnityEngine;

/// <summary>
/// Drops a prop from above onto a table point, then can lift it away and deactivate it.
/// </summary>
public class ButtonSpawner : MonoBehaviour
{
    [Header("Объект, который надо двигать (кнопка/ноут)")]
    [SerializeField] private GameObject button;

    [Tooltip("Оставь пустым — возьмём DragAndDropPhysics с объекта автоматически")]
    [SerializeField] private DragAndDropPhysics dragScript;

    [Header("Куда падает объект (координаты на столе)")]
    [SerializeField] private Vector2 targetPosition = new Vector2(0f, 0f);

    [Header("Насколько высоко над столом появляется объект")]
    [SerializeField] private float spawnHeight = 11f;

    [Header("Скорость падения / взлёта")]
    [SerializeField] private float fallSpeed = 6f;

    // Вызывается когда объект коснулся стола и готов к перетаскиванию
    public System.Action OnButtonReady;

    // Вызывается когда объект полностью ушёл за край и стал выключенным
    public System.Action OnButtonRemoved;

    private bool isBusy = false;
    /// <summary>
    /// Never read.
    /// </summary>
    private bool scriptFalse = false;

    private void Awake()
    {
        if (button == null)
        {
            Debug.LogError("[ButtonSpawner:" + name + "] Не назначен объект в поле Button!");
            return;
        }

        // При старте сцены кнопка должна быть ВЫКЛЮЧЕНА
        button.SetActive(false);
    }

    // ───────── ПУБЛИЧНЫЕ МЕТОДЫ ДЛЯ ТРИГГЕРОВ ─────────

    // Вызывать из listener первого триггера — кнопка вылетает
    public void SpawnButton()
    {
        // A spawn during a fall or rise is ignored; a second spawn after landing restarts the drop
        // from above.
        if (button == null || isBusy) return;
        isBusy = true;

        // Включаем кнопку и выключаем drag — чтобы объект нельзя было трогать в воздухе
        button.SetActive(true);

        if (dragScript != null)
            dragScript.enabled = false;

        // Ставим выше, чем место приземления
        Vector3 spawnPos = new Vector3(targetPosition.x, targetPosition.y + spawnHeight, button.transform.position.z);
        button.transform.position = spawnPos;

        StartCoroutine(FallRoutine());
    }

    private System.Collections.IEnumerator FallRoutine()
    {
        // Target Z equals the spawn Z, so the fall is purely vertical.
        Vector3 target = new Vector3(targetPosition.x, targetPosition.y, button.transform.position.z);

        // Scaled time: with fallSpeed 6 and height 11 the drop takes about 1.8 s, and freezes at
        // timeScale zero.
        while (Vector3.Distance(button.transform.position, target) > 0.02f)
        {
            button.transform.position = Vector3.MoveTowards(
                button.transform.position,
                target,
                fallSpeed * Time.deltaTime
            );
            yield return null;
        }

        // Ставим точно и включаем drag — теперь объект можно таскать
        button.transform.position = target;

        // Drag is re-enabled only after the exact landing, never mid-air.
        if (dragScript != null) dragScript.enabled = true;

        isBusy = false;
        Debug.Log("[ButtonSpawner:" + name + "] Объект на столе.");
        OnButtonReady?.Invoke();
    }

    // Вызывать из listener триггера — предмет улетает и выключается
    public void DespawnButton()
    {
        if (button == null || !button.activeSelf || isBusy) return;
        isBusy = true;

        if (dragScript != null)
            dragScript.enabled = false;

        StartCoroutine(RiseRoutine());
    }

    private System.Collections.IEnumerator RiseRoutine()
    {
        // Rises spawnHeight above where it currently is, not above targetPosition, since it may
        // have been dragged.
        Vector3 target = new Vector3(
            button.transform.position.x,
            button.transform.position.y + spawnHeight,
            button.transform.position.z
        );

        while (Vector3.Distance(button.transform.position, target) > 0.02f)
        {
            button.transform.position = Vector3.MoveTowards(
                button.transform.position,
                target,
                fallSpeed * Time.deltaTime
            );
            yield return null;
        }

        // Объект выключается — нельзя взять повторно
        button.SetActive(false);

        isBusy = false;
        Debug.Log("[ButtonSpawner:" + name + "] Объект убран.");
        OnButtonRemoved?.Invoke();
    }
}
