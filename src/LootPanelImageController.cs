/*
 * Exposes an inspector slot for an initial sprite renderer next to a private renderer field; its
 * Awake and OnDestroy hooks hold no code.
 */
using UnityEngine;

public class LootPanelImageController : MonoBehaviour
{
	public SpriteRenderer initialRenderer;
	SpriteRenderer previousPanelSpriteRenderer;

	void Awake()
	{
	}

	void OnDestroy()
	{
	}
}
