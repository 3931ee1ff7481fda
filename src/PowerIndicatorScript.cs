/*
 * Runs an endless loop that points arrows at stored moves. Each cycle shows nothing for 2 s, then
 * the potion arrow for 1.6 s if a stored ability is available, then a 0.3 s gap, then the tome
 * arrow for 1.6 s if a stored scroll is available, and then 2 s off. A cycle lasts between 4.3 s
 * and 7.5 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerIndicatorScript : MonoBehaviour
{
    public GameObject TomeArrowObject; 
    public GameObject PotionArrowObject; 



    // Start is called before the first frame update
    void Start()
    {
        SetIndicatorsOff();
        StartCoroutine(ShowIndicatorsCoroutine());
    }

    public void IsRemoving()
    {
        // IsRemoving stops the loop, which otherwise runs for as long as the object is active.
        StopAllCoroutines();
    }

    IEnumerator ShowIndicatorsCoroutine()
    {
        while (true)
        {

            // Potion Moves
            SetIndicatorsOff();
            yield return new WaitForSeconds(2f);
            // The availability of each move is checked after the preceding wait, so an arrow
            // reflects the board at the moment it appears.
            if (PuzzleGameBoard.Instance.MovesAvailable.Contains(PuzzleGameBoard.eMoves.StoredAbility))
            {
                PotionArrowObject.SetActive(true);
                yield return new WaitForSeconds(1.6f);
            }
            
            // Scroll Moves
            SetIndicatorsOff();
            yield return new WaitForSeconds(0.3f);
            if (PuzzleGameBoard.Instance.MovesAvailable.Contains(PuzzleGameBoard.eMoves.StoredScroll))
            {
                TomeArrowObject.SetActive(true);
                yield return new WaitForSeconds(1.6f);
            }
            SetIndicatorsOff();
            yield return new WaitForSeconds(2f);
        }
    }


    void SetIndicatorsOff()
    {
        TomeArrowObject.SetActive(false);
        PotionArrowObject.SetActive(false);
    }
}
