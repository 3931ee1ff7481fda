// Stand-in for Unity's Instantiate: copies an object with its components and children. Fields are
// copied as Unity serializes them (public or [SerializeField], of serializable types; the engine
// stand-ins' own components copy all their fields); references to objects inside the copy point to
// the copy's objects. Awake runs on the copy once it is built, if it is active. Also fills a new
// component's empty serialized fields as Unity's serializer does (strings "", empty lists and arrays,
// new instances of serializable classes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
  /// <summary>
  /// Builds the copy tree first, mapping each original object and component to its copy by
  /// identity, and copies fields only afterwards so references into the tree land on the copies;
  /// parenting and pose follow, and Awake runs last.
  /// </summary>
  internal static class Cloner
  {
    internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
    {
      if (original == null)
        throw new ArgumentException("The Object you want to instantiate is null.");
      Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
      GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
      if (source == null)
      {
        Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
        CopyFields(original, copy, map);
        copy.name = original.name + "(Clone)";
        return copy;
      }
      List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
      GameObject clone = Build(source, map, pairs);
      clone.name = source.name + "(Clone)";
      foreach (KeyValuePair<Component, Component> pair in pairs)
        CopyFields(pair.Key, pair.Value, map);
      if (parent != null)
        clone.transform.SetParent(parent, worldStays);
      if (position.HasValue)
      {
        clone.transform.position = position.Value;
        clone.transform.rotation = rotation.Value;
      }
      if (clone.activeInHierarchy)
        Engine.Activate(clone);
      return (Object)map[original];
    }

    static GameObject Build(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
    {
      GameObject go = new GameObject(source.name);
      go.tag = source.tag;
      go.layer = source.layer;
      go.active = source.activeSelf;
      map[source] = go;
      foreach (Component c in source.components)
      {
        Component copy = c is Transform ? go.transform : (Component)Activator.CreateInstance(c.GetType(), true);
        if (copy != go.transform)
        {
          copy.gameObject = go;
          go.components.Add(copy);
        }
        map[c] = copy;
        pairs.Add(new KeyValuePair<Component, Component>(c, copy));
      }
      foreach (Transform child in source.transform.children)
      {
        GameObject childCopy = Build(child.gameObject, map, pairs);
        childCopy.transform.parentTransform = go.transform;
        childCopy.sceneData = null;
        go.transform.children.Add(childCopy.transform);
      }
      return go;
    }

    static void CopyFields(object from, object to, Dictionary<object, object> map)
    {
      foreach (FieldInfo f in SerializedFields(from.GetType()))
        f.SetValue(to, Copy(f.GetValue(from), map));
    }

    static IEnumerable<FieldInfo> SerializedFields(Type type)
    {
      bool engineType = type.Assembly == typeof(Object).Assembly;
      for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Serializable(f.FieldType)
            && (engineType || f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
            yield return f;
    }

    internal static void FillSerialized(object target, int depth)
    {
      foreach (FieldInfo f in SerializedFields(target.GetType()))
      {
        Type t = f.FieldType;
        if (f.GetValue(target) != null || t.IsValueType || typeof(Object).IsAssignableFrom(t))
          continue;
        object value = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : depth < 7 ? New(t) : null;
        if (value != null && !(value is string) && !(value is Array))
          FillSerialized(value, depth + 1);
        f.SetValue(target, value);
      }
    }

    static object New(Type type)
    {
      return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
        ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
    }

    static bool Serializable(Type t)
    {
      if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
        return true;
      // Jagged arrays and nested lists such as int[][] or List<List<int>> pass this recursion,
      // though Unity does not serialize nested containers.
      if (t.IsArray)
        return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
      if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        return Serializable(t.GetGenericArguments()[0]);
      if (t.Namespace != null && t.Namespace.StartsWith("System") || t.IsInterface || t.IsAbstract)
        return false;
      // Any struct outside the System namespaces passes here, while Unity serializes a custom
      // struct only if it is marked [Serializable].
      return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
    }

    static object Copy(object value, Dictionary<object, object> map)
    {
      if (value == null || value is string || value.GetType().IsValueType)
        return value;
      object copy;
      if (map.TryGetValue(value, out copy))
        return copy;
      if (value is Object)
        return value;
      Array array = value as Array;
      if (array != null)
      {
        Array arrayCopy = (Array)array.Clone();
        map[value] = arrayCopy;
        for (int i = 0; i < array.Length; i++)
          arrayCopy.SetValue(Copy(array.GetValue(i), map), i);
        return arrayCopy;
      }
      if (value is IList)
      {
        IList listCopy = (IList)Activator.CreateInstance(value.GetType());
        map[value] = listCopy;
        foreach (object item in (IList)value)
          listCopy.Add(Copy(item, map));
        return listCopy;
      }
      copy = New(value.GetType());
      // A plain serializable object reached twice through fields stays one shared object in the
      // copy, because the map returns it again, whereas Unity copies such objects by value, one
      // per field.
      map[value] = copy;
      CopyFields(value, copy, map);
      return copy;
    }
  }
}
