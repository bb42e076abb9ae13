/*
 * Builds a curve from a list of SplinePoints and hands it to a BSplineInterpolator. The points
 * come either from child BSplineNode objects, sorted by name, or from the manually filled
 * pointsList. Setup reloads and numbers the nodes, and ComputePoints lays their points out in the
 * order the current curve type expects. ComputePoints then passes that array to the interpolator
 * and rebuilds each BPathRenderBase in bPathRenderers. Nodes report edits through
 * NodeChangedPosition, which sets a flag that the next Update or gizmo draw turns into one
 * recompute. GetPointsPath samples the curve at a fixed step for renderers, and the gizmo methods
 * draw the control polygon, a preview line and a marker at currentPosition.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class BSpline : MonoBehaviour
{
    /// <summary>
    /// Control points last given to the interpolator; null after ResetAll and stays null in manual
    /// mode while pointsList is empty.
    /// </summary>
    public SplinePoint[] points;
    /// <summary>
    /// In instance mode this is the child nodes sorted by name; GeneratePath instead copies
    /// nodesList order. Each node's num is its index here.
    /// </summary>
    public BSplineNode[] nodes;
    [HideInInspector]
    public float _currentPosition;
    [HideInInspector]
    public bool _closed=false;

    public Color previewColor = Color.yellow;
    public List<SplinePoint> pointsList = new List<SplinePoint>(); //Manual added points (if not generatedFromInstance)
    public List<BSplineNode> nodesList = new List<BSplineNode>(); //Manual added nodes (if generatedFromInstance)
    /// <summary>
    /// Preview segments per control point; 20 with 7 points gives floor(20*7)=140 segments in
    /// DrawLinePreview.
    /// </summary>
    public float previewPrecision = 20;
    [HideInInspector]
    public BSplineInterpolator interpolator = new BSplineInterpolator();
    [SerializeField]
    private bool _generatedFromInstance = true; //Inherits spline points from Instances or create them manually (then created Nodes)
    public Transform obj;
    public bool editorVisibility = true;
    public BPathRenderBase[] bPathRenderers;

    public BSpline(){}

    /// <summary>
    /// Destroys every current child node, copies type and closed, then recreates one child per
    /// source node and builds the path once at the end.
    /// </summary>
    public void Clone(BSpline splineToClone){

        ResetAll();
        type=splineToClone.type;
        // Writes the backing field so the closed setter does not run ComputePoints before any node
        // exists.
        _closed=splineToClone.closed;
        // The child nodes were just destroyed by ResetAll, so this rereads the children and
        // rebuilds nodesList before the copies are added.
        nodes=GetBSplineInstances();
        for (int i=0;i<splineToClone.nodes.Length;i++){
            BSplineNode nodeToClone=splineToClone.nodes[i];
            GameObject nodeInstance=new GameObject();
            BSplineNode nodeInstanceComp=nodeInstance.AddComponent<BSplineNode>();
            nodeInstance.transform.parent=this.transform;
            nodeInstance.name=nodeToClone.name;
            // AddNode runs the node's Setup, which creates the bezier control handles that
            // CloneProperty then positions, so this must come first; update is false so the path
            // is built only once, after the loop.
            AddNode(nodeInstanceComp,false);
            nodeInstanceComp.CloneProperty(nodeToClone);
        }
        GeneratePath();

    }

    [SerializeField]
    private BSplineInterpolator.BSplineType _type;
    /// <summary>
    /// Only a real change reruns Setup, which shows or hides node handles and recomputes points for
    /// the new layout.
    /// </summary>
    public BSplineInterpolator.BSplineType type{
        get{
            return _type;
        }
        set{
            if (_type!=value){
                _type=value;
                Setup();
            }
        }
    }


    /// <summary>
    /// Dirty flag set by nodes and cleared in CheckUpdate.
    /// </summary>
    private bool nodeChangedPosition;

    void Awake()
    {
        Debug.Log("BSpline Awake");
        // Children are searched only when the inspector array is empty.
        if (bPathRenderers.Length==0){
            bPathRenderers=gameObject.GetComponentsInChildren<BPathRenderBase>();
        }
    }

    void Start()
    {
    }

    /// <summary>
    /// Any change destroys every child node and clears both lists; only switching on runs Setup
    /// again.
    /// </summary>
    public bool generatedFromInstance
    {
        get { return _generatedFromInstance; }
        set {
            if (value!=_generatedFromInstance){
                _generatedFromInstance = value;
                ResetAll();
                if (value){
                    Setup();

                }
            }
        }
    }



    void Update()
    {
        CheckUpdate();

    }

    /// <summary>
    /// A change recomputes points so the first point is appended to, or dropped from, the end.
    /// </summary>
    public bool closed{
        get {
            return _closed;
        }
        set{
            if (value!=_closed){
                _closed=value;
                ComputePoints();
            }
        }
    }

    /// <summary>
    /// Runs from OnEnable and when type changes; also call it after renaming or reparenting nodes,
    /// because node order comes from the names.
    /// </summary>
    public void Setup(){
        // Synced first so ComputePoints and the interpolator agree on the point layout.
        interpolator.type=_type;
        if (generatedFromInstance){
            nodes=GetBSplineInstances();
            for (int i=0;i<nodes.Length;i++){
                nodes[i].num=i;
                // Spreads nodes evenly from 0 to 1, e.g. 5 nodes give 0, 0.25, 0.5, 0.75, 1; a
                // single node sits at 0.
                float perc=nodes.Length>1?(float)i/(nodes.Length-1):0f;
                nodes[i].pathPerc=perc;
                // Node Setup creates or toggles the bezier control handles that
                // GetPointsFromInstances reads.
                nodes[i].Setup();
            }
        }
        ComputePoints();

    }

    void OnEnable(){
        Setup();
    }

    public float currentPosition {
        get { return _currentPosition; }
        set {_currentPosition=value; }
    }

    /// <summary>
    /// Unit vector from vFrom to vTo; Unity's normalized gives zero when the points coincide.
    /// </summary>
    public static Vector3 GetDirection(Vector3 vFrom, Vector3 vTo)
    {
        return (vTo - vFrom).normalized;
    }

    /// <summary>
    /// Signed angle in degrees from v1 to v2 about n; e.g. v1=(1,0,0), v2=(0,0,1), n=(0,1,0) gives
    /// cross (0,-1,0), atan2(-1,0) = -90.
    /// </summary>
    public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
    {
        return Mathf.Atan2(Vector3.Dot(n, Vector3.Cross(v1, v2)), Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
    }


    /// <summary>
    /// Destroys every BSplineNode GameObject under this object, their control handles included;
    /// DestroyImmediate also works in edit mode.
    /// </summary>
    public void ResetAll(){
        nodesList.Clear();
        pointsList.Clear();
        nodes=null;
        points=null;
        currentPosition=0;

        BSplineNode[] childrensNodes=gameObject.GetComponentsInChildren<BSplineNode>();
        foreach (var item in childrensNodes)
        {
            DestroyImmediate(item.gameObject);
        }
    }


    /// <summary>
    /// Rebuilds nodesList from all child nodes sorted by name with string CompareTo; zero-padded
    /// names like "Node 009" and "Node 010" sort numerically, while "Node 10" would come before
    /// "Node 2".
    /// </summary>
    private BSplineNode[] GetBSplineInstances(){
        nodesList.Clear();
        BSplineNode[] childrensNodes=gameObject.GetComponentsInChildren<BSplineNode>();
        foreach (var item in childrensNodes)
        {
            nodesList.Add(item);
        }
        nodesList.Sort((a, b) => a.name.CompareTo(b.name));
        return nodesList.ToArray();
    }


    /// <summary>
    /// Only marks the spline dirty, so several node moves in one frame cost one recompute.
    /// </summary>
    public void NodeChangedPosition(){
        nodeChangedPosition=true;
    }

    /// <summary>
    /// Fills pointsList from nodes in the layout for the current type: bezier gives anchor plus
    /// outgoing handle for the first node, in-handle, anchor and out-handle for middle nodes, and
    /// in-handle plus anchor for the last node.
    /// </summary>
    private void GetPointsFromInstances(){
        pointsList.Clear();
        int npoints=nodes.Length;

        if (type==BSplineInterpolator.BSplineType.bezier){
            if(closed){
                // One extra step makes the last real node take the middle branch, and the closing
                // step uses node 0; e.g. 3 open nodes give 2+3+2=7 points, while 3 closed nodes
                // give 2+3+3+2=10.
                npoints++;
            }

            for (int i=0;i<npoints;i++){
                if (i==0){

                    pointsList.Add(nodes[i].splinePoint);
                    pointsList.Add(nodes[i].GetControlSplinePoint(1));

                } else if (i==npoints-1) {

                    if (closed){

                        pointsList.Add(nodes[0].GetControlSplinePoint(0));
                        pointsList.Add(nodes[0].splinePoint);
                    }else{
                        pointsList.Add(nodes[i].GetControlSplinePoint(0));
                        pointsList.Add(nodes[i].splinePoint);
                    }

                }else{

                    pointsList.Add(nodes[i].GetControlSplinePoint(0));
                    pointsList.Add(nodes[i].splinePoint);
                    pointsList.Add(nodes[i].GetControlSplinePoint(1));

                }
            }

        }else if (type==BSplineInterpolator.BSplineType.catMullRom){

            // Catmull-Rom and B-spline use one point per node, with the first repeated at the end
            // when closed.
            for (int i=0;i<npoints;i++){
                pointsList.Add(nodes[i].splinePoint);
            }

            if (closed){
                pointsList.Add(nodes[0].splinePoint);
            }

        } else if (type == BSplineInterpolator.BSplineType.bSpline) {

            for (int i = 0; i < npoints; i++) {
                pointsList.Add(nodes[i].splinePoint);
            }

            if (closed) {
                pointsList.Add(nodes[0].splinePoint);
            }
        }
    }


    //Not used
    private SplinePoint GetMidPoint(SplinePoint a, SplinePoint b,float perc){
        return new SplinePoint(Vector3.Slerp(a.position,b.position,perc),Vector3.Slerp(a.up,b.up,perc));
    }


    /// <summary>
    /// Instance mode derives points from the nodes, and manual mode copies pointsList, appending
    /// its first point when closed.
    /// </summary>
    private void ComputePoints(){
        points=null;
        if (generatedFromInstance){
            GetPointsFromInstances();
            points=pointsList.ToArray();

        }else{
            if (pointsList.Count>0){
                if (closed){ //Add the first point to the end (is needed in interpolator)
                    points=new SplinePoint[pointsList.Count+1];
                    Array.Copy(pointsList.ToArray(),points,pointsList.Count);
                    points[pointsList.Count]=pointsList[0];
                }else{
                    points=pointsList.ToArray();
                }

            }
        }

        // The closed flag reaches the interpolator even when there are no points.
        interpolator.closed=closed;
        // With an empty pointsList the interpolator keeps its previous points and the renderers
        // are not rebuilt.
        if (pointsList.Count > 0){
            interpolator.points=points;
            foreach (var pathRenderer in bPathRenderers){
                pathRenderer.Setup();
                pathRenderer.GenerateMesh(false);
            }

        }
    }

    /// <summary>
    /// Takes nodesList order as it stands, without sorting by name, renumbers the nodes and
    /// recomputes; used after manual add and remove.
    /// </summary>
    public void GeneratePath(){
        nodes=nodesList.ToArray();
        for (int i=0;i<nodes.Length;i++) nodes[i].num=i;
        ComputePoints();
    }

    /// <summary>
    /// Binds the node to this spline and builds its handles before it joins the list; pass update
    /// false to batch several additions.
    /// </summary>
    public void AddNode(BSplineNode node,bool update=true){

        node.spline=this;
        node.Setup();
        nodesList.Add(node);
        if (update){
            GeneratePath();
        }

    }

    /// <summary>
    /// When update is true the path is rebuilt before the object is destroyed, and the remaining
    /// nodes are then renamed "Node 001", "Node 002" and so on to keep the name sort consistent.
    /// </summary>
    public void RemoveNode(BSplineNode node, bool update = true) {
        nodesList.Remove(node);
        if (update) {
            GeneratePath();
        }

        DestroyImmediate(node.gameObject);

        //Refresh names and order
        for (int i=0;i<nodesList.Count;i++){
            BSplineNode nodeRef=nodesList[i];
            nodeRef.num=i;
            nodeRef.name="Node "+ (nodeRef.num+1).ToString("000");
        }
    }

    /// <summary>
    /// Same as AddNode but inserts at an index; List.Insert throws if position exceeds the count.
    /// </summary>
    public void AddNodeAtPosition(BSplineNode node, int position, bool update = true) {

        node.spline = this;
        node.Setup();
        nodesList.Insert(position,node);
        if (update) {
            GeneratePath();
        }

    }

    /// <summary>
    /// Appends a node one forward step from the last node, or from the spline itself when there are
    /// no nodes, with the same world rotation.
    /// </summary>
    public void AddNodeAtLastPosition(){
        GameObject goNode=new GameObject();
        goNode.AddComponent<BSplineNode>();
        Transform t=this.transform;
        if (nodes!=null && nodes.Length>0 && nodes[nodes.Length-1]!=null){
            t=nodes[nodes.Length-1].transform;
        }
        goNode.transform.parent=this.transform;
        // The last node's position and forward are converted into this object's local space and
        // summed.
        goNode.transform.localPosition=this.transform.InverseTransformPoint(t.position)+this.transform.InverseTransformDirection(t.forward);
        // Local rotation that makes the node's world rotation equal t.rotation under this parent.
        goNode.transform.localRotation=Quaternion.Inverse(this.transform.rotation)*t.rotation;
        goNode.transform.localScale=Vector3.one;
        // Counts all direct children after parenting, so with 3 existing children the new one
        // becomes "Node 004".
        goNode.name="Node "+ this.transform.GetChildCount().ToString("000");
        AddNode(goNode.GetComponent<BSplineNode>());

    }

    /// <summary>
    /// Linear scan for the node nearest pos in world space; ties keep the earlier node, and it
    /// returns null when nodes is empty.
    /// </summary>
    private BSplineNode GetBSplineNode(Vector3 pos){
        BSplineNode bSplineNode=null;
        float distance=1e+10f;

        for(int i=0;i<nodes.Length;i++){
            Vector3 splinePos=nodes[i].transform.position;
            float dist=(splinePos-pos).magnitude;
            if (dist<distance){
                distance=dist;
                bSplineNode=nodes[i];
            }
        }

        return bSplineNode;

    }


    public bool GetSplinePointInterval(float position, out SplinePoint[] splinePoints){
        return interpolator.GetSplinePointInterval(position,out splinePoints);
    }

    /// <summary>
    /// Maps the first two spline points of the interval reported by the interpolator to their
    /// nearest nodes. The result is approximate when a point is a bezier handle rather than an
    /// anchor.
    /// </summary>
    public bool GetNodeInterval(float position,out BSplineNode[] interval){
        interval = null;
        SplinePoint[] intervalSplinePoints;
        bool ret = GetSplinePointInterval(position,out intervalSplinePoints);
        // interval stays null when the interpolator reports no interval.
        if (ret)
        {
            if (type == BSplineInterpolator.BSplineType.bezier)
            {
                interval = new BSplineNode[2];
                interval[0] = GetBSplineNode(intervalSplinePoints[0].position);
                interval[1] = GetBSplineNode(intervalSplinePoints[1].position);

            }else if (type == BSplineInterpolator.BSplineType.catMullRom){

                interval = new BSplineNode[2];
                interval[0] = GetBSplineNode(intervalSplinePoints[0].position);
                interval[1] = GetBSplineNode(intervalSplinePoints[1].position);

            } else if (type == BSplineInterpolator.BSplineType.bSpline) {

                interval = new BSplineNode[2];
                interval[0] = GetBSplineNode(intervalSplinePoints[0].position);
                interval[1] = GetBSplineNode(intervalSplinePoints[1].position);

            }
        }
        return ret;
    }

    /// <summary>
    /// Only works when spline is generatedFromInstance
    /// </summary>
    /// <param name="position"></param>
    public void AddNodeAtPosition(float position){
        // Uses the first node of the interval, places a new node on the curve at position, and
        // shifts the numbers and names of later nodes up by one. For example, after num 1 the old
        // "Node 003" becomes "Node 004", and the new "Node 003" is inserted at index 2.
        BSplineNode[] splineNodesAprox;
        GetNodeInterval(position,out splineNodesAprox);

        if (splineNodesAprox!=null)
        {
            BSplineNode bSplineNode=null;
            if (type == BSplineInterpolator.BSplineType.bezier)
            {
                bSplineNode=splineNodesAprox[0];
            }else if(type == BSplineInterpolator.BSplineType.catMullRom){

                bSplineNode=splineNodesAprox[0];

            } else if (type == BSplineInterpolator.BSplineType.bSpline) {

                bSplineNode=splineNodesAprox[0];

            }
            Debug.Log("AddNodeAtPoition "+bSplineNode.name);
            Vector3 newSplineCenter=interpolator.Interpolate(position,true,true).position;
            GameObject goNode=new GameObject();
            goNode.AddComponent<BSplineNode>();

            if (nodes!=null){
                // The renames must happen before Setup, which reorders nodes by name.
                for (int i=bSplineNode.num+1;i<nodes.Length;i++){
                    BSplineNode aNode=nodes[i];
                    aNode.num=aNode.num+1;
                    aNode.name="Node "+ (aNode.num+1).ToString("000");
                }
            }
            goNode.transform.parent=this.transform;
            goNode.transform.position=newSplineCenter;
            goNode.transform.localRotation=Quaternion.identity;
            goNode.transform.localScale=Vector3.one;
            goNode.name="Node "+ (bSplineNode.num+2).ToString("000");
            AddNodeAtPosition(goNode.GetComponent<BSplineNode>(),bSplineNode.num+1);
            // Rereads the children by name so nodes, numbering and pathPerc match the insertion.
            Setup();
        }



    }

    /// <summary>
    /// Manual-mode entry; GeneratePath also renumbers whatever is in nodesList.
    /// </summary>
    public void AddPoint(SplinePoint p,bool update=true){
        pointsList.Add(p);
        if (update){
            GeneratePath();
        }
    }

    public void SetLastPoint(Vector3 position,Vector3 normal,bool update=true){
        // Changes the last stored point in place; an empty list makes the index -1 and List
        // throws.
        pointsList[pointsList.Count - 1].SetInfo(position,normal);
        if (update){
            GeneratePath();
        }
    }


    /// <summary>
    /// Draws a polyline through c evenly spaced samples from 0 to 1, where c =
    /// floor(previewPrecision * point count).
    /// </summary>
    private void DrawLinePreview()
    {
        Gizmos.color = this.previewColor;
        Vector3 lastPosition = interpolator.Interpolate(0,true,true).position;
        for (int i = 1, c = Mathf.FloorToInt(this.previewPrecision* points.Length); i <= c; i++)
        {
            float perc =(float) i / c;
            Vector3 pos = interpolator.Interpolate(perc,true,true).position;
            Gizmos.DrawLine(pos, lastPosition);
            lastPosition = pos;
        }

    }

    /// <summary>
    /// Walks the curve from startPos, letting the interpolator advance currentPos by roughly
    /// distance per step, and returns positions relative to transform.position along with
    /// orientation and direction.
    /// </summary>
    public SplinePointPath[] GetPointsPath(float distance,float smootValue,float startPos=0,float endPos=1)
    {
        float currentPos = startPos;

        List<SplinePointPath> retList = new List<SplinePointPath>();

        SplinePoint p1 = interpolator.Interpolate(startPos, true, true);
        // A tiny step ahead gives the starting tangent for the first rotation and direction.
        SplinePoint p2 = interpolator.Interpolate(startPos + 0.0001f, true, true);

        Vector3 lastPosition = p1.position;
        Quaternion lastRot=Quaternion.LookRotation(p2.position-p1.position, p1.up);
        Vector3 lastDir=(p2.position-p1.position).normalized;
        float pathPosition=distance;

        retList.Add(new SplinePointPath(lastPosition-transform.position, p1.up, lastRot,lastDir,pathPosition,0));
        bool finished=false;
        // Stops when the interpolator reports finished or currentPos passes endPos.
        while (!finished && currentPos <= endPos)
        {

            SplinePoint p = interpolator.Interpolate(lastPosition, ref currentPos, ref finished,ref lastRot,ref lastDir, distance,smootValue,false);
            // On a closed path the end is the start again, where the renderers join the seam.
            if (finished && closed) break;
            retList.Add(new SplinePointPath(p.position-transform.position, p.up, lastRot,lastDir,pathPosition,currentPos));
            lastPosition = p.position;
            pathPosition+=distance;

        }

        return retList.ToArray();
    }

    /// <summary>
    /// Straight lines through the control points in order.
    /// </summary>
    private void DrawCatmul()
    {
        Gizmos.color = Color.white;

        Vector3 p1 = points[0].position;
        Vector3 p2 = p1;
        for (int i = 1; i <= points.Length - 1; i++)
        {
            p2 = points[i].position;
            Gizmos.DrawLine(p1, p2);
            p1 = p2;
        }
    }

    private void DrawBezier()
    {

        Gizmos.color = Color.white;
        Vector3 p1 = points[0].position;
        Vector3 p2 = p1;
        for (int i = 3; i < points.Length; i += 3)
        {
            p2 = points[i].position;
            Gizmos.DrawLine(p1, p2);
            p1 = p2;
        }

        Gizmos.color = Color.red;
        Vector3 c1 = points[0].position;
        Vector3 c2 = points[1].position;
        Vector3 c3 = c2;
        Gizmos.DrawLine(c1, c2);
        for (int i = 3; i < points.Length - 2; i += 3) {
            c1 = points[i].position;
            c2 = points[i - 1].position;
            c3 = points[i + 1].position;
            Gizmos.DrawLine(c1, c2);
            Gizmos.DrawLine(c1, c3);
        }
        c2 = points[points.Length - 2].position;
        c1 = points[points.Length-1].position;
        Gizmos.DrawLine(c1, c2);
    }

    /// <summary>
    /// The flag is cleared whether or not a recompute ran.
    /// </summary>
    void CheckUpdate(){
        if (nodeChangedPosition){
            ComputePoints();
        }
        nodeChangedPosition=false;
    }

    /// <summary>
    /// Fewer than 4 points draws nothing; CheckUpdate here also refreshes edits made in the editor,
    /// and the bSpline type gets only the preview line.
    /// </summary>
    void OnDrawGizmos()
    {
        if (!editorVisibility){
            return;
        }
        if (interpolator.points==null) {
            Debug.Log("interpolator.points==null");
            return;
        }

        if (points==null){
            Debug.Log("points==null");
            return;

        }

        if (points.Length < 4)
        {
            Debug.Log("points.Length<4");
            return;
        }
        CheckUpdate();


        if (type==BSplineInterpolator.BSplineType.bezier){
            DrawBezier();
        } else if (type==BSplineInterpolator.BSplineType.catMullRom) {

            DrawCatmul();
        }

        DrawLinePreview();

        Gizmos.color = Color.yellow;
        SplinePoint sp=interpolator.Interpolate(currentPosition,true,true);
        Vector3 p = sp.position;
        Gizmos.DrawSphere(p, 0.1f);
        Gizmos.DrawLine(p, p+sp.up*2);


    }

    public BSplineInterpolator GetInterpolator(){
        return interpolator;
    }
}
