using UnityEngine;

/// <summary>
/// Slides a prop horizontally past the nearest side screen edge, then deactivates it.
/// </summary>
public class ButtonDespawner : MonoBehaviour
{
    [Header("Объект, который надо убрать (кнопка/ноут)")]
    [SerializeField] private GameObject button;

    [Tooltip("Оставь пустым — возьмём DragAndDropPhysics с объекта автоматически")]
    [SerializeField] private DragAndDropPhysics dragScript;

    [Header("Скорость ухода")]
    [SerializeField] private float slideSpeed = 6f;

    [Tooltip("На сколько юнитов объект должен уйти ЗА край, чтобы полностью скрыться")]
    [SerializeField] private float edgePadding = 2f;

    [Header("Камера (для расчёта краёв экрана)")]
    [Tooltip("Оставь пустым — возьмём Camera.main")]
    [SerializeField] private Camera cam;

    /// <summary>Вызывается когда объект полностью ушёл за край и выключен.</summary>
    public System.Action OnButtonRemoved;

    private bool isBusy = false;

    private void Awake()
    {
        if (button == null)
        {
            Debug.LogError("[ButtonDespawner:" + name + "] Не назначен объект в поле Button!");
            return;
        }

        if (dragScript == null)
            dragScript = button.GetComponent<DragAndDropPhysics>();

        if (cam == null)
            cam = Camera.main;
    }

    // Вызывать из listener триггера
    public void Despawn()
    {
        // Ignored when the object is already inactive or a slide is running, so the callback fires
        // once per removal.
        if (button == null || !button.activeSelf || isBusy) return;
        isBusy = true;

        // Drag is turned off first so the player cannot grab the object mid-slide.
        if (dragScript != null)
            dragScript.enabled = false;

        StartCoroutine(SlideToSideEdgeRoutine());
    }

    private System.Collections.IEnumerator SlideToSideEdgeRoutine()
    {
        // Считаем ближайший боковой край (левый или правый) и едем строго в него
        Vector3 edgeTarget = GetNearestSideEdgePoint(button.transform.position);

        // Movement uses scaled time, so the slide stops while timeScale is zero.
        while (Vector3.Distance(button.transform.position, edgeTarget) > 0.02f)
        {
            button.transform.position = Vector3.MoveTowards(
                button.transform.position,
                edgeTarget,
                slideSpeed * Time.deltaTime
            );
            yield return null;
        }

        // Snaps the last under-0.02 gap so the object ends exactly at the edge point.
        button.transform.position = edgeTarget;

        // Исчезаем только когда уже за боковой границей экрана
        button.SetActive(false);

        isBusy = false;
        Debug.Log("[ButtonDespawner:" + name + "] Объект ушёл за боковой край и выключен.");
        // The drag script stays disabled after removal.
        OnButtonRemoved?.Invoke();
    }

    // Считает точку за ближайшим боковым краем экрана (по X),
    // отступая на edgePadding юнитов наружу от границы.
    // По Y остаётся на своей текущей высоте.
    private Vector3 GetNearestSideEdgePoint(Vector3 pos)
    {
        // Without a camera the object goes 20 units right of where it is.
        if (cam == null)
            return new Vector3(pos.x + 20f, pos.y, pos.z); // запасной вариант — просто вправо

        // Assumes an orthographic camera: size 5 and aspect 16/9 give a half-width of about 8.9
        // units.
        float halfWidth = cam.orthographicSize * cam.aspect;
        Vector3 camPos  = cam.transform.position;

        // Координаты боковых краёв (за пределами экрана на edgePadding)
        float leftEdgeX  = camPos.x - halfWidth - edgePadding;
        float rightEdgeX = camPos.x + halfWidth + edgePadding;

        // Выбираем тот боковой край, к которому объект ближе
        float distLeft  = Mathf.Abs(pos.x - leftEdgeX);
        float distRight = Mathf.Abs(rightEdgeX - pos.x);

        // On a tie the right edge is chosen.
        float targetX = (distLeft < distRight) ? leftEdgeX : rightEdgeX;

        // Y не трогаем — объект уезжает строго горизонтально, в точку боковой границы
        return new Vector3(targetX, pos.y, pos.z);
    }
}
