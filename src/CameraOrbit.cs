/*
 * Orbits the camera around target at a given distance and pair of angles. The motion comes from
 * mouse dragging, inertial spin after release, timed interpolation, shake noise and an optional
 * blend toward a fixed pose. Update only reads the mouse. FixedUpdate advances the drag, the spin
 * or the interpolation, then re-clamps and places and aims the camera. It also shifts the camera
 * so the view fits screenArea, applies the mix and keeps the camera at least 0.16 high. offset is
 * the unit direction, distance its length and sourceOffset their product in the target's local
 * space, and ClampSourceOffsetAndDistance keeps the three consistent.
 */
using UnityEngine;
using DALTETEC.Math;

public class CameraOrbit : MonoBehaviour
{
	#region PUBLIC MEMBERS
	
	public Transform target;
	public Vector3 pivotOffset = Vector3.zero;
	public Vector3 targetOffset = Vector3.zero;
	/// <summary>
	/// The camera position relative to target, added to pivotOffset in target's local space; Awake
	/// derives distance and the angles from it.
	/// </summary>
	public Vector3 sourceOffset = Vector3.back;
	public Limits limits = Limits.None;
	/// <summary>
	/// x bounds beta (yaw) and y bounds alpha (pitch), both in degrees.
	/// </summary>
	public Vector2 minAngle = Vector2.one*-180;
	public Vector2 maxAngle = Vector2.one*180;
	public float minDistance = 1;
	public float maxDistance = 10;
	public float damping = 0.2f;
	/// <summary>
	/// The pixel rectangle that AdjustPanning fits the view into.
	/// </summary>
	public Rect screenArea;
	/// <summary>
	/// Checked in top-down GUI coordinates; a mouse press inside it starts a drag.
	/// </summary>
	public Rect dragArea;
	public Vector2 dragScale = Vector2.one;
	public float angularVelocityMultiplier = 0.1f;
	public float maxAngularVelocity = 90;
	
	#endregion
	
	#region PROTECTED MEMBERS
	
	protected bool isDragging = false;
	protected Vector2 dragStartPoint;
	protected Vector2 dragLastPoint;
	protected Vector2 dragStartAlphaBeta;
	protected Vector2 dragMinDelta;
	protected Vector2 dragMaxDelta;
	/// <summary>
	/// The angular velocity in radians per second, whose direction is the spin axis. It keeps
	/// turning the camera after a drag ends and decays according to damping.
	/// </summary>
	protected Vector3 w = Vector3.zero;
	protected bool inputEnabled;
	protected float distance;
	protected Vector3 offset;
	protected Quaternion r;
	protected float alpha;
	protected float beta;
	protected bool isInterpolating=false;
	protected float startTime;
	protected float endTime;
	protected float startDistance;
	protected float endDistance;
	protected float startAlpha;
	protected float endAlpha;
	protected float startBeta;
	protected float endBeta;
	protected Vector3 mixPosition;
	protected Quaternion mixRotation;
	protected float mixWeight;
	protected DALTETECVector3 noise;
	/// <summary>
	/// The TotalTime at which the current shake ends; -1 means no shake.
	/// </summary>
	protected float noiseTimer=-1;
	protected float noiseIntensity=1;
	protected float noiseDuration=1;
	protected bool noiseProgressive=false;
	
	[System.Flags]
	public enum Limits
	{
		None = 0,
		LimitOnX = 0x01 << 0,
		LimitOnY = 0x01 << 1,
		LimitOnXY = LimitOnX | LimitOnY,
			
	};
	
	#endregion
	
	#region PROPERTIES
	
	public bool IsDragging { get { return isDragging; } }
	public bool InputEnabled
	{
		get
		{
			return inputEnabled;
		}
		set
		{
			inputEnabled = value;
			if (!inputEnabled && isDragging)
				isDragging = false;
		}
	}

    public float Distance
    {
        get
        {
            return distance;
        }

        set
        {
			distance = Mathf.Clamp( value, minDistance, maxDistance);
			sourceOffset = offset * distance;

        }
    }
	
	public Vector3 AngularVelocity
	{
		get
		{
			return w;
		}
		set
		{
			w = value;
		}
	}
	
	public float Alpha { get { return alpha; } }
	public float Beta { get { return beta; } }
	
	#endregion
	
	#region PROTECTED METHODS
	
	/// <summary>
	/// Wraps the angle once into -180..180 before clamping it. For example, an eulerAngles value of
	/// 350 becomes -10 and is then held within min and max.
	/// </summary>
	protected float ClampAngle( float angle, float min, float max )
	{
		if (angle < -180) 
		{
			angle += 360;
		}
		if (angle > 180) 
		{
			angle -= 360;
		}
		
		return Mathf.Clamp (angle, min, max);
	}
	
	protected void UpdateDragging()
	{
		Vector3 prevOffset = offset;
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		
		// Vertical mouse travel drives alpha (pitch) and horizontal travel drives beta (yaw). Each
		// is scaled by dragScale and clamped to the deltas fixed in StartDragging.
		float deltaAlpha = Mathf.Clamp((dragLastPoint.y - dragStartPoint.y) * dragScale.y, dragMinDelta.x, dragMaxDelta.x);
		float deltaBeta = Mathf.Clamp((dragLastPoint.x - dragStartPoint.x) * dragScale.x, dragMinDelta.y, dragMaxDelta.y);
		offset = Quaternion.Euler(dragStartAlphaBeta.x + deltaAlpha, dragStartAlphaBeta.y + deltaBeta, 0) * Vector3.forward;
		
		// The axis runs from the previous direction to the new one, and the size is the step angle
		// per second times angularVelocityMultiplier. For example, a 2° step over 0.02 s with
		// multiplier 0.1 gives 2·0.1·0.01745/0.02 ≈ 0.17 rad/s. That spin carries on after
		// release.
		w = Vector3.Cross(prevOffset, offset).normalized;
		w *= Vector3.Angle(prevOffset, offset) * angularVelocityMultiplier * Mathf.Deg2Rad / deltaTime;
		
		sourceOffset = offset * distance;
	}
	
	protected void ClampSourceOffsetAndDistance()
	{
		distance = Mathf.Clamp(sourceOffset.magnitude, minDistance, maxDistance);
		offset = sourceOffset/distance;
		r = Quaternion.FromToRotation(Vector3.forward,offset);
		Vector3 angles = r.eulerAngles;
		// Pitch (Euler x) is limited by the y components of the angle bounds and yaw by the x
		// components, the same pairing used for dragging.
		alpha = ClampAngle(angles.x,minAngle.y,maxAngle.y);
		beta = ClampAngle(angles.y,minAngle.x,maxAngle.x);
		// The rotation and offset are rebuilt from the clamped angles.
		r = Quaternion.Euler(alpha,beta,0);
		offset = r * Vector3.forward;
		sourceOffset = offset*distance;
		
	}
	
	protected void StartDragging(Vector2 point)
	{
		isDragging = true;
		dragStartPoint = point;
		dragLastPoint = point;
		dragStartAlphaBeta = new Vector2(alpha,beta);
		// The allowed deltas are the distances from the current angles to the limits, and they
		// apply only on axes enabled in limits. For example, with alpha 20 and minAngle.y -30,
		// deltaAlpha cannot go below -50. Disabled axes are unbounded.
		dragMinDelta = new Vector2((limits&Limits.LimitOnY)!=0?minAngle.y-alpha:float.MinValue,(limits&Limits.LimitOnX)!=0?minAngle.x-beta:float.MinValue);
		dragMaxDelta = new Vector2((limits&Limits.LimitOnY)!=0?maxAngle.y-alpha:float.MaxValue,(limits&Limits.LimitOnX)!=0?maxAngle.x-beta:float.MaxValue);
		// Clears any spin left over from the previous release.
		w = Vector3.zero;
	}
	
	protected void ContinueDragging(Vector2 point)
	{
		dragLastPoint = point;
	}
	
	protected void EndDragging(Vector2 point)
	{
		dragLastPoint = point;
		UpdateDragging();
		isDragging = false;
	}
	
	protected void UpdateInputs()
	{
		if(!isDragging && Input.GetMouseButtonDown(0))
		{
			// Input.mousePosition measures y up from the bottom, so y is flipped to match
			// dragArea's top-down coordinates.
			if(dragArea.Contains(new Vector2(Input.mousePosition.x, Screen.height-Input.mousePosition.y)))
			{
				StartDragging(Input.mousePosition);
			}
		}
		
		if(isDragging)
		{
			if(Input.GetMouseButtonUp(0))
			{
				EndDragging(Input.mousePosition);
			}
			else
			{
				ContinueDragging(Input.mousePosition);
			}
		}
	}
	
	/// <summary>
	/// Moves the camera back so that the half-size visible at the target distance grows to the
	/// requested size, then slides it sideways and vertically so the view lines up with screenArea.
	/// When screenArea covers the camera's whole viewport, the ratios are 1, ra and rb are 0 and
	/// the camera does not move.
	/// </summary>
	protected void AdjustPanning()
	{
		// tanHalfFOV scales vertical size and tanHalfFOVx the horizontal one.
		float fovRad = camera.fieldOfView * 0.5f * Mathf.Deg2Rad;
		float tanHalfFOV = Mathf.Tan(fovRad); 
		float tanHalfFOVx = camera.aspect * tanHalfFOV;
		
		float height = tanHalfFOV * distance;
		float width = camera.aspect * height;
		float dstHeight = height * camera.pixelWidth / screenArea.width;
		float dstWidth = width * camera.pixelHeight / screenArea.height;
		
		// ra and rb are how far back along forward the camera must move to widen the visible
		// half-width or half-height to its target. The larger one is applied, and the other size
		// is rederived from the aspect ratio.
		float ra = (dstWidth - width) / tanHalfFOVx;
		float rb = (dstHeight - height) / tanHalfFOV;
		
		if (rb >= ra)
		{
			dstWidth = camera.aspect * dstHeight;
			this.transform.position -= this.transform.forward * rb;
		}
		else 
		{
			dstHeight = dstWidth / camera.aspect;
			this.transform.position -= this.transform.forward * ra;
		}
		
		// These hold minus half the screen margin around screenArea. The Epsilon tests below avoid
		// dividing by zero when screenArea spans the full width or height.
		float scrW = -(Screen.width-screenArea.width)*0.5f;
		float scrH = -(Screen.height-screenArea.height)*0.5f;
		
		
		this.transform.position += this.transform.right * (dstWidth - width) * (1 + (Mathf.Abs(scrW)>float.Epsilon?screenArea.x/scrW:0));
		this.transform.position -= this.transform.up * (dstHeight - height) * (1 + (Mathf.Abs(scrH)>float.Epsilon?screenArea.y/scrH:0));
	}
	
	protected void UpdateInterpolation()
	{
		float time = TimeManager.Instance.MasterSource.TotalTime;
		// The elapsed time is clamped to 0..duration and then eased into a 0..1 weight.
		float f = Mathf.Max( 0, Mathf.Min(endTime, time)-startTime);
		f = DALTETECEasing.EaseInOutQuad(f, 0, 1, endTime-startTime);
		
		// During a drag only the distance interpolates, while the angles follow the mouse.
		if(!isDragging)
		{
			alpha = Mathf.Lerp(startAlpha, endAlpha, f);
			beta = Mathf.Lerp(startBeta, endBeta, f);
			r = Quaternion.Euler(alpha,beta,0);
			offset = r * Vector3.forward;
		}
		distance = Mathf.Lerp(startDistance, endDistance, f);
		sourceOffset = offset*distance;
		
		if(time >= endTime)
		{
			isInterpolating = false;
		}
	}
	
	#endregion
	
	#region PUBLIC METHODS
	
	public void ResetDragging()
	{
		isDragging = false;
		w = Vector3.zero;
	}
	
	public void ResetSourceOffset(Vector3 newSourceOffset)
	{
		sourceOffset = newSourceOffset;
		ClampSourceOffsetAndDistance();
	}
	
	/// <summary>
	/// Starts an eased move from the current pose to the clamped target pose. It clears the spin,
	/// and FixedUpdate runs the interpolation instead of inertia until endTime.
	/// </summary>
	public void InterpolateTo(float newDistance, float newAlpha, float newBeta, float duration)
	{
		isInterpolating = true;
		startTime = TimeManager.Instance.MasterSource.TotalTime;
		endTime = startTime +duration;
		startAlpha = alpha;
		endAlpha = Mathf.Clamp(newAlpha,minAngle.y,maxAngle.y);
		startBeta = beta;
		endBeta = Mathf.Clamp(newBeta,minAngle.x,maxAngle.x);
		startDistance = distance;
		endDistance = Mathf.Clamp(newDistance,minDistance,maxDistance);
		w = Vector3.zero;
	}
	
	/// <summary>
	/// Sets the clamped pose at once, without starting an interpolation.
	/// </summary>
	public void InterpolateImmediateTo(float newDistance, float newAlpha, float newBeta, float duration)
	{
		endAlpha = Mathf.Clamp(newAlpha,minAngle.y,maxAngle.y);
		endBeta = Mathf.Clamp(newBeta,minAngle.x,maxAngle.x);
		endDistance = Mathf.Clamp(newDistance,minDistance,maxDistance);
		alpha = endAlpha;
		beta = endBeta;
		distance = endDistance;
		r = Quaternion.Euler(alpha,beta,0);
		offset = r * Vector3.forward;
		sourceOffset = offset*distance;
		w = Vector3.zero;
		
	}
	
	/// <summary>
	/// Each FixedUpdate blends the final pose toward this position and rotation by weight, clamped
	/// to 0..1, until UndoMix; a weight of 0.5 lands halfway.
	/// </summary>
	public void MixWith(Vector3 position, Quaternion rotation, float weight)
	{
		mixPosition = position;
		mixRotation = rotation;
		mixWeight = Mathf.Clamp01(weight);
	}
	
	public void UndoMix()
	{
		mixWeight = 0;
	}
	
	#endregion
	
	#region UNITY CALLS
	
	public void Awake()
	{
		inputEnabled = true;
			
		// Converts the inspector sourceOffset into distance, angles and r before the first
		// FixedUpdate.
		ClampSourceOffsetAndDistance();
	}
	
	/// <summary>
	/// The mouse is read every frame, so a press or release in a frame without a physics step is
	/// not missed.
	/// </summary>
	void Update()
	{
		if(null==target)
			return;
		
		if(inputEnabled)
			UpdateInputs();
	}
	
	void FixedUpdate()
	{
		if(null==target)
			return;
		
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		
		if(isDragging)
		{
			UpdateDragging();
		}
		else if (!isInterpolating)
		{
			// This is the quaternion derivative ½·(w,0)·r, taken as one Euler step and then
			// renormalized, so r turns by about |w|·dt radians about w.
			Quaternion q = new Quaternion(w.x, w.y, w.z, 0) * r;
			float halfStep = deltaTime * 0.5f;
			r.x += q.x * halfStep;
			r.y += q.y * halfStep;
			r.z += q.z * halfStep;
			r.w += q.w * halfStep;
			float mag = r.x * r.x + r.y * r.y + r.z * r.z + r.w * r.w;
			if (mag > float.Epsilon)
			{
				mag = 1f / Mathf.Sqrt(mag);
				r.x *= mag;
				r.y *= mag;
				r.z *= mag;
				r.w *= mag;
			}
			
			offset = r * Vector3.forward;
			sourceOffset = offset*distance;
			
			// damping is the fraction lost per second: with 0.2, w falls to 0.8 of its value after
			// one second whatever the step size.
			w *= Mathf.Pow(1f-Mathf.Clamp01(damping), deltaTime);
			// Snaps a negligible spin to zero so the camera comes to rest.
			if(Vector3.Dot(w,w)<float.Epsilon)
				w = Vector3.zero;
		}
		
		if(isInterpolating)
		{
			UpdateInterpolation();
		}
		
		// Runs after every branch, so the distance and angle limits hold whichever path changed r
		// or sourceOffset.
		ClampSourceOffsetAndDistance();

		bool noiseActive = false;
		float timerNoise = TimeManager.Instance.MasterSource.TotalTime;
		// The shake stays active while TotalTime has not yet passed noiseTimer.
		if( timerNoise - noiseTimer <= 0)
		{
			noiseActive = true;
				
		}
		if(noiseActive)
		{
			float noiseDimention = 1;
			if(noiseProgressive)
			{
				// A progressive shake fades linearly with the time remaining, from 1 at its start
				// to 0 at noiseTimer.
				noiseDimention = (noiseTimer-timerNoise)/noiseDuration;
			}
			
			DALTETECVector3 newNoise = new DALTETECVector3();
			
			newNoise.x = UnityEngine.Random.Range(-noiseIntensity, noiseIntensity);
			newNoise.y = UnityEngine.Random.Range(-noiseIntensity, noiseIntensity);
			newNoise.z = UnityEngine.Random.Range(-noiseIntensity, noiseIntensity);
			
			newNoise*=noiseDimention;
			
			// The noise eases toward a fresh random target at rate 3 per second, or toward zero at
			// rate 5 once the shake is over. Min caps the blend factor at 1.
			noise = DALTETECVector3.Lerp(noise, newNoise, DALTETECMath.Min(deltaTime*3, 1));
		}else
		{
			
			noise = DALTETECVector3.Lerp(noise, new DALTETECVector3(),  DALTETECMath.Min(deltaTime*5, 1));
		}
		
		transform.position = target.TransformPoint(pivotOffset+sourceOffset);
		// Noise only shifts the look-at point, so a shake turns the camera rather than moving it.
		transform.LookAt(target.TransformPoint(targetOffset)+ (Vector3)noise, Vector3.up);

		AdjustPanning();
		
		if( mixWeight > float.Epsilon)
		{
			transform.position = Vector3.Lerp(transform.position, mixPosition, mixWeight);
			transform.rotation = Quaternion.Slerp(transform.rotation, mixRotation, mixWeight);
		}

		Vector3 cameraPos = transform.position;
		// Keeps the camera at least 0.16 above world y = 0.
		cameraPos.y = Mathf.Max(cameraPos.y, 0.16f);
		transform.position = cameraPos;
		
	}

	public void StartCamShake(GameCamera.ShakeData _shakeData)
	{

		// A new shake is ignored only when it starts before the current one ends and is weaker; an
		// equal or stronger shake replaces it.
		if (_shakeData.time - noiseTimer < 0 && _shakeData.intensity < noiseIntensity)
			return;

		noiseTimer = _shakeData.time + _shakeData.duration;
		noiseIntensity = _shakeData.intensity;
		noiseProgressive = _shakeData.progressive;
		noiseDuration = _shakeData.duration;

	}
	

	
	#endregion
}
