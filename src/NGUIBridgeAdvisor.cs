using UnityEngine;
using System.Collections;

/// <summary>
/// NGUI view of BSplineBridgeAdvisor: shows the widget's object and hides it again after showTime
/// seconds.
/// </summary>
public class NGUIBridgeAdvisor : BSplineBridgeAdvisor {

    public UISprite widget;

    public override void ShowGUI(string id){
        widget.gameObject.SetActive(true);
        StartCoroutine(HideGUI(showTime));
    }

    IEnumerator HideGUI(float time)
    {
        yield return new WaitForSeconds(time);
        widget.gameObject.SetActive(false);
    }
}
