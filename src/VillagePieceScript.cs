/*
 * Village piece whose flag shows while a hero can enter; the flag is placed at an offset chosen by
 * the piece's level, and entering or destruction hides it.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CastleFlagData
{
    public int level;
    public Vector3 offset;
}

public class VillagePieceScript : MonoBehaviour
{
    public GameObject FlagObject;
    public List<CastleFlagData> FlagData;

	public bool HeroCanEnter
	{
		get { return _heroCanEnter; }
		set { SetHeroCanEnter(value); }
	}

	bool _heroCanEnter;

    // Use this for initialization
    void Start()
    {
    }

	void HeroEntered()
	{
		// Goes through the property, so the flag is hidden as well.
		HeroCanEnter = false;
	}

    void SetHeroCanEnter(bool value)
    {
        FlagObject.SetActive(value);
		_heroCanEnter = value;

        BoardPiece piece = gameObject.GetComponent<BoardPiece>();
        SetFlagForLevel(piece.Level);
    }

    /// <summary>
    /// Every entry whose level matches is applied, so the last match wins; with no match the flag
    /// keeps its position.
    /// </summary>
    void SetFlagForLevel(int level)
    {
        // if we have flag data defined for this level, move the flag to the correct offset
        foreach(var v in FlagData)
        {
            if(level == v.level)
            {
                FlagObject.transform.localPosition = v.offset;
            }
        }
    }

	void PieceDestroyed()
	{
		HeroCanEnter = false;
	}
}
