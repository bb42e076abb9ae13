/*
 * Marker on a bezier control handle; splinePoint returns the object's current world position and
 * up vector, and its setter does nothing.
 */
using UnityEngine;

public class BSplineController : MonoBehaviour {

    public BSplineNode node;
    private SplinePoint _splinePoint = new SplinePoint();

    void Start () {
	
	}

    //Get splinepoint from position in world
    public SplinePoint splinePoint{
        get{
            _splinePoint.SetInfo(this.transform.position,this.transform.up);
            return _splinePoint;
        }
        set{
            
        }
    }
}
