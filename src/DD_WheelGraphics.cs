using UnityEngine;
using DALTETEC.VFX;
using DALTETEC.Math;
using DALTETEC.Racing;

/// <summary>
/// Class for graphic handling of the vehicle wheels.
/// </summary>
public class DD_WheelGraphics : MonoBehaviour {    
	/*
	 * References.
	 */
	public VehiclePhysics vehiclePhysics;	// Physics of the vehicle.
	public VehicleUtils.WheelPos index;		// Wheels index.
	
	/**
	* This values can be configured with the editor.
	*/
	// Polyline.
	public float		polylineWidth = 0.5f;		// Width of the wheel mark.
	public int			polylinePoints = 25;		// Number of points of the wheel mark.
	public float		polylineTextureMult = 1.0f;	// Texture multiplier. Reduce this value to extend the wheel mark texture.
	public float		polylineHeightOffset = 0.01f;	// Height offset from polyline to the ground.
	public Material		polylineMaterial;				// Material of the wheel mark.

	// Particle systems.
	public GameObject[]	particleSystems;		// Source particle systems.
	
	/*
	 * Intermediary variables.
	 */
	protected PlacerOnGround	placerOnGround;				// Reference to an object with the PlacerOnGround component.
	/// <summary>
	/// Slot 0 holds the dust system and slot 1 the mud system; the loops only touch these two and
	/// skip null slots.
	/// </summary>
	protected GameObject[]		particles = new GameObject[3];	// Each particle system is duplicated here.
	protected bool				intoMud;						// Controls when the wheel should spawn mud particles instead.
	
	/*
	 * Polyline related intermediary variables.
	 */
	protected bool				polylineActive;
	protected Polyline			polyline;
	protected GameObject		polylineGo;

	protected bool forceDustParticles;
	
	public bool ForceDustParticles {
		get {
			return forceDustParticles;
		}
		set {
			forceDustParticles = value;
		}
	}
	
	public void ResetParticles() {
		for (int i=0; i<2; i++) {
			if (null == particles[i]) {
				continue;
			}
			
			ParticleSystem particle = particles[i].GetComponent<ParticleSystem>();
			if (particle.isPlaying) {
				particle.Stop();
			}
		}
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake() {
		if (vehiclePhysics != null) {
			// Hands this wheel's transform to the physics, keyed by the wheel index.
			vehiclePhysics.SetWheelGraphics((int)index, transform);
			placerOnGround = vehiclePhysics.transform.parent.gameObject.GetComponentInChildren<PlacerOnGround>();
		}
		
		intoMud = false;
		forceDustParticles = false;
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start() {
		// Polyline creation.
		polylineActive = false;
		Polyline.Point point = new Polyline.Point();
		point.point = DALTETECVector3.zero;
		point.tangent = DALTETECVector3.forward;
		point.normal = DALTETECVector3.up;
		point.width = polylineWidth;
		point.u0 = 0;
		point.u1 = 1;
		point.v = 0;
		// The template point only seeds the polyline; every later point is built in Update.
		polyline = new Polyline(name + "_pl", polylinePoints, point);
		polyline.minDistBetweenPoints = 1.0f;
		polyline.minTimeBetweenPoints = 0;
		polylineGo = new GameObject(polyline.Mesh.name);
		polylineGo.transform.parent = LevelRoot.Instance.Root;
		MeshFilter meshFilter = polylineGo.AddComponent<MeshFilter>();
		meshFilter.sharedMesh = polyline.Mesh;
		MeshRenderer meshRenderer = polylineGo.AddComponent<MeshRenderer>();
		meshRenderer.sharedMaterial = polylineMaterial;
		
		// Particle systems creation.
		for(int i=0; i<2; i++) {
			// With a single source system both slots get their own copy of it; with two or more,
			// source i goes to slot i.
			int index = Mathf.Clamp(i, 0, particleSystems.Length-1);

			if(null == particleSystems[index]) {
				particles[i] = null;
			} else {
				particles[i] = (GameObject)Instantiate(particleSystems[index]);
				particles[i].transform.parent = transform;
			}
		}
	}
	
	/// <summary>
	/// When the instance is destroyed.
	/// </summary>
	void OnDestroy() {
		if (null != polylineGo) {
			// The mark object is parented under the level root, not the wheel, so it would outlive
			// the wheel unless destroyed here.
			DestroyImmediate(polylineGo);
		}
	}

	private void OnMudEnter(GameObject mudGo) {
		intoMud = true;
		if (placerOnGround != null) {
			placerOnGround.OnMudEnter(mudGo);
		}
	}
	
	private void OnMudExit(GameObject mudGo) {
		intoMud = false;
		if (placerOnGround != null) {
			placerOnGround.OnMudExit(mudGo);
		}
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update() {
		if (null == vehiclePhysics || !vehiclePhysics.Initialized) {
			return;
		}
		
		float slide = vehiclePhysics.GetTyreSlide((int)index);
		float slideThreshold = 0.65f;
		ContactData contactData = vehiclePhysics.GetWheelContactProperties((int)index);
		if (null == contactData) {
			return;
		}
		float speed = vehiclePhysics.Speed;
		
		// Polyline point template.
		Polyline.Point ptTemplate = new Polyline.Point();
		ptTemplate.normal = contactData.Normal;
		ptTemplate.width = polylineWidth;
		ptTemplate.u0 = 0.0f;
		ptTemplate.u1 = 1.0f;
		// v grows with the mark's length so the texture runs along it, e.g. length 4 with
		// multiplier 0.5 gives v = 2.
		ptTemplate.v = polyline.Length * polylineTextureMult;
		
		DALTETECVector3 wheelPos = transform.position;
		DALTETECVector3 velFwd = vehiclePhysics.GetComponent<Rigidbody>().GetPointVelocity(wheelPos);
		
		ptTemplate.point = contactData.Position + DALTETECVector3.up*polylineHeightOffset;
		ptTemplate.tangent = velFwd;
		ptTemplate.width = polylineWidth;
		ptTemplate.isFirst = false;
		// A strip ends when sliding drops below 0.65, the surface is None, or the wheel leaves the
		// ground.
		if (polylineActive) {
			if (slide < slideThreshold || contactData.TypeOfSurface == ContactData.SurfaceType.None || !vehiclePhysics.wheelOnGround((int)index)) {		
				polylineActive = false;
			}
		}
		if (!polylineActive) {
			// A new strip starts with a point flagged isFirst, then the regular point is added
			// below.
			if (slide >= slideThreshold && contactData.TypeOfSurface != ContactData.SurfaceType.None && vehiclePhysics.wheelOnGround((int)index)) {
				polylineActive = true;
				ptTemplate.isFirst = true;
				polyline.AddPoint(ptTemplate);
			}
		}
		if (polylineActive) {
			// If the point is not stored, the last point is moved to the wheel so the mark's end
			// keeps up; a strip's first point is never moved.
			if (!polyline.AddPoint(ptTemplate)) {
				if (!polyline.Back.isFirst) {
					polyline.Back = ptTemplate;
				}
			}
			polyline.Flush();
		}
		
		// Activate or deactivate particle systems.
		foreach (GameObject go in particles) {
			if (null == go) {
				continue;
			}
			go.transform.position = contactData.Position;
			// Each system faces up along the contact normal and back against the car's forward
			// direction.
			go.transform.LookAt(contactData.Position + contactData.Normal - vehiclePhysics.ForwardVector, DALTETECVector3.up);
		}
		for(int i=0; i<2; i++) {
			if (null == particles[i]) {
				continue;
			}
			bool activateParticles = false;
			// Mud plays only inside mud and dust only outside it, both only at a speed of at least
			// 2; forced dust plays at any speed.
			if ((intoMud ? (i == 1) : (i == 0)) && Mathf.Abs(speed) >= 2) {
				activateParticles = true;
			}
			if (forceDustParticles && i == 0) {
				activateParticles = true;
			}
			ParticleSystem particle = particles[i].GetComponent<ParticleSystem>();
			if (activateParticles) {
				if (!particle.isPlaying) {
					particle.Play();
				}
			} else {
				if (particle.isPlaying) {
					particle.Stop();
				}
			}
		}
	}
}
