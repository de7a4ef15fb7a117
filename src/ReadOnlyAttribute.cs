/*
 * Marker property attribute with no members, identified by its type alone.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute
{
}
