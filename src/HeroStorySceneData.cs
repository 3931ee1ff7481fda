/*
 * Holds a hero's story and victory prefabs; each getter instantiates a fresh copy, so every call
 * adds a new object to the scene.
 */
using UnityEngine;  

public class HeroStorySceneData : MonoBehaviour {

    public GameObject HeroStoryPrefab;
    public GameObject HeroVictoryPrefab;

    public GameObject GetHeroStory()
    {
        return (GameObject)Instantiate(HeroStoryPrefab);
    }
    public GameObject GetHeroVictoryGameObject()
    {
        return (GameObject)Instantiate(HeroVictoryPrefab);
    }
}
