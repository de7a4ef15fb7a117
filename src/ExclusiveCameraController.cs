/*
 * Keeps only the most recently enabled camera rendering. Each enable turns off the previous top's
 * Camera and pushes itself; disabling the top turns the one below back on before removal.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ExclusiveCameraController : MonoBehaviour
{
    static List<ExclusiveCameraController> s_instanceList = new List<ExclusiveCameraController>();

    void OnEnable()
    {
        if (s_instanceList.Count > 0)
        {
            s_instanceList[s_instanceList.Count - 1].GetComponent<Camera>().enabled = false;
        }
        s_instanceList.Add(this);
    }

    void OnDisable()
    {
        int index = s_instanceList.IndexOf(this);
        if (index < 0) { return; }

        if (index > 0 && index == s_instanceList.Count - 1)
        {
            s_instanceList[index - 1].GetComponent<Camera>().enabled = true;
        }
        s_instanceList.RemoveAt(index);
    }
}
