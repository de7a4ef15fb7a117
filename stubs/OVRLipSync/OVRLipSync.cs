// Stand-in for Oculus OVRLipSync (the lip sync plugin is not available here): the viseme count and a frame of viseme weights.
using System;

public class OVRLipSync
{
    /// <summary>The mouth shapes a frame weighs: sil, PP, FF, TH, DD, kk, CH, SS, nn, RR, aa, E, ih, oh, ou.</summary>
    public const int VisemeCount = 15;

    /// <summary>One moment of lip sync: a weight from 0 to 1 for each viseme.</summary>
    [Serializable]
    public class Frame
    {
        public float[] Visemes = new float[VisemeCount];

        /// <summary>Takes over the weights of another frame.</summary>
        public void CopyInput(Frame input)
        {
            if (input == null || input.Visemes == null)
            {
                return;
            }
            if (Visemes == null || Visemes.Length != input.Visemes.Length)
            {
                Visemes = new float[input.Visemes.Length];
            }
            Array.Copy(input.Visemes, Visemes, Visemes.Length);
        }
    }
}
