/*
 * Popup view placed on each error prefab. The Raise methods fill its texts through
 * TextHelpers.LocalizedText and store up to two callbacks, which ButtonPressed and Button02Pressed
 * run. The curved heading registers its name in Start and removes it in OnDisable.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ErrorMenu : MonoBehaviour
{
    public CellMenuName HeadingCurvedText;
    public TextMeshProUGUI BodyText;
    public TextMeshProUGUI BodyText02;

    public Button Button;
    public Button Button02;
    public TextMeshProUGUI ButtonText;
    public TextMeshProUGUI Button02Text;

    private System.Action buttonPressAction;
    private System.Action button02PressAction;

    void Start()
    {
        HeadingCurvedText.SetDetailsName();
    }

    void OnDisable()
    {
        HeadingCurvedText.RemoveMenuName();
    }

    /// <summary>
    /// Does nothing when no callback was stored, as on a critical popup.
    /// </summary>
    public void ButtonPressed()
    {
        if (buttonPressAction != null)
        {
            buttonPressAction.Invoke();
        }
    }

    public void Button02Pressed()
    {
        if (button02PressAction != null)
        {
            button02PressAction.Invoke();
        }
    }

    public void RaisePrompt(string headingText, string bodyText, string buttonText, System.Action buttonAction)
    {
        buttonPressAction = buttonAction;
        BodyText.text = TextHelpers.LocalizedText(bodyText);
        ButtonText.text = TextHelpers.LocalizedText(buttonText);

        HeadingCurvedText.ChangeName(headingText);
    }

    /// <summary>
    /// Leaves the heading as the prefab has it; only RaisePrompt and RaiseCriticalError change it.
    /// </summary>
    public void RaiseError(string bodyText, string buttonText, System.Action buttonAction)
    {
        buttonPressAction = buttonAction;
        BodyText.text = TextHelpers.LocalizedText(bodyText);
        ButtonText.text = TextHelpers.LocalizedText(buttonText); 
    }

    public void RaiseErrorChoice(string bodyText, string buttonText, System.Action buttonAction, string button02Text, System.Action button02Action)
    {
        BodyText.text = TextHelpers.LocalizedText(bodyText);
        buttonPressAction = buttonAction;
        ButtonText.text = TextHelpers.LocalizedText(buttonText);
        button02PressAction = button02Action;
        Button02Text.text = TextHelpers.LocalizedText(button02Text);
    }

    public void RaiseCriticalError(string headingText, string bodyText, string body02Text)
    {
        HeadingCurvedText.ChangeName(headingText);
        BodyText.text = TextHelpers.LocalizedText(bodyText);
        // A null second body becomes a single space; any other value, including an empty string,
        // is localized.
        BodyText02.text = body02Text == null ? " " : TextHelpers.LocalizedText(body02Text);
    }

    /// <summary>
    /// Connection and end-game popups only wire callbacks; their texts come from the prefab.
    /// </summary>
    public void RaiseConnectionError(System.Action buttonAction)
    {
        buttonPressAction = buttonAction;
    }

    public void RaiseEndGameChoiceError(System.Action buttonAction, System.Action button02Action)
    {
        buttonPressAction = buttonAction;
        button02PressAction = button02Action;
    }

    public void SupportButtonPressed()
    {
        // Application.OpenURL hands the address from AccountData to the platform.
        string supportURL = AccountData.Instance.GetTechsupportURL();
        Application.OpenURL(supportURL);
    }
}
