/*
 * Writes the limit text through the shared format, with the limit text as {0} and the last value
 * as {1}.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Menu
{
    public class ActionValueGauge : ParamGauge
    {
        
        protected override void SetLimitText(Text targetText, string limitText)
        {
            if (mainValues != null && 0 < mainValues.Length)
            {
                targetText.text = string.Format(format, limitText, mainValues[mainValues.Length - 1]);
            }
        }
    }
}
