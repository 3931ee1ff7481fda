/*
 * Runs the hero victory sequence. It spawns a fireworks controller and fires fireworks in pairs
 * until the player releases a touch. It then plays the End animation, destroys the fireworks and
 * raises EndActionEvent.
 */
using UnityEngine;
using System;
using DG.Tweening;
using System.Collections;

public class HeroVictoryScript : MonoBehaviour {

	public GameObject FireworksControllerPrefab;
	
	private FireworksScript Fireworks;
    private Animator VictoryAnimator;
    
    private bool CanEnd;
    private bool Ended;
    
	public event Action EndActionEvent;
	
	void Start () 
	{
		GameObject fireworksObject = Instantiate(FireworksControllerPrefab) as GameObject;
		Fireworks = fireworksObject.GetComponent<FireworksScript>();
        VictoryAnimator = GetComponent<Animator>();

        SimpleTouchHandler.Instance.touchReleaseEvent += Instance_touchReleaseEvent;

		StartCoroutine(VictoryCoroutine());
	}
	
	public void Ending()
	{
		// Stopping the coroutine here skips the End animation, the fireworks cleanup and
		// EndActionEvent.
		StopAllCoroutines();
	}

	void Instance_touchReleaseEvent ()
	{
        if(CanEnd)
        {
           Ended = true;
        }
	}

    IEnumerator VictoryCoroutine()
    {
        CanEnd = false;
        yield return new WaitForSeconds(1.0f);

        int count = 0;
        Ended = false;

        while (!Ended)
        {
            Fireworks.DoOneFirework();

            float delay = UnityEngine.Random.Range(0.2f, 0.5f);

            yield return new WaitForSeconds(delay);

            Fireworks.DoOneFirework();

            delay = UnityEngine.Random.Range(0.3f, 0.9f);

            yield return new WaitForSeconds(delay);


            count++;
            // Touch releases count only after six rounds. Each round waits 0.5 to 1.4 seconds
            // after a 1 second start, so touches are ignored for at least the first 4 seconds.
            if(count > 5)
            {
               CanEnd = true;
            }
            
        }

	    yield return new WaitForSeconds(0.3f);
        VictoryAnimator.Play("End");

       yield return new WaitForSeconds(2.0f);

        Destroy(Fireworks.gameObject);
        Fireworks = null;

        if(EndActionEvent != null)
        {
          EndActionEvent();
        }
    }
}
