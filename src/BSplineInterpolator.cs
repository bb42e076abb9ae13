/*
 * Turns a serialized array of SplinePoint controls into a curve sampled by a fraction t from 0 to
 * 1, using one of four interpolation types. Assigning points clones the array and, for Catmull-Rom
 * or a closed B-spline, pads it. Precompute then fills the per-section sizes and num, the share of
 * t one section spans, which every Interpolate call reads. Type and closed must be set before
 * points is assigned, because changing them later neither rewraps nor recomputes. A
 * distance-driven Interpolate walks the curve a given distance per call, and
 * findNearestSplinePoint and ComputeRotation build on it.
 */
using System;
using UnityEngine;

/// <summary>
/// Maps a path fraction t from 0 to 1 onto linear, Bezier, Catmull-Rom or B-spline segments made
/// from the control points.
/// </summary>
[Serializable]
public class BSplineInterpolator
{
	public enum BSplineType
	{
		linear,
		bezier,
		catMullRom,
		bSpline
	}

	/// <summary>
	/// Upper bound for t in linear sampling. At t = 1 the section index would equal the last
	/// point's index and index + 1 would run past the array, so t is held just below 1.
	/// </summary>
	public const float maxPerc = 0.9999f;

	[SerializeField]
	protected BSplineInterpolator.BSplineType _type;

	/// <summary>
	/// Straight-line distances between consecutive stored points, filled by Precompute; magnitude
	/// accumulates their sum.
	/// </summary>
	[SerializeField]
	private float[] sizes;

	[SerializeField]
	private float magnitude;

	[SerializeField]
	private int numSections;

	/// <summary>
	/// Share of t covered by one section, with n the stored point count: 1 / (n - 1) for linear, 3
	/// / (n - 1) for Bezier, and 1 / (n - 3) for Catmull-Rom and B-spline.
	/// </summary>
	[SerializeField]
	private float num;

	/// <summary>
	/// Only Wrap reads this, so a change takes effect on the next assignment to points.
	/// </summary>
	public bool closed;

	[SerializeField]
	protected SplinePoint[] pts;

	[SerializeField]
	protected bool _isReady;

	/// <summary>
	/// False until points has been assigned, even if _isReady was set directly, because it also
	/// needs points to be non-null.
	/// </summary>
	public bool isReady
	{
		get
		{
			return this.points != null && this._isReady;
		}
		set
		{
			this._isReady = value;
		}
	}

	public BSplineInterpolator.BSplineType type
	{
		get
		{
			return this._type;
		}
		set
		{
			this._type = value;
		}
	}

	/// <summary>
	/// Maps three names to types, and no string selects bSpline; any other string leaves the type
	/// unchanged. Points already assigned are not rewrapped or recomputed.
	/// </summary>
	public void SetType(string t)
	{
		switch (t)
		{
		case "Linear":
			this.type = BSplineInterpolator.BSplineType.linear;
			break;
		case "Bezier":
			this.type = BSplineInterpolator.BSplineType.bezier;
			break;
		case "CatMullRom":
			this.type = BSplineInterpolator.BSplineType.catMullRom;
			break;
		}
	}

	/// <summary>
	/// The setter clones the input through Wrap, so later edits to the caller's array or points do
	/// not reach the curve. It then runs Precompute and marks the curve ready.
	/// </summary>
	public SplinePoint[] points
	{
		get
		{
			return this.pts;
		}
		set
		{
			this.pts = this.Wrap(value);
			this.Precompute();
			this.isReady = true;
		}
	}

	/// <summary>
	/// Returns a cloned copy of path. Catmull-Rom, open or closed, and closed B-spline get one
	/// extra point at each end; linear, Bezier and open B-spline get a copy of the same length.
	/// </summary>
	private SplinePoint[] Wrap(SplinePoint[] path)
	{
		if (this.type == BSplineInterpolator.BSplineType.bezier || this.type == BSplineInterpolator.BSplineType.linear)
		{
			SplinePoint[] copy = new SplinePoint[path.Length];
			for (int i = 0; i < path.Length; i++)
			{
				copy[i] = path[i].Clone();
			}
			return copy;
		}
		if (this.type == BSplineInterpolator.BSplineType.catMullRom || this.type == BSplineInterpolator.BSplineType.bSpline && this.closed)
		{
			// Closed Catmull-Rom and B-spline pad with path[n-2] at the front and path[1] at the
			// end. This needs at least two points and the last point to equal the first.
			if (this.closed)
			{
				SplinePoint[] closedPath = new SplinePoint[path.Length + 2];
				closedPath[0] = path[path.Length - 2].Clone();
				for (int j = 0; j < path.Length; j++)
				{
					closedPath[j + 1] = path[j].Clone();
				}
				closedPath[path.Length + 1] = path[1].Clone();
				return closedPath;
			}
			// Open padding repeats the first and last points, so the Catmull-Rom curve begins
			// exactly at path[0] and ends at path[n-1].
			SplinePoint[] openPath = new SplinePoint[path.Length + 2];
			openPath[0] = path[0].Clone();
			for (int k = 0; k < path.Length; k++)
			{
				openPath[k + 1] = path[k].Clone();
			}
			openPath[path.Length + 1] = path[path.Length - 1].Clone();
			return openPath;
		}
		else
		{
			SplinePoint[] copy = new SplinePoint[path.Length];
			for (int l = 0; l < path.Length; l++)
			{
				copy[l] = path[l].Clone();
			}
			return copy;
		}
	}

	/// <summary>
	/// Fills numSections, num and sizes for the current type and stamps stored points with their t
	/// via GetPathPercFromSplinePoint. It indexes the array Wrap produced, so it must run after
	/// Wrap.
	/// </summary>
	public void Precompute()
	{
		if (this.type == BSplineInterpolator.BSplineType.bezier)
		{
			this.numSections = this.pts.Length - 1;
			// Bezier segments share end points, so 7 points form two cubics: num = 1 / (6 / 3) =
			// 0.5, and point 3 gets t = 3 * 0.5 / 3 = 0.5.
			this.num = 1f / ((this.pts.Length - 1) / 3f);
			this.sizes = new float[this.pts.Length - 1];
			for (int i = 0; i < this.pts.Length - 1; i++)
			{
				float size = (this.pts[i + 1].position - this.pts[i].position).magnitude;
				this.sizes[i] = size;
				this.magnitude += size;
				this.pts[i].pos = this.GetPathPercFromSplinePoint(i);
			}
		}
		else if (this.type == BSplineInterpolator.BSplineType.linear)
		{
			this.numSections = this.pts.Length - 1;
			// Five points give four sections and num = 0.25, so point j gets t = j * 0.25.
			this.num = 1f / this.numSections;
			this.sizes = new float[this.pts.Length - 1];
			for (int j = 0; j < this.pts.Length - 1; j++)
			{
				float size = (this.pts[j + 1].position - this.pts[j].position).magnitude;
				this.sizes[j] = size;
				this.magnitude += size;
				this.pts[j].pos = this.GetPathPercFromSplinePoint(j);
			}
		}
		if (this.type == BSplineInterpolator.BSplineType.catMullRom || this.type == BSplineInterpolator.BSplineType.bSpline)
		{
			// The two padding points are not sections. Five real points give 7 wrapped points and
			// 4 sections; a B-spline of n points has n - 3 sections.
			this.numSections = this.pts.Length - 3;
			this.num = 1f / this.numSections;
			this.sizes = new float[this.pts.Length - 1];
			for (int k = 0; k < this.pts.Length - 1; k++)
			{
				float size = (this.pts[k + 1].position - this.pts[k].position).magnitude;
				this.sizes[k] = size;
				this.magnitude += size;
				// With padding at pts[0], stored point k is real point k - 1 and gets t = (k - 1)
				// * num; pts[0] itself gets -num.
				this.pts[k].pos = this.GetPathPercFromSplinePoint(k - 1);
			}
		}
	}

	/// <summary>
	/// Returns the two stored points that bracket t, using the same section arithmetic as
	/// InterpolateLinear.
	/// </summary>
	private bool GetSplinePointIntervalLinear(float t, out SplinePoint[] splinePoints)
	{
		splinePoints = new SplinePoint[2];
		float section = Mathf.Min(t, maxPerc) / this.num;
		int index = Mathf.FloorToInt(section);
		splinePoints[0] = this.pts[index];
		splinePoints[1] = this.pts[index + 1];
		return true;
	}

	public SplinePoint InterpolateLinear(float t)
	{
		if (t > maxPerc)
		{
			t = maxPerc;
		}
		// Example: with five points, num 0.25 and t 0.6 give section 2.4, so the result lies 40%
		// of the way from pts[2] to pts[3].
		float section = t / this.num;
		int index = Mathf.FloorToInt(section);
		t = section - Mathf.Floor(section);
		Vector3 start = this.pts[index].position;
		Vector3 end = this.pts[index + 1].position;
		Vector3 up = Vector3.Slerp(this.pts[index].up, this.pts[index + 1].up, t);
		Vector3 pos = Vector3.Lerp(start, end, t);
		return new SplinePoint(pos, up);
	}

	private float GetPathPercFromLinear(int pointNum)
	{
		return pointNum * num;
	}

	private float GetPathPercFromCatmullRom(int pointNum)
	{
		return pointNum * num;
	}

	private float GetPathPercFromSplinePointBezier(int pointNum)
	{
		return pointNum * num / 3f;
	}

	/// <summary>
	/// Returns the end points of the cubic segment that holds t and skips the two handles between
	/// them.
	/// </summary>
	private bool GetSplinePointIntervalBezier(float t, out SplinePoint[] splinePoints)
	{
		if (t > 0.999f)
		{
			t = 0.999f;
		}
		splinePoints = new SplinePoint[2];
		float section = t / this.num;
		// Each cubic spans three stored indices, so section s starts at point 3s.
		int index = Mathf.FloorToInt(section) * 3;
		splinePoints[0] = this.pts[index];
		splinePoints[1] = this.pts[index + 3];
		return true;
	}

	public SplinePoint InterpolateBezier(float t)
	{
		if (t > 0.999f)
		{
			t = 0.999f;
		}

		// Example: with seven points, num 0.5 and t 0.7 give section 1.4, so the curve uses pts[3]
		// to pts[6] with local t 0.4. Holding t at 0.999 keeps index + 3 inside the array on the
		// last segment.
		float section = t / this.num;
		int index = Mathf.FloorToInt(section) * 3;
		t = section - Mathf.Floor(section);
		Vector3 start = this.pts[index].position;
		Vector3 tangaentFunctionsStart = this.pts[index + 1].position;
		Vector3 tangaentFunctionsEnd = this.pts[index + 2].position;
		Vector3 end = this.pts[index + 3].position;
		float u = 1f - t;
		float u2 = u * u;
		float u3 = u2 * u;
		float t2 = t * t;
		float t3 = t2 * t;
		Vector3 up = Vector3.Slerp(this.pts[index].up, this.pts[index + 3].up, t);
		// Cubic Bernstein form: it equals start at t 0 and end at t 1 and is only pulled toward
		// the two middle points.
		Vector3 pos = u3 * start + 3f * u2 * t * tangaentFunctionsStart + 3f * u * t2 * tangaentFunctionsEnd + t3 * end;
		return new SplinePoint(pos, up);
	}

	/// <summary>
	/// Returns the two stored points the segment runs between and leaves out the outer neighbours.
	/// </summary>
	private bool GetSplinePointIntervalCatMulRom(float t, out SplinePoint[] splinePoints)
	{
		splinePoints = new SplinePoint[2];
		int section = Mathf.Min(Mathf.FloorToInt(t * this.numSections), this.numSections - 1);
		splinePoints[0] = this.pts[section + 1];
		splinePoints[1] = this.pts[section + 2];
		return true;
	}

	public SplinePoint InterpolateCatMulRom(float t)
	{
		// The Min keeps t = 1 on the last section with u = 1 instead of stepping past the array.
		// Example: with four sections, t 0.3 gives section 1 and u 0.2, blending pts[1] to pts[4].
		int section = Mathf.Min(Mathf.FloorToInt(t * this.numSections), this.numSections - 1);
		float u = t * this.numSections - section;
		Vector3 p0 = this.pts[section].position;
		Vector3 p1 = this.pts[section + 1].position;
		Vector3 p2 = this.pts[section + 2].position;
		Vector3 p3 = this.pts[section + 3].position;
		// Up is blended linearly here, not with Slerp as in the linear and Bezier paths.
		Vector3 up = Vector3.Lerp(this.pts[section + 1].up, this.pts[section + 2].up, u);
		// Catmull-Rom with tension one half: it equals p1 at u 0 and p2 at u 1, so the curve
		// passes through every interior stored point, while p0 and p3 only shape the tangents.
		Vector3 pos = 0.5f * ((-p0 + 3f * p1 - 3f * p2 + p3) * (u * u * u) + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (-p0 + p2) * u + 2f * p1);
		return new SplinePoint(pos, up);
	}

	/// <summary>
	/// Uniform cubic B-spline: section i blends points i to i+3, and its interval is points i+1
	/// and i+2.
	/// </summary>
	public SplinePoint InterpolateBSpline(float t)
	{
		int section = Mathf.Min(Mathf.FloorToInt(t * this.numSections), this.numSections - 1);
		float u = t * this.numSections - section;
		float v = 1f - u;
		// The four weights sum to 6, hence the division. At u 0 the point is (p0 + 4 p1 + p2) / 6,
		// so unlike Catmull-Rom the curve generally does not pass through the stored points.
		Vector3 pos = (v * v * v * this.pts[section].position + (3f * u * u * u - 6f * u * u + 4f) * this.pts[section + 1].position + (-3f * u * u * u + 3f * u * u + 3f * u + 1f) * this.pts[section + 2].position + u * u * u * this.pts[section + 3].position) / 6f;
		Vector3 up = Vector3.Lerp(this.pts[section + 1].up, this.pts[section + 2].up, u);
		return new SplinePoint(pos, up);
	}

	/// <summary>
	/// Brings t into the range 0 to 1. With clamp it is clamped. Otherwise loop wraps by whole
	/// steps, so 2.3 becomes 0.3 and -0.25 becomes 0.75, and without loop it is clamped as well.
	/// Exactly 1 stays 1, and each wrap step removes only one unit.
	/// </summary>
	public static float SafeValue(float t, bool clamp = true, bool loop = true)
	{
		if (clamp)
		{
			t = Mathf.Clamp01(t);
		}
		else
		{
			if (t > 1f)
			{
				if (loop)
				{
					while (t > 1f)
					{
						t -= 1f;
					}
				}
				else
				{
					t = 1f;
				}
			}
			if (t < 0f)
			{
				if (loop)
				{
					while (t < 0f)
					{
						t += 1f;
					}
				}
				else
				{
					t = 0f;
				}
			}
		}
		return t;
	}

	/// <summary>
	/// Finds an approximate nearest point. It walks the curve forward from sPos in steps of
	/// stepDistance and keeps the sample closest to objectPosition. The returned points sit on
	/// chords between samples spaced 1 / smooth apart.
	/// </summary>
	public SplinePoint findNearestSplinePoint(Vector3 objectPosition, float sPos = 0f, float stepDistance = 2f, float smooth = 1000f)
	{
		float perc = sPos;
		// Passing neither clamp nor loop makes SafeValue clamp sPos into 0 to 1.
		SplinePoint sp = this.Interpolate(perc, false, false);
		SplinePoint result = sp;
		float minDistance = Vector3.Distance(objectPosition, result.position);
		bool end = false;
		// With the values passed here, the stepping call clamps perc at 1 and sets end, so the
		// loop ends there. It costs about stepDistance/arc-length * smooth steps or fewer.
		while (perc < 1f || !end)
		{
			SplinePoint splinePoint = this.Interpolate(sp.position, ref perc, ref end, stepDistance, smooth, 1f, false);
			float distance = Vector3.Distance(objectPosition, splinePoint.position);
			if (distance < minDistance)
			{
				result = splinePoint;
				minDistance = distance;
			}
			sp = splinePoint;
		}
		return result;
	}

	/// <summary>
	/// Dispatches by type after SafeValue. With the default clamp true, loop has no effect, and the
	/// returned point's pos is the adjusted t.
	/// </summary>
	public SplinePoint Interpolate(float t, bool clamp = true, bool loop = true)
	{
		t = BSplineInterpolator.SafeValue(t, clamp, loop);
		SplinePoint splinePoint = null;
		if (this.type == BSplineInterpolator.BSplineType.bezier)
		{
			splinePoint = this.InterpolateBezier(t);
		}
		else if (this.type == BSplineInterpolator.BSplineType.catMullRom)
		{
			splinePoint = this.InterpolateCatMulRom(t);
		}
		else if (this.type == BSplineInterpolator.BSplineType.linear)
		{
			splinePoint = this.InterpolateLinear(t);
		}
		else if (this.type == BSplineInterpolator.BSplineType.bSpline)
		{
			splinePoint = this.InterpolateBSpline(t);
		}
		if (splinePoint != null)
		{
			splinePoint.pos = t;
		}
		return splinePoint;
	}

	/// <summary>
	/// Maps a stored point index to its t. Bezier divides by 3 because num spans three indices.
	/// </summary>
	public float GetPathPercFromSplinePoint(int pointNum)
	{
		float result = 0f;
		if (this.type == BSplineInterpolator.BSplineType.bezier)
		{
			result = this.GetPathPercFromSplinePointBezier(pointNum);
		}
		else if (this.type == BSplineInterpolator.BSplineType.catMullRom || this.type == BSplineInterpolator.BSplineType.bSpline)
		{
			result = this.GetPathPercFromCatmullRom(pointNum);
		}
		else if (this.type == BSplineInterpolator.BSplineType.linear)
		{
			result = this.GetPathPercFromLinear(pointNum);
		}
		return result;
	}

	/// <summary>
	/// Returns the pair of stored points around t for the current type. It returns false with null
	/// only when type matches none of the four.
	/// </summary>
	public bool GetSplinePointInterval(float t, out SplinePoint[] splinePoints)
	{
		if (this.type == BSplineInterpolator.BSplineType.bezier)
		{
			return this.GetSplinePointIntervalBezier(t, out splinePoints);
		}
		if (this.type == BSplineInterpolator.BSplineType.catMullRom || this.type == BSplineInterpolator.BSplineType.bSpline)
		{
			return this.GetSplinePointIntervalCatMulRom(t, out splinePoints);
		}
		if (this.type == BSplineInterpolator.BSplineType.linear)
		{
			return this.GetSplinePointIntervalLinear(t, out splinePoints);
		}
		splinePoints = null;
		return false;
	}

	/// <summary>
	/// Advances a distance of speed from currentPosition, sampling t in steps of sign /
	/// smoothnessFactor. It consumes the distance to each sample while that distance fits, then
	/// moves toward the next sample by what is left. percPath returns as that next sample's t,
	/// slightly ahead of the returned position.
	/// </summary>
	public SplinePoint Interpolate(Vector3 currentPosition, ref float percPath, ref bool end, float speed = 1f, float smoothnessFactor = 100f, float sign = 1f, bool loop = true)
	{
		// Cleared first, so end reports only wraps or bounds reached during this call.
		end = false;
		if (percPath >= 1f)
		{
			end = true;
			if (loop)
			{
				while (percPath > 1f)
				{
					percPath -= 1f;
				}
			}
			else
			{
				percPath = 1f;
			}
		}
		if (percPath < 0f)
		{
			end = true;
			if (loop)
			{
				while (percPath < 0f)
				{
					percPath += 1f;
				}
			}
			else
			{
				percPath = 0f;
				end = true;
			}
		}
		percPath = Mathf.Clamp01(percPath);
		SplinePoint splinePoint = this.Interpolate(percPath, true, true);
		float distance = (splinePoint.position - currentPosition).magnitude;
		// The percPath < 1 check stops forward stepping at the end of the curve; without looping,
		// backward stepping stops at its start.
		while (distance <= speed && percPath < 1f && (loop || sign > 0f || percPath > 0f))
		{
			currentPosition = splinePoint.position;
			speed -= distance;
			// Example: with smoothnessFactor 100 and speed 2, a sample 0.5 away leaves 1.5 to
			// spend and moves t on by 0.01.
			percPath += 1f / smoothnessFactor * sign;
			if (percPath >= 1f)
			{
				if (loop)
				{
					percPath -= 1f;
				}
				else
				{
					percPath = 1f;
				}
				end = true;
			}
			if (percPath < 0f)
			{
				if (loop)
				{
					percPath += 1f;
				}
				else
				{
					percPath = 0f;
				}
				end = true;
			}
			splinePoint = this.Interpolate(percPath, true, true);
			distance = (splinePoint.position - currentPosition).magnitude;
		}
		if (distance != 0f)
		{
			// The remaining speed is less than the distance to the sample, so the result lands on
			// the chord toward that sample, not on the curve.
			currentPosition = Vector3.MoveTowards(currentPosition, splinePoint.position, speed);
		}
		return new SplinePoint(currentPosition, splinePoint.up, percPath);
	}

	/// <summary>
	/// Makes the same step with sign fixed at 1, then points rotation and direction along the move
	/// from currentPosition to the new point.
	/// </summary>
	public SplinePoint Interpolate(Vector3 currentPosition, ref float percPath, ref bool endLoop, ref Quaternion rotation, ref Vector3 direction, float maxSpeed = 1f, float smoothnessFactor = 100f, bool loop = true)
	{
		SplinePoint splinePoint = this.Interpolate(currentPosition, ref percPath, ref endLoop, maxSpeed, smoothnessFactor, 1f, loop);
		this.ComputeRotation(currentPosition, splinePoint, ref rotation, ref direction);
		return splinePoint;
	}

	/// <summary>
	/// A null result resets rotation to identity. When the move is 0.01 or less, rotation and
	/// direction keep their previous values, which is why both are passed by ref.
	/// </summary>
	public void ComputeRotation(Vector3 lastPosition, SplinePoint result, ref Quaternion rotation, ref Vector3 direction)
	{
		if (result == null)
		{
			rotation = Quaternion.identity;
			return;
		}
		if (!CompareVectors(ref result.position, ref lastPosition, 0.01f))
		{
			direction = (result.position - lastPosition).normalized;
			rotation = Quaternion.LookRotation(direction, result.up);
		}
	}

	private bool CompareVectors(ref Vector3 vectorOne, ref Vector3 vectorTwo, float maxDistance = 0.01f)
	{
		return (vectorOne - vectorTwo).magnitude <= maxDistance;
	}
}
