/*
 * Fades a tint in and out over SunsetTime, using an iTween value tween that feeds
 * OnCurrentUpdateValue. It does nothing while playing, because the loop hooks keep the base
 * behaviour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SunsetEffectScript : WeatherEffect
{
    public SpriteRenderer ColorRenderer;
    public float SunsetTime;

    public override void EffectInit()
    {
        // Starts invisible so the intro fade begins from zero alpha.
        ColorRenderer.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    }

    public override void StartEffectIntro(System.Action endIntroAction)
    {
        StartCoroutine(ColorFadeCoroutine(endIntroAction, 0.0f, 1.0f));
    }

    public override void StartEffectOutro(System.Action entOutroAction)
    {
        StartCoroutine(ColorFadeCoroutine(entOutroAction, 1.0f, 0.0f));
    }

    IEnumerator ColorFadeCoroutine(System.Action endAction, float startAlpha, float endalpha)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", startAlpha, "to", endalpha,
            "onupdatetarget", gameObject,
            "onupdate", "OnCurrentUpdateValue",
            "time", SunsetTime));
        // the line below is another way to check for the end of the iTween
        yield return new WaitForSeconds(SunsetTime);
        // Sets the exact end alpha after the wait, then lets the controller move on.
        ColorRenderer.color = new Color(1.0f, 1.0f, 1.0f, endalpha);
        endAction();
    }

    public void OnCurrentUpdateValue(float alpha)
    {
        ColorRenderer.color = new Color(1.0f, 1.0f, 1.0f, alpha);
    }
}
