/*
 * Serializable name and prefab pair, editable as a field in the Unity inspector.
 */
using UnityEngine;

[System.Serializable]
public class MenuEntry
{
    public string Name;
    public GameObject Prefab;
}
