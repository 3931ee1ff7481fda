/*
 * Game selection button handler: it applies the debug config values first, then loads the builder
 * game scene.
 */
using UnityEngine;

public class GameSelectScreen : MonoBehaviour
{

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void OnClickGame()
    {
        GameConfigDebug.Instance.SetConfigValues();
        GameSceneManager.Instance.ChangeScene(SceneList.Scenes.BuilderGame);
    }
}
