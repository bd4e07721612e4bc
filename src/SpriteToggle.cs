using UnityEngine;

/// <summary>
/// Включает / выключает SpriteRenderer прямо на этом объекте.
/// Вызывай Show() и Hide() из кода или listeners.
/// </summary>
public class SpriteToggle : MonoBehaviour
{
    [Header("Что включать/выключать")]
    [Tooltip("Оставь пустым — возьмём SpriteRenderer с этого объекта")]
    [SerializeField] private SpriteRenderer sr;
    [Tooltip("Включать ли рендер при старте сцены")]
    [SerializeField] private bool startVisible = false;

    /// <summary>
    /// The start state is applied in Awake, before any Start, so Show or Hide called from another
    /// Start wins.
    /// </summary>
    private void Awake()
    {
        // An empty field falls back to the renderer on this object; if neither exists, every call
        // does nothing.
        if (sr == null)
            sr = GetComponent<SpriteRenderer>();

        if (sr != null)
            sr.enabled = startVisible;
    }

    /// <summary>Показать спрайт.</summary>
    public void Show()
    {
        if (sr != null) sr.enabled = true;
    }

    /// <summary>Скрыть спрайт.</summary>
    public void Hide()
    {
        if (sr != null) sr.enabled = false;
    }

    /// <summary>Переключить — передай нужное значение bool.</summary>
    public void SetVisible(bool visible)
    {
        if (sr != null) sr.enabled = visible;
    }
}
