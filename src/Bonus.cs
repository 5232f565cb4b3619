/*
 * A pickup that reacts when a collider carrying PlayerKeyboardInputs enters its trigger while the
 * game state is Race. It broadcasts the message for its type from LevelRoot, then OnBonusTaken
 * with its own GameObject, and destroys itself. The game manager is looked up in OnLevelStarted,
 * so that message has to arrive before any trigger.
 */
using UnityEngine;
using LibUniSWF;
using Events;
using DD;

public class Bonus : MonoBehaviour
{
	
	
	//#region NON SERIALIZABLE MEMBERS

	protected DD_GameManager gameManager = null;
	protected Vector3 startPos;

	//#endregion
	
	
	//#region PUBLIC MEMBERS

	public enum BonusType
	{
		MONEY = 0,
		TIME = 1,
		ENERGY = 2,
		TURBO = 3
	};
	public BonusType bonusType = BonusType.MONEY;
	
	//#endregion
	
	protected bool _aiEnabled = false;
	
	//#region EVENTS
	void OnLevelStarted()
	{
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_GameManager>();	
	}
	//#endregion
	
	//#region PCMB
	void OnTriggerEnter(Collider other)
	{

		// Set through IsPlayerAiEnabled; while it is true, no collider can take the bonus.
		if (_aiEnabled)
			return;

		// Only objects that carry PlayerKeyboardInputs count, so any other collider passes through
		// without taking the bonus.
		PlayerKeyboardInputs player = other.gameObject.GetComponent<PlayerKeyboardInputs>();
		if(player != null)
		{

			if(gameManager.GameState == DD_GameManager.GameStates.Race)
			{

				switch (bonusType)
				{
					case BonusType.MONEY:
						LevelRoot.Instance.BroadcastMessage("OnBonusScore");
						break;
					case BonusType.ENERGY:
						LevelRoot.Instance.BroadcastMessage("OnBonusEnergy");
						break;
					case BonusType.TURBO:
						LevelRoot.Instance.BroadcastMessage("OnBonusTurbo");
						break;
					case BonusType.TIME:
						LevelRoot.Instance.BroadcastMessage("OnBonusTime");
						break;
				}

				// The GameObject is passed along so BonusManager can remove it from its list and
				// lower its count. Destroy only removes the object at the end of the frame, after
				// the broadcast has run.
				LevelRoot.Instance.BroadcastMessage("OnBonusTaken", this.gameObject);
				UnityEngine.GameObject.Destroy(this.gameObject);

			}

		}

	}

	public void IsPlayerAiEnabled(bool flag)
	{
		_aiEnabled = flag;
	}
	
	//#endregion
}
