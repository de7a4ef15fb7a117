/*
 * Per-character list of expression presets; each pairs a facial state with the blink part and
 * pupil texture to use. Loaded by character id.
 */
using System;
using UnityEngine;
using UniRx;

namespace ValdeNor.ActorSystem.FacialModule
{
    public class ActorFacialPreset : ScriptableObject
    {
        /// <summary>
        /// D2 pads the id to two digits: character 3 loads ActorFacialPreset_03, character 12 loads
        /// ActorFacialPreset_12.
        /// </summary>
        const string kResourcesPathFormat = "Actor/Facial/ActorFacialPreset_{0:D2}";

        [Serializable]
        public class Data
        {
            public string name;
            public int id;

            public FacialPartID blinkPartId;

            public Texture2D pupilTexture;
            public FacialState state;
        }

        public int charaID = 0;
        public Data[] container = new Data[0];


        public static ActorFacialPreset Load( int charaId )
        {
            return Resources.Load<ActorFacialPreset>( string.Format( kResourcesPathFormat, charaId ) );
        }

        public static IObservable<ActorFacialPreset> LoadAsync( int charaId )
        {
            return VELBEVEX.AssetBundle.AssetLoader.LoadAsObservable<ActorFacialPreset>( string.Format( kResourcesPathFormat, charaId ) );
        }

        public Data this[int id]
        {
            // Indexes by array position; Data.id is not consulted.
            get { return container[id]; }
        }
    }
}
