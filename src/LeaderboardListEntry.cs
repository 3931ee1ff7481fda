/*
 * One leaderboard row: it shows "position. name" and a digit-grouped score, and switches between
 * the normal and the player backing objects.
 */
using UnityEngine;
using TMPro;

public class LeaderboardListEntry : MonoBehaviour 
{	
	public GameObject LeaderBackingObject;
	public GameObject PlayerBackingObject;
	public TextMeshProUGUI PosName;
	public TextMeshProUGUI Value;
	
	/// <summary>
	/// Captured from PosName in Start and used to reset both texts' colours; Clear or SetEntry run
	/// before Start would apply the default Color value.
	/// </summary>
	private Color baseNameColor;
	
	// Use this for initialization
	void Start () 
	{
		baseNameColor = PosName.color;
	}

    public void Clear()
    {
        PosName.text = string.Empty;
        Value.text = string.Empty;
        
        PosName.color = baseNameColor;
        Value.color = baseNameColor;
        
        LeaderBackingObject.SetActive(true);
        PlayerBackingObject.SetActive(false);
    }
	
	public void SetEntry(int position, string name, int value)
	{
		LeaderBackingObject.SetActive(true);
		PlayerBackingObject.SetActive(false);
		PosName.color = baseNameColor;
		Value.color = baseNameColor;
		
		// For example, position 3, name "Player" and value 12500 give "3. Player" and "12,500".
		PosName.text = position.ToString() + ". " + name;
		Value.text = string.Format("{0:#,###0}", value);
	}
	
	/// <summary>
	/// Must come after SetEntry, since SetEntry turns the normal backing back on.
	/// </summary>
	public void SetPlayerEntry()
	{
		LeaderBackingObject.SetActive(false);
		PlayerBackingObject.SetActive(true);
	}
	
	public void SetFriendEntry()
	{
	}
}
