using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Sits beside LoadingScreen and loads GameSceneManager.SceneToLoad in the background, holding the
/// new scene back until ActivateScene.
/// </summary>
public class SceneLoader : MonoBehaviour
{
  private AsyncOperation loadOperation;

  /// <summary>
  /// A held load stops at progress 0.9, so that counts as 100 percent.
  /// </summary>
  public int PercentComplete
  {
    get
    {
      if (loadOperation == null)
        return 0;
      return System.Math.Min(100, (int)(loadOperation.progress / 0.9f * 100f));
    }
  }

  public void DoSceneLoad()
  {
    loadOperation = SceneManager.LoadSceneAsync(GameSceneManager.SceneToLoad);
    loadOperation.allowSceneActivation = false;
  }

  public void ActivateScene()
  {
    loadOperation.allowSceneActivation = true;
  }
}
