/*
 * Shared base for the path renderers. It holds the spline and the sampling settings they pass to
 * GetPointsPath. Setup finds the Renderer, MeshFilter and BSpline on the same object and adds a
 * MeshRenderer and MeshFilter when they are missing.
 */
using UnityEngine;

public abstract class BPathRenderBase : MonoBehaviour {
	
	protected Renderer renderer;   
	protected MeshFilter meshFilter;   
	public BSpline spline;
	public float startPos;
	public float pointDistance = 1.0f;
		
		
	public float smoothValue = 1000;
		
	
	public float endPos =1.0f;
	
	public bool updateOnPathChange = true; 
	void Awake ()
	{
		this.Setup ();
	}
	
	public void Setup ()
	{
		
		if (renderer == null) {
			renderer = this.gameObject.GetComponent<Renderer> ();
			
		}
		
		if (meshFilter == null) {
			
			meshFilter = this.gameObject.GetComponent<MeshFilter> ();
			
		}
		
		// The spline is only looked up, never added, so it stays null if it is neither assigned
		// nor on this object.
		if (spline == null) {
			spline = this.gameObject.GetComponent<BSpline> (); 
			
		}
		
		if (renderer == null) {
			renderer = this.gameObject.AddComponent<MeshRenderer> (); 
			
		}
		
		if (meshFilter == null) {
			
			meshFilter = this.gameObject.AddComponent<MeshFilter> ();
			
		}
	}
	
	public virtual Mesh GenerateMesh (bool fromEditor = false)
	{
		return(null);
	}
   
}
