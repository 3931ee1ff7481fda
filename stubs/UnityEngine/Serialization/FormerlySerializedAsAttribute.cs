// Stand-in for UnityEngine.Serialization: the rename marker for serialized fields (no effect here).
using System;

namespace UnityEngine.Serialization
{
  [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
  public sealed class FormerlySerializedAsAttribute : Attribute
  {
    public FormerlySerializedAsAttribute(string oldName) { }
  }
}
