/*
 * Forwards player events to level-wide listeners. AI toggling and boosting are rebroadcast through
 * LevelRoot under player-specific names, as are the start and end of auto-drift. Reaching the
 * start position and elimination go to the game manager found in OnLevelStarted. Setting isActive
 * false silences every forward.
 */
using UnityEngine;

public class PlayerAISignaler : MonoBehaviour
{
	protected DD_GameManager gameManager;

	public bool isActive = true;

	private void OnLevelStarted()
	{
		gameManager = GameObject.FindGameObjectWithTag ("GameManagers").GetComponent <DD_GameManager>();
	}

	#region -------------------------Race

	private void SetAIEnabled(bool enabled)
	{
		// Nothing is sent unless a TimeManager instance exists.
		if(TimeManager.Instance != null && isActive)
			if(LevelRoot.Instance != null)
				LevelRoot.Instance.BroadcastMessage("IsPlayerAiEnabled", enabled);
	}

	#endregion			

	#region -------------------------Player Actions

	private void IsBoosting (bool value)
	{
		if(TimeManager.Instance != null && isActive)
			LevelRoot.Instance.BroadcastMessage ("IsPlayerBoosting", value);
	}
	
	private void OnStartPosReached (GameObject go)
	{
		if(isActive)
			gameManager.SendMessage ("OnPlayerReachedStartPos");
	}

	private void OnElimination ()
	{
		if(isActive)
			gameManager.SendMessage("OnPlayerElimination");
	}

	//-------------- autoDrift

	private void OnStartAutoDrift()
	{
		if(isActive)
			LevelRoot.Instance.BroadcastMessage("OnPlayerStartAutoDrift");
	}
	
	private void OnEndAutoDrift()
	{
		if(isActive)
			LevelRoot.Instance.BroadcastMessage("OnPlayerEndAutoDrift");
	}

	#endregion


}
