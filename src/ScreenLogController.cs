/*
 * Shows DebugLogger entries on screen, either as a small two-line view or as a full list, swapped
 * by button handlers, and redraws whenever DebugLogger.LogChanged is set.
 */
using UnityEngine;
using TMPro;

public class ScreenLogController : MonoBehaviour
{
  public TMP_Text FullText;
  public TMP_Text SmallText;

  private bool FullTextActive;

  void Start()
  {
    FullTextActive = false;
    FullText.gameObject.SetActive(false);
    SmallText.gameObject.SetActive(true);
    UpdateText();
  }

  private void Update()
  {
    // Moved to the end of its siblings every frame, so it draws above UI added later.
    gameObject.transform.SetAsLastSibling();

    if (DebugLogger.LogChanged == true)
    {
      UpdateText();
      DebugLogger.LogChanged = false;
    }
  }

  void UpdateText()
  {
    if (FullTextActive == true)
    {
      string text = string.Empty;
      foreach (string s in DebugLogger.Instance.DebugText)
      {
        text = text + s + "\n";
      }
      FullText.text = text;
    }
    else
    {
      int count = DebugLogger.Instance.DebugText.Count;
      string text = string.Empty;
      // The small view shows only the last two entries, e.g. with 5 entries, indices 3 and 4; a
      // single entry gets no trailing newline.
      if (count > 1)
      {
        text = text + DebugLogger.Instance.DebugText[count - 2] + "\n";
        text = text + DebugLogger.Instance.DebugText[count - 1] + "\n";
      }
      else if (count == 1)
      {
        text += DebugLogger.Instance.DebugText[0];
      }
      
      SmallText.text = text;
    }
  }

  public void FullClosePressed()
  {
    FullTextActive = false;
    FullText.gameObject.SetActive(false);
    SmallText.gameObject.SetActive(true);
    UpdateText();
  }

  public void SmallClosePressed()
  {
    FullTextActive = true;
    FullText.gameObject.SetActive(true);
    SmallText.gameObject.SetActive(false);
    UpdateText();
  }

  /// <summary>
  /// Hides both views but leaves FullTextActive unchanged, so Update still rewrites the hidden
  /// text.
  /// </summary>
  public void NoDebugPressed()
  {
    FullText.gameObject.SetActive(false);
    SmallText.gameObject.SetActive(false);
  }
}
