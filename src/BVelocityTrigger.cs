/*
 * A trigger that holds speed, time and add-speed settings and marks itself with a speed icon.
 */
using UnityEngine;

public class BVelocityTrigger : BTrigger
{
	public bool addSpeed;

	public float speed = 30f;

	public float time = 1f;

	public override void DrawIcon(Vector3 position)
	{
		Gizmos.DrawIcon(position, "speed icon.png");
	}
}
