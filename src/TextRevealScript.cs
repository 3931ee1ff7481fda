/*
 * Reveals a TextMeshPro text one character every 0.03 seconds by raising maxVisibleCharacters,
 * then sets RevealComplete once the whole text is shown. SkipReveal moves the counter to the end,
 * so the running coroutine finishes at its next step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class TextRevealScript : MonoBehaviour
{
    private TextMeshPro textMeshPro;
    private int totalVisible;
    private int revealCounter;

    public bool RevealComplete
    {
        get; private set;
    }

    // Use this for initialization
    void Start()
    {
        textMeshPro = gameObject.GetComponent<TextMeshPro>();
        totalVisible = textMeshPro.textInfo.characterCount;
        revealCounter = totalVisible;
    }

    public void StartReveal()
    {
        RevealComplete = false;
        // Stops any earlier reveal, so two coroutines never step the same counter.
        StopAllCoroutines();
        totalVisible = textMeshPro.textInfo.characterCount;
        revealCounter = 0;
        StartCoroutine(RevealCoroutine());
    }

    IEnumerator RevealCoroutine()
    {
        totalVisible = textMeshPro.textInfo.characterCount;
        while (revealCounter < totalVisible)
        {
            revealCounter++;
            textMeshPro.maxVisibleCharacters = revealCounter;
            yield return new WaitForSeconds(0.03f);
            // Read again after each step, so text that changes mid-reveal sets a new end; a
            // 10-character text takes about 0.3 seconds.
            totalVisible = textMeshPro.textInfo.characterCount;
        }
        textMeshPro.maxVisibleCharacters = totalVisible;
        yield return new WaitForSeconds(0.05f);
        // The 0.05-second pause after full display comes before the flag is set.
        RevealComplete = true;
    }

    public void SkipReveal()
    {
        revealCounter = totalVisible;
    }
}
