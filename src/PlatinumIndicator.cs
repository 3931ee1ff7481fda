/*
 * In a platinum game, shows a star that changes to its colour sprite and a count of dragons slain,
 * updated on each dragon slay event. Outside platinum games the object disables itself.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Platinum indicator.
/// </summary>
public class PlatinumIndicator : MonoBehaviour
{
    public Image StarImage; 
	public TextMeshProUGUI Count;
	public Sprite ColorSprite = null;


    void Start() // Setup
    {
        if (!HeroData.Instance.PlatinumGame)
        {
            gameObject.SetActive(false);
            return;
        }

        // The count starts blank until the first dragon is slain.
        Count.text = " ";
        GameEventsManager.Instance.dragonSlayEvent += Instance_dragonSlayEvent;
    }

    private void Instance_dragonSlayEvent(BoardPiece obj)
    {
        StarImage.sprite = ColorSprite;
        Count.text = GameStatsManager.Instance.MonstersDSlayed.Value.ToString();
    }
}
