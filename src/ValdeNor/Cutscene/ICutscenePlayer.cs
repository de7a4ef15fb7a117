/*
 * Cutscene playback surface that exposes its transform, a background flag, the current time, its
 * camera and fader, and a team index that can be set. It returns all actors or one actor by index,
 * turns ActorPointData or PointInfo into transforms, and turns PositionInfo into a position, with
 * an overload that also takes a from Transform.
 */
using ValdeNor.ActorSystem;
using ValdeNor.VFX;
using UnityEngine;

namespace ValdeNor.Cutscene
{
	public interface ICutscenePlayer
	{
		Transform transform
		{
			get;
		}

		bool IsBackground
		{
			get;
		}

		float CurrentTime
		{
			get;
		}

		CutsceneCamera GetCamera();

		Fader GetFader();

		int TeamIndex
		{
			get;
			set;
		}

		Actor[] GetActors();

		Actor GetActor(int index);

		Transform GetPoint(ActorPointData actorPointData);

		Transform GetPoint(PointInfo pointData);

		Vector3 GetPosition(PositionInfo positionInfo);

		Vector3 GetPosition(PositionInfo positionInfo, Transform from);
	}
}
