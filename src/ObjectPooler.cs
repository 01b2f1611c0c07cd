using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps inactive copies of each pooled prefab ready; GetPooledObject hands out an inactive one,
/// making more when the item may expand.
/// </summary>
public class ObjectPooler : MonoBehaviour
{
    public static ObjectPooler SharedInstance;
    public List<ObjectPoolItem> itemsToPool;
    private List<List<GameObject>> pooledObjects;

    void Awake()
    {
        SharedInstance = this;
    }

    void Start()
    {
        pooledObjects = new List<List<GameObject>>();
        foreach (var item in itemsToPool)
        {
            var pool = new List<GameObject>();
            for (int i = 0; i < item.amountToPool; i++)
            {
                pool.Add(Create(item));
            }
            pooledObjects.Add(pool);
        }
    }

    GameObject Create(ObjectPoolItem item)
    {
        GameObject obj = Instantiate(item.objectToPool, transform);
        obj.SetActive(false);
        return obj;
    }

    /// <summary>
    /// Returns an inactive object of item index, or null when all are in use and it may not expand.
    /// Pooled objects destroyed elsewhere are dropped.
    /// </summary>
    public GameObject GetPooledObject(int index)
    {
        var pool = pooledObjects[index];
        pool.RemoveAll(obj => obj == null);
        foreach (var obj in pool)
        {
            if (!obj.activeInHierarchy)
            {
                return obj;
            }
        }
        if (itemsToPool[index].shouldExpand)
        {
            var obj = Create(itemsToPool[index]);
            pool.Add(obj);
            return obj;
        }
        return null;
    }
}
