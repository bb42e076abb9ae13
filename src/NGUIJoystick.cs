/*
 * Joystick whose knob and background are GameObjects moved in world space. The knob's collider
 * sets the drag radius and also bounds the valid finger positions.
 */
using UnityEngine;

public class NGUIJoystick : BJoystick {

    public GameObject joystick;
    public GameObject background;
    public Collider joystickCollider;
    public LayerMask layerMask;

    Vector3 startJoystickPosition = Vector3.zero;

    protected override void Awake()
    {
        Debug.Log("NGUIJoystick Awake");

        // Computed before base.Awake. maxRadius is half the larger screen-space side of the
        // collider bounds; a 120 by 80 pixel box gives 60.
        maxRadius = Utility.GetColliderRadius(camera2D, joystickCollider);
        Debug.Log("maxRadius " + maxRadius);
        startJoystickPosition = joystick.transform.position;

        base.Awake();
    }

    // Use this for initialization
    void Start()
    {

    }

    protected override void ShowGUI(bool val)
    {
        joystick.SetActive(val);
        background.SetActive(val);
    }
    protected override void OnStartDrag(ref  Vector3 worldPos)
    {
        background.transform.position = worldPos;
        joystick.transform.position = worldPos;
    }

    protected override bool IsValidPosition(ref Vector2 pos)
    {
        // A drag stays valid only while the ray under the finger hits the knob's collider first.
        return Utility.ColliderRayCastCollision(camera2D, joystickCollider, ref layerMask, ref pos);
    }

    protected override void OnDrag(ref Vector3 worldPos)
    {

        joystick.transform.position = worldPos;
    }

    protected override void OnStopDrag()
    {
		// Only an always-shown joystick returns its knob to the rest position recorded in Awake;
		// an appearing one is hidden instead.
		if(!appearOnTouch){
		       joystick.transform.position = startJoystickPosition;
		}

    }

}
