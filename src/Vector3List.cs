/*
 * Serializable wrapper around a Vector3 list, filled by copying the given array in order.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Vector3List
{
    [SerializeField]
    public List<Vector3> list;

    public Vector3List(Vector3[] vs)
    {
        list = new List<Vector3>();
        foreach (Vector3 v in vs)
        {
            list.Add(v);
        }
    }
}
