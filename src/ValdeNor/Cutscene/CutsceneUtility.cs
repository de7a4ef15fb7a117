/*
 * Helpers for cutscene actions. GetPlayer reaches the cutscene player through a TimelineData that
 * is CutsceneData. The PointInfo, PositionInfo and ActorPointData readers use that player's actors
 * and camera to turn those descriptors into a bone or camera transform, or into a world position.
 * GetPosition resolves a base point in GetPositionInternal, then adds vector3Value as an offset in
 * world axes or in the axes of a given transform. The rotation helpers wrap Euler angles into
 * -180..180 and negate them.
 */
using CynoTra;
using ValdeNor.ActorSystem;
using UnityEngine;

namespace ValdeNor.Cutscene
{
    public static class CutsceneUtility
    {
        /// <summary>
        /// CutsceneDataからICutscenePlayerを取得する
        /// </summary>
        public static ICutscenePlayer GetPlayer(TimelineData data)
        {
            // Missing data, or data of another type, logs a warning and yields null, which leaves
            // ActorGroup and ActorLookAtTargetEyeAction uninitialized.
            if (data == null)
            {
                Debug.LogWarning("TimelineData is null");
                return null;
            }

            CutsceneData cutsceneData = data as CutsceneData;
            if (cutsceneData == null)
            {
                Debug.LogWarningFormat("{0} is not CutsceneData", data.name);
                return null;
            }

            return cutsceneData.player;
        }

        //-----------------------------------------------------------------------------
        // Point、Position 取得系
        //-----------------------------------------------------------------------------
        #region PointInfo、PositionInfo 取得系

        /// <summary>
        /// PointInfoの情報から位置を取得する
        /// </summary>
        public static Transform GetPoint(ICutscenePlayer player, ref PointInfo pointInfo)
        {
            // Point is not supported here and, like any other unlisted type, yields null.
            switch (pointInfo.type)
            {
                case PointType.Camera:
                    return player.GetCamera().Body.transform;
                case PointType.Actor:
                    Actor actor = player.GetActor(pointInfo.intValue);
                    return actor ? actor.Skeleton[pointInfo.stringValue] : null;
                case PointType.Point:
                    Debug.LogWarning("Point が指定されている");
                    return null;
            }

            return null;
        }

        /// <summary>
        /// PositionInfoの情報から位置を取得する
        /// </summary>
        public static Vector3 GetPosition(ICutscenePlayer player, ref PositionInfo positionInfo)
        {
            var result = GetPositionInternal(player, ref positionInfo);

            // For Position, vector3Value already is the result, so only the other types treat it
            // as an offset. An Actor bone that does not resolve still gets the offset added to
            // zero.
            switch (positionInfo.type)
            {
                case PositionType.Point:
                case PositionType.Actor:
                case PositionType.Camera:
                case PositionType.ActorCenter:
                    result += positionInfo.vector3Value;
                    break;
            }

            return result;
        }

        /// <summary>
        /// transformを基点にPositionInfoの情報から位置を取得する
        /// </summary>
        public static Vector3 GetPosition(ICutscenePlayer player, ref PositionInfo positionInfo, Transform from)
        {
            Vector3 result = GetPositionInternal(player, ref positionInfo);

            switch (positionInfo.type)
            {
                case PositionType.Point:
                case PositionType.Actor:
                case PositionType.Camera:
                case PositionType.ActorCenter:
                    // TransformVector applies the transform's rotation and scale but not its
                    // position. With 'from' turned 90 degrees about Y at unit scale, an offset of
                    // (1,0,0) adds (0,0,-1).
                    result += from.TransformVector(positionInfo.vector3Value);
                    break;
            }
            return result;
        }

        /// <summary>
        /// PositionInfoの情報から位置を取得する
        /// </summary>
        private static Vector3 GetPositionInternal(ICutscenePlayer player, ref PositionInfo positionInfo)
        {
            switch (positionInfo.type)
            {
                case PositionType.Camera:
                    // Camera uses the camera body's transform, the same one GetPoint returns.
                    return player.GetCamera().Body.transform.position;

                case PositionType.Actor:
                    {
                        var actor = player.GetActor(positionInfo.intValue);
                        var point = actor ? actor.Skeleton[positionInfo.stringValue] : null;
                        return point ? point.position : Vector3.zero;
                    }
                case PositionType.Point:
                    Debug.LogWarning("Point が指定されている");
                    return Vector3.zero;

                case PositionType.ActorCenter:
                    return GetActorCenter(player.GetActors(), ref positionInfo);

                case PositionType.Position:
                    return positionInfo.vector3Value;
            }

            return Vector3.zero;
        }

        private static Vector3 GetActorCenter(Actor[] actors, ref PositionInfo info)
        {
            var point = Vector3.zero;

            int count = 0;
            for (int i = 0, max = actors.Length; i < max; ++i)
            {
                // intValue is a bit mask of actor indices: 5 (binary 101) selects actors 0 and 2,
                // and bone positions (0,0,0) and (2,0,4) average to (1,0,2).
                if ((info.intValue & (1 << i)) == 0)
                {
                    continue;
                }

                var actor = actors[i];
                if (actor == null) { continue; }

                var b = actor.Skeleton[info.stringValue];
                if (b == null) { continue; }

                point += b.position;
                ++count;
            }

            // When no selected actor has the bone, the result is zero rather than a division by
            // zero.
            return count == 0 ? Vector3.zero : point / count;
        }
        #endregion PointInfo、PositionInfo 取得系

        /// <summary>
        /// PointDataから位置を取得する
        /// </summary>
        public static Transform GetPoint(ICutscenePlayer player, ref ActorPointData pointData)
        {
            // Null when the actor index does not resolve to an actor.
            var actor = player.GetActor(pointData.actorIndex);
            return actor ? actor.Skeleton[pointData.name] : null;
        }

        public static Vector3 RotationCorrection(Vector3 rotation)
        {
            rotation.x = RotationCorrection(rotation.x);
            rotation.y = RotationCorrection(rotation.y);
            rotation.z = RotationCorrection(rotation.z);

            return rotation;
        }

        public static float RotationCorrection(float rotation)
        {
            // Steps by whole turns into -180..180 inclusive: 370 becomes 10, -190 becomes 170, and
            // 180 stays 180.
            for (; rotation > 180f; rotation -= 360f) { }
            for (; rotation < -180f; rotation += 360f) { }

            return rotation;
        }

        /// <summary>反転済みの角度を回転量に変換する</summary>
        public static Vector3 InverseRotate(Vector3 v)
        {
            v.x = InvrseRotate(v.x);
            v.y = InvrseRotate(v.y);
            v.z = InvrseRotate(v.z);

            return v;
        }
        /// <summary>反転済みの角度を回転量に変換する</summary>
        public static Vector3 InverseRotateX(Vector3 v)
        {
            v.x = InvrseRotate(v.x);
            return v;
        }

        /// <summary>反転済みの角度を回転量に変換する</summary>
        public static Vector3 InverseRotateY(Vector3 v)
        {
            v.y = InvrseRotate(v.y);

            return v;
        }

        /// <summary>反転済みの角度を回転量に変換する</summary>
        public static Vector3 InverseRotateZ(Vector3 v)
        {
            v.z = InvrseRotate(v.z);

            return v;
        }

        /// <summary>反転済みの角度を回転量に変換する</summary>
        public static float InvrseRotate(float rotate)
        {
            // Negates, then wraps: 170 gives -170, and -190 gives -170.
            return RotationCorrection(rotate * -1f);
        }
    }
}
