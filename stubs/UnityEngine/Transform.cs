// Stand-in for UnityEngine.Transform and RectTransform: the parent/child hierarchy with local and world
// position, rotation and scale. RectTransform keeps its layout values; nothing is laid out or drawn.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
  public enum Space { World, Self }

  public class Transform : Component, IEnumerable
  {
    [NonSerialized] internal Transform parentTransform;
    [NonSerialized] internal List<Transform> children = new List<Transform>();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;

    public Transform parent
    {
      get { return parentTransform; }
      set { SetParent(value, true); }
    }

    public Transform root
    {
      get { return parentTransform == null ? this : parentTransform.root; }
    }

    public int childCount
    {
      get { return children.Count; }
    }

    public Transform GetChild(int index)
    {
      return children[index];
    }

    public IEnumerator GetEnumerator()
    {
      return children.ToArray().GetEnumerator();
    }

    public void SetParent(Transform p)
    {
      SetParent(p, true);
    }

    public void SetParent(Transform p, bool worldPositionStays)
    {
      if (p == parentTransform)
        return;
      Vector3 pos = position;
      Quaternion rot = rotation;
      Vector3 scale = lossyScale;
      bool was = gameObject.activeInHierarchy;
      SceneManagement.SceneData scene = gameObject.scene.data;
      if (parentTransform != null)
        parentTransform.children.Remove(this);
      parentTransform = p;
      gameObject.sceneData = p == null ? scene : null;
      if (p != null)
        p.children.Add(this);
      if (worldPositionStays)
      {
        position = pos;
        rotation = rot;
        Vector3 ps = p == null ? Vector3.one : p.lossyScale;
        localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
      }
      Engine.ActiveChanged(gameObject, was);
    }

    static float Div(float a, float b)
    {
      return b == 0f ? 0f : a / b;
    }

    public Vector3 lossyScale
    {
      get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
    }

    public Vector3 position
    {
      get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
      set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
    }

    public Quaternion rotation
    {
      get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
      set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
    }

    public Vector3 eulerAngles
    {
      get { return rotation.eulerAngles; }
      set { rotation = Quaternion.Euler(value); }
    }

    public Vector3 TransformPoint(Vector3 p)
    {
      return position + rotation * Vector3.Scale(lossyScale, p);
    }

    public Vector3 InverseTransformPoint(Vector3 p)
    {
      Vector3 s = lossyScale;
      Vector3 v = Quaternion.Inverse(rotation) * (p - position);
      return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
    }

    public void Translate(Vector3 translation)
    {
      Translate(translation, Space.Self);
    }

    public void Translate(Vector3 translation, Space relativeTo)
    {
      position += relativeTo == Space.Self ? rotation * translation : translation;
    }

    public void Translate(float x, float y, float z, Space relativeTo)
    {
      Translate(new Vector3(x, y, z), relativeTo);
    }

    public void Rotate(Vector3 eulers)
    {
      localRotation = localRotation * Quaternion.Euler(eulers);
    }

    public int GetSiblingIndex()
    {
      // A root always reports 0 here, and SetSiblingIndex returns early for one. In Unity a root
      // gives its index among the scene's root objects and can be reordered there.
      return parentTransform == null ? 0 : parentTransform.children.IndexOf(this);
    }

    public void SetSiblingIndex(int index)
    {
      if (parentTransform == null)
        return;
      List<Transform> list = parentTransform.children;
      list.Remove(this);
      list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
    }

    public void SetAsFirstSibling()
    {
      SetSiblingIndex(0);
    }

    public void SetAsLastSibling()
    {
      SetSiblingIndex(int.MaxValue);
    }

    // Finds a child by name or by path ("a/b").
    public Transform Find(string path)
    {
      Transform t = this;
      foreach (string part in path.Split('/'))
      {
        Transform next = null;
        foreach (Transform child in t.children)
          if (child.name == part)
          {
            next = child;
            break;
          }
        if (next == null)
          return null;
        t = next;
      }
      return t;
    }
  }

  public sealed class RectTransform : Transform
  {
    public Vector2 pivot = new Vector2(0.5f, 0.5f);
    public Vector2 sizeDelta = new Vector2(100f, 100f);

    /// <summary>
    /// This reads straight from localPosition because there are no anchors here. In Unity,
    /// anchoredPosition is measured from the anchor reference point. It matches localPosition only
    /// when that point sits at the parent's pivot, and offsetMin and offsetMax likewise depend on
    /// the anchors there.
    /// </summary>
    public Vector2 anchoredPosition
    {
      get { return new Vector2(localPosition.x, localPosition.y); }
      set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }

    public Vector2 offsetMin
    {
      get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
      set { SetOffsets(value, offsetMax); }
    }

    public Vector2 offsetMax
    {
      get { return offsetMin + sizeDelta; }
      set { SetOffsets(offsetMin, value); }
    }

    void SetOffsets(Vector2 min, Vector2 max)
    {
      sizeDelta = max - min;
      anchoredPosition = min + Vector2.Scale(sizeDelta, pivot);
    }
  }
}
