/*
 * Per-character asset holding two light/dark skin color pairs. It is loaded from Resources by a
 * path built from the character id.
 */
using UnityEngine;

namespace ValdeNor.ActorSystem.ShadingModule
{
    public class ActorShadingParam : ScriptableObject
    {
        public int charaID;

        public Color skinColor0Light;
        public Color skinColor0Dark;
        public Color skinColor1Light;
        public Color skinColor1Dark;

        public static string MakePath(int charaID)
        {
            // D2 pads to two digits: 3 gives ActorShadingParam_03, while 123 stays
            // ActorShadingParam_123.
            return $"Actor/Master/ActorShadingParam_{charaID:D2}";
        }

        public static ActorShadingParam Load(int charaID)
        {
            return Resources.Load<ActorShadingParam>(MakePath(charaID));
        }
    }
}
