using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives VisibilityUpdate on every registered object each frame, since a hidden object runs no
/// Update of its own. The first registration creates one when the scene has none.
/// </summary>
public class VisibilityByPathPositionMaster : MonoBehaviour
{
	private static VisibilityByPathPositionMaster instance;

	public List<SetVisibilityByFollowPosition> objects = new List<SetVisibilityByFollowPosition>();

	public static void AddVisibilityByPathPosition(SetVisibilityByFollowPosition visibility)
	{
		if (instance == null)
		{
			new GameObject("VisibilityByPathPositionMaster").AddComponent<VisibilityByPathPositionMaster>();
		}
		instance.objects.Add(visibility);
	}

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		instance = null;
	}

	private void Update()
	{
		for (int i = 0; i < objects.Count; i++)
		{
			objects[i].VisibilityUpdate();
		}
	}
}
