using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;


/* MenuManager is responsible for spawning popup screens and opening/closing them using a stack. */
public class MenuManager : MonoBehaviour
{
	/// <summary>
	/// Overlay prefabs are instantiated on demand and parented to MainCanvas; each Show call makes
	/// at most one live instance.
	/// </summary>
	public GameObject SyncPrefab;
	public GameObject PleaseWaitPrefab;
	public GameObject NoConnectionPrefab;
	public GameObject MainCameraObject;
	public Canvas MainCanvas;
	
	public List<MenuEntry> menuList;
	/// <summary>
	/// Popups sit outside menuStack; only one is open at a time and opening another closes this one
	/// first.
	/// </summary>
	Animator openPopup;      // The currently open popup (if any).
	int openParameterId;     // A cache of the opening parameters, for efficiency.
	int hideParameterId;     // A cache of the hide parameters, for efficiency.
	
	GameObject syncObject;
	GameObject pleaseWait;
	GameObject noConnectionObject;
	GameObject previouslySelected;

	// These represent the Animator transition names.
	const string kOpenTransitionName    = "Open";
	const string kCloseTransitionName   = "Closed";
	const string kHideTransitionName    = "Hide";
	
	
	// A stack of the previously opened menu screens for backwards navigation.
	Stack<Animator> menuStack = new Stack<Animator>();
	
	// Property for accessing the MenuManager singleton instance.
	public static MenuManager Instance { get; private set; }
	
	public bool IsShowingPleaseWait { get; private set; }
	public bool IsShowingSync { get; private set; }
	public bool IsShowingError { get; private set; }
	public bool IsShowingRewards { get; private set; }

	///////////////////////////
	private void Awake()
	{
		// The last instance to wake wins; there is no duplicate check here.
		Instance = this;
		openParameterId = Animator.StringToHash(kOpenTransitionName);
		hideParameterId = Animator.StringToHash(kHideTransitionName);
	}

	static Predicate<MenuEntry> xp;

	private void Update()
	{
		// Keeps the no-connection overlay drawn above anything opened this frame, including error
		// and reward menus.
		if( noConnectionObject != null )
		{
			noConnectionObject.transform.SetAsLastSibling ();
		}

		// Errors take priority over rewards, and both block opening a queued menu for this frame.
		if( CheckForErrors() ) return;
		if( CheckForRewards() ) return;

		if( GameController.Instance.MenuIsReady )
		{
			// The lookup only confirms the name is known; GetMenuToRun is called only on a match,
			// so an unknown name stays queued and is checked again every frame.
			MenuEntry m = menuList.Find( e => e.Name == GameController.Instance.MenuNameToOpen );
			if( m != null )
			{
				InitMenuFromMenuList( GameController.Instance.GetMenuToRun() );
			}
		}
	}

	// Open the given popup.
	public void OpenPopup( Animator anim )
	{
		// Closing first keeps openPopup pointing at a single popup and starts the previous one's
		// close animation.
		ClosePopup();
		
		anim.gameObject.SetActive (true);
		anim.transform.SetAsLastSibling();

		openPopup = anim;
		
		openPopup.SetBool( openParameterId, true );
		ClearFocus();
		
		// Tell the object to do anything it needs to do here.
		MenuScreen ms = openPopup.gameObject.GetComponent<MenuScreen>();
		if( ms != null )
		{
			ms.MenuIsOpening();
			ms.HasFocus = true;
		}
		openPopup.gameObject.SendMessage("MenuOpening", SendMessageOptions.DontRequireReceiver);
	}

	// Close the currently open popup.
	public void ClosePopup()
	{
		if (openPopup == null)
			return;
		
		// Play the button back sound
		SoundManager.Instance.PlayButtonBack();
		
		openPopup.SetBool( openParameterId, false );

		MenuScreen ms = openPopup.gameObject.GetComponent<MenuScreen>();
		if( ms != null )
		{
			ms.MenuIsClosing();
			ms.HasFocus = false;
		}
		openPopup.gameObject.SendMessage("MenuClosing", SendMessageOptions.DontRequireReceiver);

		// The coroutine is started before openPopup is cleared so it holds its own reference to
		// the closing animator.
		StartCoroutine( DisablePanelDelayed( openPopup, kCloseTransitionName ) );
		openPopup = null;

		// Focus goes back to whatever is now on top, which is the stack top since openPopup was
		// just cleared.
		SetFocus ();
	}

	public void ActivateRewardsPopup()
	{
		ShowRewardsPopup();
	}
	
	private bool CheckForRewards()
	{
		bool result = false;

		// Returns true on every frame rewards are pending, even when the popup is already shown,
		// so Update keeps skipping menu opening until they are consumed.
		if( RewardsController.Instance.HasRewards )
		{
			result = true;
			ShowRewardsPopup();
		}

		return result;
	}
		
 	private void ShowRewardsPopup()
	{
		if( IsShowingRewards )
			return;

		RewardsMenu rewardsMenu = RewardsController.RewardsMenu();
		rewardsMenu.gameObject.SetActive (true);
		rewardsMenu.transform.SetAsLastSibling();
		

		// HideRewardsPopup is passed as the callback used to close the rewards menu.
		RewardsController.Instance.ActivateRewardsMenu( HideRewardsPopup );

		IsShowingRewards = true;
	}
	
	public void HideRewardsPopup()
	{
		if( IsShowingRewards == false )
			return;
		
		RewardsMenu rewardsMenu = RewardsController.RewardsMenu();
		rewardsMenu.gameObject.SetActive (false);

		IsShowingRewards = false;
	}

	private bool CheckForErrors()
	{
		bool result = false;

		if( ErrorController.Instance.HasAnError )
		{
			result = true;
			ShowErrorPopup();
		}

		return result;
	}
	
	public void ShowErrorPopup()
	{
		if( IsShowingError )
			return;

		// HideErrorPopup is passed as the callback used to dismiss the error.
		ErrorController.Instance.ActivateErrorMenu( HideErrorPopup );

		ErrorMenuController errorMenu = ErrorController.ErrorMenu();
		errorMenu.gameObject.SetActive(true);
		errorMenu.transform.SetAsLastSibling();
		IsShowingError = true;

		ClearFocus();
	}
	
	public void HideErrorPopup()
	{
		if( IsShowingError == false )
			return;

		ErrorMenuController errorMenu = ErrorController.ErrorMenu();
		errorMenu.gameObject.SetActive(false);
		IsShowingError = false;
		SetFocus ();
	}

	public void ShowNoConnection()
	{
		// Without a prefab this does nothing, so no overlay appears.
		if( noConnectionObject != null || NoConnectionPrefab == null )
		{
			return;
		}

		noConnectionObject = Instantiate( NoConnectionPrefab ) as GameObject;
		AttachOverlay( noConnectionObject );
	}

	public void HideNoConnection()
	{
		if( noConnectionObject == null )
		{
			return;
		}
		
		Destroy( noConnectionObject );
		noConnectionObject = null;
	}

	public void ShowPleaseWait()
	{
		if(pleaseWait != null)
		{
			return;
		}

		pleaseWait = Instantiate(PleaseWaitPrefab) as GameObject;
		AttachOverlay(pleaseWait);

		// The IsShowing flags mirror whether the matching object exists and change only in the
		// Show and Hide pairs.
		IsShowingPleaseWait = true;
	}

	public void HidePleaseWait()
	{
		if(pleaseWait == null)
		{
			return;
		}

		Destroy(pleaseWait);
		pleaseWait = null;

		IsShowingPleaseWait = false;
	}

	public void ShowSync()
	{
		if(syncObject != null)
		{
			return;
		}

		syncObject = Instantiate(SyncPrefab) as GameObject;
		AttachOverlay(syncObject);

		IsShowingSync = true;
	}

	public void HideSync()
	{
		if(syncObject == null)
		{
			return;
		}

		Destroy(syncObject);
		syncObject = null;

		IsShowingSync = false;
	}


	/// <summary>
	/// Pushes a menu onto the stack and shows it. If the current menu asks to be hidden, we do that.
	/// </summary>
	public void PushMenu( Animator anim )
	{
		// Pushing the animator already on top does nothing, so repeated requests cannot stack the
		// same screen twice.
		if( menuStack.Count > 0 )
		{
			Animator curAnim = menuStack.Peek();
			if( curAnim == anim )
			{
				return;
			}
		}

		if( anim == null )
		{
			return;
		}

		anim.gameObject.SetActive (true);

		// The selection is read before HideCurrent, which clears focus, so the remembered object
		// is the one chosen on the screen being left.
		GameObject go = EventSystem.current.currentSelectedGameObject;
		anim.transform.SetAsLastSibling();
		
		// The screen below is hidden, not popped, so CloseCurrent can show it again later.
		HideCurrent();

		previouslySelected = go;
		menuStack.Push( anim );
		anim.SetBool( openParameterId, true );
		ClearFocus ();
		
		// Tell the object to do anything it needs to do here.
		MenuScreen ms = anim.gameObject.GetComponent<MenuScreen>();
		if( ms != null )
		{
			ms.MenuIsOpening();
			ms.HasFocus = true;
		}
		anim.gameObject.SendMessage("MenuOpening", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Closes the current menu, then pushes a menu onto the stack and shows it.
	/// </summary>
	public void ChangeMenu( Animator anim )
	{
		anim.gameObject.SetActive (true);
		
		GameObject go = EventSystem.current.currentSelectedGameObject;
		anim.transform.SetAsLastSibling();
		
		// Unlike PushMenu, the current screen is popped; the main menu refuses to close, so the
		// new screen is pushed on top of it in that case.
		CloseCurrent();
		
		previouslySelected = go;
		menuStack.Push( anim );
		anim.SetBool( openParameterId, true );
		ClearFocus ();
		
		// Tell the object to do anything it needs to do here.
		MenuScreen ms = anim.gameObject.GetComponent<MenuScreen>();
		if( ms != null )
		{
			ms.MenuIsOpening();
			ms.HasFocus = true;
		}
		anim.gameObject.SendMessage("MenuOpening", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Destroys the menu at the top of the stack, then pushes a menu onto the stack and shows it.
	/// </summary>
	public void CloseSplash( Animator anim )
	{
		// Expects a screen on the stack; Pop throws on an empty stack.
		anim.gameObject.SetActive (true);
		
		GameObject go = EventSystem.current.currentSelectedGameObject;
		anim.transform.SetAsLastSibling();

		// Pop the current menu
		Animator curAnim = menuStack.Pop();
		curAnim.SetBool( openParameterId, false );
		curAnim.gameObject.SendMessage("MenuClosing", SendMessageOptions.DontRequireReceiver);
		// The popped screen is destroyed at once, with no close animation and no MenuIsClosing
		// call.
		Destroy (curAnim.gameObject);

		previouslySelected = go;
		menuStack.Push( anim );
		anim.SetBool( openParameterId, true );
		ClearFocus ();
		
		// Tell the object to do anything it needs to do here.
		MenuScreen ms = anim.gameObject.GetComponent<MenuScreen>();
		if( ms != null )
		{
			ms.MenuIsOpening();
			ms.HasFocus = true;
		}
		anim.gameObject.SendMessage("MenuOpening", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Inactive children are included in the search, but only active, interactable ones are
	/// returned, in hierarchy order.
	/// </summary>
	private static GameObject FindFirstEnabledSelectable (GameObject gameObject)
	{
		Selectable[] componentsInChildren = gameObject.GetComponentsInChildren<Selectable>(true);
		foreach( Selectable selectable in componentsInChildren )
		{
			if( selectable.IsActive() && selectable.IsInteractable() )
			{
				return selectable.gameObject;
			}
		}
		
		return null;
	}

	public GameObject GetCurrentPopup()
	{
		if (openPopup == null)
			return null;

		return openPopup.gameObject;
	}

	public GameObject GetCurrentMenu()
	{
		if (menuStack.Count == 0)
		{
			return null;
		}

		Animator curAnim = menuStack.Peek();
		return curAnim.gameObject;
	}

	/// <summary>
	/// Closes the current menu and shows the one previous on the stack.
	/// </summary>
	public void CloseCurrent()
	{
		if (menuStack.Count == 0)
		{
			return;
		}

		Animator curAnim = menuStack.Peek();

		// Don't close the main menu.
		MainMenuScreen mms = curAnim.GetComponent<MainMenuScreen>();
		if (mms != null)
		{
			return;
		}

		// Pop the current menu and tell it to close.
		curAnim = menuStack.Pop();
		curAnim.SetBool( openParameterId, false );

		// Play the button back sound
		SoundManager.Instance.PlayButtonBack ();

		// Tell the object to do anything it needs to do here.
		GameObject go = curAnim.gameObject;
		MenuScreen ms = go.GetComponent<MenuScreen> ();
		if (ms != null)
		{
			ms.MenuIsClosing ();
			ms.HasFocus = false;
		}
		go.SendMessage ("MenuClosing", SendMessageOptions.DontRequireReceiver);
		StartCoroutine( DisablePanelDelayed( curAnim, kCloseTransitionName ) );
		
		// Nothing was below the closed screen, so there is nothing to reveal.
		if (menuStack.Count == 0)
		{
			return;
		}
		       
		Animator currentAnimator = menuStack.Peek ();
		// Clearing Hide lets the screen below play its return transition; it is still active
		// because the hide coroutine stops once it sees its Open flag still set.
		currentAnimator.SetBool( hideParameterId, false );
		ClearFocus ();
		
		// Tell the object to do anything it needs to do here.
		go = currentAnimator.gameObject;
		ms = go.GetComponent<MenuScreen>();
		if( ms != null )
		{
			ms.MenuIsShowing();
			ms.HasFocus = true;
		}
		go.SendMessage( "MenuShowing", SendMessageOptions.DontRequireReceiver );
	}
	
	/// <summary>
	/// Hides the current menu on the stack.
	/// </summary>
	public void HideCurrent()
	{
		if( menuStack.Count == 0 )
		{
			return;
		}

		Animator curAnim = menuStack.Peek();
		curAnim.SetBool( hideParameterId, true );
		ClearFocus ();

		// Tell the object to do anything it needs to do here.
		GameObject go = curAnim.gameObject;
		MenuScreen ms = go.GetComponent<MenuScreen>();
		if( ms != null )
		{
			ms.MenuIsHiding();
			ms.HasFocus = false;
		}
		go.SendMessage("MenuHiding", SendMessageOptions.DontRequireReceiver);
		
		StartCoroutine( DisablePanelDelayed( curAnim, kHideTransitionName ) );
	}
	
	/// <summary>
	/// Coroutine to disable a panel after it performs its transition out. This script just checks up on the Animator 
	/// to see if it has reached the out transition. If it has, we disable this GameObject.
	/// </summary>
	private IEnumerator DisablePanelDelayed( Animator anim, string transitionName )
	{
		// Polls every frame until the animator settles in the target state or its Open flag is set
		// again.
		bool transitionStateReached = false;
		bool wantToClose = true;
		
		while( !transitionStateReached && wantToClose )
		{
			// The state name is only trusted outside a transition, since during a blend it may
			// still report the old state.
			if( !anim.IsInTransition(0) )
			{
				transitionStateReached = anim.GetCurrentAnimatorStateInfo(0).IsName(transitionName);
			}
			// A reopen during the close animation cancels the disable, so a screen pushed again
			// quickly is not switched off under the player.
			wantToClose = !anim.GetBool( openParameterId );
			
			yield return new WaitForEndOfFrame();
		}
		
		if( wantToClose )
		{
			MenuScreen screen = anim.GetComponent<MenuScreen>();
			// Panels without a MenuScreen component are disabled rather than destroyed.
			if( screen != null && screen.DestructOnClose )
			{
				Destroy( anim.gameObject );
			}
			else
			{
				anim.gameObject.SetActive(false);
			}
		}
	}

	///////////////////////////
	private void SetSelected( GameObject go )
	{
		// Selecting and then clearing in the same call leaves nothing selected.
		EventSystem.current.SetSelectedGameObject( go );
		EventSystem.current.SetSelectedGameObject(null);
	}

	private void InitMenuFromMenuList( string menuName )
	{
		Debug.Log( "InitMenuFromMenuList: " + menuName );

		Animator anim = null;
		// With duplicate names every matching prefab is instantiated and only the last one is
		// pushed; with no match, anim stays null and PushMenu ignores it.
		foreach( MenuEntry m in menuList )
		{
			if( m.Name == menuName && m.Prefab != null )
			{
				GameObject menuObj = Instantiate( m.Prefab ) as GameObject;
				AttachNewMenu(menuObj);
				anim = menuObj.GetComponent<Animator> ();
			}
		}
		
		PushMenu( anim );
	}

	private void ClearFocus()
	{
		// Only stacked screens are cleared; the open popup keeps its flag.
		foreach( Animator anim in menuStack )
		{
			MenuScreen ms = anim.gameObject.GetComponent<MenuScreen>();
			if( ms != null )
			{
				ms.HasFocus = false;
			}
		}
	}

	private void SetFocus()
	{
		MenuScreen ms = null;
		if( openPopup != null )
		{
			ms = openPopup.gameObject.GetComponent<MenuScreen>();
		}
		else if( menuStack.Count > 0 )
		{
			Animator anim = menuStack.Peek();
			ms = anim.gameObject.GetComponent<MenuScreen>();
		}
		
		if( ms != null )
		{
			ms.HasFocus = true;
		}
	}

	public void AttachNewMenu ( GameObject newMenu )
	{
		// Zero offsets with unit scale stretch the menu to its anchors inside MainCanvas.
		RectTransform rectTransform = newMenu.GetComponent<RectTransform> ();
		rectTransform.SetParent (MainCanvas.transform);
		rectTransform.localPosition = new Vector3 ();
		rectTransform.localScale = new Vector3 (1, 1, 1);
		rectTransform.offsetMax = new Vector2 ();
		rectTransform.offsetMin = new Vector2 ();
	}

	public void AttachOverlay( GameObject newMenu )
	{
		RectTransform rectTransform = newMenu.GetComponent<RectTransform> ();
		rectTransform.SetParent (MainCanvas.transform);
		rectTransform.localPosition = new Vector3 ();
		rectTransform.localScale = new Vector3 (1, 1, 1);
		rectTransform.offsetMax = new Vector2 ();
		rectTransform.offsetMin = new Vector2 ();
		// Overlays go to the top of the draw order; plain menus are ordered by PushMenu instead.
		rectTransform.SetAsLastSibling ();
	}
}
