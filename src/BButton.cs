/*
 * Turns BInput's global finger events into press and release events for one collider, tracking one
 * finger at a time. A press is raised when a finger lands on the collider while no finger is
 * tracked. That finger's release is raised only if it lifts over the same collider, and tracking
 * is cleared either way.
 */
using UnityEngine;

public class BButton : MonoBehaviour {

	
	public delegate void BInterfacePressEventHandler(int fingerIndex, Vector2 fingerPos, string ID);
    public event BInterfacePressEventHandler OnPress;
	
	public delegate void BInterfaceReleaseEventHandler(int fingerIndex, Vector2 fingerPos, string ID);
    public event BInterfaceReleaseEventHandler OnRelease;
	
    public Camera camera2D;
	
	public Collider currentCollider;
	public LayerMask layerMask;
	
	public string ID;
	public bool isActive=true;
	
	/// <summary>
	/// -1 means no finger is tracked; other fingers are ignored until the tracked one lifts.
	/// </summary>
	int currentFinger = -1; 
	
	
	void OnEnable(){
		BInput.OnFingerDown += OnFingerDown;
		BInput.OnFingerUp += OnFingerUp;
    }

    void OnDisable()
    {
        BInput.OnFingerDown -= OnFingerDown;
        BInput.OnFingerUp -= OnFingerUp;
    }
	
	void OnFingerDown(int fingerIndex, Vector2 fingerPos){
		if(!isActive){
			return;
		}
		if (currentFinger == -1)
        {
	        // The raycast through camera2D must hit exactly currentCollider, not merely another
	        // object on the layer mask.
	        bool con= Utility.ColliderRayCastCollision( camera2D, currentCollider, ref layerMask, ref fingerPos) ;
			if(!con){
				return;
			}
			// Assigned first, so OnPress listeners receive this finger.
			currentFinger = fingerIndex;
			
			RaisePress(fingerPos);
        }
	}
	
	void StopCheck()
    {
        currentFinger = -1;
    }
	
	internal void RaisePress(Vector2 fingerPos){
		if(OnPress!=null)
			OnPress(currentFinger, fingerPos, ID);
	}
	
	internal void RaiseRelease(Vector2 fingerPos){
		if(OnRelease!=null)
            OnRelease(currentFinger, fingerPos, ID);
	}

    void OnFingerUp(int fingerIndex, Vector2 fingerPos, float time)
    {
		
        if (!isActive)
        {
            return;
        }
		
		if (currentFinger == fingerIndex)
        {
			bool con= Utility.ColliderRayCastCollision( camera2D, currentCollider, ref layerMask, ref fingerPos) ;
			if(con){	
				RaiseRelease(fingerPos);
			}
            StopCheck();
        }
    }
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
