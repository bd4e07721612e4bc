/*
 * On scene start, marks an ending unlocked if the active scene's name matches one of the two
 * configured ending scenes. It then shows the unlocked/total count from EndingsTracker, so in any
 * other scene it only displays.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class EndingDisplay : MonoBehaviour
{
    [Header("Текст (TMP)")]
    [SerializeField] private TextMeshProUGUI progressText;

    [Header("Сцены-катсцены (автоотметка концовки)")]
    [Tooltip("Имя сцены, при загрузке которой отмечается ХОРОШАЯ концовка")]
    [SerializeField] private string goodEndingSceneName = "GoodEnding";
    [Tooltip("Имя сцены, при загрузке которой отмечается ПЛОХАЯ концовка")]
    [SerializeField] private string badEndingSceneName = "BadCutscene";

    private void Start()
    {
        // Comparison is exact and case-sensitive; if both configured names are equal, only the
        // good ending is unlocked.
        string current = SceneManager.GetActiveScene().name;

        if (current == goodEndingSceneName)
        {
            EndingsTracker.Unlock(EndingsTracker.GOOD_ENDING);
        }
        else if (current == badEndingSceneName)
        {
            EndingsTracker.Unlock(EndingsTracker.BAD_ENDING);
        }

        UpdateText();
    }

    private void UpdateText()
    {
        if (progressText != null)
        {
            // With one ending unlocked this shows "Концовок: 1/2".
            progressText.text = "Концовок: " + EndingsTracker.GetProgressString();
        }
    }
}
