/*
 * Starts account login when the landing screen starts. The play button launches the builder game,
 * picking online or offline play from the connection state.
 */
using UnityEngine;

public class LandingScreen : MonoBehaviour
{

    private void Start()
    {
        AccountLoginController.Instance.StartLogin();
    }

    private void Update()
    {
    }

    public void OnClickGame()
    {
        // Banned accounts get no response from the button.
        if (AccountData.Instance.IsBanned())
            return;

        GameController.Instance.GameType = GameController.GamePlayType.Normal;

        // Any connection state other than True switches the game type to Offline before the scene
        // loads.
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True)
        {
            GameController.Instance.GameType = GameController.GamePlayType.Offline;
        }

        GameSceneManager.Instance.ChangeScene(SceneList.Scenes.BuilderGame);

        AnalyticsController.Instance.HeroGameStarted(HeroData.Instance.CurrentHeroName);

    }
    public void OnClickGameSelect()
    {
    }
}
