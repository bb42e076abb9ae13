/*
 * Polls touch or mouse input each frame and republishes it as static finger down, move and up
 * events, plus a resize event when the screen size changes. Awake switches to touch on Android and
 * iPhone. Otherwise mouse buttons stand in for fingers, with the button index as the finger index.
 * Because the events and mouse state are static, every subscriber sees one shared stream whichever
 * BInput instance raised it.
 */
using UnityEngine;

public class BInput : MonoBehaviour
{
   

    public enum ControlType
    {
        touch,
        mouse
    }
    /// <summary>
    /// Static and shared by all instances; it stays mouse unless an Awake switches it.
    /// </summary>
    public static ControlType controlType = ControlType.mouse;


    public delegate void BInputDownEventHandler(int index, Vector2 position);
    public static event BInputDownEventHandler OnFingerDown;

    public delegate void BInputUpEventHandler(int index, Vector2 position, float time);
    public static event BInputUpEventHandler OnFingerUp;

    public delegate void BInputMoveEventHandler(int index, Vector2 position, Vector2 delta);
    public static event BInputMoveEventHandler OnFingerMove;

    public delegate void BInputScreenResizeEventHandler(Vector2 screenRes);
    public static event BInputScreenResizeEventHandler OnScreenResize;

    public static string[] mouseButtons = new string[] { "Fire1", "Fire2", "Fire3" };
    /// <summary>
    /// mouseDown and mouseStartTime are indexed in parallel with mouseButtons, so all three arrays
    /// must keep the same length.
    /// </summary>
    public static bool[] mouseDown = new bool[3];
    public static float[] mouseStartTime = new float[3];


    private Vector2 lastScreenSize;

    void Awake()
    {

        if (Application.platform == RuntimePlatform.Android ||
           Application.platform == RuntimePlatform.IPhonePlayer )
        {
            controlType = ControlType.touch;

        }

        // Seeding with the current size keeps the first Update from raising a resize.
        lastScreenSize = new Vector2(Screen.width, Screen.height);
    }

    // Update is called once per frame
    void Update()
    {

        if (controlType == ControlType.touch)
        {
            UpdateTouchControl();
        }
        else
        {
            UpdateMouseControl();
        }


        Vector2 screenRes = new Vector2(Screen.width, Screen.height);

        if (lastScreenSize != screenRes)
        {
            lastScreenSize = screenRes;
			RaiseScreenResize(screenRes);
        }
		


    }

    void UpdateTouchControl()
    {
        int count = Input.touchCount;
        for (int i = 0; i < count; i++)
        {
			Touch t = Input.GetTouch(i);
			
            // Stationary raises nothing; a canceled touch ends as an ended one does.
            if (t.phase == TouchPhase.Began)
            {
				RaiseTouchDown(t.fingerId, t.position);
              
            }
            else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
            {			
				// On touch the up event's time is the touch's deltaTime, while the mouse path
				// passes how long the button was held.
				RaiseTouchUp(t.fingerId, t.position, t.deltaTime);             
            }
            else if (t.phase == TouchPhase.Moved)
            {
				RaiseTouchMove(t.fingerId, t.position, t.deltaPosition);             
            }
        }
    }

    private Vector2 lastMousePosition = Vector2.zero;

    void UpdateMouseControl()
    {
        Vector2 mousePos = Input.mousePosition;
        Vector2 delta = mousePos - lastMousePosition;

        float magnitude = delta.magnitude;

        bool check = false;
        if (magnitude > 0)
        {
            check = true;
        }

        for (int i = 0; i < mouseButtons.Length; i++)
        {

            // Move is raised before the down/up check. A button pressed this frame sends no move
            // until the next frame, and a button released this frame still sends its last move.
            if (check && mouseDown[i])
            {
				RaiseTouchMove(i, mousePos, delta);
               
            }

            // if button has pressed now	
            if (Input.GetButtonDown(mouseButtons[i]))
            {	
                // input event - from down
				RaiseTouchDown(i, mousePos);
				
                mouseStartTime[i] = Time.time;
                mouseDown[i] = true;
            }  // if button has released
            else if (Input.GetButtonUp(mouseButtons[i]))
            {


                // input event - from up
				RaiseTouchUp(i, mousePos, Time.time - mouseStartTime[i]);
				
                mouseDown[i] = false;

            }
        }

        // Stored after the loop so every button's move in this frame uses the same delta.
        lastMousePosition = mousePos;
    }


    internal static void RaiseScreenResize(Vector2 screenRes)
    {
        if (OnScreenResize != null)
            OnScreenResize(screenRes);
    }

    internal static void RaiseTouchDown(int fingerIndex, Vector2 fingerPos)
    {
        if (OnFingerDown != null)
            OnFingerDown(fingerIndex, fingerPos);
    }

    internal static void RaiseTouchUp(int fingerIndex, Vector2 fingerPos, float time)
    {
        if (OnFingerUp != null)
            OnFingerUp(fingerIndex, fingerPos, time);
    }

    internal static void RaiseTouchMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
    {
        if (OnFingerMove != null)
            OnFingerMove(fingerIndex, fingerPos, delta);
    }


}
