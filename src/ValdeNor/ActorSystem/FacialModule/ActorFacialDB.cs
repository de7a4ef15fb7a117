/*
 * Table of expression entries, each with a name, id and blinkable flag, plus pupil settings and
 * eye material suffixes, loaded from one fixed resource path.
 */
using System;
using UnityEngine;
using UniRx;

namespace ValdeNor.ActorSystem.FacialModule
{
    public class ActorFacialDB : ScriptableObject
    {
        [Serializable]
        public struct Table
        {
            public string name;
            public int id;
            public bool blinkable;
        }

        public Table[] tables;
        public PupilPartContext pupilPartContext;

        public string eyeMaterialSuffixL;
        public string eyeMaterialSuffixR;

        public static ActorFacialDB Load()
        {
            return Resources.Load<ActorFacialDB>( "Actor/Facial/ActorFacialDB" );
        }

        public static IObservable<ActorFacialDB> LoadAsync()
        {
            return VELBEVEX.AssetBundle.AssetLoader.LoadAsObservable<ActorFacialDB>( "Actor/Facial/ActorFacialDB" );
        }

        public Table this[int id]
        {
            get
            {
                return tables[id];
            }
        }

        public int this[string name]
        {
            get
            {
                // Returns the array position of the first table with that name, or -1 if none;
                // that position, not Table.id, is what the int indexer takes.
                return Array.FindIndex( tables, i => i.name == name );
            }
        }
    }
}
