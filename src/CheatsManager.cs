/*
 * Maps debug key presses, polled every frame, to messages and calls on level objects: starting and
 * stopping slow motion, switching the player's AI on or off, resetting the player, spawning
 * interface flyers, forcing a finished game over and firing a trap effect. Objects are looked up
 * by tag at each key press. Only the game manager is cached, when the level-started message
 * arrives.
 */
using UnityEngine;

public class CheatsManager : MonoBehaviour {
	
	protected DD_GameManager gameManager;
	
	void Update() {
		HandleCheats();
	}
	
	void HandleCheats() {
		if (Input.GetKeyDown("1")) {
			// Broadcast to the whole level root with DontRequireReceiver, so no error is raised if
			// no object handles the message.
			LevelRoot.Instance.BroadcastMessage("BeginRallenty", new RallentyManager.RallentyData(0.25f, 0f), SendMessageOptions.DontRequireReceiver);
		}
		
		if (Input.GetKeyDown("2")) {
			LevelRoot.Instance.BroadcastMessage("StopRallenty", SendMessageOptions.DontRequireReceiver);		
		}
		
		if (Input.GetKeyDown("3")) {
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			Debug.Log("GameObject.Find(player) " + player.name);
			// Broadcast without options, so Unity's default requires some component under the
			// player to handle SetAIEnabled.
			player.BroadcastMessage("SetAIEnabled", true);		
		}
		
		if (Input.GetKeyDown("4")) {
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			Debug.Log("GameObject.Find(player) " + player.name);
			player.BroadcastMessage("SetAIEnabled", false);		
		}
		
		if (Input.GetKeyDown(KeyCode.Keypad7)) {
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			player.BroadcastMessage("OnReset", SendMessageOptions.DontRequireReceiver);
		}
		
		if (Input.GetKeyDown(KeyCode.Keypad8)) {
			GameObject.FindGameObjectWithTag("Interface").GetComponent<DD_Interface>().SendMessage("CreateFlyier", new DD_Interface.FlyiersOptions(DD_Interface.FlyiersOptions.FlyierType.Points, "+300", -40, 0));
		}
		

		if (Input.GetKeyDown(KeyCode.Keypad4)) {
			// The horizontal position depends on the language: 680 for "hu" and 735 for any other
			// language. The vertical position is 387.
			int posX = Localizations.Instance.currentLanguage.Equals("hu") ? 680 : 735;
			GameObject.FindGameObjectWithTag("Interface").GetComponent<DD_Interface>().CreateDynamicFlyer(new DD_Interface.FlyiersOptions(DD_Interface.FlyiersOptions.FlyierType.Text, "{flyer_low_energy}", posX, 387));
		}
		
		if (Input.GetKeyDown(KeyCode.Keypad5)) {
			// Centres horizontally at half the screen width, truncated to int; a 1024-wide screen
			// gives 512.
			GameObject.FindGameObjectWithTag("Interface").GetComponent<DD_Interface>().CreateDynamicFlyer(new DD_Interface.FlyiersOptions(DD_Interface.FlyiersOptions.FlyierType.TimesUp, "{flyer_timesup}", (int)(Screen.width * 0.5f) , -40));
		}
		
		if (Input.GetKeyDown("5")) {
 			// gameManager is set only in OnLevelStarted, so this key takes effect only after that
 			// message.
 			gameManager.GameOverType = DD_GameManager.GameOverTypes.Finished;
		}
		
		if (Input.GetKeyDown("6")) {
 			GameObject.FindGameObjectWithTag("Trap").GetComponent<TrapManager>().SendMessage("TrapEffectFx");
		}


	}
	
	void OnLevelStarted() {
		// Cached once per level start from the object tagged GameManagers.
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_GameManager>();
	}
}
