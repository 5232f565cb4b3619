/*
 * Drives an AI car through a state machine of chasing, fleeing, trap avoidance, trap damage and
 * stopping. Each state has enter, exec and exit functions registered in InitFsm, and assigning
 * State switches between them. Exec functions steer by writing targetPosition, targetSpeed and
 * forceBrake on the DD_VehicleAiBase component. Collisions and messages such as trap damage or
 * level end can retarget the car or force a state. The OpponentManager decides who may attack the
 * human car, and this class must report each start and stop of such an attack to it.
 */
using UnityEngine;
using System.Collections.Generic;
using DALTETEC.Core.FSM;

public class DD_VehicleAi : FiniteStateMachine
{
	public enum States
	{
		VoidState = -1,
		StartRamp,
		Chase,
		RunAway,
		RunAwayFromTrap,
		Stopped,
		TrapDamage,
	}
	public States initialState = States.RunAway;
	public float limitSpeed;
	/// <summary>
	/// Parent object of this component, used as this car's identity when reporting player attacks
	/// to OpponentManager.
	/// </summary>
	protected GameObject carGo;
	protected Health health;
	protected Health targetHealth;
	protected float lastHitTargetTime;
	/// <summary>
	/// Start time and allowed duration shared by Chase, RunAway and RunAwayFromTrap, so each
	/// state's enter function resets both.
	/// </summary>
	protected float targetTimer;
	protected float targetTimeMax;
	protected float lastHitOpponentTime;
	protected GameObject lastHitOpponent;
	protected Vector3 runAwayTargetPos;
	protected GameObject trapGo;
	protected Vector3 startRampTargetPos;
	protected float changeSpeedTime;
	protected float randomSpeed;
	protected List<GameObject> opponents;
	protected GameObject humanTarget;
	protected Health humanHealth;
	protected VehiclePhysics vehiclePhysics;
	protected DD_VehicleAiBase aiBase;
	/// <summary>
	/// True when this car is the human player's, which stops it from ever choosing the human as a
	/// target.
	/// </summary>
	protected bool isPlayerVehicle;
	/// <summary>
	/// Stays true until the first Update builds the state machine, and until then collisions are
	/// ignored.
	/// </summary>
	protected bool firstFrame;
	protected float trapDamageTimer;
	protected TrapData trapData;

	protected void ChooseRunAwayTarget() {
		runAwayTargetPos = OpponentManager.Instance.GetRunAwayPos(transform.position);
	}

	/// <summary>
	/// Prefers the human car when the manager allows an attack, and otherwise picks a random
	/// opponent. If the pick is this car, it steps to the next index and wraps around, so with 3
	/// opponents an index of 2 becomes 3 and then 0.
	/// </summary>
	protected bool ChooseTarget() {
		bool foundTarget = false;
		OpponentManager om = OpponentManager.Instance;

		if(!isPlayerVehicle && om.CanAttackPlayer()) {
			targetHealth = humanHealth;
			om.NotifyAttackPlayer(carGo);
			foundTarget = true;
		}

		if(!foundTarget) {
			opponents = OpponentManager.Instance.OpponentList;
			if(opponents.Count > 0) {
				int i = Random.Range(0, opponents.Count);
				GameObject target = opponents[i];
				if(target == transform.parent.gameObject) {
					++i;
					if(i >= opponents.Count) {
						i = 0;
					}
					target = opponents[i];
				}

				targetHealth = target.GetComponentInChildren<Health>();
				foundTarget = true;
			}
		}

		// Resetting the hit time keeps an old hit from triggering the close-range brake in
		// ChaseExec.
		lastHitTargetTime = -1.0f;
		return foundTarget;
	}

	private void OnCollisionEnter(Collision collision) {
		if(firstFrame) {
			return;
		}

		Health colHealth = collision.gameObject.GetComponent<Health>();
		if(colHealth != null && !colHealth.Dead) {
			
			// Recorded for every living car hit, so CheckHit can back away from it for the next
			// second.
			lastHitOpponentTime = TimeManager.Instance.MasterSource.TotalTime;
			lastHitOpponent = colHealth.gameObject;
			OpponentManager om = OpponentManager.Instance;

			if(colHealth == targetHealth) {
				lastHitTargetTime = TimeManager.Instance.MasterSource.TotalTime;
			} else if(colHealth == humanHealth) {
				if(om.CanAttackPlayer()) {
					targetHealth = humanHealth;
					om.NotifyAttackPlayer(carGo);
				}
			} else if(targetHealth != humanHealth) {
				targetHealth = colHealth;
				
				if(State == (int)States.RunAway) {
					State = (int)States.Chase;
				}
			}
		}
	}

	public void EnteredIntoArena() {
		State = (int)States.Chase;
	}

	private void StartRampEnter(FSMObject self, float time) {
		limitSpeed = 50.0f;
		aiBase.targetSpeed = limitSpeed;

		GameObject rampProxy = GameObject.FindGameObjectWithTag("WallStartProxy");
		startRampTargetPos = rampProxy.transform.TransformPoint(new Vector3(-50.0f, 0, 0));
	}

	private void StartRampExec(FSMObject self, float time) {
		aiBase.targetPosition = startRampTargetPos;
		aiBase.forceBrake = false;
	}

	private void StartRampExit(FSMObject self, float time) {
	}

	private void ChaseEnter(FSMObject self, float time) {
		limitSpeed = 70.0f;
		aiBase.targetSpeed = limitSpeed;

		// A target already set by a hit is chased as long as a newly chosen one.
		if(targetHealth != null || ChooseTarget()) {
			targetTimer = time;
			// Chase lasts 8 to 12 seconds before the car falls back to RunAway.
			targetTimeMax = (8.0f + Random.Range(0.0f, 4.0f));
		} else {
			State = (int)States.RunAway;
		}
	}

	private void ChaseExec(FSMObject self, float time) {
		if(time - targetTimer > targetTimeMax || (targetHealth != null && targetHealth.Energy <= 0.0f)) {
			State = (int)States.RunAway;
		} else {
			bool forceBrake = false;
			Vector3 targetPos;

			Vector3 otherPos = targetHealth.gameObject.rigidbody.transform.position;

			float distance = (otherPos - rigidbody.transform.position).magnitude;
			// Brakes when within 7 units of a target that it has hit in the last 4 seconds.
			if(distance < 7.0f) {
				if(time - lastHitTargetTime < 4.0f) {
					forceBrake = true;
				}
			}

			Vector3 otherSpeed = targetHealth.gameObject.rigidbody.velocity;
			otherSpeed.y = 0;
			// Aims ahead of the target by 5% of its flat velocity, so a car moving at 20 units per
			// second is led by 1 unit.
			otherSpeed *= 0.05f;
			targetPos = targetHealth.gameObject.rigidbody.transform.position + otherSpeed;

			if(trapGo != null && OpponentManager.Instance.CanGoOverTrap()) {
				Vector3 direction = (trapGo.transform.position - rigidbody.transform.position);
				direction.y = 0.0f;
				Vector3 myForward = rigidbody.transform.forward;
				myForward.y = 0.0f;
				myForward.Normalize();

				// The trap counts only when it lies within 45 degrees of the flattened forward
				// direction and under 20 units along it. Then the car steers onto it if the
				// manager allows this.
				if(Vector3.Angle(direction, myForward) < 45.0f) {
					if(Vector3.Dot(direction, myForward) < 20.0f) {
						targetPos = trapGo.transform.position;
					}
				}
			}

			aiBase.targetPosition = targetPos;
			aiBase.forceBrake = forceBrake;

			CheckHit(time);
		}
	}

	private void ChaseExit(FSMObject self, float time) {
		// Releases the player attack slot that ChooseTarget or a collision claimed with
		// NotifyAttackPlayer.
		if(targetHealth == humanHealth) {
			OpponentManager.Instance.NotifyStopAttackPlayer(carGo);
		}
		targetHealth = null;
	}

	private void StopAttackingPlayer() {
		if(targetHealth == humanHealth) {
			OpponentManager.Instance.NotifyStopAttackPlayer(carGo);
			// Clearing the target before leaving Chase keeps ChaseExit from reporting the stop a
			// second time.
			targetHealth = null;

			if(State == (int)States.Chase) {
				State = (int)States.RunAway;
			}
		}
	}
	
	private void RunAwayEnter(FSMObject self, float time) {
		limitSpeed = 14.0f;
		aiBase.targetSpeed = limitSpeed;
		ChooseRunAwayTarget();
		targetTimer = time;
		// Fleeing lasts 2 to 6 seconds, or ends sooner within 5 units of the flee point.
		targetTimeMax = 2 + UnityEngine.Random.Range(0.0f, 4.0f);
	}
	
	private void RunAwayExec(FSMObject self, float time) {
		aiBase.targetPosition = runAwayTargetPos;
		aiBase.forceBrake = false;

		// Runs after the flee target is set so that a recent collision can override it.
		CheckHit(time);

		if(time - targetTimer > targetTimeMax || (transform.position - runAwayTargetPos).magnitude < 5.0f) {
			State = (int)States.Chase;
		}
	}
	
	private void RunAwayExit(FSMObject self, float time) {
	}

	private void RunAwayFromTrapEnter(FSMObject self, float time) {
		limitSpeed = 150.0f;
		aiBase.targetSpeed = limitSpeed;

		targetTimer = time;
		targetTimeMax = 3.0f;

		// The escape point is set once, 25 units along the current direction of travel, and is not
		// updated during the 3 seconds.
		aiBase.targetPosition = transform.position + rigidbody.velocity.normalized * 25.0f;
	}
	
	private void RunAwayFromTrapExec(FSMObject self, float time) {
		aiBase.forceBrake = false;

		if(time - targetTimer > targetTimeMax) {
			State = (int)States.Chase;
		}
	}
	
	private void RunAwayFromTrapExit(FSMObject self, float time) {
	}

	private void StoppedEnter(FSMObject self, float time) {
		limitSpeed = aiBase.targetSpeed;
		aiBase.ResetStuck();
		// A 200 second stuck delay keeps the stuck recovery from firing while the car slows on
		// purpose, and the exit function restores the normal values.
		aiBase.timeToStartStuck = 200.0f;
	}
	
	private void StoppedExec(FSMObject self, float time) {
			// Slows by 6 per second down to 1, so a car leaving Chase at 70 needs about 11.5
			// seconds.
			limitSpeed -= TimeManager.Instance.MasterSource.DeltaTime * 6.0f;
			if(limitSpeed < 1.0f) {
				limitSpeed = 1.0f;
			}

			aiBase.targetPosition = Vector3.zero;
			aiBase.targetSpeed = limitSpeed;
	}
	
	private void StoppedExit(FSMObject self, float time) {
		aiBase.ResetStuck();
		aiBase.timeToStartStuck = 2.0f;
		aiBase.timeInRearAfterStuck = 1.5f;
	}

	private void TrapDamageEnter(FSMObject self, float time) {
		trapDamageTimer = time + trapData.effectDuration;
		limitSpeed = aiBase.targetSpeed;
		aiBase.ResetStuck();
		aiBase.timeToStartStuck = 200.0f;
	}

	private void TrapDamageExec(FSMObject self, float time) {
		// Slows by 4 per second but never below 10, until the trap's effectDuration runs out. The
		// car then flees unless it is dead.
		limitSpeed -= TimeManager.Instance.MasterSource.DeltaTime * 4.0f;
		if (limitSpeed < 10.0f) {
			limitSpeed = 10.0f;
		}

		aiBase.targetSpeed = limitSpeed;

		if (time > trapDamageTimer && !health.Dead) {
			State = (int)States.RunAway;
		}
	}

	private void TrapDamageExit(FSMObject self, float time) {
		aiBase.ResetStuck();
		aiBase.timeToStartStuck = 2.0f;
		aiBase.timeInRearAfterStuck = 1.5f;
	}

	private void CheckHit(float time) {
		if(lastHitOpponent == null) {
			return;
		}

		// Acts only within 1 second of a collision and when the other car is within 6 units on the
		// flat plane.
		if(lastHitOpponentTime > 0.0f && time - lastHitOpponentTime < 1.0f) {
			Vector3 diff = lastHitOpponent.transform.position - transform.position;
			diff.y = 0;
			float distance = diff.magnitude;
			
			if(distance < 6.0f) {
				// Aims away from the other car at five times the offset, so a car 2 units ahead
				// gives a point 10 units behind. It also brakes unless the other car lies at least
				// 5 units ahead along the forward direction.
				aiBase.targetPosition = transform.position - diff * 5.0f;
				
				if(Vector3.Dot(transform.forward, diff) < 5.0f) {
					aiBase.forceBrake = true;
				}
			}
		}
	}

	private void OnLevelEnd() {
		State = (int)States.Stopped;
	}

	private void OnTrapDamage(TrapData data) {
		if (!health.Dead) {
			trapData = data;
			State = (int)States.TrapDamage;
		}
	}

	// Use this for initialization
	private void Awake() {
		carGo = gameObject.transform.parent.gameObject;
		vehiclePhysics = gameObject.GetComponent<VehiclePhysics>();
		aiBase = gameObject.GetComponent<DD_VehicleAiBase>();

		isPlayerVehicle = false;

		opponents = new List<GameObject>();
		GameObject[] humans = GameObject.FindGameObjectsWithTag("Player");
		humanHealth = null;
		// The first object tagged Player is taken as the human car, and if it is this car's
		// parent, this is the player's vehicle.
		humanTarget = humans[0];
		if(humanTarget == transform.parent.gameObject) {
			humanTarget = null;
			isPlayerVehicle = true;
		} else {
			humanHealth = humanTarget.GetComponentInChildren<Health>();
		}

		health = GetComponent<Health>();

		targetTimer = -1.0f;
		targetTimeMax = 5.0f;
		targetHealth = null;
		changeSpeedTime = -1.0f;
		randomSpeed = 50.0f;
		lastHitOpponent = null;
		lastHitOpponentTime = -1.0f;
		firstFrame = true;
	}

	// Update is called once per frame
	private void Update() {
		if(firstFrame) {
			firstFrame = false;
			// The FSM is built here and not in Awake, and the first state is entered on the first
			// frame.
			InitFsm();
			State = (int)initialState;
			trapGo = GameObject.FindGameObjectWithTag("Trap");
		}

		fsmObject.Update();
	}

	private void InitFsm() {
		FSMObject.Function voidF = (self, time) => {};
		// VoidState has no-op functions, so the machine can sit in it doing nothing.
		fsmObject.AddState((int)States.VoidState, voidF, voidF, voidF);
		fsmObject.AddState((int)States.StartRamp, StartRampEnter, StartRampExec, StartRampExit);
		fsmObject.AddState((int)States.Chase, ChaseEnter, ChaseExec, ChaseExit);
		fsmObject.AddState((int)States.RunAway, RunAwayEnter, RunAwayExec, RunAwayExit);
		fsmObject.AddState((int)States.RunAwayFromTrap, RunAwayFromTrapEnter, RunAwayFromTrapExec, RunAwayFromTrapExit);
		fsmObject.AddState((int)States.Stopped, StoppedEnter, StoppedExec, StoppedExit);
		fsmObject.AddState((int)States.TrapDamage, TrapDamageEnter, TrapDamageExec, TrapDamageExit);
	}

	private void OnTrapActivated() {
		// Trap activation interrupts only Chase and RunAway, so stopped, damaged or ramp states
		// are left alone.
		if(State == (int)States.Chase || State == (int)States.RunAway) {
			State = (int)States.RunAwayFromTrap;
		}
	}
}
