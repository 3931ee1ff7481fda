/*
 * Copies the settings of the _2dxFX_Fire component on this object into range-limited fields at
 * Start, then writes them back every frame. FireSpeed and FireIntensity map to _Value1 and
 * _Value2.
 */
using UnityEngine;

public class _2dxFX_FireHelper : MonoBehaviour {
    [Range(0.0f, 1.0f)] public float Alpha;
    [Range(64, 256)] public float FireSpeed;
    [Range(0.0f, 2.0f)] public float FireIntensity;
    [Range(0.0f, 1.0f)] public float Value3;
    [Range(0.0f, 1.0f)] public float Value4;

    _2dxFX_Fire Fire;
	void Start () 
    {
        Fire = GetComponent<_2dxFX_Fire>();
        Alpha = Fire._Alpha;
        FireSpeed = Fire._Value1;
        FireIntensity = Fire._Value2;
        Value3 = Fire._Value3;
        Value4 = Fire._Value4;
    }
	
	/// <summary>
	/// Changes made directly on Fire after Start are overwritten here each frame.
	/// </summary>
	void Update () 
    {
        Fire._Alpha      = Alpha;
        Fire._Value1    = FireSpeed;
        Fire._Value2    = FireIntensity;
        Fire._Value3    = Value3;
        Fire._Value4    = Value4;
	}
}
