/*
 * Builds a fixed column of ListCount row objects in Start, spaced ListSpacing apart vertically,
 * and refills them from a list of leaderboard entries on each SetList call.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardList : MonoBehaviour 
{
	public GameObject ListEntryPrefab;
	public int ListCount = 10;
	public float ListSpacing = -26.0f;

	private List<LeaderboardListEntry> EntryList = new List<LeaderboardListEntry>();
	
	// Use this for initialization
	void Start () 
	{
		for(int i = 0; i < ListCount; i++)
		{
			GameObject entry = Object.Instantiate(ListEntryPrefab);
			entry.transform.SetParent(gameObject.transform);
			// With the default spacing of -26, row 0 sits at y 0, row 1 at -26 and row 9 at -234.
			entry.transform.localPosition =
				new Vector3(0.0f, (i * ListSpacing), 0.0f);
			entry.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			
			LeaderboardListEntry listEntry = entry.GetComponent<LeaderboardListEntry>();
			EntryList.Add(listEntry);
		}
	}
	
	/// <summary>
	/// Clears every row first, so rows beyond the new list show blank. The entry list must not be
	/// longer than the row list or the row lookup throws, and a call made before Start finds no
	/// rows.
	/// </summary>
	public void SetList(List<LeaderboardEntry> entries)
	{
		foreach(LeaderboardListEntry e in EntryList)
		{
			e.Clear();
		}
		
		for(int i = 0; i < entries.Count; i++)
		{
           LeaderboardEntry item = entries[i];
			LeaderboardListEntry e = EntryList[i];
			// Falls back to the PlayFab id when no display name is set.
			if (item.DisplayName != null)
			{
				e.SetEntry(item.Position, item.DisplayName, item.Value);
			}
			else
			{
                e.SetEntry(item.Position, item.PlayfabId, item.Value);
			}
			
			if(item.IsPlayer)
			{
				e.SetPlayerEntry();
			}
			
			if(item.IsFriend)
			{
				e.SetFriendEntry();
			}
		}
	}
}
