/*
 * Holds the settings for one pool entry: the prefab, how many to create, and whether the pool may
 * grow.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ObjectPoolItem
{
    public GameObject objectToPool;
    public int amountToPool;
    public bool shouldExpand = true;
    public ObjectPoolItem(GameObject obj, int amt, bool exp = true)
    {
        this.objectToPool = obj;
        // Every pool gets at least two objects; an amount of 0 becomes 2.
        this.amountToPool = Mathf.Max(amt, 2);
        this.shouldExpand = exp;
    }
}
