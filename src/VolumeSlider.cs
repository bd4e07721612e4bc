/*
 * Binds a Slider to the global AudioListener volume and keeps the value in PlayerPrefs under
 * prefsKey. Awake loads the saved value, or defaultVolume if there is none, limits the slider to
 * 0..1, and applies the value. It does all this before subscribing, so setting the starting value
 * does not trigger a save.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;

/// <summary>
/// Слайдер громкости. Берёт Slider (назначенный или со своего объекта),
/// восстанавливает сохранённое значение и управляет общей громкостью.
/// </summary>
public class VolumeSlider : MonoBehaviour
{
    [Header("Слайдер")]
    [SerializeField] private Slider slider;

    [Header("Настройки")]
    [Tooltip("Ключ для сохранения значения между запусками")]
    [SerializeField] private string prefsKey = "MasterVolume";
    [Tooltip("Громкость по умолчанию (0..1), если сохранений нет")]
    [Range(0f, 1f)]
    [SerializeField] private float defaultVolume = 0.8f;

    private void Awake()
    {
        if (slider == null) slider = GetComponent<Slider>();

        // Восстанавливаем сохранённое значение
        float saved = PlayerPrefs.GetFloat(prefsKey, defaultVolume);
        slider.minValue = 0f;
        slider.maxValue = 1f;
        slider.value = saved;
        ApplyVolume(saved);

        // Подписываемся на изменение значения.
        slider.onValueChanged.AddListener(OnSliderChanged);
    }

    private void OnSliderChanged(float value)
    {
        ApplyVolume(value);
        // Each change is saved straight away, not when the game closes.
        PlayerPrefs.SetFloat(prefsKey, value);
        PlayerPrefs.Save();
    }

    private void ApplyVolume(float value)
    {
        AudioListener.volume = Mathf.Clamp01(value);
    }
}
