// Stand-in for the CRIWARE plugin's CriWareInitializer (CRI ADX2 is not available here).
using UnityEngine;

/// <summary>
/// The component that starts the library. The stand-in needs no start: its cue sheets, players and
/// binders work as soon as they are made.
/// </summary>
public class CriWareInitializer : MonoBehaviour
{
}
