/*
 * Lets a finger drag draw a spline over world colliders. A press is accepted only when the ray's
 * first hit on targetMask is this object's own collider. It clears the spline, seeds it with this
 * object's position and up, and records which finger is drawing. Each move of that finger raycasts
 * onto worldCollisionMask and either adds a point or moves the last one, depending on its distance
 * from the last added point. Releasing the same finger ends the drag.
 */
using System;
using UnityEngine;

public class BUserInputBSplineGenerator : MonoBehaviour
{
	public LayerMask targetMask;
	public LayerMask worldCollisionMask;
	public BSpline spline;

	public float minMousePointDistance = 3f;

	protected float maxMousePointDistance = 24f;

	protected Vector3 lastPoint;

	protected bool dragging;

	protected bool isGeneratingPath;

	protected bool firstTouch = true;

	public Camera viewCamera;

	public Vector3 terrainDistanceOffset = new Vector3(0f, 0.1f, 0f);

	/// <summary>
	/// -1 means no finger is drawing; only events from the stored index are handled.
	/// </summary>
	protected int fingerMovement = -1;

	private void OnEnable()
	{
		BInput.OnFingerDown += OnFingerDown;
		BInput.OnFingerUp += OnFingerUp;
		BInput.OnFingerMove += OnFingerMove;
	}

	private void OnDisable()
	{
		BInput.OnFingerDown -= OnFingerDown;
		BInput.OnFingerUp -= OnFingerUp;
		BInput.OnFingerMove -= OnFingerMove;
	}

	/// <summary>
	/// punto and normal are written only on a hit; otherwise the caller's values are left as they
	/// were.
	/// </summary>
	private bool CheckRayCollision(ref Ray ray, ref LayerMask mask, ref Vector3 punto, ref Vector3 normal, float distance = float.PositiveInfinity)
	{
		RaycastHit hitInfo;
		bool result = Physics.Raycast(ray, out hitInfo, distance, mask);
		if (result)
		{
			punto = hitInfo.point;
			normal = hitInfo.normal;
		}
		return result;
	}

	/// <summary>
	/// True only when the nearest hit on mask is this object's collider, so another collider on the
	/// mask in front of it blocks the press.
	/// </summary>
	private bool CheckRayCollision(ref Ray ray, ref LayerMask mask)
	{
		RaycastHit hitInfo;
		if (Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, mask) && hitInfo.collider == base.collider)
		{
			return true;
		}
		return false;
	}

	private void OnFingerDown(int fingerIndex, Vector2 fingerPos)
	{
		Ray ray = viewCamera.ScreenPointToRay(fingerPos);
		if (CheckRayCollision(ref ray, ref targetMask))
		{
			dragging = true;
			firstTouch = true;
			lastPoint = Vector3.zero;
			fingerMovement = fingerIndex;
			spline.ResetAll();
			spline.AddPoint(new SplinePoint(base.transform.position, base.transform.up), false);
			isGeneratingPath = true;
		}
	}

	private void OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
		if (fingerIndex == fingerMovement)
		{
			StopSplineGeneration();
		}
	}

	private void StopSplineGeneration()
	{
		dragging = false;
		fingerMovement = -1;
		isGeneratingPath = false;
		GC.Collect();
	}

	private void OnFingerMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
		if (fingerMovement != -1 && fingerIndex == fingerMovement && dragging)
		{
			CheckInputPosition(fingerPos);
		}
	}

	private void CheckInputPosition(Vector2 fingerPos)
	{
		Ray ray = viewCamera.ScreenPointToRay(fingerPos);
		Vector3 hitPoint = Vector3.zero;
		Vector3 normal = Vector3.up;
		if (CheckRayCollision(ref ray, ref worldCollisionMask, ref hitPoint, ref normal, float.PositiveInfinity))
		{
			// The offset lifts the point off the surface, and the surface normal becomes the
			// point's up.
			Vector3 point = hitPoint + terrainDistanceOffset;
			if (firstTouch)
			{
				lastPoint = point;
			}
			// Distance is measured from the last added point, not from a moved last point.
			// Example: with the minimum at 3, a hit 1 away moves the spline's last point there,
			// while a hit 4 away adds a new point and becomes the reference.
			float distance = (point - lastPoint).magnitude;
			bool moveLastPoint = false;
			if (!firstTouch && distance < minMousePointDistance)
			{
				moveLastPoint = true;
			}
			if (moveLastPoint)
			{
				spline.SetLastPoint(point, normal, true);
			}
			else
			{
				spline.AddPoint(new SplinePoint(point, normal), true);
				lastPoint = point;
			}
			// Cleared only on a hit, so after a miss the next hit still adds a point.
			firstTouch = false;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
