/*
 * When OnButtonClick is called, writes the selected indices of both dropdowns into a label, or an
 * error text if the placeholder dropdown has no selection.
 */
using UnityEngine;
using TMPro;

public class DropdownSample : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;

    [SerializeField]
    private TMP_Dropdown dropdownWithoutPlaceholder;

    [SerializeField]
    private TMP_Dropdown dropdownWithPlaceholder;


    public void OnButtonClick ()
    {
        // Only the placeholder dropdown is tested against -1. Values 2 and 0 give "Selected
        // values:\n2 - 0".
        text.text = dropdownWithPlaceholder.value > -1 ?
            "Selected values:\n" +
            dropdownWithoutPlaceholder.value.ToString() + " - " +
            dropdownWithPlaceholder.value.ToString() :
            "Error: Please make a selection";
    }
}
