/*
 * NGUI slider built on one bar sprite and one slide sprite. Finger positions are mapped through
 * the bar's local space, where -0.5..0.5 along the slide axis covers the full range. Setup
 * measures the bar and slide from their sprites and reruns on every screen resize. UpdateGUI
 * places the slide inside the bar according to currentPerc.
 */
using UnityEngine;

public class NGUIVSlider : BVSlider {



    public Collider slideCollider;
    public GameObject slide;
    public GameObject bar;


    public LayerMask layerMask;

    float barLimitMax;
    float barLimitMin;
    

	
	protected override bool IsInSlider(ref Vector2 pos){
		 return Utility.ColliderRayCastCollision(camera2D, slideCollider, ref layerMask, ref pos);
	}
	
	protected override bool IsInRange(ref Vector2 pos){
		
		Vector3 temp = camera2D.ScreenToWorldPoint(pos);
		temp = bar.transform.InverseTransformPoint(temp);
		float val = temp.x;
		if(vertical){
			val = temp.y;	
		}
	
		// Example: percExtendsUpDown 15 gives maxD 0.8, so the accepted zone reaches 0.3 bar-local
		// units past each end.
		float maxD = 0.5f + (percExtendsUpDown*0.02f);
		
		
		if( val <= maxD && val >= -maxD ){
			return true;	
		}
		return false;		
		
	}
	
	

    protected override void OnScreenResize(Vector2 screen)
    {
        Setup();		    
    }

    protected override void Setup()
    {
        UISprite barSprite = bar.GetComponent<UISprite>();
        UISprite sSprite = slide.GetComponent<UISprite>();

        // Sizes come from inner bounds relative to this transform, so barDimension and
        // slideDimension are in this object's local units.
        Bounds barInner = NGUIMath.CalculateRelativeInnerBounds(transform, barSprite);
        Bounds sInner = NGUIMath.CalculateRelativeInnerBounds(transform, sSprite);

       
        Vector3 barWorld = camera2D.WorldToScreenPoint(bar.transform.position);

        if (vertical)
        {
            barDimension = barInner.max.y - barInner.min.y;
            slideDimension = sInner.max.y - sInner.min.y;

            barLimitMax = barWorld.y + barDimension / 2.0f;
            barLimitMin = barWorld.y - barDimension / 2.0f;
        }
        else
        {
            barDimension = barInner.max.x - barInner.min.x;
            slideDimension = sInner.max.x - sInner.min.x;

            barLimitMax = barWorld.x + barDimension / 2.0f;
            barLimitMin = barWorld.x - barDimension / 2.0f;
        }

        // Taking z from the slide keeps drag positions at the slide's depth.
        zDepth = sSprite.transform.position.z;
    }

    protected void GetSlideLimits(out float min, out float max)
    {
        // Expresses the bar centre in the slide's parent space, so the limits line up with
        // slide.localPosition.
        Vector3 barPosition = slide.transform.parent.InverseTransformPoint(bar.transform.position);
        if (vertical)
        {

            float y = barPosition.y;            
            min = y - barDimension / 2.0f;
            max = y + barDimension / 2.0f;
        }
        else
        {
            float x = barPosition.x;            
            min = x - barDimension / 2.0f;
            max = x + barDimension / 2.0f;
        }
    }

    protected override void OnStopDrag()
    {
    }

    protected override float GetValueByPosition(ref Vector3 pos)
    {

        Vector3 toTest = bar.transform.InverseTransformPoint(pos);


        float currentPos = 0.0f;
        if (vertical)
        {
            // 0 - 1
            currentPos = toTest.y;
        }
        else
        {
            currentPos = toTest.x;
        }

        // Shifts bar-local -0.5..0.5 to 0..1. For example, local y 0.2 gives perc 0.7, which is 32
        // with range -10..50; the setter later clamps anything outside.
        float newValue = GetCurrentValueByPerc(currentPos + 0.5f);

        return newValue;

    }


    protected override void CalculatePerc()
    {
        currentPerc = (_currentValue - minValue) / (maxValue - minValue);
    }

    protected override void UpdateGUI()
    {
        float limitMin, limitMax;
        GetSlideLimits(out limitMin, out limitMax);

        // The slide's centre travels from half a slide in from one end to half a slide in from the
        // other. Example: limitMin -50, bar 100, slide 20 and perc 0.5 give -50 + 10 + 40 = 0.
        float newMP = limitMin + slideDimension / 2.0f + currentPerc * (barDimension - slideDimension);


        if (vertical)
        {
            slide.transform.localPosition = new Vector3(slide.transform.localPosition.x, newMP, slide.transform.localPosition.z);
        }
        else
        {
            slide.transform.localPosition = new Vector3(newMP, slide.transform.localPosition.y, slide.transform.localPosition.z);
        }
    }

}
