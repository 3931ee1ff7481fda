/*
 * Holds named effect prefabs and spawns a new instance of the first one whose name matches,
 * logging and returning null when none does.
 */
using UnityEngine;
using System;

[Serializable]
public class EffectAsset
{
    public string Name;
    public GameObject EffectPrefab;
}

public class ParticleEffectContainer : MonoBehaviour {
    public EffectAsset[] PrefabList;

    public GameObject ActivateEffect(string name)
    {
        for(int i = 0; i < PrefabList.Length; i++)
        {
            if(PrefabList[i].Name == name)
                return Instantiate(PrefabList[i].EffectPrefab);
        }
        Debug.Log("ParticleEffectContainer " + gameObject.name + " has no effect named: " + name);
        return null;
    }
}
