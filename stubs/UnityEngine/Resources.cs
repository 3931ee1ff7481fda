// Stand-in for UnityEngine.Resources: no asset store, so unloading unused assets has nothing to do.
namespace UnityEngine
{
  public static class Resources
  {
    public static AsyncOperation UnloadUnusedAssets()
    {
      AsyncOperation op = new AsyncOperation();
      op.Complete();
      return op;
    }
  }
}
