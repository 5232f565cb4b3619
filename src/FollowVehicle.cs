/*
 * Keeps a camera behind the player's vehicle during the FollowVehicle state of the camera state
 * machine. OnFollowVehicleEnter finds the vehicle and its track data, and OnFollowVehicleExec can
 * do nothing until that has happened. Each step, Exec builds a frame from three wheel positions
 * and may turn it back toward the track tangent. It then eases pitch, yaw, roll, distance and side
 * offset toward targets taken from the vehicle's speed, and places and aims the transform. Shake
 * noise, a slow-motion focus on crashes, the field of view and an optional blend from a saved pose
 * are applied on top. Race and level events move the source and target offsets through
 * SetupCamInterp, which Exec advances over time.
 */
using UnityEngine;

using DALTETEC.Core;
using DALTETEC.Core.FSM;

using DALTETEC.Physics;
using DALTETEC.Math;

using FSM;
using FSM.Core;

public class FollowVehicle : MonoBehaviour {
	/**
	 *  The game Manager
	 */
	protected DD_GameManager gameManager;
	
	/// <summary>
	/// Pivot position in the wheel-based frame; Exec lowers its z by up to 1.25 when the frame
	/// turns too far from the track tangent.
	/// </summary>
	public Vector3 pivotOffset = new DALTETECVector3(0f, 0f, 1.55f);
	
	public VehiclePhysics vehicle;
	public VehicleTrackData trackData;
	
	/// <summary>
	/// pitchValue is the angle by which the forward axis is turned about v1; it moves toward
	/// pitchValueTo at 0.25 per second.
	/// </summary>
	protected float pitchValue = 1f, pitchValueTo;
	public float yawMultiplier = 0.07875f;
	public float latOffsetMult = 0.0135f; protected float latOffsetMultOrig;
	public float rollMultiplier = -12.5f;
	/// <summary>
	/// offsetMaxSpeed caps the forward speed that feeds the distance formula in Exec.
	/// </summary>
	public float offsetBase = 0.95f, offsetMultiplier = 0.018f, offsetMaxSpeed = 205f * VehicleUtils.ToMetersPerSecs;

	public float fovBase = 45f, fovSpeedMult = 0.4f;
	public bool tokenOrientation = true;

	protected float rollValue = 0.1f;
	protected float yawAngle, rollAngle;
	protected float latOffset;
	protected float offset = 1f;
	protected DALTETECQuaternion prevRotation;
	/// <summary>
	/// Set by OnFollowVehicleEnter so the next Exec copies the rotation without smoothing and
	/// accepts the track tangent even when it is near zero.
	/// </summary>
	protected bool firstFrame = true;
	
	protected bool raceStarted = false;
	
	/// <summary>
	/// 0.45π, about 81 degrees: the largest angle allowed between a frame axis and the track
	/// tangent before the frame is turned back.
	/// </summary>
	public static float MaxAngle = DALTETECMath.PI * 0.45f;
	
	/**
	 * The vector3 to manage the noise (like an earthquake)
	 */
	protected DALTETECVector3 noise = new DALTETECVector3();
	/**
	 * The time to stop the noise 
	 */
	protected float noiseTimer = -1f;
	/**
	 * The intensity of the noise
	 */ 
	protected float noiseIntensity = 1f;
	/**
	 * The duration of the noise
	 */
	protected float noiseDuration = 1f;
	/**
	 * true if the noise has to progress
	 */
	protected bool noiseProgressive = false;
	
	/**
	 * If the player is boosting
	 */
	protected bool isUsingTurbo = false;
	
	/**
	 * The vector to manage the rotation of the camera.
	 */
	protected DALTETECVector3 tokenTangent;
	
	/// <summary>
	/// Captured by Init; ResetCamInterp, ReturnToFollowCam and OnStartRace ease back to these.
	/// </summary>
	public Vector3 origSourceOffset, origTargetOffset;
	public Vector3 sourceOffset, targetOffset;
	
	protected float _fieldOfView = 50f;
	
	/**
	 * The gameObject of the crash.
	 */
	protected GameObject crashObject = null;
	/**
	 * The timer du crash
	 */
	protected float crashTimer = -1f;
	
	/// <summary>
	/// Start time of the blend from the saved pose camIntPos/camIntRot; -1 means no blend.
	/// </summary>
	protected float startIntTime = -1f;
	
	protected float intTimeLenght;
	
	protected Vector3 camIntPos;
	protected Quaternion camIntRot;
	
	/// <summary>
	/// Start time of the offset interpolation that Exec advances; -1 means none is running.
	/// </summary>
	protected float _camInterpTimer = -1f;
	protected float _camInterpTimeLength;
	protected DALTETECVector3 _camInterpSource, _camInterpTarget;
	protected DALTETECVector3 _camInterpSourceStart, _camInterpTargetStart;
	
	/**
	 * For the antiwall thing
	 */
	protected float antiWall = 1f;
	
	/// <summary>
	/// Takes the current offsets as the originals. GameCamera.OnLevelStarted calls this right after
	/// applying setup 0, so the originals become that setup's offsets.
	/// </summary>
	public void Init() {
		origSourceOffset = sourceOffset;
		origTargetOffset = targetOffset;
		
		sourceOffset = origSourceOffset;
		targetOffset = origTargetOffset;
		
		pitchValueTo = pitchValue;
		
		latOffsetMultOrig = latOffsetMult;
	}
	
	void Awake() {
		raceStarted = false;
		Init();
	}
	
	public void SetPitchValueTo(float value) {
		pitchValueTo = value;
	}
	
	/// <summary>
	/// If timeLength is below float.Epsilon, the offsets jump at once and any running interpolation
	/// is cancelled. Otherwise the current offsets become the start values and Exec blends linearly
	/// from them. For example, time 10 and length 2 give the halfway offsets at time 11.
	/// </summary>
	public void SetupCamInterp(DALTETECVector3 source, DALTETECVector3 target, float time, float timeLength) {
		if(timeLength < float.Epsilon) {
			sourceOffset = source;
			targetOffset = target;
			_camInterpTimer = -1f;
		} else {
			_camInterpTimer = time;
			_camInterpTimeLength = timeLength;
			
			_camInterpSource = source;
			_camInterpTarget = target;
			
			_camInterpSourceStart = sourceOffset;
			_camInterpTargetStart = targetOffset;
		}
	}
	
	/// <summary>
	/// Works like SetupCamInterp aimed at the original offsets, but always starts a timed
	/// interpolation.
	/// </summary>
	public void ResetCamInterp(float time, float timeLength) {
		_camInterpTimer = time;
		_camInterpTimeLength = timeLength;
		
		_camInterpSource = origSourceOffset;
		_camInterpTarget = origTargetOffset;
		
		_camInterpSourceStart = sourceOffset;
		_camInterpTargetStart = targetOffset;
	}
	
	/**
	 * Start Cam shake to make some effect on the camera
	 * @param _shakeData The start time, duration, intensity and progression of the noise.
	 */
	public void StartCamShake(GameCamera.ShakeData _shakeData) {
		// A new shake is ignored only if it starts before the current one ends and is weaker;
		// otherwise it replaces it. For example, if the current shake ends at 12 with intensity 2,
		// a shake at 11 with intensity 1 is dropped, while one with intensity 3 takes over.
		if ((_shakeData.time - noiseTimer) < 0f && (_shakeData.intensity < noiseIntensity)) {
			return;
		} else {
			noiseTimer = _shakeData.time + _shakeData.duration;
			noiseIntensity = _shakeData.intensity;
			noiseProgressive = _shakeData.progressive;
			noiseDuration = _shakeData.duration;
		}
	}
	
	
	/**
	 * Interp the camera with position and rotation on the followCam position
	 * @param time The starting time
	 * @param timeLenght The length of the interpolation
	 */
	public void ReturnToFollowCamWithInterp(float time, float timeLenght)
	{
		startIntTime = time;
		// Saves the camera's present world pose; Exec blends from it to the computed pose over
		// intTimeLenght.
		camIntPos = gameObject.camera.transform.position;
		camIntRot = gameObject.camera.transform.rotation;
		
		intTimeLenght = timeLenght;
		
		Debug.Log("ReturnToFollowCamWithInterp");
	}
	
	/**
	 * The up function to go back to follow position with sourceOffset and targetOffset
	 * @param time The starting time of the interpolation
	 * @param timeLenght The lenght of the interpolation
	 */
	public void ReturnToFollowCam(float time, float timeLenght)
	{
		// Expresses the camera's present offset in the vehicle's local axes, so the interpolation
		// starts where the camera actually is.
		sourceOffset = vehicle.gameObject.transform.InverseTransformDirection(gameObject.transform.position - vehicle.gameObject.transform.position);
		
		SetupCamInterp(origSourceOffset, origTargetOffset, time, timeLenght);
		
		Debug.Log("ReturnToFollowCamWithInterp");
	}
	
	/**
	 * When the STM sate is OnFollowVehicleEnter
	 * @param self The current state
	 * @param time The time
	 */
	public void OnFollowVehicleEnter(FiniteStateMachine.FSMObject self, float time) {
		Debug.Log("OnFollowVehicleEnter");
		
		// Exec returns early while vehicle is null, so these lookups are what enable following.
		vehicle = GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<VehiclePhysics>();
		trackData = vehicle.gameObject.GetComponent<VehicleTrackData>();
		
		yawAngle = rollAngle = 0f;
		offset = offsetBase;
		latOffset = 0f;
		
		firstFrame = true;
		
		gameObject.camera.fieldOfView = 45f;
		
		crashObject = null;
		
		startIntTime = -1f;
		
		isUsingTurbo = false;
	}
	
	/**
	 * When the STM sate is OnFollowVehicleExec
	 * @param self The current state
	 * @param time The time
	 */
	public void OnFollowVehicleExec(FiniteStateMachine.FSMObject self, float time) {
		if(null == vehicle) return;
		
		// All smoothing here uses the fixed step; the field of view further down uses the master
		// time source's delta instead.
		float dt = Time.fixedDeltaTime;
		
		if(_camInterpTimer != -1f) {
			// The ratio is clamped to 1, and reaching it clears the timer so the offsets rest at
			// the targets.
			float ratio = (time - _camInterpTimer) / _camInterpTimeLength;
			if(ratio > 1f) ratio = 1f;
			
			sourceOffset = _camInterpSourceStart + (_camInterpSource - _camInterpSourceStart) * ratio;
			targetOffset = _camInterpTargetStart + (_camInterpTarget - _camInterpTargetStart) * ratio;
			
			
			if(ratio == 1f) _camInterpTimer = -1f;
		}
		
		// v1 runs from wheel 2 to wheel 0 and v2 from wheel 2 to wheel 3; both are normalized to
		// serve as frame directions.
		DALTETECVector3 wp1 = vehicle.GetWheelPositionPrecomputed(0);
		DALTETECVector3 wp2 = vehicle.GetWheelPositionPrecomputed(2);
		DALTETECVector3 wp3 = vehicle.GetWheelPositionPrecomputed(3);
		DALTETECVector3 v1 = (wp1 - wp2);
		DALTETECVector3 v2 = (wp3 - wp2);
		v1.Normalize();
		v2.Normalize();

		// Removes the vertical part of v2 so the frame's x axis stays horizontal; if v2 is almost
		// vertical, v1 × up is used instead.
		DALTETECVector3 v3 = (v2 - DALTETECVector3.Dot(v2, DALTETECVector3.up) * DALTETECVector3.up);
		if(v3.sqrMagnitude < DALTETECMath.SqrEpsilon) {
			v3 = DALTETECVector3.Cross(v1, DALTETECVector3.up);
		}
		v3.Normalize();
		// v4 becomes the frame's x axis, and v5 = v4 × up is the horizontal forward.
		DALTETECVector3 v4 = DALTETECVector3.Rotate(v3, v2, rollValue);
		DALTETECVector3 v5 = DALTETECVector3.Cross(v4, DALTETECVector3.up);
		v5.Normalize();

		DALTETECVector3 localPivotOffset = pivotOffset; // compute the position of the camera in its local space
		
		if(null != trackData && tokenOrientation) {
			// Keeps the previous tangent when the current one is near zero, except on the first
			// frame.
			if(firstFrame || trackData.TokenTangent.sqrMagnitude > DALTETECMath.SqrEpsilon) {
				tokenTangent = trackData.TokenTangent;
			}
	        // These are the 2D dot and cross products in the xz plane, so ang0 is the signed angle
	        // from the tangent to v1, and ang1 the angle to v5.
	        float a0x = tokenTangent.x * v1.x + tokenTangent.z * v1.z;
	        float a0y = tokenTangent.x * v1.z - tokenTangent.z * v1.x;
	        float a1x = tokenTangent.x * v5.x + tokenTangent.z * v5.z;
	        float a1y = tokenTangent.x * v5.z - tokenTangent.z * v5.x;
	        float ang0 = DALTETECMath.Atan2(a0y, a0x);
	        float ang1 = DALTETECMath.Atan2(a1y, a1x);
	        float b = 0f;
	        float d = 0f;
			DALTETECQuaternion q1 = new DALTETECQuaternion(0f, 0f, 0f, 1f);
			DALTETECQuaternion q2 = new DALTETECQuaternion(0f, 0f, 0f, 1f);
	        // d grows from 0 to 1 as |ang0| goes from MaxAngle to π. For example, |ang0| = 0.725π
	        // gives d = 0.275/0.55 = 0.5, so the pivot z drops by 0.625.
	        if(ang0 > MaxAngle || ang0 < -MaxAngle) {
				d = (DALTETECMath.Abs(ang0) - MaxAngle) / (DALTETECMath.PI - MaxAngle);
	            
				// b is the distance to π. Within MaxAngle of π, the angle is pushed further out
				// before MaxAngle is taken off. For example, ang0 = 2.0 gives b ≈ 1.14 and ang0 ≈
				// 2.27, which leaves ≈ 0.86 rad, applied as a y-axis rotation.
				b = DALTETECMath.PI - DALTETECMath.Abs(ang0);
				if(b < MaxAngle) {
					if(ang0 < 0f) {
						ang0 -= MaxAngle - b;
					} else {
						ang0 += MaxAngle - b;
					}
				}
					
	            ang0 = ang0 < 0f ? ang0 + MaxAngle : ang0 - MaxAngle;
				ang0 *= .5f;
				q1.y = DALTETECMath.Sin(ang0);
				q1.w = DALTETECMath.Cos(ang0);
				q1.Normalize();
	        }
	        // Same correction for v5; d keeps the larger of the two overshoots.
	        if(ang1 > MaxAngle || ang1 < -MaxAngle) {
				d = DALTETECMath.Max(d, (DALTETECMath.Abs(ang1) - MaxAngle) / (DALTETECMath.PI - MaxAngle));
				b = DALTETECMath.PI - DALTETECMath.Abs(ang1);
				if(b < MaxAngle) {
					if(ang1 < 0f) {
						ang1 -= MaxAngle - b;
					} else {
						ang1 += MaxAngle - b;
					}
				}
				
	            ang1 = ang1 < 0f ? ang1 + MaxAngle : ang1 - MaxAngle;
				ang1 *= .5f;
				q2.y = DALTETECMath.Sin(ang1);
				q2.w = DALTETECMath.Cos(ang1);
				q2.Normalize();
	        }
			localPivotOffset.z -= d * 1.25f;
			q1.Rotate(v1, out v1);
			q2.Rotate(v5, out v5);
			// The x axis is turned by the rotation halfway between the two corrections.
			q1 = DALTETECQuaternion.Slerp(q1, q2, .5f);
			q1.Rotate(v4, out v4);
		}

		pitchValue = Mathf.MoveTowards(pitchValue, pitchValueTo, dt * 0.25f);

		// The frame axes are v4, newForward × v4 and v5 pitched about v1.
		DALTETECVector3 newForward = DALTETECVector3.Rotate(v5, v1, pitchValue);
		DALTETECVector3 newUp = DALTETECVector3.Cross(newForward, v4);
		
		DALTETECMatrix4x4 matrix = new DALTETECMatrix4x4();
		matrix.xAxis = v4;
		matrix.yAxis = newUp;
		matrix.zAxis = newForward;
		
		// compute the camera's position
		DALTETECVector3 newPos = matrix.MultiplyVector(localPivotOffset) + .5f * (wp1 + wp3);
		matrix.position = newPos;
		// compute the camera's rotation
		DALTETECQuaternion newRot = matrix.rotation;
		
		if(firstFrame) {
			// if it is the first frame then copy the orientation (no interpolation done)
			prevRotation = newRot;
		} else {
			// make sure that no "shortest route" problem occurs
			newRot = DALTETECQuaternion.Slerp(prevRotation, newRot, DALTETECMath.Min(dt * 8f, 1f));
			prevRotation = newRot;
			matrix.rotation = newRot;
		}
		
		DALTETECVector3 velocity = vehicle.Velocity; // speed of the vehicle
		// Velocity is split along the frame's side and forward axes; the yaw, roll, distance and
		// side-offset targets below all come from these two values.
		float lateralSpeed = DALTETECVector3.Dot(velocity, v4);
		float frontSpeed = DALTETECVector3.Dot(velocity, newForward);
		
		// compute the yawAngle of the car
		// the sign ( * -1 ) is because Unity3D IS LEFT HANDED !!!!!!!!!!
		float newYaw = lateralSpeed * yawMultiplier * -1;
		
		// Exponential easing rates per second: yaw 2.5, roll 8, distance 8, side offset 2.
		yawAngle += (newYaw - yawAngle) * DALTETECMath.Min(1f, dt * 2.5f);
		
		// compute the rollAngle of the car
		float newRoll = lateralSpeed * rollMultiplier;
		
		rollAngle += (newRoll - rollAngle) * DALTETECMath.Min(1f, dt * 8f);
		
		// With the defaults, a forward speed of 20 gives 0.95 + 20*0.018*2.5 = 1.85.
		float newOffset = offsetBase + DALTETECMath.Abs(DALTETECMath.Min(frontSpeed, offsetMaxSpeed)) * offsetMultiplier * 2.5f;
		offset += (newOffset - offset) * DALTETECMath.Min(1f, dt * 8f);
		
		float newLat = lateralSpeed * -latOffsetMult;
		latOffset += (newLat - latOffset) * DALTETECMath.Min(1f, dt * 2f);
		
		// Adding up*(y*offsetDty) to targetOffset scales its height by offset; the source's
		// forward component is scaled the same way.
		float offsetDty = (offset - 1f);
		
		// targetOffset
		DALTETECVector3 newTargetOffset = DALTETECVector3.up * (DALTETECVector3.Dot(targetOffset, DALTETECVector3.up) * offsetDty);
		newTargetOffset.IncrementBy(targetOffset);
		// Multiplying by the full matrix includes its position, so this is a world point for
		// LookAt.
		newTargetOffset = matrix * newTargetOffset;
		
		/// antiwall
		float antiWallTarget = 0f;
		// Active only after the race starts, not with setup 1 and not with the back camera. The
		// weight depends on horizontal distance from the world origin: 74 gives 0 and 77 gives 1.
		if(raceStarted && GameCamera.Instance.CurrentCam != 1 && !GameCamera.Instance.BackCamOn) {
			
			Vector3 pos = transform.position;
			pos.y = 0;
			antiWallTarget = Mathf.Clamp01((pos.magnitude - 74f)/3f );
		}
		
		antiWall = Mathf.MoveTowards(antiWall, antiWallTarget, dt * 0.75f);
		
		// source offset
		Vector3 newSourceOffsetLight = new Vector3(sourceOffset.x, sourceOffset.y + antiWall * 1.5f, sourceOffset.z);
		DALTETECVector3 newSourceOffset = DALTETECVector3.forward * (DALTETECVector3.Dot(newSourceOffsetLight, DALTETECVector3.forward) * offsetDty);
		newSourceOffset.IncrementBy(newSourceOffsetLight);
		// The side offset is added after scaling, so offset does not affect it.
		newSourceOffset.x += latOffset;
		
		// compute quaternion and compute the final position
		DALTETECQuaternion orientation = DALTETECQuaternion.AngleAxis(yawAngle, DALTETECVector3.up) * newRot;
		newPos += orientation * newSourceOffset;
		
		// After this call, orientation serves only as the up vector given to LookAt.
		orientation.SetAngleAxis(rollAngle, newForward);
		
		bool isCrashing = false;
		if((time - noiseTimer) <= 0f) {
			/** Crash noise **/
			isCrashing = true;
		}
		if(isCrashing) {
			float intensityRatio = 1f;
			if(noiseProgressive) {
				// Fades linearly from 1 at the start to 0 at the end; a 2 s shake ending at 12
				// gives 0.5 at time 11.
				intensityRatio = (noiseTimer - time) / noiseDuration;
			}
			
			DALTETECVector3 newNoise = new DALTETECVector3();
			newNoise.x = Random.Range(-noiseIntensity, noiseIntensity);
			newNoise.y = Random.Range(-noiseIntensity, noiseIntensity);
			newNoise.z = Random.Range(-noiseIntensity, noiseIntensity);
			
			newNoise *= intensityRatio;
			
			// Noise eases toward a fresh random vector at rate 3 while shaking, and decays toward
			// zero at rate 5 otherwise.
			noise = DALTETECVector3.Lerp(noise, newNoise, DALTETECMath.Min(dt * 3f, 1f));
			
		} else {
			/** Turbo shake **/
			if(isUsingTurbo) {
				// While boosting, each step outside a shake starts a 0.5 s shake of 0.025 ×
				// forward speed, capped at 15. It goes through GameCamera, which sends it back to
				// StartCamShake on this object.
				float turboShakeIntensity = frontSpeed * 0.025f;
				
				if(turboShakeIntensity > 15f)
					turboShakeIntensity = 15f;
				
				GameCamera.ShakeData newShakeData = new GameCamera.ShakeData(
					time, 0.5f,
					turboShakeIntensity,
					false
				);
				GameCamera.Instance.StartShake(newShakeData);
			}
			noise = DALTETECVector3.Lerp(noise, new DALTETECVector3(), DALTETECMath.Min(dt * 5f, 1f));
		}
		
		transform.position = newPos;
		// Noise moves only the look target, not the position.
		transform.LookAt(newTargetOffset + noise, orientation * DALTETECVector3.up);

		VehiclePhysics playerVehicule = vehicle.GetComponent<VehiclePhysics>();

		// Nitro power above zero adds 8 to the target field of view.
		float fovNow = fovBase + fovSpeedMult * frontSpeed;
		if(playerVehicule.EngineNitroPower > 0f) fovNow += 8f;
		if(null != crashObject) {
			
			/***** Rallenty lors d'un crash spectaculaire *****/
			float ratio = (time - crashTimer) * 2f;
			if(ratio > 1f) {
				crashObject = null;
				LevelRoot.Instance.BroadcastMessage("StopRallenty", SendMessageOptions.DontRequireReceiver);
				
			} else {
				if(ratio < 0.5f) {
					ratio *= 2f;
				} else {
					ratio = (1f - ratio) * 2f;
				}
				
				Vector3 newSource = transform.position - crashObject.transform.position;
				newSource.y = 0f;
				// angleWeight is 1 when looking straight at the crash and 0 at 75 degrees or more.
				// The goal moves the camera away from the crash by 0.05 per unit of distance, up
				// to 1 unit.
				float angleWeight = Mathf.Abs(Vector3.Angle(transform.forward, -newSource))/75f;
				angleWeight = 1f - Mathf.Clamp01(angleWeight);				
				float normWeight = Mathf.Min(newSource.magnitude*0.05f,1f);
				Vector3 goalPosition = transform.position + newSource.normalized*normWeight;
				
				transform.position = Vector3.Lerp(transform.position, goalPosition, ratio); 
				
				
				Quaternion originalRotation = transform.rotation; 
				
				transform.LookAt(crashObject.transform.position, DALTETECVector3.up);
				
				// The turn toward the crash is limited to 90% of ratio, scaled by how directly the
				// camera already faces it.
				originalRotation = Quaternion.Slerp(originalRotation, transform.rotation, ratio * 0.9f * angleWeight); 
				
				transform.rotation = originalRotation;
				
				fovNow = 68f;
				// Moving the start time later holds the slow motion until the camera is turned
				// toward the crash.
				if(angleWeight < float.Epsilon) {
					/* On n'a pas fini le rallenty tant qu'on ne regarde pas l'objet */
					crashTimer += dt;
				}
				
				
				// Sent every step; the value runs from 1.0 at ratio 0 down to 0.15 at the peak.
				LevelRoot.Instance.BroadcastMessage(
					"BeginRallenty",
					new RallentyManager.RallentyData(0.15f + (1f - ratio) * 0.85f, 0f), // Min time + time express in parameter
					SendMessageOptions.DontRequireReceiver
				);
			}
		} 
		
		// Eases at rate 4 per second using the master time source, clamped to 45 to 95.
		_fieldOfView = Mathf.Clamp(_fieldOfView + (fovNow - _fieldOfView) * TimeManager.Instance.MasterSource.DeltaTime * 4f, 45f, 95f);
		gameObject.camera.fieldOfView = _fieldOfView;
		
		/**
		 * Interp the camera if startIntTime is diff of -1
		 */
		if(startIntTime != -1f) {
			// At ratio 0 the saved pose is used and at 1 the computed one; passing 1 ends the
			// blend.
			float ration = ((time - startIntTime) / intTimeLenght);
		
			if(ration > 1f) {
				ration = 1f;
				
				startIntTime = -1f;
			}
				
			if(ration <= 1f) {
				transform.position = Vector3.Lerp( camIntPos, transform.position, ration );
				transform.rotation = Quaternion.Slerp( camIntRot, transform.rotation, ration );
			}
		}
		
		firstFrame = false;		
	}

	/**
	 * When the STM sate is OnFollowVehicleExit
	 * @param self The current state
	 * @param time The time
	 */
	public void OnFollowVehicleExit(FiniteStateMachine.FSMObject self, float time) {
		// Clears the crash focus and stops slow motion so neither carries into the next state.
		crashObject = null;
		LevelRoot.Instance.BroadcastMessage("StopRallenty", SendMessageOptions.DontRequireReceiver);
	}

	/**
	 * When a crash occur, this function work the crash.
	 * It lauchs a rallenty if the camera face the crash
	 * @param g The Object
	 */
	public void OnSpectacularCrash(GameObject g) {
		// Crashes are handled only during the Race game state and while the camera is following.
		if(gameManager.GameState != DD_GameManager.GameStates.Race) {
			return;
		}
		
		if(GameCamera.Instance.State != (int)GameCamera.States.FollowVehicle) {
			return;
		}
		
		Rigidbody r = g.GetComponentInChildren<Rigidbody>();
		Vector3 d = r.transform.position - gameObject.camera.transform.position;

		// The crash must lie more than 5 units ahead along the camera's forward.
		float dot = Vector3.Dot(d, gameObject.camera.transform.forward);
		
		// The value lies in 0 to 99, so the test passes for 99 of 100 draws.
		int rando = Random.Range(0, 100);
		
		if(rando > 0 && dot > 5f) {

			crashObject = r.gameObject;
			// Taken from the master TotalTime and compared in Exec with its time argument.
			crashTimer = TimeManager.Instance.MasterSource.TotalTime;
			
			DepthOfFieldController.DepthOfFieldEffectData __dofData = new DepthOfFieldController.DepthOfFieldEffectData();
				
			__dofData.startTime 	= crashTimer;
			__dofData.duration  	= 0.7f;
			__dofData.intensity 	= 0.5f;
			
			gameObject.GetComponent<DepthOfFieldController>().StartDepthOfFieldEffect(__dofData);
		}
	}

	/// <summary>
	/// The offsets start at base + (0, 1, -1) and ease over 4 s to base + (0, 0.5, -0.5). OnReady
	/// then halves the extra again, and OnStartRace returns to the originals.
	/// </summary>
	public void OnInitRace() {
		SetPitchValueTo(1f);
		sourceOffset = (new Vector3(0f, 1.5f, -5.85f) + new Vector3(0f, 1f, -1f));
		targetOffset = (new Vector3(0f, 1.45f, 0.5f) + new Vector3(0f, 0f, 1f));

		SetupCamInterp(
			new Vector3(0f, 1.5f, -5.85f) + new Vector3(0f, 0.5f, -0.5f),
			new Vector3(0f, 1.45f, 0.5f) + new Vector3(0f, 0f, 0.5f),
			TimeManager.Instance.MasterSource.TotalTime,
			4f
		);
		
	}

	public void OnReady() {
		SetupCamInterp(
			new Vector3(0f, 1.5f, -5.85f) + new Vector3(0f, 0.25f, -0.25f),
			new Vector3(0f, 1.45f, 0.5f) + new Vector3(0f, 0f, 0.25f),
			TimeManager.Instance.MasterSource.TotalTime,
			1f
		);
	}

	public void OnLevelEnd() {
		pitchValueTo = 1f;
		
		
		// A finished or timed-out race raises the source to height 4.5 over 3 s; any other ending
		// moves it to -4.5 over 2 s.
		if(gameManager.GameOverType == DD_GameManager.GameOverTypes.Finished || gameManager.GameOverType == DD_GameManager.GameOverTypes.Timeout) {
			SetupCamInterp(
				new Vector3(-4.5f,  4.5f, -0.05f),
				new Vector3( 0.0f, 0.25f,  0.05f),
				TimeManager.Instance.MasterSource.TotalTime,
				3f
			);
		} else {
			SetupCamInterp(
				new Vector3(-4.5f, -4.5f, -0.05f),
				new Vector3( 0.0f,  0.25f, 0.05f),
				TimeManager.Instance.MasterSource.TotalTime,
				2f
			);
		}
	}

	public void OnStartRace() {
		raceStarted = true;
		
		SetPitchValueTo(0.38f);
		
		SetupCamInterp(origSourceOffset, origTargetOffset, TimeManager.Instance.MasterSource.TotalTime, 2f);
	}
	
	/**
	 * If the player has turbo
	 * @param value
	 */
	public void IsPlayerBoosting(bool value) {
		isUsingTurbo = value;
	}
	
    private void OnLevelStarted()
    {
		// OnSpectacularCrash and OnLevelEnd read gameManager, so this must run before them.
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_GameManager>();
		raceStarted = false;
    }
}
