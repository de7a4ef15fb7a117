using System;
using UnityEngine;
using UniRx;

namespace ValdeNor.ActorSystem.Build
{
    /// <summary>
    /// The costumes of one character, each naming its face, hair, top and bottom parts.
    /// </summary>
    public class ActorCostumeSet : ScriptableObject
    {
        /// <summary>
        /// Pads the character id to two digits, so 3 loads ActorCostumeSet_03.
        /// </summary>
        const string kResourcesPathFormat = "Actor/Costume/ActorCostumeSet_{0:D2}";

        [Serializable]
        public class Costume
        {
            public int id;
            public string face;
            public string hair;
            public string top;
            public string bottom;
        }

        public Costume[] container = new Costume[0];

        public static ActorCostumeSet Load(int charaId)
        {
            return Resources.Load<ActorCostumeSet>(string.Format(kResourcesPathFormat, charaId));
        }

        public static IObservable<ActorCostumeSet> LoadAsync(int charaId)
        {
            return VELBEVEX.AssetBundle.AssetLoader.LoadAsObservable<ActorCostumeSet>(string.Format(kResourcesPathFormat, charaId));
        }
    }
}
