// Stand-in for the DOTween plug-in (DG.Tweening): the game's files import the namespace but start no
// tween through it.
namespace DG.Tweening
{
  public static class DOTween
  {
  }
}
