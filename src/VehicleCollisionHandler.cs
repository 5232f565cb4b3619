/*
 * Filters a car's own collisions, forwards the rest to VehicleCollisionsManager, and applies the
 * hits that manager sends back. OnCollisionEnter drops ramp, terrain and AvoidDamage contacts and
 * queues the others. The manager later calls OnHit with an intensity, which becomes damage on
 * Health, an upward shove, effects and level-wide messages. LateUpdate keeps the last velocity,
 * position and angular velocity, which the manager reads to judge who struck whom. isActive gates
 * collision intake and the Update velocity limits: it is false from Awake until OnLevelStarted or
 * Resurrect, and Die or GoToOffgame clear it again.
 */
using UnityEngine;
public class VehicleCollisionHandler : MonoBehaviour {
	public ParticleSystem smokeSrc;
	public ParticleSystem debrisSrc;
	public GameObject explSource;
	
	public bool isActive;
	
	protected DD_GameManager gameManager;
	protected DD_Achievements achievements;
	protected Health healthRef;
	protected VehiclePhysics vehiclePhysics;
	protected Rigidbody rb;
    protected DD_VehicleSounds vehicleSounds;
	
	/// <summary>
	/// Last vehicle that dealt damage to this car, updated on every damaging vehicle hit.
	/// </summary>
	protected VehiclePhysics lastOpponent;
	/// <summary>
	/// Set only when the lethal hit came from another vehicle, so it stays null for a death by wall
	/// damage; KillerDamage holds that hit's force.
	/// </summary>
	protected VehiclePhysics killerOpponent;
	protected float killerDamage;
	
	protected Vector3 prevVel;
	public Vector3 PrevVel {
		get {
			return prevVel;
		}
	}
	public Vector3 PrevPos {
		get {
			return prevPos;
		}
	}
	public Vector3 PrevAngVel {
		get {
			return prevAngVel;
		}
	}
	protected Vector3 prevPos;
	protected Vector3 prevAngVel;
	
	/// <summary>
	/// Timestamps on TimeManager's master clock. Starting at -1 puts every window already in the
	/// past for any clock time of zero or more: with a clock of 0, 0 - (-1) = 1, which exceeds even
	/// the 0.85 s wall window.
	/// </summary>
	protected float lastOpponentHitTimer = -1;
	protected float lastWallHitTimer = -1;
	protected float lastStartRampHitTimer = -1;
	
	
	public VehiclePhysics KillerOpponent {
		get {
			return killerOpponent;
		}
	}
	public float KillerDamage {
		get {
			return killerDamage;
		}
	}
	
	/// <summary>
	/// At most one collision smoke effect exists at a time. Once Destroy removes it two seconds
	/// later, the field compares equal to null again and the next vehicle hit can spawn a new one.
	/// </summary>
	protected ParticleSystem acticeCollisionSmoke;

    void Awake() {
    	isActive = false;
    }
    
    void Start () {
    	healthRef = GetComponent<Health>();
    	vehiclePhysics = GetComponent<VehiclePhysics>();
        vehicleSounds = GetComponent<DD_VehicleSounds>();
    	rb = GetComponent<Rigidbody>();
    	
    	prevVel = new Vector3();
    	prevPos = new Vector3();
    	prevAngVel = new Vector3();
    	
		lastOpponentHitTimer = -1;
		lastWallHitTimer = -1;
		lastStartRampHitTimer = -1;
		lastOpponent = null;
		killerOpponent = null;
    	
    }
     
	void Update() {
		if (!isActive) {
			return;
		}
		
		// For half a second after touching another car, upward velocity is capped at 3.5 while the
		// horizontal components are kept, which limits how far a hit lifts the car.
		if (TimeManager.Instance.MasterSource.TotalTime - lastOpponentHitTimer < 0.5f) {
			if (rigidbody.velocity.y > 3.5f) {
				rigidbody.velocity = new Vector3(rigidbody.velocity.x, 3.5f, rigidbody.velocity.z);
			}
		}
		// For a quarter second after a star_ramp contact, spin around the vertical axis is
		// removed.
		if (TimeManager.Instance.MasterSource.TotalTime - lastStartRampHitTimer < 0.25f) {
			rigidbody.angularVelocity = new Vector3(rigidbody.angularVelocity.x, 0, rigidbody.angularVelocity.z);
		}
	}
	/// <summary>
	/// Runs whether or not isActive is set, so the manager always has the last recorded state for
	/// either car of a pair.
	/// </summary>
	void LateUpdate() {
		prevVel = rb.velocity;
		prevPos = rb.position;
		prevAngVel = rb.angularVelocity;
	}
	
	void Resurrect() {
		isActive = true;
	}
	
    void OnCollisionEnter(Collision collision) {
    	if (!isActive) {
    		return;
    	}
    	if (collision.transform == null) {
    		return;
    	}
    	
    	// Avoid all ramp collisions
    	string collisionName = collision.collider.name.ToLower();
    	// Names are lowercased first, so a collider named "Ramp_03" also matches. A star_ramp
    	// contact also opens the spin-damping window used in Update.
    	if (collisionName.StartsWith("ramp") || collisionName.StartsWith("terrain") || collisionName.StartsWith("star_ramp")) {
    		if (collisionName.StartsWith("star_ramp")) {
				lastStartRampHitTimer = TimeManager.Instance.MasterSource.TotalTime;
    		}
    		return;
    	}
    	
    	// Avoid damage
    	if( collision.collider.gameObject.GetComponent<AvoidDamage>() != null ) {
    		return;
    	}
    	
    	// Register collision on VCManager
    	if (VehicleCollisionsManager.Instance != null) {
    			// The manager batches reports and calls OnHit later, so no damage is applied here.
    			VehicleCollisionsManager.Instance.OnCollision(gameObject, collision);
    	}
    }
    
    public class VehicleCollisionData {
		public Collision collision;
        public float intensity;   
 	}
    
	/// <summary>
	/// Payload of the OnCollisionWithPlayer broadcast: the force of the hit and whether it killed
	/// this car.
	/// </summary>
	public class CollisionWithPlayerData {
		public float damage;
		public bool dead;
	}
	
    public void OnHit(VehicleCollisionsManager.VehicleCollisionHit vehicleCollisionHit) {

	    // From the manager, intensity is 0 to 1 for cars and 0.5 for walls; the clamp bounds any
	    // other value to 0–100.
	    vehicleCollisionHit.intensity = Mathf.Clamp(vehicleCollisionHit.intensity, 0, 100);

	    // Effects
		vehicleSounds.SendMessage("PlayCollisionSound",vehicleCollisionHit.collision.relativeVelocity.magnitude);
    
    	float now = TimeManager.Instance.MasterSource.TotalTime;
    	
    	// A zero-intensity hit from a car deals no damage but still opens the 0.5 s
    	// vertical-velocity cap in Update.
    	if (vehicleCollisionHit.intensity < float.Epsilon) {
    		VehiclePhysics vehiclePhysicsHited = vehicleCollisionHit.go.GetComponent<VehiclePhysics>();
			bool foundVp = vehiclePhysicsHited != null;
			if (foundVp) {
				lastOpponentHitTimer = now;
			}
    	}
    	
    	if (vehicleCollisionHit.intensity > 0) {
    		
    		// This is broadcast before the death check, so listeners below the parent see every
    		// damaging hit, even on a car that is already dead.
    		transform.parent.BroadcastMessage("OnHitWithDamage", vehicleCollisionHit);
    		
    		if (healthRef.Dead) {
    			return;
    		}
    		
    		// Example: a relative speed of 10 and an intensity of 0.25 give a force of 2.5, which
    		// is used both as damage and in the messages below.
    		float hitForce = vehicleCollisionHit.collision.relativeVelocity.magnitude * vehicleCollisionHit.intensity;
    		
			VehiclePhysics vehiclePhysicsHited = vehicleCollisionHit.go.GetComponent<VehiclePhysics>();
			bool foundVp = vehiclePhysicsHited != null;
			
			// Wall
			bool nofForceToWall = false;
			if (!foundVp) {
				// A wall hit within 0.85 s of the previous one deals no damage and spawns no
				// debris. The timer is refreshed either way, so wall contacts repeating every half
				// second stay suppressed for as long as they continue.
				if (now - lastWallHitTimer < 0.85f) {
					nofForceToWall = true;
				}
				lastWallHitTimer = now;
			}
			
			if (!nofForceToWall) {
				
				healthRef.ApplyDamage(hitForce, foundVp);
				
				if (healthRef.Dead) {
	    			if (foundVp) {
	    				killerOpponent = vehiclePhysicsHited;
	    				killerDamage = hitForce;
	    			}
	    			
	    			// Elimination is announced for any lethal hit, whether from a car or a wall.
	    			LevelRoot.Instance.BroadcastMessage("OnVehicleElimination", transform.parent.gameObject);
				}
				
				if (foundVp) {
					lastOpponent = vehiclePhysicsHited;
	    			lastOpponentHitTimer = now;
    				       		
		    		// When the striker is keyboard-driven, the level gets the player-related
		    		// messages. Otherwise, if this car is the player, the game manager is told how
		    		// hard it was hit. gameManager is assigned only in OnLevelStarted.
		    		if( vehiclePhysicsHited.gameObject.GetComponent<PlayerKeyboardInputs>() != null ) {

		    			if (healthRef.Dead) {
		    				LevelRoot.Instance.BroadcastMessage("OnOpponentDie");
		    			}
		    			
		    			CollisionWithPlayerData data = new CollisionWithPlayerData();
		    			data.damage = hitForce;
		    			data.dead = healthRef.Dead;
		    			LevelRoot.Instance.BroadcastMessage("OnCollisionWithPlayer", data);
		    		}
	    			else if( gameObject.GetComponent<PlayerKeyboardInputs>() != null ) {
	    				gameManager.SendMessage("OnPlayerHitted", hitForce);
	    			}
	    			
	    			// Physic Vs Vehicles
	    			Vector3 force = Vector3.up * 2;
	    			Vector3 relativeVelocity = vehicleCollisionHit.collision.relativeVelocity;
	    			// The upward push acts at the first contact point. With relative speed 10 and
	    			// intensity 0.5 it is 10 × 2 × 625 = 12500, applied as a continuous force for
	    			// this step.
	    			float physicsCoeff = 1250 * vehicleCollisionHit.intensity;
					rigidbody.AddForceAtPosition(relativeVelocity.magnitude * force * physicsCoeff, vehicleCollisionHit.collision.contacts[0].point, ForceMode.Force);

					if (acticeCollisionSmoke == null) {
			    		acticeCollisionSmoke = Instantiate(smokeSrc, vehicleCollisionHit.collision.contacts[0].point, Quaternion.identity) as ParticleSystem;
			    		acticeCollisionSmoke.gameObject.transform.parent = gameObject.transform;
				    	Destroy(acticeCollisionSmoke.gameObject, 2.0f);
					}
				}
	    			
	    		// FX Explosion
		    	ParticleSystem hitFx = Instantiate(debrisSrc, vehicleCollisionHit.collision.contacts[0].point, Quaternion.identity) as ParticleSystem;
		    	hitFx.gameObject.transform.parent = gameObject.transform;
		    	Destroy(hitFx.gameObject, 2.0f);
			
			}
		}
    }
        
    void Die() {
    	isActive = false;
    	 
    	//Explosion
    	Vector3 explosionPos;
		explosionPos = new Vector3();
    	explosionPos.x = Random.Range(-5.0f, 5.0f);
    	explosionPos.z = Random.Range(-7.0f, 7.0f);
		// An upward impulse of ten times the mass is applied at a random local point within ±5 on
		// x and ±7 on z, so the wreck tips and spins as well as rising.
		transform.rigidbody.AddForceAtPosition(Vector3.up * 10 * transform.rigidbody.mass, transform.TransformPoint(explosionPos), ForceMode.Impulse);
			
    	GameObject explosion = Instantiate(explSource, transform.position, Quaternion.identity) as GameObject;
    	// Parented and zeroed locally so the explosion follows the wreck; it is removed after five
    	// seconds.
    	explosion.transform.parent = transform;
    	explosion.transform.localPosition = Vector3.zero;
    	Destroy(explosion, 5.0f);
    }

    void OnLevelStarted()
    {
    	// Requires an object tagged GameManagers that carries DD_GameManager; the handler becomes
    	// active only after this lookup.
    	gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_GameManager>();
    	achievements = gameManager.GetComponent<DD_Achievements>();
		isActive = true;
    }
    
    void GoToOffgame()
    {
		isActive = false;
    }
}
