/*
 * Abstract bridge trigger that draws a gizmo icon chosen by direction, left, right or the generic
 * one for other values, and leaves ShowGUI to subclasses.
 */
using UnityEngine;

public abstract class BSplineBridgeAdvisor : BTrigger {
    public BSplineBridge bridge;
    public BridgeDirection direction=BridgeDirection.left;
    public float showTime=1;
    public override void DrawIcon (Vector3 position){
        //Draw icon to simulate reality

        string iconPath="bridgeAdvisor icon.png";

        if (direction==BridgeDirection.left){
            iconPath="bridgeAdvisorLeft icon.png";
        }else if (direction==BridgeDirection.right){
            iconPath="bridgeAdvisorRight icon.png";
        }

        Gizmos.DrawIcon(position,iconPath);
        
    }
    public abstract void ShowGUI(string id);
}
