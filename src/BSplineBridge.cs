/*
 * Joins two paths at two chosen primary nodes: Setup moves the secondary path's first and last
 * node, and the start and end collider objects, to those nodes' world positions. The secondary
 * path's nodes array must already be filled.
 */
using UnityEngine;

public class BSplineBridge : MonoBehaviour {
    public BSpline primaryPath;
    public BSpline secondaryPath;

    public BSplineNode startPrimaryNode;
    public BSplineNode endPrimaryNode;

    public GameObject startCollider;
    public GameObject endCollider;

    public void Setup(){
        //Set start and end secundary nodes locations to the same of primary node location
        Transform colliderTransform=startCollider.transform;
        Vector3 pos=startPrimaryNode.transform.position;
        secondaryPath.nodes[0].transform.position=pos;
        colliderTransform.position=pos;

        colliderTransform=endCollider.transform;
        pos=endPrimaryNode.transform.position;
        secondaryPath.nodes[secondaryPath.nodes.Length-1].transform.position=pos;
        colliderTransform.position=pos;

    }
   
}
