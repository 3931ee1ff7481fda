/*
 * Can destroy a particle effect's object after a delay based on its system's duration, scaled by a
 * multiplier or replaced by a fixed timer.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;


public class ParticleEffectsHelpers : MonoBehaviour
{
    public bool AutoDestroy = false;
    public float DestroyTimeMultiplier = 1;
    public float DestroyAutoTimer = 0;
    ParticleSystem ps;

    void Start()
    {
        ps = GetComponent<ParticleSystem>();

        if (AutoDestroy)
            StartCoroutine(AutoDestroyCoroutine());
    }
    IEnumerator AutoDestroyCoroutine()
    {
        float duration = GetParticleDuration() * DestroyTimeMultiplier;
        if (DestroyAutoTimer > 0)
            duration = DestroyAutoTimer;
        yield return new WaitForSeconds(duration);
        Destroy(gameObject);
    }
    /// <summary>
    /// Example: duration 2 and multiplier 1.5 give 3; a positive DestroyAutoTimer replaces the
    /// result, and a multiplier of zero or less leaves it unscaled.
    /// </summary>
    public float GetParticleDuration()
    {
        ps = GetComponent<ParticleSystem>();
        float duration = ps.main.duration;
        if (DestroyTimeMultiplier > 0)
            duration *= DestroyTimeMultiplier;
        if (DestroyAutoTimer > 0)
            duration = DestroyAutoTimer;
        return duration;
    }
}
