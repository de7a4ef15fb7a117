/*
 * Stores one actor part as an asset. It records the character and part slot the part belongs to,
 * its category and numbering, and references to the mesh, facial and spring context assets it
 * carries. It also holds a cheek material name.
 */
using ValdeNor.ActorSystem.FacialModule;
using ValdeNor.ActorSystem.SpringModule;
using UnityEngine;

namespace ValdeNor.ActorSystem
{
    public class ActorPartsData : ScriptableObject
    {
        public int charaID;
        public ActorPartID part;

        public string category;
        public int categoryNo;
        public int no;
        
        public ActorMeshContext meshContext;
        public ActorFacialContext facialContext;
        public ActorSpringContext springContext;

        public string cheekMaterialName;
    }
}
