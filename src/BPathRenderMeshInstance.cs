/*
 * Decorates a BSpline with prefab copies instead of a mesh. Each regeneration destroys the earlier
 * copies, then adds one randomly chosen prefab per sampled point as a child, placed and rotated
 * from that sample. GenerateMesh therefore returns null in every case.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class BPathRenderMeshInstance : BPathRenderBase {
	
	public GameObject[] prefabs; 
	public List<GameObject> objectsList = new List<GameObject>();
	
	public override Mesh GenerateMesh (bool fromEditor)
	{ 
		if (fromEditor || updateOnPathChange) {
			transform.position = spline.transform.position;
			
			GenerateSplineMesh (spline.GetPointsPath (pointDistance ,  smoothValue , startPos , endPos) );
			
		}
		
		return null;
		
	}
	
	/// <summary>
	/// Destroys the objects of the last generation and empties objectsList for the next.
	/// </summary>
	protected void DestroyOBjectInList ()
	{
		for (int i = 0 ; i < objectsList.Count ; i ++)
		{
			// DestroyImmediate removes the objects at once, which also works in edit mode.
			DestroyImmediate(objectsList[i]);
			
		}
		objectsList.Clear();
	}
	
	
	private  void GenerateSplineMesh (SplinePointPath[] percorso )
	{  

		DestroyOBjectInList();
		
		for (int i = 0 ; i < percorso.Length ; i ++) {
			CreateRandomPrefab(percorso [i] ,i);
				
			
			
		}
		
	}
	
	private void CreateRandomPrefab(SplinePointPath point , int num)
	{
			if (prefabs.Length > 0) {
				
					// The integer Range leaves out its upper bound, so every index of prefabs can
					// be chosen. With an empty array nothing is created.
					int randomPrefab = UnityEngine.Random.Range (0 , prefabs.Length);
					
					GameObject prefab = prefabs[randomPrefab];
					GameObject newPrefab = GameObject.Instantiate (prefab) as GameObject;
					newPrefab.transform.parent = this.transform;
					newPrefab.transform.localPosition = point.position;
					newPrefab.transform.localRotation = point.rotation;
					// Names are zero-padded to four digits, so sample 7 becomes "el 0007".
					newPrefab.name = "el "+num.ToString("0000");
					
					objectsList.Add (newPrefab);
				}
	}
}
