/*
 * Base virtual joystick: a finger that goes down inside areaToActivate is captured, and each move
 * of that finger turns its screen offset from the start point into AxisX and AxisY, scaled by
 * maxRadius. Subclasses supply the visuals and the validity test through the abstract hooks.
 * Lifting the finger, leaving the valid area or disabling the component ends the drag and zeroes
 * the axes.
 */
using UnityEngine;

public abstract class BJoystick : BInputController {



   
    /// <summary>
    /// Given in screen fractions: (0,0,1,1) covers the whole screen, and Utility.RectContainsPoint
    /// scales it by Screen.width and Screen.height.
    /// </summary>
    public Rect areaToActivate = new Rect(0, 0, 1, 1);
    private Vector3 startDrag3DPosition;
    private Vector2 startDrag2DPosition;
	
	Vector2 deltaAxis=Vector2.zero;
	
	public bool appearOnTouch=true;

    Vector2 last2DPosition;
    Vector3 last3DPosition;

    private float _axisX;
    public float AxisX
    {
        get { return _axisX; }
        set { _axisX = value; }
    }

    private float _axisY;
    public float AxisY
    {
        get { return _axisY; }
        set { _axisY = value; }
    }

    /// <summary>
    /// Its default 0 is the z given to every world position passed to the drag hooks.
    /// </summary>
    private float zDepth;
    /// <summary>
    /// Subclasses set it before base.Awake; it is the screen-pixel distance that maps to an axis
    /// value of 1.
    /// </summary>
    protected float maxRadius;

    public bool lockXAxis;
    public bool lockYAxis;

    [HideInInspector]
    public bool isVisible;

    protected abstract bool IsValidPosition(ref Vector2 pos);
    protected abstract void OnStartDrag(ref Vector3 pos);
    protected abstract void OnDrag(ref Vector3 pos);
    protected abstract void OnStopDrag();
    protected abstract void ShowGUI(bool val);

    // Use this for initialization
    void Start()
    {

    }

    void OnEnable()
    {
        Debug.Log("Joystick " + instanceName + " OnEnable");

        isActive = true;
        BInput.OnFingerDown += OnFingerDown;
        BInput.OnFingerUp += OnFingerUp;
        BInput.OnFingerMove += OnFingerMove;
    }

    void OnDisable()
    {
        Debug.Log("Joystick " + instanceName + " OnDisable");

        isActive = false;

        BInput.OnFingerDown -= OnFingerDown;
        BInput.OnFingerUp -= OnFingerUp;
        BInput.OnFingerMove -= OnFingerMove;

        StopDrag();
    }

    protected virtual void Awake()
    {
        Debug.Log("Joystick Awake");
		
		// With appearOnTouch off, the visuals stay shown and isVisible is true from Awake. With it
		// on, they stay hidden until a drag starts.
		if(!appearOnTouch){		
			isVisible=true;	
		}
		
        ShowGUI( !appearOnTouch );
        Register();

    }

    void OnDestroy()
    {
        UnRegister();
    }

    void OnFingerDown(int fingerIndex, Vector2 fingerPos)
    {
        if (!isActive)
        {
            return;
        }

        bool check = Utility.RectContainsPoint(ref areaToActivate, ref fingerPos);
        Debug.Log("OnFingerDown in rect " + check);
        if (!check)
        {
            return;
        }


        // A second finger inside the area is ignored while one is already captured.
        if (currentFinger == -1)
        {
            currentFinger = fingerIndex;
            StartDarg(ref fingerPos);
        }
    }

    void StartDarg(ref Vector2 fingerPos)
    {
        Debug.Log("Joystick " + instanceName + " StartDarg");
        if (!appearOnTouch )
        {            
            isVisible = true;
        }
        else
        {
            ShowGUI(true);
        }


        startDrag2DPosition = new Vector2(fingerPos.x, fingerPos.y);
        startDrag3DPosition = camera2D.ScreenToWorldPoint(fingerPos);
        startDrag3DPosition.z = zDepth;

        if (appearOnTouch)
        {
            OnStartDrag(ref startDrag3DPosition);
        }
    }

    void StopDrag()
    {
        Debug.Log("Joystick " + instanceName + " StopDrag");
		if (!appearOnTouch)
        {
            isVisible = false;
        }
        else
        {
            ShowGUI(false);
        }
        currentFinger = -1;
		
		// Axes are reset before OnStopDrag, so subclasses see zero input when they restore their
		// visuals.
		deltaAxis=Vector2.zero;
		AxisX=0;
		AxisY=0;
        OnStopDrag();
    }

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
            last2DPosition = new Vector2(fingerPos.x, fingerPos.y);

            // Locking an axis pins that coordinate to the drag start, so its axis value stays 0.
            if (lockXAxis)
            {
                last2DPosition.x = startDrag2DPosition.x;
            }
            if (lockYAxis)
            {
                last2DPosition.y = startDrag2DPosition.y;
            }

            last3DPosition = camera2D.ScreenToWorldPoint(last2DPosition);
            last3DPosition.z = zDepth;
			
				
			
            bool check = IsValidPosition(ref last2DPosition);
            Debug.Log("OnFingerMove isValidPosition " + check + " " + last2DPosition);

            if (check)
            {
				deltaAxis = last2DPosition - startDrag2DPosition;							
				// Example: start (100,100), finger at (130,60) and maxRadius 50 give AxisX 0.6 and
				// AxisY -0.8. Values are not clamped; the only limit is IsValidPosition rejecting
				// distant positions.
				AxisX = deltaAxis.x/maxRadius;
				AxisY = deltaAxis.y/maxRadius;			
							
                OnDrag(ref last3DPosition);
				
			
            }
            else
            {
                // Leaving the valid area ends the drag as if the finger had lifted.
                StopDrag();
            }
        }

    }

    // Update is called once per frame
    void Update()
    {

    }

}
