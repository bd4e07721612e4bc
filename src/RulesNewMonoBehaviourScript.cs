using UnityEngine;

/// <summary>
/// Clicking this object shows the rules sprite and hides its own sprite; both need a
/// SpriteRenderer, and OnMouseDown also needs a collider.
/// </summary>
public class RulesNewMonoBehaviourScript : MonoBehaviour
{
    [SerializeField]
    private GameObject Rulse;

    private SpriteRenderer _rulesSprite;

    private SpriteRenderer _propSprite;



    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        _rulesSprite = Rulse.GetComponent<SpriteRenderer>();
        _propSprite = GetComponent<SpriteRenderer>();


    }

    private void OnMouseDown()
    {
        _rulesSprite.enabled = true;
        _propSprite.enabled = false;
    }


}
