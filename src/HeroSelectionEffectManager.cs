/*
 * Keeps one hero selection effect object alive at a time, instantiated from a prefab looked up by
 * hero name. Awake builds the name-to-prefab dictionary and spawns the default hero's effect.
 * HeroChanged destroys the current effect and spawns the effect for the new hero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


#region Helper Classes
[Serializable] public class HeroSelectionEffectPrefab { public string name; public GameObject prefab; }
#endregion

public class HeroSelectionEffectManager : MonoBehaviour {
  public string DefaultHeroEffect = "Warrior";
  public List<HeroSelectionEffectPrefab> EffectPrefabs;

  Dictionary<string, GameObject> m_effectDictionary;

  GameObject m_currentEffectObject;

#region MonoBehaviour Methods
  private void Awake() {
    m_effectDictionary = new Dictionary<string, GameObject>();

    // Add throws if two entries share a name, and the dictionary indexers below throw if a name is
    // not present.
    foreach (HeroSelectionEffectPrefab selectionPrefab in EffectPrefabs) {
      m_effectDictionary.Add(selectionPrefab.name, selectionPrefab.prefab);
    }

    if (m_currentEffectObject == null) {
      GameObject prefab = m_effectDictionary[DefaultHeroEffect];
      m_currentEffectObject = Instantiate(prefab);
    }
  }

	private void Start () {
	}
	
	private void Update () {
	}
#endregion

  public void HeroChanged(string heroName) {
    // The old effect is destroyed before the lookup, so an unknown hero name leaves no new effect
    // spawned.
    Destroy(m_currentEffectObject);

    GameObject prefab = m_effectDictionary[heroName];

    m_currentEffectObject = Instantiate(prefab);
  }
}
