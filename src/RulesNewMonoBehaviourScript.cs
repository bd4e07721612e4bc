using UnityEngine;

/// <summary>
/// Clicking this object shows the rules sprite and hides its own sprite; both need a
/// SpriteRenderer, and OnMouseDown also needs a collider.
/// </summary>
public class RulesNewMonoBehaviourScript : MonoBehaviour
{
    [SerializeField]
    private GameObject Rulse;

    private SpriteRenderer _rulseSprite;

    private SpriteRenderer _ruSprite;



    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        _rulseSprite = Rulse.GetComponent<SpriteRenderer>();
        _ruSprite = GetComponent<SpriteRenderer>();


    }

    private void OnMouseDown()
    {
        _rulseSprite.enabled = true;
        _ruSprite.enabled = false;
    }


}
