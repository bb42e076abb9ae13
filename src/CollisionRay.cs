/*
 * Casts a horizontal fan of rays from this object, one per entry in angles. Each ray is forward
 * turned that many degrees about the world Y axis and is limited to raysLenght on collidingMask.
 * Awake sizes the arrays to match angles. Each CheckCollisions call recasts every ray from the
 * current pose and overwrites hits and collidingHits, so the tag and distance queries reflect only
 * the most recent check. The updated flags decide which rays OnDrawGizmos draws.
 */
using UnityEngine;

public class CollisionRay : MonoBehaviour
{
	private int rayNumber;

	public float[] angles;

	/// <summary>
	/// SetupRays and CheckCollisions set these flags and ResetUpdate clears them; gizmos draw only
	/// flagged rays.
	/// </summary>
	public bool[] updated;

	public bool isColliding;

	private Ray[] rays;

	public RaycastHit[] collidingHits;

	public bool[] hits;

	public LayerMask collidingMask;

	public Color color = Color.blue;

	public float raysLenght = 1f;

	private void Awake()
	{
		SetupRays();
	}

	private void Start()
	{
	}

	public void ResetUpdate()
	{
		for (int i = 0; i < angles.Length; i++)
		{
			updated[i] = false;
		}
	}

	/// <summary>
	/// Returns the first hit, in the order of angles, whose rigidbody object has the tag, or null.
	/// </summary>
	public GameObject GetRigidBodyGameObjectTag(string tag)
	{
		for (int i = 0; i < collidingHits.Length; i++)
		{
			if (hits[i])
			{
				RaycastHit raycastHit = collidingHits[i];
				if (raycastHit.rigidbody != null && raycastHit.rigidbody.gameObject.CompareTag(tag))
				{
					return raycastHit.rigidbody.gameObject;
				}
			}
		}
		return null;
	}

	public GameObject GetColliderGameObjectTag(string tag)
	{
		for (int i = 0; i < collidingHits.Length; i++)
		{
			if (hits[i])
			{
				RaycastHit raycastHit = collidingHits[i];
				if (raycastHit.collider.gameObject.CompareTag(tag))
				{
					return raycastHit.collider.gameObject;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns 999999.9 when no ray hit. The distance is measured from the current position, so it
	/// differs from the ray distance if the object moved since the last check.
	/// </summary>
	public float GetMinCollisionDistance()
	{
		float minDistance = 999999.9f;
		for (int i = 0; i < collidingHits.Length; i++)
		{
			if (hits[i])
			{
				RaycastHit raycastHit = collidingHits[i];
				float distance = (raycastHit.point - base.transform.position).magnitude;
				if (distance < minDistance)
				{
					minDistance = distance;
				}
			}
		}
		return minDistance;
	}

	private Ray GetRayFromInfo(float angle)
	{
		Vector3 direction = Quaternion.Euler(0f, angle, 0f) * base.transform.forward;
		return new Ray(base.transform.position, direction.normalized);
	}

	private void SetupRays()
	{
		// Arrays are rebuilt only when the number of angles changes.
		if (rays == null || rays.Length != angles.Length)
		{
			rays = new Ray[angles.Length];
			collidingHits = new RaycastHit[angles.Length];
			hits = new bool[angles.Length];
			updated = new bool[angles.Length];
		}
		for (int i = 0; i < angles.Length; i++)
		{
			rays[i] = GetRayFromInfo(angles[i]);
			updated[i] = true;
		}
	}

	private bool CheckCollision(Ray ray, out RaycastHit hit, LayerMask collisionMask, float distanza = float.PositiveInfinity)
	{
		return Physics.Raycast(ray, out hit, distanza, collisionMask);
	}

	public bool CheckCollisions()
	{
		isColliding = false;
		if (rays == null)
		{
			return false;
		}
		for (int i = 0; i < rays.Length; i++)
		{
			updated[i] = true;
			rays[i].origin = base.transform.position;
			rays[i].direction = Quaternion.Euler(0f, angles[i], 0f) * base.transform.forward;
			hits[i] = CheckCollision(rays[i], out collidingHits[i], collidingMask, raysLenght);
			if (hits[i])
			{
				isColliding = true;
			}
		}
		return isColliding;
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = color;
		if (angles != null)
		{
			// In the editor this builds the arrays when angles was resized, before the code below
			// indexes them.
			if (rays == null || rays.Length != angles.Length)
			{
				SetupRays();
				CheckCollisions();
			}
			for (int i = 0; i < angles.Length; i++)
			{
				if (updated[i])
				{
					Gizmos.DrawLine(base.transform.position, base.transform.position + rays[i].direction * raysLenght);
				}
			}
			if (isColliding)
			{
				for (int j = 0; j < collidingHits.Length; j++)
				{
					if (hits[j] && updated[j])
					{
						RaycastHit raycastHit = collidingHits[j];
						Gizmos.DrawSphere(raycastHit.point, 1f);
					}
				}
			}
		}
	}

	private void Update()
	{
	}
}
