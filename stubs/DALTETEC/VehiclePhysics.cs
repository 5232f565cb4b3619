// Stand-in for the studio framework's VehiclePhysics: a car's physics. Plain: it holds the state its callers set and
// read, takes motion from its Rigidbody and Transform, tells its wheels of the mud they drive into, and simulates nothing.
using System.Collections.Generic;
using UnityEngine;
using DALTETEC.Math;
using DALTETEC.Racing;

/// <summary>
/// A car's physics, without simulation. Every physics step it reads its driver (the first enabled
/// VehicleInputs on its object, taken by RefreshInputs) into Engine.Throttle, Steering and Handbrake.
/// Speed, velocity and direction come from the Rigidbody and the Transform. The wheels are the
/// transforms handed to SetWheelGraphics; a wheel near the ground touches it at y = 0 with the normal up.
/// The car's graphics (the body's siblings under the car's root, e.g. veh_chassis with its damaged parts)
/// follow the body as they stood to it when the car was made.
/// </summary>
public class VehiclePhysics : MonoBehaviour, IVehiclePhysics
{
	// A wheel whose centre is at most this high above the ground touches it.
	protected const float wheelReach = 1.0f;
	// Below this speed (m/s) a tyre cannot slide.
	protected const float minSlideSpeed = 1.0f;

	protected Transform[] wheels = new Transform[4];
	protected List<VehicleInputs> inputs = new List<VehicleInputs>();
	protected DALTETEC.Racing.Engine engine;
	protected Gearbox gearBox;
	protected Differential[] differentials;
	protected Suspension[] suspensions;
	protected VehicleUtils.Traction traction = VehicleUtils.Traction.REAR;
	protected float steering;
	protected bool handbrake;
	protected bool initialized;
	protected bool physicsEnabled = true;
	protected bool autoShiftEnabled = true;
	protected float grip = 1.0f;
	protected float engineNitroPower;
	protected float defaultAngularDrag;
	protected List<Transform> graphics = new List<Transform>();
	protected List<Vector3> graphicsPositions = new List<Vector3>();
	protected List<Quaternion> graphicsRotations = new List<Quaternion>();

	void Awake()
	{
		if (null != transform.parent)
		{
			for (int i = 0; i < transform.parent.childCount; i++)
			{
				Transform sibling = transform.parent.GetChild(i);
				if (sibling != transform)
				{
					graphics.Add(sibling);
					graphicsPositions.Add(transform.InverseTransformPoint(sibling.position));
					graphicsRotations.Add(Quaternion.Inverse(transform.rotation) * sibling.rotation);
				}
			}
		}
		engine = new DALTETEC.Racing.Engine();
		gearBox = new Gearbox();
		// Front, rear and all-wheel drive, as TurboBoost indexes them by Traction.
		differentials = new Differential[] { new Differential(3.5f), new Differential(3.5f), new Differential(3.5f) };
		suspensions = new Suspension[4];
		for (int i = 0; i < suspensions.Length; i++)
		{
			suspensions[i] = new Suspension(36000.0f);
		}
		defaultAngularDrag = rigidbody.angularDrag;
		initialized = true;
	}

	void Start()
	{
		RefreshInputs();
	}

	/// <summary>
	/// Reads the driver into the engine's throttle, the steering and the handbrake.
	/// </summary>
	void FixedUpdate()
	{
		if (!physicsEnabled)
		{
			return;
		}
		VehicleInputs driver = null;
		foreach (VehicleInputs input in inputs)
		{
			if (input != null && input.enabled)
			{
				driver = input;
				break;
			}
		}
		if (null == driver)
		{
			ResetInputs();
			return;
		}
		engine.Throttle = driver.Throttle;
		steering = driver.Steering;
		handbrake = driver.Handbrake;
	}

	/// <summary>
	/// The car enters a trigger: a mud volume (one holding a MudTriggerHandler) is told to every wheel as
	/// OnMudEnter with the mud's object.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		TellWheelsOfMud(other, "OnMudEnter");
	}

	/// <summary>
	/// The car leaves a trigger: leaving a mud volume is told to every wheel as OnMudExit.
	/// </summary>
	void OnTriggerExit(Collider other)
	{
		TellWheelsOfMud(other, "OnMudExit");
	}

	protected void TellWheelsOfMud(Collider other, string message)
	{
		if (null == other || null == other.GetComponent<MudTriggerHandler>())
		{
			return;
		}
		foreach (Transform wheel in wheels)
		{
			if (null != wheel)
			{
				wheel.SendMessage(message, other.gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public bool Initialized
	{
		get { return initialized; }
	}

	public DALTETEC.Racing.Engine Engine
	{
		get { return engine; }
	}

	public Gearbox GearBox
	{
		get { return gearBox; }
	}

	public Differential[] Differentials
	{
		get { return differentials; }
	}

	public Suspension[] Suspensions
	{
		get { return suspensions; }
	}

	public VehicleUtils.Traction Traction
	{
		get { return traction; }
	}

	/// <summary>Steering read from the driver, in [-1, 1].</summary>
	public float Steering
	{
		get { return steering; }
	}

	public bool Handbrake
	{
		get { return handbrake; }
	}

	/// <summary>Off: the driver is no longer read.</summary>
	public bool enablePhysics
	{
		get { return physicsEnabled; }
		set { physicsEnabled = value; }
	}

	public bool AutoShiftEnabled
	{
		get { return autoShiftEnabled; }
		set { autoShiftEnabled = value; }
	}

	/// <summary>Tyre grip, 1 normal.</summary>
	public float Grip
	{
		get { return grip; }
		set { grip = value; }
	}

	/// <summary>Extra engine power from the turbo, 0 when off.</summary>
	public float EngineNitroPower
	{
		get { return engineNitroPower; }
		set { engineNitroPower = value; }
	}

	/// <summary>The angular drag of the Rigidbody; setting it sets the Rigidbody's too.</summary>
	public float DefaultAngularDrag
	{
		get { return defaultAngularDrag; }
		set
		{
			defaultAngularDrag = value;
			rigidbody.angularDrag = value;
		}
	}

	/// <summary>Speed along the car's forward direction, in m/s (negative in reverse).</summary>
	public float Speed
	{
		get { return Vector3.Dot(rigidbody.velocity, transform.forward); }
	}

	public float CurrentSpeed
	{
		get { return Speed; }
	}

	public DALTETECVector3 Velocity
	{
		get { return rigidbody.velocity; }
	}

	public DALTETECVector3 ForwardVector
	{
		get { return transform.forward; }
	}

	/// <summary>
	/// Takes the drivers on this object again (after one was added or destroyed); each physics step
	/// reads the first of them that is enabled.
	/// </summary>
	public void RefreshInputs()
	{
		inputs.Clear();
		foreach (VehicleInputs input in gameObject.GetComponentsInChildren<VehicleInputs>())
		{
			if (input.gameObject == gameObject)
			{
				inputs.Add(input);
			}
		}
	}

	/// <summary>
	/// Lets go of the pedal, the steering and the handbrake.
	/// </summary>
	public void ResetInputs()
	{
		engine.Throttle = 0.0f;
		steering = 0.0f;
		handbrake = false;
	}

	/// <summary>
	/// Wheels keep no spin or load here: nothing to reset.
	/// </summary>
	public void resetWheels()
	{
	}

	/// <summary>
	/// Moves the car's graphics to the body now (the wheel graphics are the wheels themselves here).
	/// </summary>
	public void ForceUpdateGraphics()
	{
		for (int i = 0; i < graphics.Count; i++)
		{
			if (null != graphics[i] && graphics[i].parent == transform.parent)
			{
				graphics[i].position = transform.TransformPoint(graphicsPositions[i]);
				graphics[i].rotation = transform.rotation * graphicsRotations[i];
			}
		}
	}

	/// <summary>
	/// The graphics follow the body each frame, wherever it was moved.
	/// </summary>
	void LateUpdate()
	{
		ForceUpdateGraphics();
	}

	/// <summary>
	/// Makes wheelTransform the wheel of that index (see VehicleUtils.WheelPos).
	/// </summary>
	public void SetWheelGraphics(int wheelIndex, Transform wheelTransform)
	{
		wheels[wheelIndex] = wheelTransform;
	}

	public void RefreshSuspensionSpringCoeff(int wheelIndex, float springCoeff)
	{
		suspensions[wheelIndex].SpringCoeff = springCoeff;
	}

	/// <summary>
	/// A wheel's centre in world space (the car's position for a wheel never handed over).
	/// </summary>
	public Vector3 GetWheelPositionPrecomputed(int wheelIndex)
	{
		return null != wheels[wheelIndex] ? wheels[wheelIndex].position : transform.position;
	}

	/// <summary>
	/// Whether the wheel touches the ground: it is known and its centre is at most wheelReach above y = 0.
	/// </summary>
	public bool wheelOnGround(int wheelIndex)
	{
		Transform wheel = wheels[wheelIndex];
		return null != wheel && wheel.position.y <= wheelReach;
	}

	/// <summary>
	/// Where the wheel touches the ground: below its centre at y = 0, normal up; null while it is off the
	/// ground.
	/// </summary>
	public ContactData GetWheelContactProperties(int wheelIndex)
	{
		if (!wheelOnGround(wheelIndex))
		{
			return null;
		}
		Vector3 centre = wheels[wheelIndex].position;
		return new ContactData(new DALTETECVector3(centre.x, 0.0f, centre.z), DALTETECVector3.up, ContactData.SurfaceType.Ground);
	}

	/// <summary>
	/// How much the tyre slides sideways: the share of the wheel's ground speed across the car, from 0
	/// (rolling straight) to 1 (moving sideways); 0 off the ground or below minSlideSpeed.
	/// </summary>
	public float GetTyreSlide(int wheelIndex)
	{
		if (!wheelOnGround(wheelIndex))
		{
			return 0.0f;
		}
		Vector3 velocity = rigidbody.GetPointVelocity(wheels[wheelIndex].position);
		velocity.y = 0.0f;
		float speed = velocity.magnitude;
		if (speed < minSlideSpeed)
		{
			return 0.0f;
		}
		return Mathf.Abs(Vector3.Dot(velocity, transform.right)) / speed;
	}
}
