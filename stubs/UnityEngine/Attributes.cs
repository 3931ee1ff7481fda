// Stand-in for Unity's inspector and serialization attributes: markers only (SerializeField also tells
// JsonUtility and Instantiate which private fields are serialized).
using System;

namespace UnityEngine
{
  [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
  public sealed class HideInInspector : Attribute { }
  [AttributeUsage(AttributeTargets.Field)] public class PropertyAttribute : Attribute { }
  public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
  public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class RequireComponent : Attribute
  {
    public Type m_Type0;
    public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
  }
  [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
