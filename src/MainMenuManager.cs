using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MainMenuManager : MonoBehaviour
{

    public TextMeshProUGUI currencyDisplay;
    // Use this for initialization

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

        // Refreshed every frame so the display follows gem changes.
        currencyDisplay.text = GemData.Instance.Gems.ToString();
    }

}
