/*
 * Moves an orthographic camera to a given position, z and size, either at once or over a smoothed
 * real-time transition. ApplyCamera can first switch off the CameraControler so it does not fight
 * the new placement. It then cancels any transition still running and either writes the values
 * directly or starts MoveRoutine. The controller stays off until EnableController is called.
 */
using System.Collections;
using UnityEngine;

public class CameraSetter : MonoBehaviour
{
    [Header("Камера")]
    [Tooltip("Оставь пустым — возьмём Camera.main")]
    [SerializeField] private Camera targetCamera;

    [Header("CameraController (zap.cs) — отключать при установке")]
    [Tooltip("Перетащи объект с компонентом CameraControler")]
    [SerializeField] private CameraControler cameraController;
    [Tooltip("Отключать CameraControler во время работы CameraSetter")]
    [SerializeField] private bool disableController = true;

    [Header("Значения по умолчанию (если не переданы извне)")]
    [SerializeField] private Vector2 defaultPosition = new Vector2(0f, 0f);
    [SerializeField] private float defaultZ = -10f;
    [SerializeField] private float defaultSize = 5f;
    [SerializeField] private float defaultDuration = 0f; // 0 = мгновенно

    /// <summary>
    /// True from the first step of MoveRoutine until it snaps to the target, so callers can poll it
    /// to wait for the camera to arrive.
    /// </summary>
    public bool IsMoving { get; private set; }

    private void Awake()
    {
        if (targetCamera == null)
            targetCamera = Camera.main;
    }

    // ─── Публичные методы ────────────────────────────────────

    /// <summary>Применить позицию и размер камеры из значений по умолчанию.</summary>
    public void ApplyCamera()
    {
        // Uses the inspector defaults; with defaultDuration at 0 the camera lands instantly.
        ApplyCamera(defaultPosition, defaultZ, defaultSize, defaultDuration);
    }

    /// <summary>Применить позицию и размер камеры с переданными значениями.</summary>
    public void ApplyCamera(Vector2 pos, float z, float size, float duration)
    {
        if (targetCamera == null)
        {
            Debug.LogError("[CameraSetter] Камера не найдена!");
            return;
        }

        // Останавливаем CameraController чтобы он не сбил нашу позицию
        if (disableController && cameraController != null && cameraController.enabled)
        {
            cameraController.enabled = false;
            Debug.Log("[CameraSetter] CameraControler отключён");
        }

        Vector3 targetPos = new Vector3(pos.x, pos.y, z);
        // A new call replaces any transition in progress, and the next one starts from wherever
        // the camera was left.
        StopAllCoroutines();

        if (duration <= 0f)
        {
            targetCamera.transform.position = targetPos;
            targetCamera.orthographicSize = size;
            // Reset here because StopAllCoroutines may have cut off a MoveRoutine that had already
            // set IsMoving to true.
            IsMoving = false;
            Debug.Log($"[CameraSetter] Камера: pos={targetPos}, size={size}");
        }
        else
        {
            StartCoroutine(MoveRoutine(targetPos, size, duration));
        }
    }

    /// <summary>Включить обратно CameraControler (если нужно вернуть управление).</summary>
    public void EnableController()
    {
        // Turns the controller back on whatever the disableController setting is.
        if (cameraController != null)
        {
            cameraController.enabled = true;
            Debug.Log("[CameraSetter] CameraControler включён");
        }
    }

    /// <summary>Отключить CameraControler.</summary>
    public void DisableController()
    {
        if (cameraController != null)
        {
            cameraController.enabled = false;
            Debug.Log("[CameraSetter] CameraControler выключен");
        }
    }

    // ─── Корутина плавного движения ──────────────────────────

    private IEnumerator MoveRoutine(Vector3 targetPos, float targetSize, float duration)
    {
        IsMoving = true;

        Vector3 startPos = targetCamera.transform.position;
        float startSize = targetCamera.orthographicSize;
        float t = 0f;

        while (t < duration)
        {
            // Unscaled time keeps the transition going while Time.timeScale is 0.
            t += Time.unscaledDeltaTime;
            // SmoothStep clamps to 0..1 and eases both ends. With duration 2 and t = 0.5,
            // t/duration is 0.25 and progress is 3·0.25² − 2·0.25³ ≈ 0.16. At t = 1 it is exactly
            // 0.5.
            float progress = Mathf.SmoothStep(0f, 1f, t / duration);

            targetCamera.transform.position = Vector3.Lerp(startPos, targetPos, progress);
            targetCamera.orthographicSize = Mathf.Lerp(startSize, targetSize, progress);

            yield return null;
        }

        targetCamera.transform.position = targetPos;
        targetCamera.orthographicSize = targetSize;
        IsMoving = false;

        Debug.Log($"[CameraSetter] Камера доехала: pos={targetPos}, size={targetSize}");
    }
}
