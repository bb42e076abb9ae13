/*
 * On entering a trigger collider, applies that trigger's tag and name filter when it has a
 * BTrigger, then acts by the collider's tag. Speed triggers send AddSpeed or SetSpeed, bridge
 * triggers send SetStartBridge or SetEndBridge, advisors show their GUI, and animation triggers
 * start their animation. Each branch runs only when its intercept flag is set.
 */
using UnityEngine;

public class BTriggerListener : MonoBehaviour
{
    public bool interceptVelocity=false;
    public bool iterceptBridge=false;
    public bool interceptAdvisor=false;
    public bool interceptAnimation=false;
    void OnTriggerEnter(Collider col){
        Debug.Log("onTrigger"+col.gameObject.tag);
        BTrigger trigger=col.gameObject.GetComponent<BTrigger>();
        if (trigger!=null){
            bool isInFilter=trigger.IsInFilter(this.gameObject.tag,this.gameObject.name);
            if (!isInFilter){
                return;
            }
        }
        // Colliders without a BTrigger skip the filter and are still dispatched by tag.
        if (col.gameObject.tag=="vTrigger"){
            
            if (!interceptVelocity){
                return;
            }
            BVelocityTrigger velocityTrigger=(BVelocityTrigger) trigger;
            float speed=velocityTrigger.speed;
            float time=velocityTrigger.time;
            // SendMessage carries a single argument, so speed and time travel as one object array
            // that the receiver must unpack.
            object[] parameter=new object[2];
            parameter[0]=speed;
            parameter[1]=time;
            Debug.Log("BVelocityTrigger "+speed);
            if (velocityTrigger.addSpeed){
                SendMessage("AddSpeed",parameter);
            }else{
                SendMessage("SetSpeed", parameter);
            }
            
        }else if (col.gameObject.tag=="pBridgeTrigger"){
            if (!iterceptBridge){
                return;
            }
            BSplineBridge bridge=col.transform.parent.gameObject.GetComponent<BSplineBridge>();
            // Only colliders named "start" or "end" send a message; other names do nothing.
            if (col.gameObject.name=="start"){
                SendMessage("SetStartBridge", bridge);
            }else if (col.gameObject.name=="end"){
                SendMessage("SetEndBridge", bridge);
            }
        }else if (col.gameObject.tag=="pBridgeAdvisorTrigger"){
            if (!interceptAdvisor){
                return;
            }
            BSplineBridgeAdvisor advisor=(BSplineBridgeAdvisor) trigger;
            // The id passed is the name of the GameObject that owns this object's attached
            // rigidbody.
            advisor.ShowGUI(this.rigidbody.gameObject.name);

        }else if (col.gameObject.tag=="pAnimationTrigger"){
            if (!interceptAnimation){
                return;
            }
            BAnimationTrigger animationTrigger=(BAnimationTrigger) trigger;
            animationTrigger.StartAnimation();
        }
    }
}
