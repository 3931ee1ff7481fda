/*
 * Stores deactivated game objects in lists keyed by a type string for reuse. ReturnObject stops
 * tweens, parents the object under the pool and deactivates it before storing it; GetObject takes
 * one back out.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    public class ObjectPoolItem
    {
        public string ObjectId;
        public List<GameObject> Objects;
    }
    private List<ObjectPoolItem> ObjectPoolItems = new List<ObjectPoolItem>();

    void Start () {
		
	}
    /// <summary>
    /// Takes the front of the list, so objects come back in the order they were returned; an
    /// unknown type or an empty list yields null.
    /// </summary>
    public GameObject GetObject(string type)
    {
        GameObject returnedObject = null;
        ObjectPoolItem returnedObjPool = ObjectPoolItems.Find((pool) => { return pool.ObjectId == type; });
        if(returnedObjPool != null && returnedObjPool.Objects.Count > 0)
        {
            returnedObject = returnedObjPool.Objects[0];
            returnedObjPool.Objects.RemoveAt(0);
        }

        if (returnedObject != null)
        {
            GoingActive(returnedObject);
            //anim stop
            iTween.Stop(returnedObject);
        }
        return returnedObject;
    }
    public void ReturnObject(GameObject obj, string type)
    {
        GoingInactive(obj);
        iTween.Stop(obj);
        obj.transform.SetParent(this.gameObject.transform);
        obj.SetActive(false);

        // Lists are created on first return, so GetObject finds nothing for a type until one
        // object of it has come back.
        ObjectPoolItem returnedObjPool = ObjectPoolItems.Find((pool) => { return pool.ObjectId == type; });
        if(returnedObjPool == null)
        {
            returnedObjPool = new ObjectPoolItem { ObjectId = type, Objects = new List<GameObject>() };
            ObjectPoolItems.Add(returnedObjPool);
        }
        returnedObjPool.Objects.Add(obj);
    }
    private void GoingInactive(GameObject obj)
    {
    }
    private void GoingActive(GameObject obj)
    {
    }
}
