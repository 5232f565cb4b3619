/*
 * Runs the in-game HUD of this state-machine interface. OnIngameEnter builds the ingame Flash
 * clip, finds managers by tag, and sets up the time, score, kill count, level label, mission
 * module and navbar. OnIngameExec then polls every frame, rewriting a HUD value only when it
 * differs from its cached copy, and handles the pause and tutorial keys. OnIngameExit removes the
 * tracked flyers and the ingame clip. Flyers are short animated clips kept in flyiersList so that
 * pause, unpause and exit can reach them, and their "end" frame scripts clean them up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.swf;
using pumpkin.display;
using pumpkin.events;
using pumpkin.utils;
using pumpkin.text;

public partial class DD_Interface : FiniteStateMachine
{
#region FLYIERS
	/// <summary>
	/// Shows the missed speed-trap flyer at a fixed spot and leaves its cleanup to StopFlyier,
	/// which runs when the animation reaches its "end" label.
	/// </summary>
	public void CreateVeloxBadFlyier()
	{
		MovieClip mcSvolazSpeedTrap = new MovieClip("Flash/demolition_derby.swf:mcSvolazzSpeedTrapMissedClass");
			localizationUtils.AddTranslationText(mcSvolazSpeedTrap.getChildByName<MovieClip>("mcText").getChildByName<TextField>("tfLabel"), "{flyer_speed_trap_missed}");
			localizationUtils.AddTranslationText(mcSvolazSpeedTrap.getChildByName<MovieClip>("mcText2").getChildByName<TextField>("tfLabel"), "{flyer_reach_at_least}");
			mcSvolazSpeedTrap.x = 341;
			mcSvolazSpeedTrap.y = 215;
			// Index 8 puts the flyer at that depth in mcIngame's child list, so children above
			// that index still draw over it.
			mcIngame.addChildAt(mcSvolazSpeedTrap, 8);
		mcSvolazSpeedTrap.gotoAndPlay(1);
		flyiersList.Add (mcSvolazSpeedTrap);
		mcSvolazSpeedTrap.addFrameScript("end",StopFlyier);
	}
	
	/// <summary>
	/// Copies the three speed digits currently in tfSpeed onto the flyer, so the flyer repeats the
	/// speed the HUD showed when it was created.
	/// </summary>
	void CreateGoodSpeedFlyier(FlyiersOptions flyierOptions)
	{
		// The score is taken from the current speed when the flyer starts, shown on the flyer's own
		// score label, and added from that label when the flyer reaches "end" in StopSpeedFlyier.
		scoreToAdd = _kmhInt;
		
		MovieClip mcSvolazSpeedTrap = new MovieClip("Flash/demolition_derby.swf:mcSvolazSpeedTrapAnimClass");
			mcSvolazSpeedTrap.getChildByName<MovieClip>("mcSvolazSpeed").getChildByName<TextField>("tfSpeed3").text = tfSpeed[2].text;
			mcSvolazSpeedTrap.getChildByName<MovieClip>("mcSvolazSpeed").getChildByName<TextField>("tfSpeed2").text = tfSpeed[1].text;
			mcSvolazSpeedTrap.getChildByName<MovieClip>("mcSvolazSpeed").getChildByName<TextField>("tfSpeed1").text = tfSpeed[0].text;
			mcSvolazSpeedTrap.getChildByName<MovieClip>("mcSvolazSpeed").getChildByName<TextField>("tfSpeedLabel").text = "Km/h";
			// For example, _kmhInt 143 gives the label "+143", which StopSpeedFlyier later parses
			// back to 143.
			mcSvolazSpeedTrap.getChildByName<MovieClip>("mcScoreText").getChildByName<TextField>("tfLabel").text = "+" + scoreToAdd;
			mcSvolazSpeedTrap.x = flyierOptions.x;
			mcSvolazSpeedTrap.y = flyierOptions.y;
			MovieClip mcText = mcSvolazSpeedTrap.getChildByName<MovieClip>("mcText");
			// mcText and mcTextFX are null-checked, so a flyer clip that lacks either label still
			// plays and gets its translation on whichever label exists.
			if(mcText!=null)
				localizationUtils.AddTranslationText(mcText.getChildByName<TextField>("tfLabel"), flyierOptions.flyierText);
			if(mcSvolazSpeedTrap.getChildByName<MovieClip>("mcTextFX")!=null)
				localizationUtils.AddTranslationText(mcSvolazSpeedTrap.getChildByName<MovieClip>("mcTextFX").getChildByName<TextField>("tfLabel"), flyierOptions.flyierText);
			mcIngame.addChildAt(mcSvolazSpeedTrap, 8);
		mcSvolazSpeedTrap.gotoAndPlay(1);
		flyiersList.Add (mcSvolazSpeedTrap);
		mcSvolazSpeedTrap.addFrameScript("end",StopSpeedFlyier);
	}
	
	/// <summary>
	/// evt.currentTarget is the flyer whose "end" script fired. int.Parse accepts the leading plus
	/// sign, so "+143" adds 143.
	/// </summary>
	public void StopSpeedFlyier(CEvent evt)
	{
		MovieClip mc = (MovieClip)evt.currentTarget;
		mc.gotoAndStop("end");
		mc.visible = false;
		// The score is granted here, when the animation finishes, from this flyer's own "+N" label.
		// A flyer removed early from the list or from the stage never adds its points.
		gameManager.AddToScore(int.Parse(mc.getChildByName<MovieClip>("mcScoreText").getChildByName<TextField>("tfLabel").text));
		// Dropping the flyer from flyiersList before detaching it keeps PauseFlyiers,
		// UnpauseFlyiers and OnIngameExit from touching a clip that has already finished.
		flyiersList.Remove(mc);
		mc.parent.removeChild(mc);
	}
	
	/// <summary>
	/// Uses the same cleanup as StopSpeedFlyier, but it grants a flat 200 points instead of reading
	/// a label.
	/// </summary>
	public void StopFirstAtCkpFlyier(CEvent evt)
	{
		MovieClip mc = (MovieClip)evt.currentTarget;
		mc.gotoAndStop("end");
		mc.visible = false;
		gameManager.AddToScore(200);
		flyiersList.Remove(mc);
		mc.parent.removeChild(mc);
	}
	
	/// <summary>
	/// Adds the flyer straight to the stage under the name "wrongWayFlyier" and registers no frame
	/// script, so it stays up until StopWrongWayFlyier looks it up by that name. Position comes
	/// from Screen.width alone: a 1024-pixel-wide screen gives (512, 307.2).
	/// </summary>
	void CreateWrongWayFlyier()
	{
		MovieClip mcWrongWay = new MovieClip("Flash/demolition_derby.swf:mcSvolazWrongWayClass");
			localizationUtils.AddTranslationText(mcWrongWay.getChildByName<MovieClip>("mcText").getChildByName<TextField>("tfLabel"), "{wrong_way}");
			mcWrongWay.name = "wrongWayFlyier";
			mcWrongWay.x = Screen.width*.5f;
			mcWrongWay.y = Screen.width*.3f;
		flyiersList.Add (mcWrongWay);
		stage.addChild(mcWrongWay);
	}

	/// <summary>
	/// Must follow CreateWrongWayFlyier, because each step looks the clip up on the stage by name.
	/// </summary>
	void StopWrongWayFlyier()
	{
		
		stage.getChildByName<MovieClip>("wrongWayFlyier").visible = false;
		flyiersList.Remove(stage.getChildByName<MovieClip>("wrongWayFlyier"));
		stage.removeChild(stage.getChildByName<MovieClip>("wrongWayFlyier"));
	}
	
	/// <summary>
	/// Flyers are stopped and hidden but kept in the list, so UnpauseFlyiers can show them again
	/// and resume them from the frame where they stopped.
	/// </summary>
	void PauseFlyiers()
	{
		if (flyiersList.Count > 0)
		{
			foreach (MovieClip flyier in flyiersList) {	
				flyier.stop();
				flyier.visible = false;
			}
		}
	}
	
	void UnpauseFlyiers()
	{
		if (flyiersList.Count > 0)
		{
			foreach (MovieClip flyier in flyiersList) {	
				flyier.visible = true;
				flyier.play();
			}
		}
	}
#endregion
	
#region HUD
	/// <summary>
	/// Walks the sprite tree recursively and insets each draw op's source rect by half a texel on
	/// every side, so sampling stays inside the intended region of the texture. The drawOps list
	/// records ops that were already adjusted, so a shared op is never shrunk twice. For a
	/// 1024-wide texture the inset is 1/2048, turning x from 0–0.25 into about 0.00049–0.24951.
	/// </summary>
	void FixUVs( Sprite mc )
	{
		// The early return on null also ends a branch when getChildAt<Sprite> yields null.
		if(mc==null) return;
		foreach(GraphicsDrawOP gfxop in mc.graphics.drawOPs)
		{
			if( drawOps.IndexOf(gfxop) >= 0 ) continue;
			// mezzi pixel per offsettare le uv
			Vector2 halfPixel = gfxop.material.mainTexture.texelSize * 0.5f;
			Rect drawSrcRect = gfxop.drawSrcRect;
			drawSrcRect.xMin += halfPixel.x;
			drawSrcRect.xMax -= halfPixel.x;
			drawSrcRect.yMin += halfPixel.y;
			drawSrcRect.yMax -= halfPixel.y;
			gfxop.drawSrcRect = drawSrcRect;
			drawOps.Add( gfxop );
		}
		for(int i=0;i<mc.numChildren;i++)
		{
			FixUVs(mc.getChildAt<Sprite>(i));
		}
	}
#endregion
	
#region HELP
	/// <summary>
	/// Toggles the whole time and score containers, while SetIngameInterfaceVisibility toggles only
	/// the text fields inside them.
	/// </summary>
	public void HideShowIngame(bool _visible){
		mcTimeScoreUI.getChildByName<MovieClip>("mcTime").visible = _visible;
		mcTimeScoreUI.getChildByName<MovieClip>("mcScore").visible = _visible;		
	}

	/// <summary>
	/// Pops popups until RemovePopup returns null and remembers a tutorial popup among them. If
	/// several tutorials were stacked, only the last one removed is shown again.
	/// </summary>
	void RemoveAllPopupsExceptTutorial()
	{
		string tutorialPopup = null;
		string removedPopup = null;
		do{
			removedPopup = RemovePopup();
			if(removedPopup!=null && IsAPopupTutorial(removedPopup)) tutorialPopup = removedPopup;
		}while(removedPopup!=null);
		if(tutorialPopup!=null)
			ShowPopup(tutorialPopup);
	}
#endregion
	
#region HUD
	public void SetIngameInterfaceVisibility (bool visible = true)
	{
		tfScoreLabel.visible = visible;	
		tfScore.visible = visible;	
		tfTimeLabel.visible = visible;
		tfTime.visible = visible;
	}
#endregion
	
#region NAVBAR
	/// <summary>
	/// btHelpEnabled caches the button's state, so SetupButton or DisableButton runs only when the
	/// requested state differs from the current one.
	/// </summary>
	void EnableBtnHelp(bool _enable)
	{
		if(btHelpEnabled!=_enable)
		{
			if(_enable)
				SetupButton(btHelp);
			else
				DisableButton(btHelp);
			btHelpEnabled = _enable;
		}
	}

	/// <summary>
	/// Follows the same change-only rule as EnableBtnHelp, using btQuitEnabled.
	/// </summary>
	void EnableBtnQuit(bool _enable)
	{
		if(btQuitEnabled!=_enable)
		{
			if(_enable)
				SetupButton(btQuit);
			else
				DisableButton(btQuit);
			btQuitEnabled = _enable;
		}
	}
#endregion
	
#region INGAME POSITION
	/// <summary>
	/// interfacePlayerPos is reset to 0 on entering the page, so the first real race position
	/// always refreshes the text.
	/// </summary>
	void UpdatePlayerPosition()
	{
		if (playerRaceData.Position != interfacePlayerPos)
		{
			interfacePlayerPos = playerRaceData.Position;
			SetRacePositionTexts(interfacePlayerPos);
			tfPos.text = interfacePlayerPos.ToString();
		}
	}
	
	/// <summary>
	/// Only positions 1 to 3 get their own suffix key; every other value, such as 0, 4 or 12, gets
	/// "{hud_th}".
	/// </summary>
	void SetRacePositionTexts (int pos)
	{
		switch (pos)
		{
		case 1:
			localizationUtils.AddTranslationText(tfPosLetters, "{hud_st}");
			break;
		case 2:
			localizationUtils.AddTranslationText(tfPosLetters, "{hud_nd}");
			break;
		case 3:
			localizationUtils.AddTranslationText(tfPosLetters, "{hud_rd}");
			break;
		default:
			localizationUtils.AddTranslationText(tfPosLetters, "{hud_th}");
			break;
		}
	}
	
	/// <summary>
	/// Left-pads the number to three characters and writes one character per field: 7 becomes "  7"
	/// and 45 becomes " 45". Four or more digits fill the fields with the first three characters
	/// only, so 1234 shows "123".
	/// </summary>
	public void UpdateSpeed(int speed)
	{
		string speedText = speed.ToString();
			if(speedText.Length==1) speedText = "  " + speedText;
			else if(speedText.Length==2) speedText = " " + speedText;
		
		for(int i = 0; i < 3; i++)
			tfSpeed[i].text = speedText[i].ToString();
	}
#endregion

#region INGAME
	void OnIngameEnter(FSMObject self, float time)
	{
		Debug.Log("INGAME PAGE");
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		
		// Zeroing these cached values makes the first OnIngameExec and UpdatePlayerPosition calls
		// redraw the HUD.
		bonusCompletedNum = 0;
		interfacePlayerPos = 0;
		interfaceTime = 0.0f;
		
		soundsManager = GameObject.FindGameObjectWithTag("GameSoundManager").GetComponent<DD_SoundsManager>();
		offgameSoundsManager.SendMessage("PlayIngameMusic");
		soundsManager.SendMessage("PlayBackgroundSounds");
		trapManager = GameObject.FindGameObjectWithTag("Trap").GetComponent<TrapManager>();
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		playerPhysics = player.GetComponentInChildren<VehiclePhysics>();
		
		turboValue = 0;
		turboBoost = player.GetComponentInChildren<TurboBoost>();
		
		mcIngame = new MovieClip("Flash/demolition_derby.swf:mcIngameClass");
		MovieClip navBar = mcIngame.getChildByName<MovieClip>("mcNavBarIngame");
		InitNavBarButtons(navBar);
		
		InitIngamePopup();
		
		InitializeFade();
		StartFadeOut(0.0f);
		UpdateFade();	
		StartFadeIn(2);

		flyiersList = new List<MovieClip>();

		mcPopupTutorial = mcIngame.getChildByName<MovieClip>("mcPopupTutorial");
		mcPopupTutorial.gotoAndStop(1);
		mcPopupTutorial.visible = false;
		mcPopupTutorial.getChildByName<MovieClip>("mcPopupTutorialIngame").getChildByName<MovieClip>("btPlayPopup").visible = false;
	
		mcTimeScoreUI = mcIngame.getChildByName<MovieClip>("mcTimeScoreUI");
		mcKillCount = mcTimeScoreUI.getChildByName<MovieClip>("mcKillCount");
		mcSkullGlow = mcTimeScoreUI.getChildByName<MovieClip>("mcSkullGlow");
		mcSkullGlow.gotoAndStop("start");
		
		tfTime = mcTimeScoreUI.getChildByName<MovieClip>("mcTime").getChildByName<TextField>("tfTime");
		tfTime.text = DALTETEC.Core.StringUtils.MillisecondsToTime(gameManager.GameplayTime);
		tfScore = mcTimeScoreUI.getChildByName<MovieClip>("mcScore").getChildByName<TextField>("tfScore");
		tfScore.text = gameManager.Score.ToString();
		tfTotalOpponents = mcKillCount.getChildByName<TextField>("tfTotalOpponents");
		tfKilled = mcKillCount.getChildByName<TextField>("tfKilled");
		
		// The level index is used with +1 in the text keys, so index 0 reads "{level1_name}".
		int currentLevel = inWonderingMode?selectedLevelInWonderingMode:playerData.GetCurrentLevel();
		
		DD_Achievements.AchievementType achType = GetCurrentLevelAchievement(currentLevel);
		bool isSecondaryMissionCompleted = achievementsManager.IsAchievementDone(currentLevel, achType);
		isAchievTrapsActive = (achType==DD_Achievements.AchievementType.TRAP_ACTIVATION);
		isAchievDestroyActive = (achType==DD_Achievements.AchievementType.COLLISIONS_WITH_TURBO);

		GameObject rain = GameObject.FindGameObjectWithTag("Rain");
		if(rain!=null)
		{
			GameObject.FindGameObjectWithTag("Rain").transform.position += new Vector3(0,0,8);	
		}
		
		//============ LEVEL LABEL MODULE MENU
		localizationUtils.AddTranslationText(mcIngame.getChildByName<TextField>("tfLevelLabel"), "{level" + (currentLevel+1) + "_name}");
		
		TextField tf = mcIngame.getChildByName<TextField>("tfLevelLabel");
		MovieClip mcLevelLabelBg = mcIngame.getChildByName<MovieClip>("mcLevelBackground");
		MovieClip mcLevelBgLeft = mcLevelLabelBg.getChildByName<MovieClip>("mcLevelBgLeft");
		MovieClip mcLevelBgRight = mcLevelLabelBg.getChildByName<MovieClip>("mcLevelBgRight");
		MovieClip mcLevelBgFill = mcLevelLabelBg.getChildByName<MovieClip>("mcLevelBgFill");
		
		//Ridimensiono il Rounded Rect per contenere la stringa
		mcLevelBgRight.x += tf.x + tf.width - mcLevelBgRight.width * .5f;
		mcLevelBgFill.scaleX = (mcLevelBgRight.x - 46)/2;
		mcLevelBgFill.x += 2;
		mcLevelBgLeft.x = mcLevelBgFill.x - mcLevelBgLeft.width;
		
		
		//============ MISSION MODULE
		mcMissionModule = mcIngame.getChildByName<MovieClip>("mcMissionModule");
		mcMissionModule.gotoAndStop("stop");
		
		// Only trap and turbo-collision missions show a running "N/total" counter on frame 1; the
		// rest use frame 2, where the number fields are not fetched.
		bool levelMissionHasACounter = (achType==DD_Achievements.AchievementType.TRAP_ACTIVATION || achType==DD_Achievements.AchievementType.COLLISIONS_WITH_TURBO);
		Debug.Log("********** levelMissionHasACounter "+levelMissionHasACounter + " achType " + achType);
		if (levelMissionHasACounter)
		{
			mcMissionModule.getChildByName<MovieClip>("mcMissionText").gotoAndStop(1);
			tfMissionNumber = mcMissionModule.getChildByName<MovieClip>("mcMissionText").getChildByName<TextField>("tfMissionNumber");
			tfMissionTotal = mcMissionModule.getChildByName<MovieClip>("mcMissionText").getChildByName<TextField>("tfMissionTotal");
		}
		else
		{
			mcMissionModule.getChildByName<MovieClip>("mcMissionText").gotoAndStop(2);
		}
		localizationUtils.AddTranslationText(mcMissionModule.getChildByName<MovieClip>("mcMissionText").getChildByName<TextField>("tfMissionName"), "{secondary_mission}");
		localizationUtils.AddTranslationText(mcMissionModule.getChildByName<MovieClip>("mcMissionText").getChildByName<TextField>("tfMissionDesc"), "{ingame_mission" + (currentLevel+1) + "_ingame}"); 
		
		if(tfMissionNumber!=null) tfMissionNumber.text = "0";
		if(tfMissionTotal!=null) tfMissionTotal.text = "/" + achievementsManager.GetAchievementTargetValue(currentLevel, achType);
		
		// The energy bar is needed only for an unfinished ENERGY_MIN mission, and a finished
		// mission hides the whole module just below.
		percentEnergyBarNeeded = (achType==DD_Achievements.AchievementType.ENERGY_MIN && !isSecondaryMissionCompleted);
		
		mcMissionModule.visible = !isSecondaryMissionCompleted;
		
		achievementsCounter = 0;
		
		stage.addChild(mcIngame);
		
		mcCountdown = mcIngame.getChildByName<MovieClip>("mcCountdown");
		// The countdown is positioned and then hidden; OnIngameExec shows it and picks its frame
		// during the trap countdown.
		mcCountdown.gotoAndPlay(5);
		mcCountdown.visible = false;
		
		InitIngamePopup();
		
		btPlay = mcIngame.getChildByName<MovieClip>("mcNavBarIngame").getChildByName<MovieClip>("btPlay");
		btPause = mcIngame.getChildByName<MovieClip>("mcNavBarIngame").getChildByName<MovieClip>("btPause");
		btQuit = mcIngame.getChildByName<MovieClip>("mcNavBarIngame").getChildByName<MovieClip>("btQuit");

		SetupButton(btPlay);
		SetupButton(btPause);
		SetupButton(btQuit);
		btQuitEnabled = true;
		btPlay.visible = false;
		
		targetAcquiredMessageSent = false;
		
		// killed and totalOpponents cache the game manager's counts, so OnIngameExec rewrites
		// tfKilled only when the destruction count changes.
		tfTotalOpponents.text = "/" + gameManager.DestructionTarget;
		tfKilled.text = gameManager.DestructionCount.ToString();
		
		totalOpponents = gameManager.DestructionTarget;
		killed = gameManager.DestructionCount;
		
		mcGreenCheckIngame = mcIngame.getChildByName<MovieClip>("mcGreenCheckIngame");
		mcRedCheckIngame = mcIngame.getChildByName<MovieClip>("mcRedCheckIngame");
		mcGreenCheckIngame.visible = false;
		mcRedCheckIngame.visible = false;
		
		soundsManager.SendMessage("PlayCrowd");
		gameManager.SendMessage("NewSession");
	}
	
	/// <summary>
	/// P toggles pause based on whether the master time source is paused. Space closes the top
	/// popup only while the tutorial is showing and the ingame popup is not.
	/// </summary>
	void OnIngameExec(FSMObject self, float time)
	{
		UpdateFade();
		
		UpdateCollisionFlyers();

		if(Input.GetKeyDown(KeyCode.P))
		{
			if(TimeManager.Instance.MasterSource.IsPaused)
				RemoveAllPopupsExceptTutorial();
			else
				ShowPopup("paused");
		}
		
		if(Input.GetKeyDown(KeyCode.Space) && mcPopupTutorial.visible && !mcPopupIngame.visible)
		{
			RemovePopup();
		}
		
			
		//============ TURBO BOOST
		int turboValueNow = 1; //la prima tacca si accende automaticamente
		// Maps TurboValue to 1–6 lit segments: over 80 gives 6, and 55 gives 4. Any positive value
		// above float.Epsilon gives 2, and zero still gives 1. UpdateTurboBar runs only when the
		// segment count changes.
		if (turboBoost.TurboValue > 80) turboValueNow = 6;
		else if (turboBoost.TurboValue > 60) turboValueNow = 5;
		else if (turboBoost.TurboValue > 40) turboValueNow = 4;
		else if (turboBoost.TurboValue > 20) turboValueNow = 3;
		else if (turboBoost.TurboValue > float.Epsilon) turboValueNow = 2;
		
		if (turboValueNow != turboValue)
		{
			turboValue = turboValueNow;
			UpdateTurboBar(turboValue);
		}
		
		//============ TIME
		if (interfaceTime != gameManager.GameplayTime)
		{
			tfTime.text = DALTETEC.Core.StringUtils.MillisecondsToTime(gameManager.GameplayTime);
			interfaceTime = gameManager.GameplayTime;
		}
		
		//============ KILLED
		if (killed != gameManager.DestructionCount)
		{
			tfKilled.text = gameManager.DestructionCount.ToString();
			killed = gameManager.DestructionCount;
			
			// targetAcquiredMessageSent makes the skull glow play only once per session, and its
			// "end" frame script holds the clip on its last frame.
			if (killed >= totalOpponents && !targetAcquiredMessageSent)
			{
				targetAcquiredMessageSent = true;
				mcSkullGlow.gotoAndPlay("start");
				mcSkullGlow.addFrameScript("end", delegate(CEvent n) 
				      {
					mcSkullGlow.gotoAndStop("end");
				});
			}
		}
		
		if (gameManager.GameState == DD_GameManager.GameStates.Race)
		{
			//============ COUNTDOWN
			if (trapManager.TrapActivationTimer < 5.2f && trapManager.TrapActivationTimer > 0.9f)
			{
				if(!mcCountdown.visible) mcCountdown.visible = true;
				
				if ((int) trapManager.TrapActivationTimer != interfaceActivationTrapTime)
				{
					interfaceActivationTrapTime = (int) trapManager.TrapActivationTimer;
					mcCountdown.gotoAndStop(interfaceActivationTrapTime);
					soundsManager.SendMessage("PlayLastSecondsTrapSound");
				}
			}
			else
			if(mcCountdown.visible) mcCountdown.visible = false;
		}
	}
	
	/// <summary>
	/// Each tracked flyer is hidden and removed with stage.removeChild, then the list is cleared
	/// and mcIngame is taken off the stage.
	/// </summary>
	void OnIngameExit(FSMObject self, float time)
	{
		Debug.Log("INGAME EXIT");
		
		if (flyiersList.Count > 0)
		{
			foreach (MovieClip flyier in flyiersList) {	
				flyier.visible = false;
				stage.removeChild(flyier);
			}
		}
		flyiersList.Clear();
		
		stage.removeChild(mcIngame);
	}
	
	/// <summary>
	/// Every click shows the pressed frame, plays a click sound and stores the press time, then the
	/// clip's name selects the action.
	/// </summary>
	void OnBtnsClick(CEvent evt)
	{
		MovieClip currMC = (MovieClip)evt.currentTarget;
		currMC.gotoAndStop("dn");
		offgameSoundsManager.SendMessage("PlayClick");
		
		lastClickPressTime = TimeManager.Instance.MasterSource.TotalTime;
		
		switch(currMC.name)
		{
			case "btSoundOff":
			case "btSoundOn":
				// Music follows the sound setting, and both pairs of on/off buttons are kept in
				// step with it.
				SoundsManager.Instance.SoundsActive = !SoundsManager.Instance.SoundsActive;
				SoundsManager.Instance.MusicActive = SoundsManager.Instance.SoundsActive;
				btSoundOff.visible = !SoundsManager.Instance.SoundsActive;
				btSoundOn.visible = SoundsManager.Instance.SoundsActive;
				btHelpSoundOff.visible = !SoundsManager.Instance.SoundsActive;
				btHelpSoundOn.visible = SoundsManager.Instance.SoundsActive;
				break;
			case "btHelp":
				if(this.State == IngamePage)
					ShowPopup("help");
				else
					ShowOffgameHelp();
				break;
			case "btYes":
				// Empties the whole popup stack before quitting to the offgame screens.
				while(RemovePopup()!=null){}
				gameManager.SendMessage("OnQuit");
				GoToOffgame();
				break;
			case "btNo":
				RemovePopup();
				break;
			// Resets and saves the player data and zeroes the score before loading the garage.
			case "btPopupSPYes":
				mcPopupSP.visible = false;
				playerData.Reset();
				playerData.Save();
				gameManager.Score = 0;
				LoadGarage();
				break;
			case "btPopupSPNo":
				mcPopupSP.visible = false;
				break;
			case "btPlayPopup":
				RemovePopup();
				break;
			case "btRestartPopup":
				RemovePopup();
				LevelRoot.Instance.BroadcastMessage("StopRallenty",SendMessageOptions.DontRequireReceiver);
				LevelRoot.Instance.BroadcastMessage("OnRestart");
				break;
			case "btPlay":
				RemoveAllPopupsExceptTutorial ();
				break;
			case "btPause":
				ShowPopup("paused");
				break;
			case "btQuit":
					ShowPopup("quit");
				break;
		}
	}
	/// <summary>
	/// Hover shows the "ov" frame, and OnBtnsLeave returns the button to "up".
	/// </summary>
	void OnBtnsEnter(CEvent evt)
	{
		MovieClip currMC = (MovieClip)evt.currentTarget;
		currMC.gotoAndStop("ov");
	}
	void OnBtnsLeave(CEvent evt)
	{
		MovieClip currMC = (MovieClip)evt.currentTarget;
		currMC.gotoAndStop("up");
	}
#endregion

	/// <summary>
	/// Recolours the time text's format to red.
	/// </summary>
	public void ChangeTimeColor()
	{
		tfTime.textFormat.color = Color.red;
	}
}
