/*
 * Holds one curve sample or control point: position, up vector, its path fraction pos, optional
 * extra directions and a second path fraction. Clone carries position, up, pos and
 * otherSplinePathPerc, while the two optional direction vectors start at zero in the copy.
 */
using System;
using UnityEngine;

[Serializable]
public class SplinePoint
{
	public Vector3 position = Vector3.zero;

	public Vector3 up = Vector3.up;

	public Vector3 optionalDirection = Vector3.zero;

	/// <summary>
	/// Fraction along the path, written by Precompute and by Interpolate.
	/// </summary>
	public float pos;

	public Vector3 optionalRightDirection = Vector3.zero;

	public float otherSplinePathPerc;

	public SplinePoint()
	{
	}

	public SplinePoint(Vector3 position, Vector3 up)
	{
		this.SetInfo(position, up);
	}

	public SplinePoint(Vector3 position, Vector3 up, float t)
	{
		this.SetInfo(position, up, t);
	}

	public void SetInfo(Vector3 position, Vector3 up)
	{
		this.position = new Vector3(position.x, position.y, position.z);
		this.up = up;
	}

	public void SetInfo(Vector3 position, Vector3 up, float t)
	{
		this.SetInfo(position, up);
		this.pos = t;
	}

	public SplinePoint Clone()
	{
		return new SplinePoint(this.position, this.up, this.pos)
		{
			otherSplinePathPerc = this.otherSplinePathPerc
		};
	}
}
