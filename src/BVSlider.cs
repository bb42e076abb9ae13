/*
 * Base slider that maps a captured finger's position along one axis to a value between minValue
 * and maxValue. A finger down on the slide (SliderTouch) or within its range (OnRange) is
 * captured. The value can optionally tween to the touched point through HOTween, each move then
 * sets it directly, and on release it can tween back to zeroValue. The currentValue setter clamps,
 * recomputes the percentage and redraws, and the tweens animate that property by name.
 */
using UnityEngine;
using Holoville.HOTween;

public abstract class BVSlider : BInputController
{
	
	public enum BSliderType
    {
        SliderTouch,      // move slide if the touch is on the slide
        OnRange           // move slide if the touch is in the range near the slide    
    }
	public BSliderType type;
    
    public float currentPerc;


    public float minValue = -10;
    public float maxValue = 50;

    /// <summary>
    /// Backing field for currentValue; assigning it directly skips the clamping and the GUI update.
    /// </summary>
    public float _currentValue;
	

    /// <summary>
    /// The value the slider tweens back to on release when returnToZeroOnRelease is set.
    /// </summary>
    public float zeroValue;


    public bool vertical = true;

    public bool returnToZeroOnRelease = true;
    public float timeToReturnAtZero = 0.2f;

    public bool goToValueOnFirstTouch=true;
    public float timeToGoOnFirstTouch = 0.2f;

    public float currentValue
    {
        get
        {
            return _currentValue;
        }
        set
        {
            float val = Mathf.Clamp(value, minValue, maxValue);
            // Redraws only on a real change after clamping. With range -10..50, setting 70 stores
            // 50, and setting 70 again does nothing.
            if (val != _currentValue)
            {
                _currentValue = val;
                CalculatePerc();
                UpdateGUI();
            }
        }
    }
	
	


	protected float zDepth;

    public float barDimension;
    public float slideDimension;

    public float GetCurrentValueByPerc(float perc)
    {
        // Linear map of 0..1 onto the range; with the defaults -10..50, perc 0.25 gives 0.25 * 60
        // - 10 = 5.
        return perc * (maxValue - minValue) + minValue;
    }



    Vector2 startDrag2DPosition;
    Vector3 startDrag3DPosition;



    // Use this for initialization
    void Start()
    {
        CalculatePerc();
        UpdateGUI();
    }


    
    public EaseType releaseToZeroCurve;
    public EaseType curveOnFirstTouch;

    /// <summary>
    /// IsInRange implementations use it to widen the accepted zone beyond the bar ends.
    /// </summary>
    public float percExtendsUpDown = 15;
	
	public bool inRangePositionMode;
	
	void OnEnable(){
		
		isActive=true;
		
		
		
        BInput.OnFingerDown += OnFingerDown;
        BInput.OnFingerUp += OnFingerUp;
        BInput.OnFingerMove += OnFingerMove;
		BInput.OnScreenResize += OnScreenResize;
		
	}

    void OnDisable()
    {
	

        isActive = false;
		
        BInput.OnFingerDown -= OnFingerDown;
        BInput.OnFingerUp -= OnFingerUp;
        BInput.OnFingerMove -= OnFingerMove;
		BInput.OnScreenResize -= OnScreenResize;
		
        // Disabling runs StopDrag, which can start the return tween even when no finger was down.
        StopDrag();
    }

    protected virtual void Awake()
    {      
		// Setup runs first because it computes the sizes that UpdateGUI needs.
		Setup();
        Register();

    }

    void OnDestroy()
    {        
		// Stops any tween still targeting this slider before the object goes away.
		HOTween.Kill(this);
		UnRegister();
    }
	
	protected abstract void OnScreenResize(Vector2 screen);
	

    protected abstract void Setup();


    protected abstract void UpdateGUI();

    protected abstract void CalculatePerc();


    protected abstract bool IsInSlider(ref Vector2 pos);
	
	protected abstract bool IsInRange(ref Vector2 pos);

    void OnFingerDown(int fingerIndex, Vector2 fingerPos)
    {
        if (!isActive)
        {
            return;
        }

        if (currentFinger == -1)
        {
			
			bool con=false;
			// If neither type matches, con stays false and the touch is ignored.
			if(type== BSliderType.SliderTouch ){
	            con = IsInSlider(ref fingerPos);				
			}
			else if(type==BSliderType.OnRange){
				con = IsInRange(ref fingerPos);
				
			}
			
            if ( con )
            {
                currentFinger = fingerIndex;
				
                // let me go to value
                if (goToValueOnFirstTouch)
                {				
				                
                    Vector3 temp3DPos = camera2D.ScreenToWorldPoint(fingerPos);
                    float value = GetValueByPosition(ref temp3DPos);
					
		            // Killing first stops a running return tween from competing with this one; the
		            // value reaches the touched point over timeToGoOnFirstTouch seconds.
		            HOTween.Kill(this);					
                    HOTween.To(this, timeToGoOnFirstTouch, new TweenParms()
                                                        .Prop("currentValue", value)
                                                        .Ease(curveOnFirstTouch)
                                                        .TimeScale(1)
                                    );			
								
                }

                StartDarg(ref fingerPos);
            }

        }
    }

    void StartDarg(ref Vector2 fingerPos)
    {
        startDrag2DPosition = new Vector2(fingerPos.x, fingerPos.y);
        startDrag3DPosition = camera2D.ScreenToWorldPoint(fingerPos);
        startDrag3DPosition.z = zDepth;
    }
    void StopDrag()
    {
        currentFinger = -1;

        if (returnToZeroOnRelease && currentValue != zeroValue)
        {			
			// The return tween runs through the currentValue setter, so the GUI follows it frame
			// by frame.
			HOTween.Kill(this);
            HOTween.To(
                        this,
                        timeToReturnAtZero,
                        new TweenParms().Prop("currentValue", zeroValue)
                                        .Ease(releaseToZeroCurve)
                                        .TimeScale(1)
                                        );
        }
		
		
		
		OnStopDrag();
    }


    protected abstract void OnStopDrag();	

    void OnFingerUp(int fingerIndex, Vector2 fingerPos, float time)
    {

        if (!isActive)
        {
            return;
        }

        if (currentFinger == fingerIndex)
        {
            StopDrag();
            return;
        }

    }

    void OnFingerMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
    {

        if (!isActive)
        {
            return;
        }

        if (currentFinger == fingerIndex)
        {


            Vector2 temp2DPos = new Vector2(fingerPos.x, fingerPos.y);

            // The cross axis is pinned to the drag start so only movement along the slider counts.
            if (vertical)
            {
                // lock all x axis
                temp2DPos.x = startDrag2DPosition.x;
            }
            else
            {
                // lock all y axis
                temp2DPos.y = startDrag2DPosition.y;
            }


            Vector3 temp3DPos = camera2D.ScreenToWorldPoint(temp2DPos);
            temp3DPos.z = zDepth;
			
							
            // Each move stops any running tween and sets the value directly.
            HOTween.Kill(this);
            // The setter clamps, so dragging past either end holds the value at minValue or
            // maxValue.
            currentValue = GetValueByPosition(ref temp3DPos);

        }

    }
    protected abstract float GetValueByPosition(ref Vector3 pos);

    // Update is called once per frame
    void Update()
    {

    }
}
