// Stand-in for Unity's HeadLookController sample script (not available here), as this game extended it: stores its segments,
// joints and target; no bone is turned. While it looks at a target it closes in at the responsiveness set, and locks on once
// it has reached the target.
using System;
using UnityEngine;

public class HeadLookController : MonoBehaviour
{
    /// <summary>A chain of bones that bends toward the target, and its limits.</summary>
    [Serializable]
    public class BendingSegment
    {
        public Transform firstTransform;
        public Transform lastTransform;
        public float thresholdAngleDifference;
        public float bendingMultiplier = 0.6f;
        public float maxAngleDifference = 30f;
        public float maxBendingAngle = 80f;
        public float responsiveness = 4f;
        public bool isEye;
    }

    /// <summary>A bone kept from following its parent's bend, by the effect given.</summary>
    [Serializable]
    public class NonAffectedJoints
    {
        public Transform joint;
        public float effect;
    }

    public Transform rootNode;
    public BendingSegment[] segments = new BendingSegment[0];
    public NonAffectedJoints[] nonAffectedJoints = new NonAffectedJoints[0];
    public Transform lookObj;
    public Vector3 targetOffset;
    public float effect = 1f;
    public bool overrideAnimation;

    private Transform approachedTarget;
    private float approach;
    private float responsiveness = 4f;

    /// <summary>True once the head has reached the target it looks at.</summary>
    public bool LockOn { get; set; }

    /// <summary>True when only the eye segments follow the target.</summary>
    public bool EyeOnly { get; set; }

    /// <summary>How fast the head closes in on the target: the share of the way covered in a second.</summary>
    public void SetResponsiveness(float responsiveness)
    {
        this.responsiveness = responsiveness;
        foreach (var segment in segments)
        {
            segment.responsiveness = responsiveness;
        }
    }

    private void LateUpdate()
    {
        if (LockOn)
        {
            approachedTarget = lookObj;
            return;
        }
        if (lookObj != approachedTarget)
        {
            approachedTarget = lookObj;
            approach = 0f;
        }
        approach += Time.deltaTime * Mathf.Max(0f, responsiveness);
        if (lookObj == null || approach >= 1f)
        {
            LockOn = true;
        }
    }
}
