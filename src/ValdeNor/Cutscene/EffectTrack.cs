using UnityEngine;

namespace ValdeNor.Cutscene
{
    // エフェクトトラック
    public sealed class EffectTrack : CynoTra.TimelineTrack
    {
    }
}
