/*
 * A point of a BSpline that exposes its world position and up vector as a SplinePoint. For bezier
 * splines it owns two child control handles, placed one unit behind and ahead along its forward
 * axis. On each gizmo draw, and on each Update when checkUpdate is set, it compares its position,
 * rotation and handle positions with stored values and calls the spline's NodeChangedPosition on a
 * change. Unless separate is set, moving one handle mirrors the other through the node's local
 * origin. Setup, normally run by the spline, must come before any use of ctrlNode.
 */
using UnityEngine;

public class BSplineNode : MonoBehaviour
{
    private const float defaultControlDistance = 1;
    public BSpline spline;
    private Vector3 lastPosition;
    private Quaternion lastRotation;
    public GameObject[] ctrlNode;
    public Vector3[] lastCtrNodePosition;
    public bool controlNodeActive;
    /// <summary>
    /// One instance refreshed on each read of splinePoint.
    /// </summary>
    private SplinePoint _splinePoint=new SplinePoint();
    public int num;
    public float pathPerc = 0; //Position in percentaje in the spline (not used for computation, is only for reference)
    public bool checkUpdate = false;
    public bool separate = false;


    void Start()
    {
        lastPosition=this.transform.position;
        lastRotation=this.transform.rotation;

    }

    /// <summary>
    /// Copies local transforms of the node and its handles; ctrlNode must already be sized by
    /// Setup, and handle baselines are refreshed so the copies are not reported as moved.
    /// </summary>
    public void CloneProperty(BSplineNode srcNode){
        transform.localPosition=srcNode.transform.localPosition;
        transform.localRotation=srcNode.transform.localRotation;
        transform.localScale=srcNode.transform.localScale;
        for (int i=0;i<srcNode.ctrlNode.Length;i++){
            if (srcNode.ctrlNode[i]!=null){
                ctrlNode[i].transform.localPosition=srcNode.ctrlNode[i].transform.localPosition;
                lastCtrNodePosition[i]=ctrlNode[i].transform.position;
                ctrlNode[i].transform.localRotation=srcNode.ctrlNode[i].transform.localRotation;
            }


        }
    }

    public void Setup(){

        // Handles are created once, on the first bezier Setup; later calls only reactivate them.
        // Other types hide the handles but keep them for a later switch back.
        if(this.spline.type==BSplineInterpolator.BSplineType.bezier){

            if (!controlNodeActive){

                ctrlNode = new GameObject[2];
                lastCtrNodePosition =new Vector3[2];
                ctrlNode[0] = AttachChild(0);
                ctrlNode[1] = AttachChild(1);
                lastCtrNodePosition[0]=ctrlNode[0].transform.position;
                lastCtrNodePosition[1]=ctrlNode[1].transform.position;
                controlNodeActive = true;
            }else{
                ctrlNode[0].SetActive(true);
                ctrlNode[1].SetActive(true);
                // Rebuilds the handle baselines when the array is null or empty, so
                // CheckPositionChange can index it.
                if (lastCtrNodePosition == null || lastCtrNodePosition.Length == 0) {
                    lastCtrNodePosition = new Vector3[2];
                    lastCtrNodePosition[0] = ctrlNode[0].transform.position;
                    lastCtrNodePosition[1] = ctrlNode[1].transform.position;
                }
            }
        }else{
            
            if (ctrlNode!=null){
                for(int i=0;i<ctrlNode.Length;i++){
                    ctrlNode[i].SetActive(false);
                }
            }

        }
    }

    //Get the splinePoint
    public SplinePoint splinePoint {
        get {
            _splinePoint.SetInfo(transform.position,transform.up);
            return _splinePoint;
        }
        set { }
    }

    //Get the control nodes positions
    public Vector3 GetControlPosition(int index){
        // Gives a zero vector when no handles exist.
        if (controlNodeActive){
            return ctrlNode[index].transform.position;
        }else{
            return Vector3.zero;
        }
    }

    //Get the control nodes splinePoints
    public SplinePoint GetControlSplinePoint(int index){
        // Gives an empty SplinePoint when no handles exist.
        if (controlNodeActive){
            return ctrlNode[index].GetComponent<BSplineController>().splinePoint;
        } else {
            return new SplinePoint();
        }
    }

    /// <summary>
    /// The world position is set before parenting, so the handle keeps it: n 0 goes one unit behind
    /// along forward, any other value one unit ahead.
    /// </summary>
    GameObject AttachChild(int n){
        GameObject goCtrl=new GameObject();
        string name=string.Empty;
        if (n==0){
            goCtrl.transform.position = this.transform.position - this.transform.forward * defaultControlDistance;
            name="ctrl 0";
        }else{
            goCtrl.transform.position=this.transform.position+this.transform.forward*defaultControlDistance;
            name="ctrl 1";
        }
        goCtrl.transform.parent=transform;
        goCtrl.name=name;
        BSplineController controlComp=goCtrl.AddComponent<BSplineController>();
        controlComp.node=this;
        return goCtrl;

    }

    void OnDrawGizmos()
    {

        Gizmos.DrawWireSphere(transform.position, 0.3f);
        if (this.spline.type == BSplineInterpolator.BSplineType.bezier) {
            Gizmos.DrawWireCube(GetControlPosition(0), new Vector3(0.2f, 0.2f, 0.2f));
            Gizmos.DrawWireCube(GetControlPosition(1), new Vector3(0.2f, 0.2f, 0.2f));
        }

        ReportChange();
    }

    /// <summary>
    /// Tells the spline when the node or a control moved or the node turned.
    /// </summary>
    void ReportChange(){
        // Rotation is checked only when nothing moved; the thresholds are 0.01 units and 0.1
        // degrees.
        bool hasChanged=CheckPositionChange();
        if(!hasChanged) {
            hasChanged=CheckRotationChange();
        }
        if (hasChanged)
        {
            // Baselines move only on a reported change, so slow drift adds up until it crosses a
            // threshold.
            lastPosition=transform.position;
            lastRotation=transform.rotation;
            spline.NodeChangedPosition();
        }
    }

    bool CheckPositionChange(){
        bool hasChanged=false;
        float dif=(transform.position-lastPosition).magnitude;
        if (dif>0.01f){
            hasChanged=true;
        }
        if (ctrlNode!=null){
            for (int i=0;i<ctrlNode.Length;i++){
                // Handle baselines update on every check, unlike the node position.
                dif=(ctrlNode[i].transform.position-lastCtrNodePosition[i]).magnitude;
                lastCtrNodePosition[i]=ctrlNode[i].transform.position;
                if (dif>0.01f){
                    hasChanged=true;
                    if (!this.separate){
                        int i2=0;
                        if (i==0){
                            i2=1;
                        }
                        Vector3 ctrlPos=ctrlNode[i].transform.localPosition;
                        // Negating the local position mirrors the other handle; moving ctrl 1 to
                        // (0,0,2) puts ctrl 0 at (0,0,-2), and its baseline is set so it is not
                        // seen as moved.
                        this.ctrlNode[i2].transform.localPosition=-ctrlPos;
                        lastCtrNodePosition[i2]=this.ctrlNode[i2].transform.position;
                    }
                } 
            }
        }
        return hasChanged;
    }

    bool CheckRotationChange(){
        bool hasChanged=false;
        float dif=Quaternion.Angle(lastRotation,transform.rotation);
        if (dif>0.1f)
        {
            hasChanged=true;
        }
        return hasChanged;
    }

    // Update is called once per frame
    void Update()
    {
        // Lets changes be detected in play mode, where scene gizmos may not be drawn.
        if (checkUpdate){
            ReportChange();
        }
    }
}
