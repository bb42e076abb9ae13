/*
 * Shows or hides this object depending on how far a path follower is along its path. Each
 * VisibilityRange gives a start fraction plus rear and front extensions in the same 0 to 1 units.
 * VisibilityUpdate activates the object when currentPos falls in any range. Start registers the
 * component with VisibilityByPathPositionMaster, and the gizmo marks each range's start and both
 * ends on the path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class VisibilityRange
{
	public float startPosition;

	public float frontExtension;

	public float rearExtension;
}

public class SetVisibilityByFollowPosition : MonoBehaviour
{
	public BPathFollow pathFollower;

	public List<VisibilityRange> visibilityRanges = new List<VisibilityRange>();

	public float referenceDimension = 0.2f;
	private void Start()
	{
		VisibilityByPathPositionMaster.AddVisibilityByPathPosition(this);
	}

	public void VisibilityUpdate()
	{
		bool active = IsInRange(pathFollower.currentPos);
		base.gameObject.SetActive(active);
	}

	private bool IsInRange(float pos)
	{
		// No ranges means the object is always visible.
		if (visibilityRanges.Count <= 0)
		{
			return true;
		}
		for (int i = 0; i < visibilityRanges.Count; i++)
		{
			VisibilityRange visibilityRange = visibilityRanges[i];
			float rangeStart = visibilityRange.startPosition - visibilityRange.rearExtension;
			float rangeEnd = visibilityRange.startPosition + visibilityRange.frontExtension;
			// Both ends are inclusive. With start 0.5, rear 0.1 and front 0.2, it is visible for
			// positions from 0.4 to 0.7; on a closed path the range wraps past 0 and 1, as drawn.
			if (pathFollower.path.closed)
			{
				// Moves pos into the span from rangeStart to rangeStart + 1. Example: start 0.05,
				// rear 0.15 and front 0.05 give -0.1 to 0.1, and pos 0.95 maps to -0.05, which
				// counts as inside.
				pos = rangeStart + BSplineInterpolator.SafeValue(pos - rangeStart, false, true);
			}
			if (pos >= rangeStart && pos <= rangeEnd)
			{
				return true;
			}
		}
		return false;
	}

	private void OnDrawGizmosSelected()
	{
		BSplineInterpolator splineInterpolator = pathFollower.path.GetInterpolator();
		for (int i = 0; i < visibilityRanges.Count; i++)
		{
			VisibilityRange visibilityRange = visibilityRanges[i];
			// Open paths clamp the marker positions to the path ends, and closed paths wrap them.
			// The red cube is the start, the green sphere the rear end and the blue sphere the
			// front end.
			SplinePoint startPoint = splineInterpolator.Interpolate(visibilityRange.startPosition, !pathFollower.path.closed, pathFollower.path.closed);
			SplinePoint rearPoint = splineInterpolator.Interpolate(visibilityRange.startPosition - visibilityRange.rearExtension, !pathFollower.path.closed, pathFollower.path.closed);
			SplinePoint frontPoint = splineInterpolator.Interpolate(visibilityRange.startPosition + visibilityRange.frontExtension, !pathFollower.path.closed, pathFollower.path.closed);
			Gizmos.color = Color.red;
			Gizmos.DrawCube(startPoint.position, Vector3.one * referenceDimension);
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(rearPoint.position, 1f * referenceDimension);
			Gizmos.color = Color.blue;
			Gizmos.DrawSphere(frontPoint.position, 1f * referenceDimension);
		}
	}
}
