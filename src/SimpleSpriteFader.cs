/*
 * Sets a sprite's alpha directly or tweens it with iTween, hiding the renderer when the alpha is
 * snapped to zero.
 */
using UnityEngine;
public class SimpleSpriteFader : MonoBehaviour
{
    public SpriteRenderer sprite;
    public float initialFade = 0;

    void Awake()
    {
        if (sprite == null)
        {
            // Falls back to a SpriteRenderer on the same object when none was assigned.
            sprite = GetComponent<SpriteRenderer>();
        }
        SetFade(initialFade);
        if (initialFade == 0)
        {
            // With an initial alpha of 0 the renderer starts hidden; FadeTo or SnapTo to a
            // non-zero value turns it back on.
            sprite.enabled = false;
        }
    }

    public void FadeTo(float start, float target, float time)
    {
        // Alpha is set to the start value before the tween starts, and the renderer is turned on.
        SetFade(start);
        sprite.enabled = true;
        iTween.FadeTo(gameObject, target, time);
    }

    public void SnapTo(float target)
    {
        iTween.Stop(gameObject);
        SetFade(target);
        if (target == 0)
        {
            sprite.enabled = false;
        }
        else
        {
            sprite.enabled = true;
        }
    }

    private void SetFade(float value)
    {
        // Stopping any running tween first keeps it from overwriting the alpha set below.
        iTween.Stop(gameObject);
        Color current = sprite.color;
        current.a = value;
        sprite.color = current;
    }
}
