/*
 * Animates the loot chest in two calls. MoveChestAndJiggle resets the chest to the transform
 * captured in Awake and shows it closed. It then moves and scales the chest to its open position
 * and starts it jiggling, keeping IsBusy true for about 2.7 s. ShowOpenChest swaps to the open
 * model, spawns the open effect under the main camera and stops the jiggle.
 */
using System.Collections;
using System.Collections.Generic;
using DataModel;
using UnityEngine;

public class LootChestRewardController : MonoBehaviour
{
    public Vector3 OpenPos;
    public Vector3 OpenScale;
    public GameObject ClosedObject;
    public GameObject OpenObject;
    public RandomJiggleScript JiggleScript;
    public GameObject ChestOpenEffect;
    public AudioClip ChestOpenSound;

    public bool IsBusy { get; set; }
    Vector3 startPos;
    Vector3 startScale;

    void Awake()
    {
        // Captures the scene-placed transform so each run of the move coroutine starts from the
        // same spot.
        startPos = gameObject.transform.localPosition;
        startScale = gameObject.transform.localScale;

        ClosedObject.SetActive(false);
        OpenObject.SetActive(false);
    }


    public void ShowOpenChest()
    {
        GameObject effect = GameObject.Instantiate(ChestOpenEffect) as GameObject;
        effect.transform.SetParent(MenuManager.Instance.MainCameraObject.transform);
        effect.transform.localScale = new Vector3(1f, 1f, 1f);
        effect.transform.localPosition = new Vector3(0f, -122f, 0f);

        ClosedObject.SetActive(false);
        OpenObject.SetActive(true);

        JiggleScript.StopJiggle();
    }

    public void MoveChestAndJiggle()
    {
        StartCoroutine(MoveChestCoroutine());
    }

    IEnumerator MoveChestCoroutine()
    {

        SoundManager.Instance.PlaySound(ChestOpenSound);

        gameObject.transform.localPosition = startPos;
        gameObject.transform.localScale = startScale;
        ClosedObject.SetActive(true);
        OpenObject.SetActive(false);

        IsBusy = true;

        iTween.MoveTo(
            gameObject,
            iTween.Hash(
                "position", OpenPos,
                "islocal", true,
                "time", 1f,
                "easeType", "linear"));

        iTween.ScaleTo(
            gameObject,
            iTween.Hash(
                "scale", OpenScale,
                "islocal", true,
                "time", 1.2f,
                "easeType", "easeOutBack"));

        // Waits out the longer 1.2 s scale tween, then stops both tweens before jiggling.
        yield return new WaitForSeconds(1.2f);

        iTween.Stop(gameObject);

        JiggleScript.StartJiggle();

        // A further 1.5 s of jiggle still counts as busy, for 2.7 s in all.
        yield return new WaitForSeconds(1.5f);

        IsBusy = false;
    }
}
