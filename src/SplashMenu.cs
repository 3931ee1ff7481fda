using UnityEngine;
using System.Collections;
using TMPro;
/// <summary>
/// Shows the splash menu, then hands over to the next menu
/// </summary>
public class SplashMenu : MenuScreen
{
	/// <summary>
	/// Reference to the text we use to show the game's current version
	/// </summary>
	public TextMeshProUGUI VersionText;
	
	/// <summary>
	/// The next menu we want to bring up as the top level menu - this is connected to the inspector so we can use a different / new starting menu
	/// if we need to later.
	/// </summary>
	public GameObject NextMenuPrefab;
	
	/// <summary>
	/// identifier for the open animation
	/// </summary>
	private int openParameterId;
	/// <summary>
	/// Identifier for the hide animation
	/// </summary>
	private int hideParameterId;

	/// <summary>
	/// Name of the open transition. NOT JUST THE ANIMATION, but the
	/// actual script - this means the trigger show hide transition
	/// Which uses the animation key frame to change
	/// </summary>
	private const string kOpenTransitionName = "Open";
	/// <summary>
	/// Name of the hide transition. Same naming as the kOpen...
	/// </summary>
	private const string kHideTransitionName = "Hide";

	/// <summary>
	/// Start is called before the first frame update
	/// </summary>
	void Start ()
	{
		//get our animation hashes which we will use to identify when our animations are completed
		openParameterId = Animator.StringToHash(kOpenTransitionName);
		// These hashes are stored but not used in this class.
		hideParameterId = Animator.StringToHash(kHideTransitionName);
		
		// play the initial animation, then show main menu
		StartCoroutine (InitMenusCoroutine());

		//update the version text
		VersionText.text = string.Format("{0}", VersionNumber.Instance.Version);
	}
	
	/// <summary>
	/// Splash menu is taken down, but then we pass control over to the main menu system
	/// </summary>
	/// <returns>The menus coroutine.</returns>
	private IEnumerator InitMenusCoroutine ()
	{
		yield return new WaitForSeconds (1.1f);

		// Two waits of 1.1 s, 2.2 s in total, before the next menu is created.
		yield return new WaitForSeconds (1.1f);
		
		GameObject menuObj = GameObject.Instantiate(NextMenuPrefab) as GameObject;
		// The new menu is attached before CloseSplash is handed its Animator to start the
		// transition.
		MenuManager.Instance.AttachNewMenu(menuObj);
		//note this is the call which starts the next menu bringing up, but complicated as the transition
		//needs a delay, hence the weird set up
		MenuManager.Instance.CloseSplash(menuObj.GetComponent<Animator>());
	}
}
