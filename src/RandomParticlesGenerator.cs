/*
 * Spawns a randomly chosen effect at its paired anchor after each random delay between MinWait and
 * MaxWait.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class ParticlePosEffect
{
    public GameObject pos;
    public GameObject effect;
}

/// <summary>
/// The effect count is cached in Start, so later changes to EffectList are not picked up.
/// </summary>
public class RandomParticlePos : MonoBehaviour
{
    public List<ParticlePosEffect> EffectList;
    public float MinWait = 0f;
    public float MaxWait;

    private int count;
    private float waitCount = 0f;
    private float nextWait;

    // Use this for initialization
    void Start()
    {
        GetNextWait();

        count = EffectList.Count;
    }

    // Update is called once per frame
    void Update()
    {
        waitCount += Time.deltaTime;

        // After each spawn the timer restarts from zero with a new random wait.
        if(waitCount > nextWait)
        {
            GetNextWait();
            GenerateOneEffect();
        }
    }

    void GenerateOneEffect()
    {
        // The int overload of Range excludes the maximum, so the index runs from 0 to count-1.
        int index = UnityEngine.Random.Range(0, count);

        GameObject effect = GameObject.Instantiate(EffectList[index].effect) as GameObject;

        effect.transform.SetParent(EffectList[index].pos.transform);
        // The spawned effect is parented to its anchor and placed at the anchor's origin.
        effect.transform.localPosition = default(Vector3);
    }

    void GetNextWait()
    {
        // The float overload of Range includes both ends.
        nextWait = UnityEngine.Random.Range(MinWait, MaxWait);
        waitCount = 0f;
    }
}
