/*
 * Shows a loot item's localized name and small icon, then destroys its own object three seconds
 * later.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LootActivateController: MonoBehaviour
{
	public Image LootImage;
	public TextMeshProUGUI LootText;
	public void ActivateLoot(string lootId)
	{
		DataModel.LootDataModel loot = LootData.Instance.LootDataById(lootId);
		// An unknown id leaves the text and image as they were, but the timed removal still
		// starts.
		if (loot != null)
		{
			LootText.text = TextHelpers.LocalizedText(loot.nameKey);
			LootImage.sprite = ImageContainerManager.Instance.GetImageAsset("LootIconsSmall", loot.itemName);
		}

		StartCoroutine(ActivateCoroutine());
	}

	private IEnumerator ActivateCoroutine()
	{
		yield return new WaitForSeconds(3.0f);

		DestroyObject(gameObject);
	}
}
