using UnityEngine;
using System.Collections;
using TMPro;
public class LoadingScreen : StateController 
{
	private SceneLoader loader;
	public StatBar LoadPercentBar;
    public TextMeshProUGUI VersionText;
    private int GameLoadCount = 0;

	// Use this for initialization
	void Start()
	{
        Debug.Log(string.Format("Currently running version is {0}",VersionNumber.Instance.Version));
        VersionText.text = string.Format("{0}", VersionNumber.Instance.Version);

        // Each state gets a start action and an update action. LoadNextScene gets no update action
        // because its work runs in the load coroutine.
        AddState(LoadingState.Init.ToString(), InitStartAction, InitUpdateAction, null);
        AddState(LoadingState.DoLogin.ToString(), DoLoginStartAction, DoLoginUpdateAction, null);
        AddState(LoadingState.NoConnection.ToString(), NoConnectionStartAction, NoConnectionUpdateAction, null);
        AddState(LoadingState.LoadNextScene.ToString(), LoadNextSceneStartAction, null, null);

        NextState(LoadingState.Init.ToString());
	}
	

    public enum LoadingState 
	{
		Init,
        DoLogin,
        NoConnection,
		LoadNextScene
	}

    public void InitStartAction()
    {
    
    }

    private void InitUpdateAction()
    {
       // Reset here so that a session that is already logged in skips the first-time check below
       // and stays false.
       AccountData.Instance.IsFirstTimeGame = false;

        if (AccountLoginController.Instance.IsLoggedIn)
        {
            NextState(LoadingState.LoadNextScene.ToString());
            return;
        }

        NextState(LoadingState.DoLogin.ToString());
    }

    public void DoLoginStartAction()
    {
        AccountLoginController.Instance.StartLogin();
    }
    
    public void DoLoginUpdateAction()
    {
        // The connection check comes before the login check, so a dropped connection leaves the
        // wait instead of looping until login succeeds.
        if (ConnectionManager.Instance.IsConnected == ConnectionManager.eConnection.False)
        {
            NextState(LoadingState.NoConnection.ToString());
            return;
        }
        
        if (!AccountLoginController.Instance.IsLoggedIn)
        {
            return;
        }

        // A stored load count of zero marks a first run. That run is sent to BuilderGame instead
        // of the existing SceneToLoad value.
        GameLoadCount = LocalUserData.Instance.GetGameLoadCount();
        if (GameLoadCount == 0)
        {
            AccountData.Instance.IsFirstTimeGame = true;
            GameSceneManager.SceneToLoad = SceneList.Scenes.BuilderGame.ToString();
        }
        NextState(LoadingState.LoadNextScene.ToString());
    }

    private void NoConnectionStartAction()
    {
      
    }
    
    private void NoConnectionUpdateAction()
    {
        // This state holds until the strategy becomes Continue. No path back to DoLogin exists
        // here.
        if (AccountManager.Instance.ConnectionStrategy == AccountManager.InternetConnectionStrategy.Continue)
        {
            NextState(LoadingState.LoadNextScene.ToString());
        }
    }

    private void LoadNextSceneStartAction()
    {
	    // This needs a SceneLoader on the same GameObject. The load coroutine reads the loader
	    // field, so it must be set before the coroutine starts.
	    loader = this.GetComponent<SceneLoader>();
		loader.DoSceneLoad();
        // The string must match the load method's name.
        StartCoroutine("load");
    }
	
    IEnumerator load(){
		LoadPercentBar.Max = 100;
		LoadPercentBar.Current = 0;
        // Progress is an int out of 100, matching Max, and the bar updates once per frame.
        while (loader.PercentComplete < (int)100)
        {
            LoadPercentBar.Current = loader.PercentComplete;
            yield return null;
        }
		// This final update shows completion before activation.
		LoadPercentBar.Current = loader.PercentComplete;
		loader.ActivateScene();
	}

}
