/*
 * Fills a TextMeshPro label with the localized string for its key, fetched from
 * LanguageTextController, and stores it in value. It picks a setter once, on the first update,
 * based on which TextMeshPro components are attached.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TextLocalizerTMPro : MonoBehaviour {
    [HideInInspector]
    public string value;

    public string key = "[NONE]";

    private TMP_Text Text;
    private TextMeshProUGUI TextUI;
    private TextMeshPro TextOld;

    private Action updateAction;


	// Use this for initialization
	void Start () {
        UpdateText();
    }

    /// <summary>
    /// Checks run in order and later matches overwrite earlier ones, so a TextMeshProUGUI or
    /// TextMeshPro component takes precedence over a plain TMP_Text; with none attached, no update
    /// happens.
    /// </summary>
    private void GetUpdateAction()
    {
        Text = GetComponent<TMP_Text>();
        TextUI = GetComponent<TextMeshProUGUI>();
        TextOld = GetComponent<TextMeshPro>();

        if (Text != null)
            updateAction = UpdateNormal;
        if (TextUI != null)
            updateAction = UpdateUI;
        if (TextOld != null)
            updateAction = UpdateOld;
    }

    public void UpdateText()
    {
        if (updateAction == null)
            GetUpdateAction();

        if (updateAction != null)
            updateAction();
    }
	
    private void UpdateNormal()
    {
        value = LanguageTextController.Instance.Text(key);
        Text.text = value;
    }

    private void UpdateUI()
    {
        value = LanguageTextController.Instance.Text(key);
        TextUI.text = value;
    }

    private void UpdateOld()
    {
        value = LanguageTextController.Instance.Text(key);
        TextOld.text = value;
    }
}
