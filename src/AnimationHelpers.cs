/*
 * Helpers a game object can call to stop its Animator playback, destroy itself, or change the
 * sprite on an assigned renderer.
 */
using UnityEngine;

public class AnimationHelpers : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;

    public void StopAnimation()
    {
        var anim = this.gameObject.GetComponent<Animator>();
        anim.StopPlayback();
    }

    public void KillMe()
    {
        Destroy(this.gameObject);
    }

    public void UpdateSprite(Sprite sprite)
    {
        if (spriteRenderer == null)
            return;
        spriteRenderer.sprite = sprite;
    }
}
