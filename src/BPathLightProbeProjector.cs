/*
 * Places light probes along a BSpline. GetPoints samples the spline every sphereDistance between
 * startPos and endPos and lifts each sample upDistanceFromPath along its up vector. It then writes
 * the points into the probe group, and the gizmo draws the stored world positions.
 */
using UnityEngine;

using System.Collections.Generic;
public class BPathLightProbeProjector : MonoBehaviour {
	
	public LightProbeGroup lightProbeGroup;

	public BSpline path ;
	public float smoothValue = 200000;
	
	public float startPos  =0.001f;
	public  float endPos = 0.99f;
	
	public float sphereDistance = 1f;
	public float upDistanceFromPath = 1.0f;
	
	public List<Vector3> lightPositions = new List<Vector3>();
	
	void Start () {
	
	}

	

	
	public void GetPoints () { 
		
		lightPositions.Clear();
	
		
		SplinePointPath[]  points =path.GetPointsPath(sphereDistance , smoothValue , startPos , endPos);

		foreach(SplinePointPath sp in points){
			
			Vector3 pos = path.transform.position + sp.position +sp.up*upDistanceFromPath ;
			lightPositions.Add(pos);
		}
		// probePositions are local to the probe group, so each world position is converted through
		// the group's transform.
		lightProbeGroup.probePositions = lightPositions.ConvertAll (p => lightProbeGroup.transform.InverseTransformPoint (p)).ToArray ();
	} 

	
	void OnDrawGizmosSelected (){
		
		Gizmos.color = Color.magenta;
		
		for (int i = 0 ; i < lightPositions.Count ; i++ ) {
			
			Gizmos.DrawWireSphere(lightPositions[i] , 0.2f);
		}
		
	}
	 
}
