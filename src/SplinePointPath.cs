/*
 * Holds one sampled point of a spline path: position, travel direction, up vector and rotation,
 * plus its time and perc values. GetPointsPath produces these, and the renderers and probe
 * projector read them. It is serializable so lists of them can be saved with a component.
 */
using UnityEngine;
 
[System.Serializable]
public class SplinePointPath   {
	
	
	public Vector3 position;
	public Vector3 direction;
	public Vector3 up;
	public Quaternion rotation;
	public float time;
	public float perc;
	
	public SplinePointPath (Vector3 position  , Vector3 up , Quaternion rotation , Vector3 direction , float time , float perc)
	{
		
		
		this.setInfo (position, up , rotation , direction, time, perc);
	
	}
	
	
	public void setInfo (Vector3 position  , Vector3 up , Quaternion rotation , Vector3 direction , float time , float perc) {
		this.position = new Vector3 (position.x, position.y, position.z);
		this.rotation = new Quaternion (rotation.x, rotation.y, rotation.z , rotation.w);
		this.direction= new Vector3 (direction.x, direction.y, direction.z);
		this.time = time;
		this.up = up;
		this.perc = perc; 
	}
	

	
	
}
