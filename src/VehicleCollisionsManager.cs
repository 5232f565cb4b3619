/*
 * Collects collision reports from every car and resolves them once per FixedUpdate.
 * VehicleCollisionHandler.OnCollisionEnter calls OnCollision, which stores one entry per pair of
 * objects. FixedUpdate then handles each entry: for walls and other objects without a handler it
 * sends a fixed-intensity hit, and for two cars it splits intensity by how directly each was
 * moving toward the contacts, then calls OnHit on the handlers. Unity runs collision callbacks
 * after the physics step that follows FixedUpdate, so reports from one step are handled at the
 * next FixedUpdate. A single instance registers itself in Awake and is cleared in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class VehicleCollisionsManager : MonoBehaviour
{
    /// <summary>
    /// One queued report: the car that reported it and Unity's Collision.
    /// </summary>
    public class VehicleCollisionData
    {
        public GameObject go;
        public Collision collision;
    }
    
    /// <summary>
    /// What OnHit receives: the object that was struck, the collision, and this car's share of the
    /// damage.
    /// </summary>
    public class VehicleCollisionHit
    {
        public GameObject go;
        public Collision collision;
        public float intensity; 
    }

    /// <summary>
    /// Keyed by the two objects' instance IDs concatenated; replaced with an empty dictionary after every
    /// FixedUpdate.
    /// </summary>
    protected Dictionary<string, VehicleCollisionData> collisions;

    /// <summary>
    /// Awake asserts this is still empty, so a second manager in the scene fails the assertion.
    /// </summary>
    protected static VehicleCollisionsManager instance = null;
	public static VehicleCollisionsManager Instance {
        get {
            return instance;
        }
    }
    
    void Awake()
    {
    	DALTETEC.Core.Asserts.Assert(null == instance);    	
        instance = this;
    }
    
    void OnDestroy()
    {
    	DALTETEC.Core.Asserts.Assert(this == instance);
    	instance = null;
    }
    
	/// <summary>
	/// The dictionary exists only from Start onward; OnCollision adds to it.
	/// </summary>
	void Start () {
    	collisions = new Dictionary<string, VehicleCollisionData>();
	}
	
	void FixedUpdate ()
	{
		// Compute and relay collisions
        foreach (KeyValuePair<string, VehicleCollisionData> collisionPair in collisions)
        {
            GameObject go = collisionPair.Value.go;
            Collision collision = collisionPair.Value.collision;

            bool goExists = go != null;
            // Entries whose reporter or other collider was destroyed since the report are skipped.
            bool hasCollider = collision.collider != null;
            bool goAndColliderExist = goExists && hasCollider;

            if (goAndColliderExist)
            {
                VehicleCollisionHandler currentVCH = go.GetComponent<VehicleCollisionHandler>();
                VehicleCollisionHandler otherVCH = collision.gameObject.GetComponent<VehicleCollisionHandler>();

                // If is wall or bullet
                if (otherVCH == null)
                {
                    // Only the reporting car is hit, because a wall has no handler to receive
                    // anything, and the intensity is fixed at 0.5.
                    if (currentVCH.isActive)
                    {
                        VehicleCollisionHit hit = new VehicleCollisionHit();
	                    hit.go = collision.gameObject;
	                    hit.intensity = 0.5f;
                        hit.collision = collision;
                        currentVCH.OnHit(hit);
                    }
                }
                else
                {
		            float fCurrent = 0.0f;
		            float fOther = 0.0f;

                    // For each contact, the dot product of a car's last recorded velocity with the
                    // unit direction from its last position to the contact measures how fast it
                    // was heading toward that point. Only positive values are summed, so a car
                    // moving away adds nothing.
                    for (int i = 0; i < collision.contacts.Length; i++)
		            {
			            // current
			            Vector3 colToCollider = (collision.contacts[i].point - currentVCH.PrevPos).normalized;
			            float dotProduct = Vector3.Dot(currentVCH.PrevVel, colToCollider);
			            if (dotProduct > 0.0f)
			            {
				            fCurrent += dotProduct;
			            }

			            // other
			            colToCollider = (collision.contacts[i].point - otherVCH.PrevPos).normalized;
			            dotProduct = Vector3.Dot(otherVCH.PrevVel, colToCollider);

			            if (dotProduct > 0.0f)
			            {
				            fOther += dotProduct;
			            }
                    }
                    

		            float intensityCurrent = 0;
		            float intensityOther = 0;

		            if (fCurrent <= 0 && fOther <= 0.0f)
		            {
			            intensityCurrent = 0.0f;
			            intensityOther = 0.0f;
		            }
		            else if (fCurrent < 0)
		            {
			            intensityCurrent = 1.0f;
		            }
		            else if (fOther < 0)
		            {
			            intensityOther = 1.0f;
		            }
		            else
		            {
			            // The harder driver takes less. With fCurrent 3 and fOther 1, the shares
			            // are 1 - 3/4 = 0.25 and 1 - 1/4 = 0.75, and the smaller is then halved to
			            // 0.125. If one sum is 0 and the other positive, the moving car gets 0 and
			            // the still one gets 1. Equal sums give 0.5 each with no halving.
			            intensityCurrent = Mathf.Clamp(1.0f - fCurrent / (fCurrent + fOther), 0, 1);
			            intensityOther = Mathf.Clamp(1.0f - fOther / (fCurrent + fOther), 0, 1);

                        if (intensityCurrent > intensityOther)
                        {
                            intensityOther *= 0.5f;
                        }
                        else if (intensityOther > intensityCurrent)
                        {
                            intensityCurrent *= 0.5f;
                        }
		            }

                    // Each car gets a hit naming the other as go, and both receive the same
                    // Collision object. Unlike the wall branch, isActive is not checked here.
                    VehicleCollisionHit currentHit = new VehicleCollisionHit();
	                currentHit.go = collision.gameObject;
	                currentHit.intensity = intensityCurrent;
	                currentHit.collision = collision;
                    currentVCH.OnHit(currentHit);

                    VehicleCollisionHit otherHit = new VehicleCollisionHit();
	                otherHit.go = go;
	                otherHit.intensity = intensityOther;
	                otherHit.collision = collision;
                    otherVCH.OnHit(otherHit);
	            }
            }
        }

		// Clear collisions each frame
        collisions = new Dictionary<string, VehicleCollisionData>();     
    }
    
    public void OnCollision(GameObject go, Collision collision)
    {
    	// A pair fires OnCollisionEnter on both cars. The second report finds the reversed key and
    	// is dropped, so only the first reporter's Collision is used. Pairs are matched by the
    	// objects' identity, as every car body has the same name.
    	string a = go.GetInstanceID() + ":";
        string b = collision.gameObject.GetInstanceID() + ":";
        
        // Keys take the form "id:id:", and checking both orders makes a pair match whichever car
        // reports first.
        string c = a + b;
        string d = b + a;
        if (collisions.ContainsKey(c) || collisions.ContainsKey(d))
        {
            return;
        }
    
        VehicleCollisionData data = new VehicleCollisionData();
        data.go = go;
        data.collision = collision;
    
        collisions.Add(c, data);        
    }

}
