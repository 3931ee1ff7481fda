/*
 * Shows the player's gem total in a TextMeshPro label, and rewrites the label only when GemData's
 * count differs from the last value it wrote.
 */
using UnityEngine;
using TMPro;

public class CurrencyText : MonoBehaviour 
{
    private TextMeshProUGUI currencyDisplay;

    int LastAmount = 0;

	// Use this for initialization
	void Start () 
    {
        currencyDisplay = GetComponent<TextMeshProUGUI>();

        SetGemAmount();
	}

    void Update()
    {
        if(GemData.Instance.Gems != LastAmount)
        {
            SetGemAmount();
        }
    }

    void SetGemAmount()
    {
        // With the "#,###0" pattern, 1234567 shows as 1,234,567 using the current culture's group
        // separator, and 0 shows as 0.
        currencyDisplay.text = string.Format("{0:#,###0}", GemData.Instance.Gems);
        LastAmount = GemData.Instance.Gems;
    }
}
