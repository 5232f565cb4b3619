/*
 * Runs a repeating trap cycle. A countdown starts the anticipation particles in its last 5 seconds
 * and, at zero, arms the trigger through ActivateTrapTrigger. When OnTrapEnter reports a vehicle,
 * the trap waits timeBeforeStart, spawns the effects of the current type and enables the damage
 * trigger for that type's duration. When the duration ends, RefreshTrap picks the next type and
 * restarts the countdown. Sibling components, the activating vehicle and LevelRoot are reached
 * only through SendMessage and BroadcastMessage, and every timer uses a negative value to mean
 * idle.
 */
using UnityEngine;
using System.Collections.Generic;

using DALTETEC.Core;

public class TrapManager : MonoBehaviour
{
    public enum TrapType
    {
        ELECTRIC,
        FIRE,
        BOUNCE
    }
	
	[System.Serializable]
	public class TrapMaterial
	{
		public Material mat;
		public TrapType type;
	}
    public GameObject[] effectPrefabs;
	public TrapMaterial[] trapIconMaterials;

    public GameObject fxAnticipation;
	public GameObject fxSpawnIcon;
    public GameObject fxElectric;
    public GameObject fxFireExpl;
    public GameObject fxFire;
    public GameObject fxBounce;
    public GameObject fxBounceGround;
    public GameObject fxOnCarElectric;
    public GameObject fxOnCarFire;

    protected GameObject playerRef;

    protected TrapType type;
	
	/// <summary>
	/// True from the end of the countdown until RefreshTrap; Update uses it so the arming messages
	/// go out once per cycle.
	/// </summary>
	protected bool trapActive = false;
    protected bool trapActivatedByPlayer = false;
	
	public float activationDeltaTime = 3.0f;
	protected float activationTimer = 0.0f;
	
	public float timeBeforeStart = 1.0f;
	protected float waitToStartTimer = 0.0f;
	
	protected float effectDurationTimer = 0.0f;
	
	public float effectFireDuration = 3.0f;
    public float effectElectricDuration = 3.0f;
    public float effectBounceDuration = 0.5f;
	
	protected float effectTimer = 0.0f;
    protected float effectOnCarTimer = 0.0f;

    /// <summary>
    /// The vehicle that set the trap off; applyPlayerDamage skips it, and it is cleared when the
    /// effect duration ends.
    /// </summary>
    protected GameObject vehicleActivator = null;
    public GameObject VehicleActivator { get { return vehicleActivator; } }
    protected GameObject anticipationEffect = null;
    protected GameObject spawnIconEffect = null;

    protected bool anticipationEffectStarted = false;

    public bool TrapAlmostReady { get { return anticipationEffectStarted; } }
    public float TrapActivationTimer { get { return activationTimer; } }

    protected TrapType[] trapSequence = { TrapType.ELECTRIC, TrapType.FIRE, TrapType.BOUNCE };
    /// <summary>
    /// -1 means no type has been chosen yet, so the first RefreshTrap starts the sequence at index
    /// 0.
    /// </summary>
    protected int nextTrapIndex = -1;
	
	protected List<GameObject>trapEffectsFx = null;           
    protected List<GameObject>trapOnCarEffect = null;

    /// <summary>
    /// Received through the LevelRoot broadcast that TrapTrigger sends. It does nothing unless the
    /// trap is armed, and it starts the waitToStartTimer countdown that Update turns into
    /// StartTrapEffect.
    /// </summary>
    void OnTrapEnter(GameObject other)
    {
        if (trapActive)
        {
            waitToStartTimer = timeBeforeStart;
            vehicleActivator = other;

            // The tag is read from the collider object's parent, so a player activation is
            // recognised only when that parent is tagged Player.
            trapActivatedByPlayer = vehicleActivator.transform.parent.CompareTag("Player");

            vehicleActivator.BroadcastMessage("OnTrapActivated", SendMessageOptions.DontRequireReceiver);

            LevelRoot.Instance.BroadcastMessage("TrapTriggerActive", false, SendMessageOptions.DontRequireReceiver);
            LevelRoot.Instance.BroadcastMessage("TrapActivating", true, SendMessageOptions.DontRequireReceiver);
            if (trapActivatedByPlayer)
            {
                LevelRoot.Instance.BroadcastMessage("OnBonusTrap", SendMessageOptions.DontRequireReceiver);
            }

            // Clears the on-car effects left from the previous activation before this one can add
            // new ones.
            for (int i = trapOnCarEffect.Count - 1; i >= 0; i--)
            {
                Destroy(trapOnCarEffect[i]);
            }
            trapOnCarEffect.Clear();

            // Destroys the area effects left from the previous activation; TrapEffectFx gives the
            // list a fresh instance when the new effect starts.
            for (int i = trapEffectsFx.Count - 1; i >= 0; i--)
            {
                Destroy(trapEffectsFx[i]);
            }
			
			if (trapActivatedByPlayer)
			{
				// specialCameraActive keeps SwitchToTrapCamera to one send per cycle; RefreshTrap
				// resets it.
				if (!specialCameraActive)
				{
					specialCameraActive = true;
					LevelRoot.Instance.Root.BroadcastMessage("SwitchToTrapCamera");
				}
			}
        }
    }

    protected bool specialCameraActive = false;
	
	/// <summary>
	/// Applies the current type's visual or physical effect to a vehicle and then sends it
	/// OnTrapDamage. The vehicle that set the trap off is passed over.
	/// </summary>
	private void applyPlayerDamage(GameObject other)
    {
		if (other == vehicleActivator)
			return;
			
        Transform currOpponentTr = other.transform;

        switch (type)
        {
            case TrapType.ELECTRIC:
                ElectricEffect(currOpponentTr);
                break;

            case TrapType.FIRE:
                FireEffect(currOpponentTr);
                break;

            case TrapType.BOUNCE:
                BounceEffect(currOpponentTr);
                break;
        }

        TrapData data = new TrapData(2.0f, trapActivatedByPlayer, type);
        other.BroadcastMessage("OnTrapDamage", data, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Spawns the area effects for the current type, tells the TrapsSounds component on this object
    /// which sound to play, and starts every spawned particle system. The sound handler must sit on
    /// this same GameObject because SendMessage reaches only its components.
    /// </summary>
    private void TrapEffectFx()
    {
		trapEffectsFx = new List<GameObject>();

        switch (type)
        {
            case TrapType.ELECTRIC:
                {
                    trapEffectsFx.Add(Instantiate(fxElectric, transform.position, Quaternion.Euler(0, 0, 0)) as GameObject);
                    this.gameObject.SendMessage("ElectricTrapActive", trapActivatedByPlayer);
                    break;
                }

            case TrapType.FIRE:
                {
                    this.gameObject.SendMessage("ExplosionTrapActive", trapActivatedByPlayer);

                    // FIRE places one explosion and one fire at each of four points 5 units from
                    // the trap along world forward, right, back and left.
                    trapEffectsFx.Add(Instantiate(fxFireExpl, transform.position + Vector3.forward * 5, Quaternion.Euler(0, 0, 0)) as GameObject);
                    trapEffectsFx.Add(Instantiate(fxFireExpl, transform.position + Vector3.right * 5, Quaternion.Euler(0, 0, 0)) as GameObject);
                    trapEffectsFx.Add(Instantiate(fxFireExpl, transform.position + (-Vector3.forward) * 5, Quaternion.Euler(0, 0, 0)) as GameObject);
                    trapEffectsFx.Add(Instantiate(fxFireExpl, transform.position + (-Vector3.right) * 5, Quaternion.Euler(0, 0, 0)) as GameObject);

                    trapEffectsFx.Add(Instantiate(fxFire, transform.position + Vector3.forward * 5, Quaternion.Euler(0, 0, 0)) as GameObject);
                    trapEffectsFx.Add(Instantiate(fxFire, transform.position + Vector3.right * 5, Quaternion.Euler(0, 0, 0)) as GameObject);
                    trapEffectsFx.Add(Instantiate(fxFire, transform.position + (-Vector3.forward) * 5, Quaternion.Euler(0, 0, 0)) as GameObject);
                    trapEffectsFx.Add(Instantiate(fxFire, transform.position + (-Vector3.right) * 5, Quaternion.Euler(0, 0, 0)) as GameObject);
                    break;
                }
            case TrapType.BOUNCE:
                {
                    this.gameObject.SendMessage("BounceTrapActive", trapActivatedByPlayer);

                    trapEffectsFx.Add(Instantiate(fxBounce, transform.position, Quaternion.Euler(0, 0, 0)) as GameObject);
                    trapEffectsFx.Add(Instantiate(fxBounceGround, transform.position, Quaternion.Euler(-90, 0, 0)) as GameObject);
                    break;
                }
        }

        for (int i = 0; i < trapEffectsFx.Count; i++)
        {
            if (trapEffectsFx[i].GetComponent<ParticleSystem>() != null)
            {
                trapEffectsFx[i].GetComponent<ParticleSystem>().Play();
            }
        }
    }

    private void ElectricEffect(Transform currOpponentTr)
    {
        if (currOpponentTr.parent.gameObject.tag.Equals("Player"))
        {
            LevelRoot.Instance.BroadcastMessage("PlayerHitTrap");
        }
        else
        {
            LevelRoot.Instance.BroadcastMessage("ElectricalTrap");
        }

        // The effect is parented to the hit vehicle at zero local position, so it follows the car.
        // Listing it in trapOnCarEffect lets the on-car timer stop it and the next activation
        // destroy it.
        var tmpGameObject = Instantiate(fxOnCarElectric, Vector3.zero, Quaternion.identity) as GameObject;
        tmpGameObject.GetComponent<ParticleSystem>().Play();
        tmpGameObject.transform.parent = currOpponentTr.transform;
        tmpGameObject.transform.position = Vector3.zero;
        tmpGameObject.transform.localPosition = Vector3.zero;
        trapOnCarEffect.Add(tmpGameObject);
    }

    private void FireEffect(Transform currOpponentTr)
    {
        if (currOpponentTr.parent.gameObject.tag.Equals("Player"))
        {
            LevelRoot.Instance.BroadcastMessage("PlayerHitTrap");
        }
        else
        {
            LevelRoot.Instance.BroadcastMessage("ExplosionTrap");
        }

        var tmpGameObject = Instantiate(fxOnCarFire, Vector3.zero, Quaternion.identity) as GameObject;
        tmpGameObject.GetComponent<ParticleSystem>().Play();
        tmpGameObject.transform.parent = currOpponentTr.transform;
        tmpGameObject.transform.position = Vector3.zero;
        tmpGameObject.transform.localPosition = Vector3.zero;
        trapOnCarEffect.Add(tmpGameObject);
    }

    private void BounceEffect(Transform currOpponentTr)
    {
        if (currOpponentTr.parent.gameObject.tag.Equals("Player"))
        {
            LevelRoot.Instance.BroadcastMessage("PlayerHitTrap");
        }
        else
        {
            LevelRoot.Instance.BroadcastMessage("SpringTrap");
        }

        // Picks a random local point within ±5 on x and ±7 on z, so the upward push lands
        // off-centre and tips the car as well as lifting it.
        Vector3 target = new Vector3();

        target.x = UnityEngine.Random.Range(-5.0f, 5.0f);
        target.z = UnityEngine.Random.Range(-7.0f, 7.0f);

        // Scaling by mass gives every car the same upward acceleration of 800 units per second
        // squared for the physics step, whatever its weight.
        currOpponentTr.rigidbody.AddForceAtPosition(Vector3.up * 800.0f * currOpponentTr.rigidbody.mass, currOpponentTr.TransformPoint(target), ForceMode.Force);
    }

    /// <summary>
    /// Ends a cycle: it disarms the trap, restarts the countdown at activationDeltaTime and chooses
    /// the next type. At the last index or at -1, the sequence is handed to CoreUtils.Shuffle and
    /// restarts at 0; otherwise the index advances by one, so with three types index 2 wraps to 0.
    /// </summary>
    private void RefreshTrap()
    {
        specialCameraActive = false;

        trapActive = false;
		activationTimer = activationDeltaTime;

        anticipationEffectStarted = false;

        if ((nextTrapIndex >= trapSequence.Length - 1) || (nextTrapIndex < 0))
        {
            nextTrapIndex = 0;

            CoreUtils.Shuffle(trapSequence, new System.Random());
        }
        else
        {
            ++nextTrapIndex;
        }

        type = trapSequence[nextTrapIndex];
		
		Material newTrapMaterial = null;
		// The first material entry whose type matches is sent to the icon; with no match the icon
		// keeps its old material.
		for (int i=0; i<trapIconMaterials.Length; ++i)
		{
			if (trapIconMaterials[i].type == trapSequence[nextTrapIndex])
			{
				newTrapMaterial = trapIconMaterials[i].mat;
				break;
			}
		}
		
		if (newTrapMaterial != null)
		{
			gameObject.BroadcastMessage("ChangeTrapIcon", newTrapMaterial);
		}
    }

    /// <summary>
    /// Called once per activation from Update when the start delay runs out. The area-effect timer
    /// and the cycle timer both get the type's duration, while on-car effects always run for 5
    /// seconds.
    /// </summary>
    private void StartTrapEffect()
    {
        TrapEffectFx();
		switch (type)
		{
			case TrapType.FIRE:
				{
					effectDurationTimer = effectFireDuration;
                    break;
				}
            case TrapType.ELECTRIC:
                {
                    effectDurationTimer = effectElectricDuration;
                    break;
                }
            case TrapType.BOUNCE:
                {
                    effectDurationTimer = effectBounceDuration;
                    break;
                }
        }
        effectTimer = effectDurationTimer;

        effectOnCarTimer = 5.0f;

        gameObject.BroadcastMessage("ActivateTrapDamageTrigger");
    }
	
	void Awake()
    {
        trapEffectsFx = new List<GameObject>();
        trapOnCarEffect = new List<GameObject>();

        // Negative timers are idle, because Update counts down and checks only timers that are
        // zero or above.
        effectTimer = -1;
        effectOnCarTimer = -1;
        waitToStartTimer = -1.0f;
		effectDurationTimer = -1.0f;
		
		type = TrapType.FIRE;

        // Requires an object tagged Player with a child named veh_chassis_rb to exist when this
        // component wakes.
        playerRef = GameObject.FindGameObjectWithTag("Player").transform.Find("veh_chassis_rb").gameObject;

        // The anticipation and spawn-icon effects are created once and then only stopped and
        // played, never destroyed here.
        anticipationEffect = Instantiate(fxAnticipation, transform.position, Quaternion.Euler(-90, -180, 0)) as GameObject;
        anticipationEffect.GetComponent<ParticleSystem>().Stop();

        spawnIconEffect = Instantiate(fxSpawnIcon, transform.position, Quaternion.identity) as GameObject;
        spawnIconEffect.GetComponent<ParticleSystem>().Stop();
    }
	
	void Start()
	{
		RefreshTrap();
		// RefreshTrap sets the first type, replacing FIRE from Awake, and its countdown is then
		// doubled for the first cycle: 3 seconds becomes 6.
		activationTimer = activationDeltaTime * 2.0f;
	}
	
	void Update()
	{
		float dt = TimeManager.Instance.MasterSource.DeltaTime;

        activationTimer -= dt;

        // Anticipation starts 5 seconds before arming. With the default 3-second countdown, later
        // cycles are already under 5 on their first frame, so it starts at once.
        if (activationTimer < 5.0f)
        {
            if (!anticipationEffectStarted)
            {
                anticipationEffectStarted = true;
                anticipationEffect.GetComponent<ParticleSystem>().Play();
            }
        }

        // The countdown keeps falling below zero while armed; trapActive stops the arming block
        // from repeating.
        if (activationTimer < 0.0f)
        {
            if (!trapActive)
            {
                trapActive = true;
                
                anticipationEffect.GetComponent<ParticleSystem>().Stop();
                spawnIconEffect.GetComponent<ParticleSystem>().Play();

                LevelRoot.Instance.BroadcastMessage("TrapTriggerActive", true, SendMessageOptions.DontRequireReceiver);
				this.gameObject.BroadcastMessage("ActivateTrapTrigger");
            }
        }
		
		if (waitToStartTimer >= 0.0f)
		{
			waitToStartTimer -= dt;
			
			// Crossing below zero happens once, so StartTrapEffect runs once per activation and
			// the timer then stays idle.
			if (waitToStartTimer < 0.0f)
			{
				StartTrapEffect();
				LevelRoot.Instance.BroadcastMessage("TrapActivating", false, SendMessageOptions.DontRequireReceiver);
            }
		}
		
		if (effectTimer >= 0.0f)
		{
            effectTimer -= dt;

            if (effectTimer < 0.0f)
			{
				// When the area duration ends, particle systems are stopped. Only ELECTRIC effects
				// are destroyed here; the others stay in the list until the next OnTrapEnter
				// destroys them.
				for (int i=trapEffectsFx.Count-1; i>=0; --i)
				{
					if (trapEffectsFx[i].GetComponent<ParticleSystem>() != null)
					{
                        trapEffectsFx[i].GetComponent<ParticleSystem>().Stop();
					}
                    if (type == TrapType.ELECTRIC)
                    {
                        Destroy(trapEffectsFx[i]);
                    }
                }
            }
        }

        if (effectOnCarTimer >= 0.0f)
        {
            effectOnCarTimer -= dt;

            if ((effectOnCarTimer < 0.0f) && (trapOnCarEffect.Count > 0))
            {
                for (int i = trapOnCarEffect.Count - 1; i >= 0; i--)
                {
                    // Entries that Unity reports as destroyed are skipped.
                    if (trapOnCarEffect[i] != null)
                    {
                        trapOnCarEffect[i].GetComponent<ParticleSystem>().Stop();
                    }
                }
            }
        }
		
		// This timer starts equal to effectTimer and is checked after it, so the area effects stop
		// in the same frame that the cycle is refreshed.
		if (effectDurationTimer >= 0.0f)
		{
			effectDurationTimer -= dt;
			
			if (effectDurationTimer < 0.0f)
			{
				RefreshTrap();

                vehicleActivator = null;

				this.gameObject.BroadcastMessage("DeactivateTrapDamageTrigger");
            }
        }
	}
}
