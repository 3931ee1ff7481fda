/*
 * Writes an end-of-game number into a text field in the format chosen by NumberType. A value of 75
 * shows as 75, 75%, or x75, and 12345 shows as 12,345 in comma format. Setting TotalBonus updates
 * the optional bonus text.
 */
using UnityEngine;
using TMPro;

public class SingleEndGameNumber : MonoBehaviour
{
    public enum NumberTypes { Plain, CommaSeparated, Percent, Multiplier}
    public TextMeshProUGUI Number; 
    public NumberTypes NumberType;

    public TextMeshProUGUI Bonus; 

    int _totalBonus;
    public int TotalBonus
    {
        get
        {
            return _totalBonus;
        }
        set
        {
            _totalBonus = value;
            if (Bonus != null)
            {
                // The #,###0 pattern always keeps at least one digit, so 0 prints as 0. The
                // grouping separator comes from the current culture.
                Bonus.text = string.Format("{0:#,###0}", _totalBonus);
            }
        }
    }

    public void SetNumber(int number)
    {
        switch (NumberType)
        {
            case NumberTypes.Plain:
                Number.text = number.ToString();
                break;
            case NumberTypes.CommaSeparated:
                Number.text = string.Format("{0:#,###0}", number);
                break;
            case NumberTypes.Percent:
                Number.text = number.ToString() + "%";
                break;
            case NumberTypes.Multiplier:
                Number.text = "x" + number.ToString();
                break;

        }
    }
}
