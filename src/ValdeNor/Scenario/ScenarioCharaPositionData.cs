/*
 * ScriptableObject that holds a serialized list of Vector3List entries for character positions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ValdeNor.Scenario
{
    [System.Serializable]
    public class ScenarioCharaPositionData : ScriptableObject
    {
        [SerializeField]
        public List<Vector3List> charaPositions = new List<Vector3List>();
    }
}
