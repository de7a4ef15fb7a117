/*
 * Property attribute carrying min and max bounds, 1 and 2048 unless the second constructor
 * supplies others.
 */
using UnityEngine;

public class PO2Attribute : PropertyAttribute
{
    public readonly int min = 1;
    public readonly int max = 2048;

    public PO2Attribute()
    {
        min = 1;
        max = 2048;
    }

    public PO2Attribute(int min, int max)
    {
        this.min = min;
        this.max = max;
    }
}
