using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;
using DataModel;

/// <summary>
/// Shop menu manager. This class controls the shop, it switches between different view panels to provide the selfsame scrolling action
/// </summary>
public class ShopMenuManager : MenuScreen
{
	/// <summary>
	/// Reference to the curvy menu name header
	/// </summary>
	public CellMenuName titleCurvedName;
	/// <summary>
	/// The gem shop content view - a content view changes out which physical scroll view is showing the information
	/// NOTE: This only contains a control to switch to the view that should be shown, and the text on the button
	/// </summary>
	public ShopMenuViewBase GemsView;

	/// <summary>
	/// The key shop cont view - this is what switches out the actual scroll view that shows the keys
	/// </summary>
	public ShopMenuViewBase KeysView;
	
	/// <summary>
	/// Reference to the subscriptions content view
	/// </summary>
	public ShopMenuViewBase SubsView;
	
	/// <summary>
	/// Reference to the boosts content view
	/// </summary>
	public ShopMenuViewBase BoostsView;

	/// <summary>
	/// The current content view being shown
	/// </summary>
	ShopMenuViewBase CurrentView;

	/// <summary>
	/// Called by Unity to start the shop
	/// </summary>
	void Start ()
	{
		//make sure the gem view gets shown first
		if (CurrentView == null)
		{
			// SetView would also work from a null start, but only this path makes gems the default
			// tab.
			CurrentView = GemsView;
			CurrentView.UpdateShopName();
			CurrentView.ActivateView();
		}
	}
	
	/// <summary>
	/// Show the gems menu.
	/// </summary>
	public void ShowGemsMenu()
	{
		SetView(GemsView);
	}
	
	/// <summary>
	/// Show the keys menu.
	/// </summary>
	public void ShowKeysMenu()
	{
		SetView(KeysView);
	}

	/// <summary>
	/// Good practice to reset the name of the menu we're exiting, 
	/// othwerwise it will be displayed again twice, overlapping each other.
	/// </summary>
	private void OnDisable()
	{
		titleCurvedName.RemoveMenuName();
	}
	
	/// <summary>
	/// Make sure we're using the right name if this menu is initialised
	/// </summary>
	private void MenuOpening ()
	{
		titleCurvedName.SetDetailsName();
	}

	/// <summary>
	/// Raises the menu is showing event. Called by the menu manager when this menu is brought to the front again
	/// </summary>
	public override void MenuIsShowing ()
	{
		titleCurvedName.SetDetailsName();
	}
	
	/// <summary>
	/// Raises the menu is hiding event. Called when the menu is taken off display
	/// Note that we don't use this to remove the curvy text, as it messes up the curve transition
	/// </summary>
	public override void MenuIsHiding ()
	{
		// start a co-routine that times out the name after the animation has been called
		StartCoroutine(RemoveNameCoroutine());
	}
	
	/// <summary>
	/// Removes the name after a small timeout
	/// </summary>
	/// <returns>The name coroutine.</returns>
	private IEnumerator RemoveNameCoroutine ()
	{
		// The half-second delay lets the hide animation play before the curved name is removed;
		// removing it at once breaks the curve transition.
		yield return new WaitForSeconds (0.5f);
		titleCurvedName.RemoveMenuName ();
	}
	
	#region shopSwitching
	/// <summary>
	/// Buttons to switch between the gems, keys, boosts, and subscriptions content views
	/// </summary>
	
	/// <summary>	
	/// Changes to the gems view
	/// </summary>
	public void GemsButtonPressed()
	{
		SetView(GemsView);
	}
	
	/// <summary>
	/// Changes to the keys view
	 /// </summary>
	public void KeysButtonPressed()
	{
		SetView(KeysView);
	}
	
	/// <summary>
	/// Changes to the subscriptions view
	/// </summary>
	public void SubscriptionsButtonPressed()
	{
		SetView(SubsView);
	}
	
	/// <summary>
	/// Changes to the boosts view
	/// </summary>
	public void BoostsButtonPressed()
	{
		SetView(BoostsView);
	}
	
	/// <summary>
	/// At its heart, switching between views is really turning off the current view, and turning on the next one
	/// </summary>
	/// <param name="nextView">Next view.</param>
	private void SetView(ShopMenuViewBase nextView)
	{
		//skip if these are the same
		if (CurrentView == nextView)
		{
			return;
		}
		
		//the CurrentView should only ever be null at the start, and GemsView should take this place
		if (CurrentView != null)
		{
			// The old view is deactivated before the new one is set, so only one scroll view is
			// ever active.
			CurrentView.DeActivateMenu();
		}

		//turn on the next one
		CurrentView = nextView;
		CurrentView.UpdateShopName();
		CurrentView.ActivateView();
	}
	
	#endregion
}
