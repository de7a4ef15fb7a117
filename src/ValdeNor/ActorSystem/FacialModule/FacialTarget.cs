/*
 * One animatable facial control with a weight on a 0 to 100 scale, backed by either a skinned mesh
 * blend shape or a material float. From and to hold the staged blend that SetRate evaluates.
 */
using UnityEngine;

namespace ValdeNor.ActorSystem.FacialModule
{
    public abstract class FacialTarget
    {
        public readonly string name;
        public readonly FacialPartID partId;
        public float from;
        public float to;

        public abstract float Weight { get; set; }

        public FacialTarget( string name, FacialPartID part )
        {
            this.name = name;
            this.partId = part;
        }

        public void SetRate( float t )
        {
            // Mathf.Lerp clamps t, so the weight never goes past from or to.
            Weight = Mathf.Lerp( from, to, t );
        }

        public FacialTargetState GetState()
        {
            return new FacialTargetState { name = name, weight = Weight };
        }
    }

    public sealed class FacialBlendShapeTarget : FacialTarget
    {
        readonly SkinnedMeshRenderer meshRenderer;
        readonly int shapeIndex;

        public FacialBlendShapeTarget( string name, FacialPartID part, SkinnedMeshRenderer meshRenderer, int shapeIndex )
            : base( name, part )
        {
            this.meshRenderer = meshRenderer;
            this.shapeIndex = shapeIndex;
        }

        public override float Weight
        {
            get { return meshRenderer.GetBlendShapeWeight( shapeIndex ); }
            // Clamped to 0..100 before reaching the renderer, so writing 120 reads back as 100.
            set { meshRenderer.SetBlendShapeWeight( shapeIndex, Mathf.Clamp( value, 0f, 100f ) ); }
        }
    }

    public sealed class FacialMaterialTarget : FacialTarget
    {
        readonly Material material;
        readonly int propertyId;
        float value;

        public FacialMaterialTarget( string name, FacialPartID part, Material material, string propertyName )
            : base( name, part )
        {
            this.material = material;
            propertyId = Shader.PropertyToID( propertyName );
            // A material float of 1.5 reads as weight 50; the setter applies the inverse, so
            // weight 50 writes 1.5 and weight 0 writes 1.
            value = ( this.material.GetFloat( propertyId ) - 1f ) * 100f;
        }


        public override float Weight
        {
            get { return value; }
            set
            {
                this.value = value;
                material.SetFloat( propertyId, 1f + ( this.value / 100f ) );
            }
        }
    }
}
