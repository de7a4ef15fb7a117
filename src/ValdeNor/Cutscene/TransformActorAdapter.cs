/*
 * Wraps a Unity Transform as an ITransformEntity whose position, rotation and scale are the local
 * values, so timeline actions move objects relative to their parent. From turns an entity object
 * into an adapter. A live Component is wrapped, with a CutsceneCamera wrapped through its Body. An
 * existing ITransformEntity is returned as it is, and anything else gives null.
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
    public class TransformActorAdapter
        : ITransformEntity
    {
        public readonly Transform trans;

        public TransformActorAdapter(Component com)
        {
            trans = com.transform;
        }

        Transform ITransformEntity.transform
        {
            get
            {
                return trans;
            }
        }

        Vector3 ITransformEntity.position
        {
            get
            {
                return trans.localPosition;
            }
            set
            {
                trans.localPosition = value;
            }
        }

        Vector3 ITransformEntity.rotation
        {
            get
            {
                // Reads Euler angles back from the quaternion, so values come out normalized to
                // 0..360 and may differ from what was written; for example, -90 reads back as 270.
                return trans.localRotation.eulerAngles;
            }
            set
            {
                trans.localRotation = Quaternion.Euler(value);
            }
        }

        Vector3 ITransformEntity.scale
        {
            get
            {
                return trans.localScale;
            }
            set
            {
                trans.localScale = value;
            }
        }

        public static ITransformEntity From(object obj)
        {
            Component com = obj as Component;
            // The Equals(null) test also rejects Unity objects that were destroyed while the C#
            // reference is still held.
            if (com != null && !com.Equals(null))
            {
                CutsceneCamera cutsceneCamera = com as CutsceneCamera;
                if (cutsceneCamera)
                {
                    return new TransformActorAdapter(cutsceneCamera.Body);
                }
                return new TransformActorAdapter(com);
            }

            ITransformEntity rv = obj as ITransformEntity;
            if (rv != null)
            {
                return rv;
            }

            return null;
        }
    }
}
