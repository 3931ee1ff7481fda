using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Has no behaviour. Start and Update are empty.
/// </summary>
public class UnityAdsInitializer : MonoBehaviour
{
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

}
