using UnityEngine;

public class TowerPieceScript : MonoBehaviour
{
    public GameObject FlagObject;

    // so it's decided when when the tower is generated (since it depends on how many max towers exist)
    // rather than when it's evolved and could be by a rock tower, or whatever
    [HideInInspector]
    public TowerPairController.PairType MonsterPairType;

	public bool HeroCanEnter
	{
		get { return _heroCanEnter; }
		set { SetHeroCanEnter(value); }
	}

    public SpriteRenderer IceRenderer;
    public Sprite FullIce;
    public Sprite LastIce;

	bool _heroCanEnter;

    // Use this for initialization
    void Start()
    {
    }

    public void UpdateGlayciaIce()
    {
        int iceCount = BoardStatus.Instance.TowerMonsterIceCount;
        // With two or more ice layers the full ice sprite shows, with one the last-ice sprite
        // shows, and with none the ice is hidden.
        if(iceCount == 0)
        {
            IceRenderer.gameObject.SetActive(false);
        } else {
            IceRenderer.gameObject.SetActive(true);
            IceRenderer.sprite = (iceCount > 1)? FullIce : LastIce;
        }
    }


	void HeroEntered()
	{
		// The tower is marked unenterable before the enter event fires.
		QuestActionController.Instance.SetTowerEnterable(this, false);

        BoardPiece piece = gameObject.GetComponent<BoardPiece>();

        QuestActionController.Instance.HeroEnteredTowerEvent(piece);
    }

    public int GetTowerLevel()
    {
        BoardPiece piece = gameObject.GetComponent<BoardPiece>();
        return piece.Level;
    }

	void SetHeroCanEnter(bool value)
	{
		FlagObject.SetActive(value);
		_heroCanEnter = value;
	}

	/// <summary>
	/// Only the backing field is cleared, so the flag object keeps its current active state.
	/// </summary>
	void PieceDestroyed()
	{
		_heroCanEnter = false;
	}

}
