using UnityEngine;

/// <summary>
/// when purchasing boosts and subs, the receipt key returns a json string holding this data
/// </summary>
public class SubBoostPurchaseItemData  
{
	/// <summary>
	/// The id of the item we're purchasing
	/// </summary>
  [SerializeField]
  public string itemId;
  /// <summary>
  /// Both times come from the receipt JSON as raw strings and are not parsed here.
  /// </summary>
  [SerializeField]
  public string localTime;
  [SerializeField]
  public string UtcTime;
}
