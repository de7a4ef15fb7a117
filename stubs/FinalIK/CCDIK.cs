// Stand-in for Final IK's CCDIK component (Final IK is not available here): holds its CCD solver.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class CCDIK : MonoBehaviour
    {
        public IKSolverCCD solver = new IKSolverCCD();
    }
}
