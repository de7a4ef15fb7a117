/*
 * Counts how many times each EvaluateType has been recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ValdeNor.DanceBattle.Note;

namespace ValdeNor.DanceBattle.Score
{
    public class EvaluateData
    {
        private Dictionary<EvaluateType, int> evaluateDict = new Dictionary<EvaluateType, int>();
        /// <summary>
        /// Returns the live dictionary itself, so changes made by callers alter the counts.
        /// </summary>
        public Dictionary<EvaluateType, int> EvaluateDict => evaluateDict;
        /// <summary>
        /// Seeds a zero for every EvaluateType value, so CacheEvaluate's increment never meets a
        /// missing key, and readers see every type even if it was never recorded.
        /// </summary>
        public EvaluateData()
        {
            EvaluateType[] evaluateTypes = Enum.GetValues(typeof(EvaluateType)).Cast<EvaluateType>().ToArray();
            for (var evaluateTypeIndex = 0; evaluateTypeIndex < evaluateTypes.Length; evaluateTypeIndex++)
            {
                evaluateDict.Add(evaluateTypes[evaluateTypeIndex], 0);
            }
        }

        public void CacheEvaluate(EvaluateType evaluateType)
        {
            evaluateDict[evaluateType]++;
        }
        ~EvaluateData()
        {
            evaluateDict.Clear();
            evaluateDict = null;
        }
    }
}
