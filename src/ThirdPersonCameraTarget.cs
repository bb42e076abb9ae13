/*
 * Keeps a camera rig following cameraTarget from behind and above. This object's transform carries
 * the position, and viewCamera's transform carries a rotation that looks at the target. The goal
 * sits currentHeight along the up axis and currentZoom behind the target, then is turned angle
 * degrees about up around the target. LateUpdate eases height and zoom toward their settings and
 * lerps position toward the goal and rotation toward the look direction. SetupCurrentCamera snaps
 * to the goal instead, at Start, on request through SetupCurrentCameraOnUpdate, or every frame
 * when staticCamera is set.
 */
using UnityEngine;

public class ThirdPersonCameraTarget : MonoBehaviour
{
	private const float startEaseValue = 1f;

	public Transform viewCamera;

	public Transform cameraTarget;

	public bool smoothRotation;

	private bool CameraIsReady;

	public bool staticCamera;

	private bool setupCameraOnUpdate;

	private Quaternion oldRotation = Quaternion.identity;

	private Vector3 oldPosition = Vector3.zero;

	private Quaternion currentRotation = Quaternion.identity;

	private Vector3 currentPosition = Vector3.zero;

	public float zoom = 4f;

	public float height = 4f;

	public float angle = 60f;

	public float zoomDecreaseHeight = 12f;

	public float heightSmoothSpeed = 0.5f;

	public float zoomSmoothSpeed = 0.5f;

	public float translationSpeed = 2f;

	public float rotationSpeed = 2f;

	private float currentZoom = 4f;

	private float currentHeight = 4f;

	private float currentEaseValue = startEaseValue;

	/// <summary>
	/// When set, the target's height and tilt are ignored: its y is taken as 0, forward is
	/// flattened, and cameraUpIfLockedY replaces the target's up.
	/// </summary>
	public bool lockY = true;

	public Vector3 cameraUpIfLockedY = Vector3.up;

	private void Start()
	{
		SetupCurrentCamera();
	}

	private Vector3 RotateAroundPoint(Vector3 point, Vector3 pivot, Quaternion angle)
	{
		return angle * (point - pivot) + pivot;
	}

	private Vector3 GetTargetUp()
	{
		if (lockY)
		{
			return this.cameraUpIfLockedY;
		}
		return this.cameraTarget.up;
	}

	private Vector3 GetForward()
	{
		if (lockY)
		{
			return new Vector3(this.cameraTarget.forward.x, 0f, this.cameraTarget.forward.z).normalized;
		}
		return this.cameraTarget.forward;
	}

	private Vector3 GetTargetPosition()
	{
		if (lockY)
		{
			return new Vector3(this.cameraTarget.transform.position.x, 0f, this.cameraTarget.transform.position.z);
		}
		return this.cameraTarget.position;
	}

	private Vector3 GetDestPosition()
	{
		Vector3 heightOffset = this.GetTargetUp() * this.currentHeight;
		Vector3 zoomOffset = -this.GetForward() * this.currentZoom;
		Vector3 point = this.GetTargetPosition() + heightOffset + zoomOffset;
		// Example with the defaults: 4 up and 4 behind, turned 60 degrees about up, so the rig
		// stays 4 above and 4 away horizontally, 60 degrees from straight behind.
		return this.RotateAroundPoint(point, this.GetTargetPosition(), Quaternion.AngleAxis(this.angle, this.GetTargetUp()));
	}

	private void SetValue()
	{
		// The old values keep this frame's result as the starting point of the next frame's lerp.
		this.oldPosition = this.currentPosition;
		this.oldRotation = this.currentRotation;
		base.transform.position = this.currentPosition;
		this.viewCamera.transform.rotation = this.currentRotation;
	}

	private void InterpolateValue()
	{
		if (this.currentHeight != this.height)
		{
			// SmoothStep with a small fraction moves very little per frame: deltaTime 0.016 and
			// speed 0.5 give 0.008, whose eased weight is about 0.0002.
			this.currentHeight = Mathf.SmoothStep(this.currentHeight, this.height, Time.deltaTime * this.heightSmoothSpeed);
		}
		if (this.currentZoom != this.zoom)
		{
			this.currentZoom = Mathf.SmoothStep(this.currentZoom, this.zoom, Time.deltaTime * this.zoomSmoothSpeed);
		}
	}

	private Quaternion GetDestRotation()
	{
		return Quaternion.LookRotation(this.GetTargetPosition() - this.currentPosition);
	}

	public void SetupCurrentCameraOnUpdate()
	{
		this.setupCameraOnUpdate = true;
	}

	/// <summary>
	/// Snaps height, zoom, position and rotation straight to their goals with no easing. If either
	/// reference is missing it logs and returns without changing anything.
	/// </summary>
	public void SetupCurrentCamera()
	{
		if (this.cameraTarget == null)
		{
			Debug.Log("cameraTarget null");
			return;
		}
		if (this.viewCamera == null)
		{
			Debug.Log("viewCamera null");
			return;
		}
		this.currentZoom = this.zoom;
		this.currentHeight = this.height;
		base.transform.rotation = Quaternion.identity;
		base.transform.position = Vector3.zero;
		this.viewCamera.transform.rotation = Quaternion.identity;
		this.viewCamera.transform.position = Vector3.zero;
		this.currentPosition = this.GetDestPosition();
		this.currentRotation = this.GetDestRotation();
		this.SetValue();
		this.PrintInfo();
		this.CameraIsReady = true;
	}

	private void PrintInfo()
	{
		Debug.Log("--");
		Debug.Log("targePosition " + this.GetTargetPosition());
		Debug.Log("currentPosition " + this.currentPosition);
		Debug.Log("currentRotation " + this.currentRotation.eulerAngles);
	}

	private void LateUpdate()
	{
		// Static mode snaps and logs every frame and skips the smoothing below.
		if (this.staticCamera)
		{
			this.SetupCurrentCamera();
			this.PrintInfo();
			return;
		}
		if (this.setupCameraOnUpdate)
		{
			this.SetupCurrentCamera();
			this.setupCameraOnUpdate = false;
		}
		if (this.viewCamera != null && this.cameraTarget != null)
		{
			this.InterpolateValue();
			// The lerp factor is deltaTime * translationSpeed, so at 60 frames a second with speed
			// 2 about 3% of the gap closes each frame.
			this.currentPosition = Vector3.Lerp(this.oldPosition, this.GetDestPosition(), Time.deltaTime * this.translationSpeed * this.currentEaseValue);
			Quaternion destRotation = this.GetDestRotation();
			if (this.smoothRotation)
			{
				this.currentRotation = Quaternion.Lerp(this.oldRotation, destRotation, Time.deltaTime * this.rotationSpeed * this.currentEaseValue);
			}
			else
			{
				this.currentRotation = destRotation;
			}
			this.SetValue();
		}
	}
}
