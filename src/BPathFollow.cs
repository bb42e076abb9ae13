/*
 * Moves the object along a BSpline each frame at velocity times a clamped multiplier, with
 * optional side and height offsets. It turns to match either the spline's up vector or a ground
 * normal blended from downward raycasts. Reset, called from Start, samples the spline at
 * startValue to place and aim the object. Update then advances pathPerc and sends it back to
 * startValueOnEnd near the end. AddSpeed and SetSpeed let HOTween tween velocity, and the bridge
 * messages change which spline is followed.
 */
using UnityEngine;
using Holoville.HOTween;

public class BPathFollow : MonoBehaviour, VelocityInfo {
	public BSpline path;
	
	public float currentPos{
		get{
			return pathPerc;
		}
		set{
			this.pathPerc = value;
		}
	}

	private float pathPerc;
	public float leftOffset;
	public float upOffset;
	public float startValue;
	public float startValueOnEnd;
	[SerializeField]private bool m_useGravity = false;
	public bool useGravity
	{
		get
		{
			return this.m_useGravity;
		}
		set
		{
			if (this.m_useGravity != value)
			{
				Debug.Log ("**");
				this.m_useGravity = value;

			}

		}
	}

	private Vector3 pathPosition, lastPosition;
	private bool mcollision = false;
	
	
	public GameObject[] groundRayPoints;
	public LayerMask groundCollisionMask;
	
	public bool smoothRotation ;
	private Ray[] groundRays;
	
	private bool[] collisionGroundCheck;
	
	private RaycastHit[] groundRayHitPoint;
	
	private bool canGizmo = false;
	
	
	public float startVelocityMultiplicator = 0.5f;
	public float minVelocityMultiplicator = 0.3f;
	public float maxVelocityMultiplicator = 1.0f;
	public float velocityMultiplicator = 0.5f;
	
	
	
	
	private Quaternion rotazione = Quaternion.identity;
	private Vector3 direction = Vector3.zero;
	
	
	
	
	
	public float smoothnessSplineGenerationValue = 1000.0f;
	public float effectiveVelocity = 0.5f;
	public float velocity = 1f;
	public float minVelocity = 1f;
	public float maxVelocity = 14f;
	
	[SerializeField]private bool groundRayCast = true;
	public float rotationVelocity= 10.0f;
	
	
	public float groundRayDistance = Mathf.Infinity;
	
	private Vector3 globalHitNormal = Vector3.zero;
	
	
	/// <summary>
	/// The clamp runs after the addition, so 0.5 + 0.7 gives 1.2 and is stored as 1.0 with the
	/// default limits. The new multiplier takes effect on the next Update, which recomputes
	/// effectiveVelocity.
	/// </summary>
	public void AddVelocityMultiplication (float valore)
	{
		velocityMultiplicator +=valore;
		
		velocityMultiplicator = Mathf.Clamp (velocityMultiplicator,minVelocityMultiplicator ,  maxVelocityMultiplicator);
	}
	
	public float GetVelocity ()
	{
		return effectiveVelocity;
	}
	
	public float GetMaxVelocity ()
	{
		return maxVelocity;
	}
	
	public float GetMinVelocity ()
	{
		return minVelocity;
	}
	
	
	private void Start ()
	{
		// startVelocity is kept first, since Reset sets velocity back to it.
		startVelocity = velocity;
		Reset ();
	}
	
	
	
	private float startVelocity;
	
	/// <summary>
	/// The multiplier is restored before effectiveVelocity is recomputed at the end. PlaceOnStart
	/// needs path to be assigned, because it samples the spline and overwrites position, rotation
	/// and pathPerc.
	/// </summary>
	public void Reset ()
	{
		velocityMultiplicator = startVelocityMultiplicator;
	
		pathPosition = this.transform.position;
		direction = this.transform.forward;
		
		// The ray arrays are built even for an empty groundRayPoints, since Update and OnDrawGizmos
		// read them whenever groundRayCast is on.
		if (groundRayPoints != null) {
			groundRayHitPoint = new RaycastHit[groundRayPoints.Length];
			groundRays = new Ray[groundRayPoints.Length];
			collisionGroundCheck = new bool[groundRayPoints.Length];
			
			for (int i = 0; i < groundRayPoints.Length; i++) {
				groundRayHitPoint [i] = new RaycastHit ();
				groundRays [i] = new Ray (groundRayPoints [i].transform.position, -groundRayPoints [i].transform.up);
				collisionGroundCheck [i] = false;
			}
			
		} 
		
		globalHitNormal = transform.up;
		canGizmo = true;
		
		pathPerc = startValue;
		PlaceOnStart ();
		velocity = startVelocity;
		effectiveVelocity = velocity * velocityMultiplicator;
	}
	
	/// <summary>
	/// Samples the spline at startValue and again a tiny step further on, so the forward direction
	/// is the chord between two nearby points. pathPerc is left at the second sample. The position
	/// is copied into pathPosition and lastPosition so the first Update starts from here.
	/// </summary>
	private void PlaceOnStart ()
	{
		Debug.Log ("PlaceOnStart");
		BSplineInterpolator interpolatore = path.GetInterpolator ();
		SplinePoint p1 = interpolatore.Interpolate (startValue, true, true);
		pathPerc = startValue + 0.0001f;
		SplinePoint p2 = interpolatore.Interpolate (pathPerc, true, true);
		
		
		direction = p1.optionalDirection = BSpline.GetDirection (p1.position, p2.position);
		p1.optionalRightDirection = Vector3.Cross (direction, Vector3.up).normalized;
		
		transform.position = pathPosition = lastPosition = p1.position;
		
		transform.rotation = rotazione = Quaternion.LookRotation (p1.optionalDirection, Vector3.up);
		
	}
	
	/// <summary>
	/// Single-argument overloads for messages: list[0] is the speed and list[1] the duration in
	/// seconds. Both must be boxed floats, because unboxing a boxed int as float throws
	/// InvalidCastException.
	/// </summary>
	public void AddSpeed (object[] list) {
		AddSpeed ((float)list [0], (float)list [1]);
	}
	
	public void SetSpeed (object[] list) {
		SetSpeed ((float)list [0], (float)list [1]);
	}
	
	/// <summary>
	/// The target is fixed at call time as the current velocity plus speedOffset. Killing this
	/// object's tweens first keeps an older tween from driving velocity alongside the new one.
	/// </summary>
	public void AddSpeed (float speedOffset, float time) {
		TweenParms parms = new TweenParms ();
		parms.Prop ("velocity", this.velocity + speedOffset);
		parms.Ease (EaseType.Linear);
		
		HOTween.Kill (this);
		HOTween.To (this, time, parms);
	}
	
	public void SetSpeed (float speed, float time) {
		TweenParms parms = new TweenParms ();
		parms.Prop ("velocity", speed);
		parms.Ease (EaseType.Linear);
		HOTween.Kill (this);
		HOTween.To (this, time, parms);
	}
	
	
	/// <summary>
	/// Sent by BTriggerListener at a bridge's "start": leaves this path and follows the secondary
	/// one from its start.
	/// </summary>
	public void SetStartBridge (BSplineBridge bridge) {
		path = bridge.secondaryPath;
		pathPerc = 0;
	}
	
	/// <summary>
	/// Sent at a bridge's "end": goes back onto the primary path where it passes endPrimaryNode.
	/// </summary>
	public void SetEndBridge (BSplineBridge bridge) {
		path = bridge.primaryPath;
		pathPerc = path.GetInterpolator ().findNearestSplinePoint (bridge.endPrimaryNode.transform.position, 0f, 0.1f).pos;
	}
	
	
	void OnDrawGizmos ()
	{
		if (canGizmo) {
			
			
			
			
			Gizmos.color = Color.green;
			Gizmos.DrawRay (this.transform.position, transform.up);
			
			if (groundRayCast) {
				Gizmos.color = Color.blue;
				for (int i = 0; i < collisionGroundCheck.Length; i++) {
					Gizmos.DrawRay (groundRays [i].origin, groundRays [i].direction * groundRayDistance);
				}
				
				if (mcollision) {
					Gizmos.color = Color.yellow;
					Gizmos.DrawRay (transform.position, globalHitNormal);
				}
			}  
		}
	}
	
	/// <summary>
	/// Places the object at the current pathPerc without advancing it. leftOffset is ignored, and
	/// upOffset is applied along the up of the newly set rotation.
	/// </summary>
	public void UpdateEditor ()
	{
		SplinePoint p = path.GetInterpolator ().Interpolate (pathPerc, true, false);

		Vector3 pos = p.position;
		Vector3 direction = (transform.position - pos).normalized;
		Quaternion rotazione = transform.rotation;
		path.GetInterpolator ().ComputeRotation (lastPosition, new SplinePoint (pos, p.up), ref rotazione, ref direction);


		transform.rotation =rotazione;
		transform.position =pos + transform.up*upOffset;

		lastPosition = p.position;
	}
	void Update ()
	{
		// Example: velocity 1 and multiplier 0.5 give 0.5 units per second, so at 60 frames per
		// second distanza is about 0.0083.
		effectiveVelocity = velocity * velocityMultiplicator; 
		
		float distanza = effectiveVelocity * Time.deltaTime;
		
		
		
		bool reverse = false;
		// pathPerc is passed by reference and advanced from pathPosition over distanza. A null
		// result leaves the transform unchanged for this frame, but the end-of-path wrap below
		// still runs.
		SplinePoint p = path.GetInterpolator ().Interpolate (pathPosition, ref pathPerc,  ref reverse, distanza ,  smoothnessSplineGenerationValue  ,1f ,true) ;

		
		
		if (p != null) {
	
			Vector3 pos;
			pathPosition = pos = p.position;
	
			if (useGravity) { 
				pos.y = this.transform.position.y;
			}
			
			if (groundRayCast) {
				
				
				mcollision = false;
				for (int i = 0; i < groundRayPoints.Length; i++) {
					groundRays [i].origin = groundRayPoints [i].transform.position; 
					groundRays [i].direction = - groundRayPoints [i].transform.up;
					collisionGroundCheck [i] = CheckCollision (ref groundRays [i], out groundRayHitPoint [i], groundCollisionMask, groundRayDistance);
					if (collisionGroundCheck [i]) { 
						mcollision = true;
					}    
				}

				// The first hit normal is taken as it is, and each later one is slerped halfway
				// in, so later rays count for more. With three hits A, B and C, C gets about half
				// the weight and A and B about a quarter each. With no hit, the previous normal is
				// kept; at first this is transform.up from Reset.
				if (mcollision) {
					
					bool primo = true;
					for (int i = 0; i < collisionGroundCheck.Length; i++) {
						if (collisionGroundCheck [i]) {
							if (primo) {
								globalHitNormal =  groundRayHitPoint [i].normal.normalized;
								primo = false;
							} else {
								globalHitNormal = Vector3.Slerp (globalHitNormal, groundRayHitPoint [i].normal.normalized, 0.5f);
								
							}
						}
					}
		
				}
				
				
				
				path.GetInterpolator ().ComputeRotation (lastPosition,  new SplinePoint(pos,globalHitNormal), ref rotazione, ref direction);
				 
			}
			else{
				 
				path.GetInterpolator ().ComputeRotation (lastPosition, new SplinePoint(pos,p.up), ref rotazione, ref direction);
			}
			
			
			if (smoothRotation) {
				transform.rotation = Quaternion.Lerp (transform.rotation, rotazione, Time.deltaTime * rotationVelocity);
			} else {
				transform.rotation = rotazione;
			}
			
			// Stored before the offsets are added, so the next rotation is worked out from the
			// path itself and not from the shifted position.
			lastPosition = pos; 
			
			
			
			if (leftOffset != 0) {
				// The cross product is not normalized, so the shift is leftOffset times its
				// length. For direction +Z and up +Y it points to -X, so positive values move the
				// object left.
				Vector3 rightOffset = Vector3.Cross (direction, p.up);
				pos+=rightOffset*leftOffset;
			}
			
			if (upOffset != 0 && !useGravity) {
				pos += p.up * upOffset;
			}
			
			transform.position = pos;
		}
		
		// pathPerc jumps to startValueOnEnd without calling Reset, so velocity and the multiplier
		// keep their current values.
		if (pathPerc >= 0.99) {
			pathPerc = startValueOnEnd; 
		}
		
	} 
	
	private bool CheckCollision (ref Ray ray, out RaycastHit hit, LayerMask collisionMask, float distanza = Mathf.Infinity)
	{ 
		if (Physics.Raycast (ray, out hit, distanza, collisionMask)) {
			return (true);
		} 
		return false;
		
	}
}
