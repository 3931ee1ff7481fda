// Stand-in for UnityEngine.JsonUtility, handed on to Newtonsoft.Json with Unity's rules: fields only,
// public ones and private ones marked [SerializeField], none marked [NonSerialized].
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
  public static class JsonUtility
  {
    sealed class FieldsResolver : DefaultContractResolver
    {
      protected override List<MemberInfo> GetSerializableMembers(Type objectType)
      {
        List<MemberInfo> members = new List<MemberInfo>();
        for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
          foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            if (!f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
              members.Add(f);
        return members;
      }

      protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
      {
        JsonProperty property = base.CreateProperty(member, memberSerialization);
        property.Readable = property.Writable = true;
        return property;
      }
    }

    /// <summary>
    /// Unlike Unity, nested classes need no [Serializable] to be written here, and dictionaries and
    /// top-level arrays go through Newtonsoft rather than being skipped or refused.
    /// </summary>
    static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
      ContractResolver = new FieldsResolver(),
      ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
    };

    public static string ToJson(object obj)
    {
      return ToJson(obj, false);
    }

    public static string ToJson(object obj, bool prettyPrint)
    {
      return obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
    }

    public static T FromJson<T>(string json)
    {
      return (T)FromJson(json, typeof(T));
    }

    public static object FromJson(string json, Type type)
    {
      return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, type, settings);
    }

    public static void FromJsonOverwrite(string json, object objectToOverwrite)
    {
      JsonConvert.PopulateObject(json, objectToOverwrite, settings);
    }
  }
}
