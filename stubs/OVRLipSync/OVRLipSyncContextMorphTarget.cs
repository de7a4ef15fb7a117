// Stand-in for Oculus OVRLipSyncContextMorphTarget (the lip sync plugin is not available here): each frame, sets the blend shape
// that each viseme maps to from the weight the context beside it holds.
using UnityEngine;

public class OVRLipSyncContextMorphTarget : MonoBehaviour
{
    public SkinnedMeshRenderer skinnedMeshRenderer;

    /// <summary>The blend shape index of each viseme.</summary>
    public int[] VisemeToBlendTargets = new int[OVRLipSync.VisemeCount];

    private void Update()
    {
        var context = GetComponent<OVRLipSyncContextBase>();
        if (context == null || skinnedMeshRenderer == null || !context.IsLipSyncing())
        {
            return;
        }
        var visemes = context.Frame.Visemes;
        for (int i = 0; i < VisemeToBlendTargets.Length && i < visemes.Length; i++)
        {
            skinnedMeshRenderer.SetBlendShapeWeight(VisemeToBlendTargets[i], visemes[i] * 100f);
        }
    }
}
