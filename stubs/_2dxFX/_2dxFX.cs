// Stand-in for the 2DxFX sprite-shader plug-in: the effect components keep the shader values the code
// sets (nothing is drawn).
using UnityEngine;

public class _2dxFX_Fire : MonoBehaviour
{
  public float _Alpha = 1f;
  public float _Value1, _Value2, _Value3, _Value4;
}

public class _2dxFX_Sepia : MonoBehaviour
{
  public float _Alpha = 1f;
  public float _EffectAmount = 1f;
}
