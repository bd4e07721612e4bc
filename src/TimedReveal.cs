/*
 * After delaySeconds, shows a sprite, hides a canvas, raises OnDone and enables a script. Play
 * starts or restarts the countdown coroutine, Cancel stops it, and ApplyNow applies the effects at
 * once. routine holds the running coroutine so that at most one countdown runs.
 */
using UnityEngine;
using System;
using System.Collections;

public class TimedReveal : MonoBehaviour
{
    [Header("Что включить")]
    [Tooltip("Объект, у которого надо включить SpriteRenderer")]
    [SerializeField] private SpriteRenderer spriteToEnable;

    [Header("Что выключить")]
    [Tooltip("Canvas, который надо выключить")]
    [SerializeField] private Canvas canvasToDisable;

    [Header("Что включить")]
    [Tooltip("Скрипт (MonoBehaviour), который надо включить после клика")]
    [SerializeField] private MonoBehaviour scriptToEnable;

    [Header("Задержка (сек)")]
    [SerializeField] private float delaySeconds = 3f;

    [Header("Запуск")]
    [Tooltip("Запускать автоматически при старте сцены?")]
    [SerializeField] private bool playOnStart = true;

    /// <summary>
    /// Invoked after the sprite and canvas change but before scriptToEnable is enabled.
    /// </summary>
    public Action OnDone;

    private Coroutine routine;

    private void Start()
    {
        if (playOnStart)
        {
            Play();
        }
    }

    /// <summary>
    /// A second call restarts the full delay. With a 3 s delay, Play at t=0 and again at t=2
    /// applies at t=5.
    /// </summary>
    public void Play()
    {
        if (routine != null)
        {
            StopCoroutine(routine);
        }
        routine = StartCoroutine(Routine());
    }

    public void Cancel()
    {
        if (routine != null)
        {
            StopCoroutine(routine);
        }
        routine = null;
    }

    /// <summary>
    /// Does not stop a running countdown, so a call mid-countdown applies the effects and raises
    /// OnDone again when the timer ends.
    /// </summary>
    public void ApplyNow()
    {
        if (spriteToEnable != null)
        {
            spriteToEnable.enabled = true;
        }

        if (canvasToDisable != null)
        {
            canvasToDisable.enabled = false;
        }

        Debug.Log("[TimedReveal] " + name + ": спрайт включён, канвас выключен");

        OnDone?.Invoke();

        if (scriptToEnable != null)
        {
            scriptToEnable.enabled = true;
            Debug.Log("[HideCanvasOnClick] Скрипт '" + scriptToEnable.GetType().Name + "' включён");
        }
    }

    private IEnumerator Routine()
    {
        yield return new WaitForSeconds(delaySeconds);
        ApplyNow();
        // Cleared on completion, so a later Cancel or Play finds no countdown to stop.
        routine = null;
    }
}
