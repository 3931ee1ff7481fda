/*
 * Plain holder pairing a hero name and ability with a grid cell and a flag.
 */
using UnityEngine;

public class HeroAbilityActivateData
{
	public string HeroName;
	public HeroAbility Ability;
	public GridCell Cell;
	public bool HeroActivated;
}
