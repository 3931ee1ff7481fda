/*
 * Per-hero portrait, sprites, prefabs and sounds that HeroGameResourceManager reads through
 * HeroAssetManager.GetHeroData.
 */
using UnityEngine;

public class HeroSceneData : MonoBehaviour {

    public string HeroName;

    public Sprite HeroPortrait;
    public Sprite IdleSprite;

    public GameObject HeroAbilityPrefab;
    public GameObject HeroGameAssetPrefab;

    public AudioClip StartQuestSound;
    public AudioClip FriendJoinSound;
}
