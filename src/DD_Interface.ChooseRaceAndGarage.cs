/*
 * Drives the offgame Flash screens of a state machine: a two-page help popup, a loading screen
 * shown while the garage loads, the race chooser, the garage car picker and the unlock popups.
 * Each screen's Enter callback points stage at the UICamera overlay, builds or re-attaches its
 * MovieClip, localizes text fields and wires buttons. Exec runs every frame for fades, keyboard
 * shortcuts and start conditions, and Exit detaches the clips and resets flags. mcOffgame and its
 * child mcPopupOffgame are shared by the start page, the loading page and the race chooser. The
 * garage talks to the 3D scene through SendMessage and BroadcastMessage, and the scene answers
 * through OnChangeVehicleEnter and OnChangeVehicleExit.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;

public partial class DD_Interface : FiniteStateMachine
{
	#region StartPage_callbacks

	/// <summary>
	/// Flips the popup between its "help" and "help2" frames; any other current label, such as
	/// "loadingGarage", lands on "help". The label is read again after the jump, so the branch
	/// fills the fields of the frame now shown.
	/// </summary>
	void OnStartPageBtPrevNextRelease(CEvent evt)
	{
		(evt.currentTarget as MovieClip).gotoAndStop("dn");
		mcPopupOffgame.gotoAndStop(mcPopupOffgame.currentLabel.Equals("help") ? "help2" : "help");

		if (mcPopupOffgame.currentLabel.Equals("help"))
		{
			// Fields are looked up from the popup after each jump and localized again, so only
			// those on the frame now showing are filled.
			localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp1"), "{help1}");
			localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp2"), "{help2}");
			localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp3"), "{help3}");
			localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp4"), "{help4}");
		}
		else
		{
			localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelpDiffLabel"), "{help_diff_brief}");
			localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelpDiff1"), "{help_diff1}");
			localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelpDiff2"), "{help_diff2}");
			localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelpDiff3"), "{help_diff3}");
			
			// tfHelp2 exists on both frames with different text: here it gets the achievement
			// explanation, while on "help" it gets the second help line.
			localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp2"), "{help_achiev_expl}");
			localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelpAchiev1"), "{help_ach_pos}");
			localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelpAchiev2"), "{help_ach_speed}");
			localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelpAchiev3"), "{help_ach_time}");
			localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelpAchiev4"), "{help_ach_damage}");
			localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelpAchiev5"), "{help_ach_turbo}");
			localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelpAchiev6"), "{help_ach_bonus}");
		}
	}

	/// <summary>
	/// Only hides mcOffgame; it stays on the stage, whereas the Exit callbacks remove it.
	/// </summary>
	void OnStartPageBtBackRelease(CEvent evt)
	{
		(evt.currentTarget as MovieClip).gotoAndStop("dn");

		mcOffgame.visible = false;
	}
	#endregion StartPage_callbacks

	#region LoadingGaragePage_callbacks

	/// <summary>
	/// Creates mcOffgame fresh from the library symbol and shows the popup on its "loadingGarage"
	/// frame, with tutorial text and the loading bar on its first frame, while the garage loads.
	/// </summary>
	void OnLoadingGaragePageEnter(FSMObject self, float time)
	{
		Debug.Log("################# OnLoadingGaragePageEnter");

		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		
		mcOffgame = new MovieClip("Flash/demolition_derby.swf:mcOffgameClass");
		stage.addChild(mcOffgame);

		// InitNavBarButtons runs before HideNavBarButtons, so the hide applies to buttons already
		// set up on this clip.
		InitNavBarButtons(mcOffgame);
		HideNavBarButtons(mcOffgame);

		btMenu = mcOffgame.getChildByName<MovieClip>("btMenu");
		btMenu.visible = false;

		mcPopupOffgame = mcOffgame.getChildByName<MovieClip>("mcPopupOffgame");

		mcPopupOffgame.gotoAndStop("loadingGarage");

		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp1"), "{help1}");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp2"), "{help2}");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp3"), "{help3}");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp4"), "{help4}");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp5"), "{help5}");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp6"), "{help6}");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelpKillAll"), "{ingame_tutorial_destroy1}");
		
		mcLoadingBar = mcPopupOffgame.getChildByName<MovieClip>("mcLoading");
		mcLoadingBar.gotoAndStop(1);
	}

	void OnLoadingGaragePageExec(FSMObject self, float time)
	{
	}
	
	/// <summary>
	/// Detaches mcOffgame but keeps the reference, so ReFillChooseRace can put the same clip back
	/// on the stage.
	/// </summary>
	void OnLoadingGaragePageExit(FSMObject self, float time)
	{
		stage.removeChild(mcOffgame);
		
		Debug.Log("################# OnLoadingGaragePageExit");
	}

	#endregion LoadingGaragePage_callbacks

	#region ChooseRace

	/// <summary>
	/// Re-attaches the existing mcOffgame to the current UICamera stage without rebuilding it;
	/// ClearStage does the reverse.
	/// </summary>
	void ReFillChooseRace()
	{
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;

		stage.addChild(mcOffgame);
	}

	void ClearStage()
	{
		stage.removeChild(mcOffgame);
	}

	void OnChooseRaceEnter(FSMObject self, float time)
	{
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		
		// An instant fade-out followed by a 0.5 second fade-in; UpdateFade between them applies
		// the fade-out at once, and OnChooseRaceExec keeps advancing the fade.
		InitializeFade();
		StartFadeOut(0.0f);
		UpdateFade();
		StartFadeIn(0.5f);

		// Free mode uses its own level counter, otherwise the campaign level. The value is
		// zero-based: level 0 maps to "{level1_name}", "{ingame_mission1}" and arena photo frame
		// 1.
		int currentLevel = inWonderingMode ? playerData.WonderingModeLevel() : playerData.GetCurrentLevel();

		DD_Achievements.AchievementType levelAch = GetCurrentLevelAchievement(currentLevel);

		bool currentLevelAchCompleted = achievementsManager.IsAchievementDone(currentLevel, levelAch);
		Debug.Log("*** IsAchievementDone currentLevel " + currentLevel + " achType " + levelAch + " currentLevelAchCompleted " + currentLevelAchCompleted);

		InitOffgame("chooseLevel");
		InitOffgameHelp();

		InitNavBarButtons(mcOffgame);

		btContinueToRace = mcPopupOffgame.getChildByName<MovieClip>("btContinueToRace");
		btGarage = mcPopupOffgame.getChildByName<MovieClip>("btGarage");

		mcRoad = mcPopupOffgame.getChildByName<MovieClip>("mcRoad");
		
		SetupOffgameButton(btContinueToRace, string.Empty);
		SetupOffgameButton(btGarage, string.Empty);
		
		mcLevelName = mcPopupOffgame.getChildByName<MovieClip>("mcLevelName");
		tfLevelName = mcLevelName.getChildByName<TextField>("tfLevelLabel");
		
		// Only free mode names the level up front; the campaign shows the loading text because it
		// starts loading straight away through levelCanStart.
		if(inWonderingMode)
		{
			localizationUtils.AddTranslationText(tfLevelName, "{level" + (currentLevel + 1) + "_name}");
		}
		else
		{
			localizationUtils.AddTranslationText(tfLevelName, "{loading}");
		}

		mcArenaDescription = mcPopupOffgame.getChildByName<MovieClip>("mcArenaDescription");
		
		tfMissionLabel = mcArenaDescription.getChildByName<TextField>("tfLevelLabel");
		tfMissionTitle = mcArenaDescription.getChildByName<TextField>("tfLeveTitle");
		
		localizationUtils.AddTranslationText(tfMissionLabel, "{secondary_mission}");
		localizationUtils.AddTranslationText(tfMissionTitle, "{ingame_mission" + (currentLevel + 1) + "}");
		
		mcArenaPhotos = mcPopupOffgame.getChildByName<MovieClip>("mcArenaPhotos");
		mcArenaPhotos.gotoAndStop(currentLevel + 1);
		
		// btArenas is rebuilt on each entry; children are named btArena1, btArena2 and so on,
		// matching index i + 1.
		btArenas = new MovieClip[LevelsCount];
		for(int i = 0; i < LevelsCount; i++)
		{
			btArenas[i] = mcPopupOffgame.getChildByName<MovieClip>("btArena" + (i + 1).ToString());
			
			btArenas[i].addEventListener(MouseEvent.CLICK, OnBtArenaRelease);
			btArenas[i].addEventListener(MouseEvent.MOUSE_ENTER, OnBtArenaEnter);
			btArenas[i].addEventListener(MouseEvent.MOUSE_LEAVE, OnBtArenaLeave);
			
			// In campaign mode nothing is made selectable: with current level 2, arenas 0 to 2 go
			// through DisableButton and arenas 3 onward are ghosted.
			if(!inWonderingMode)
			{
				if(i > playerData.GetCurrentLevel())
				{
					GhostButton(btArenas[i]);
				}
				else
				{
					DisableButton(btArenas[i]);
				}
			}
			else
			{
				// In wondering mode the branches split on the wondering level: arenas up to it are
				// selectable, later ones are ghosted, and the current one is selected by a
				// synthetic click.
				if(i <= playerData.WonderingModeLevel())
				{
					btArenas[i].gotoAndStop("up");
				}
				
				if(i > playerData.WonderingModeLevel())
				{
					GhostButton(btArenas[i]);
				}
				
				if(i == playerData.WonderingModeLevel())
				{
					CEvent evt = new CEvent(MouseEvent.CLICK);
					evt.currentTarget = btArenas[i];
					
					OnBtArenaRelease(evt);
				}
			}
		}

		// The Garage and Continue buttons and the nav bar show only in free mode.
		btGarage.visible = inWonderingMode;
		btContinueToRace.visible = inWonderingMode;

		// Выставляем правильное состояние звука
		btSoundOff.visible = inWonderingMode && !SoundsManager.Instance.SoundsActive;
		btSoundOn.visible = inWonderingMode && SoundsManager.Instance.SoundsActive;
		btMenu.visible = inWonderingMode;
		btHelp.visible = inWonderingMode;

		// Shows whether the entry level's achievement is done; arena clicks later update it for
		// the picked arena.
		mcPopupOffgame.getChildByName<MovieClip>("mcMissionGreenCheck").visible = currentLevelAchCompleted;
		
		// track loading progress
		mcLoadingBar = mcPopupOffgame.getChildByName<MovieClip>("mcLoading");
		mcLoadingBar.visible = !inWonderingMode;
		
		// Campaign mode arms an automatic start that OnChooseRaceExec fires once the description
		// is visible; free mode leaves it off.
		levelCanStart = !inWonderingMode;
	}

	void OnChooseRaceExec(FSMObject self, float time)
	{
		UpdateFade();
		
		// The flag is cleared before sending, so the start message goes out once even though Exec
		// runs every frame.
		if(mcArenaDescription.visible && levelCanStart)
		{
			levelCanStart = false;
			
			// A cheat-requested level overrides the mode's level; OnChooseRaceExit clears both
			// cheat fields afterwards.
			if(loadingFromCheat)
			{
				gameObject.SendMessage("StartLevelFromChooseRace", new StartLevelMessage(levelToLoadFromCheat, false));
			}
			else
			{
				int currentLevel = inWonderingMode ? playerData.WonderingModeLevel() : playerData.GetCurrentLevel();
				gameObject.SendMessage("StartLevelFromChooseRace", new StartLevelMessage(currentLevel, false));
			}
		}
		
		// Continue visibility is only rewritten when the description's visibility changes, tracked
		// through levelInfoWasVisible, and it appears only in free mode.
		if(mcArenaDescription.visible != levelInfoWasVisible)
		{
			btContinueToRace.visible = mcArenaDescription.visible && inWonderingMode;
			
			levelInfoWasVisible = mcArenaDescription.visible;
		}
	}
	
	/// <summary>
	/// mcOffgame is hidden as well as detached, so re-attaching it later through ReFillChooseRace
	/// shows it only once its visibility is set again.
	/// </summary>
	void OnChooseRaceExit(FSMObject self, float time)
	{
		mcOffgame.visible = false;
		stage.removeChild(mcOffgame);
		stage.removeChild(mcOffgameHelp);

		mcOffgameHelp = null;

		ResetFade();
		
		// Сбрасываем состояние для последующих уровней
		levelCanStart = false;
		loadingFromCheat = false;
		levelToLoadFromCheat = 0;
	}
	
	/// <summary>
	/// Works as a radio group: every non-ghosted arena returns to "up", then the clicked one goes
	/// to "dn", which the hover handlers leave alone. Clicking btArena3 gives index 2, photo frame
	/// 3 and the keys "{ingame_mission3}" and "{level3_name}".
	/// </summary>
	void OnBtArenaRelease(CEvent evt)
	{
		MovieClip clip = evt.currentTarget as MovieClip;
		
		for(int i = 0; i < btArenas.Length; i++)
		{
			if((btArenas[i] != null) && ! btArenas[i].currentLabel.Equals("gh"))
			{
				btArenas[i].gotoAndStop("up");
			}
		}
		
		clip.gotoAndStop("dn");
		
		int index = Array.IndexOf(btArenas, clip);
		mcArenaPhotos.gotoAndStop(index + 1);
		
		// The zero-based index is stored as the free-mode choice.
		selectedLevelInWonderingMode = index;
		
		localizationUtils.AddTranslationText(tfMissionTitle, "{ingame_mission" + (index + 1) + "}");
		localizationUtils.AddTranslationText(tfLevelName, "{level" + (index + 1) + "_name}");
		
		mcPopupOffgame.getChildByName<MovieClip>("mcMissionGreenCheck").visible = IsCurrentLevelAchievementCompleted(index);
	}
	
	/// <summary>
	/// Hover shows "ov" on unselected arenas, while the selected "dn" arena keeps its pressed look.
	/// </summary>
	void OnBtArenaEnter(CEvent evt)
	{
		MovieClip clip = evt.currentTarget as MovieClip;
		
		if(clip.currentLabel.Equals("dn"))
			return;
		
		clip.gotoAndStop("ov");
	}
	
	void OnBtArenaLeave(CEvent evt)
	{
		MovieClip clip = evt.currentTarget as MovieClip;
		
		if(clip.currentLabel.Equals("dn"))
			return;
		
		clip.gotoAndStop("up");
	}
	
	/// <summary>
	/// Finds which achievement the level uses and asks the manager whether it is done for that
	/// level.
	/// </summary>
	bool IsCurrentLevelAchievementCompleted(int level)
	{
		DD_Achievements.AchievementType levelAch = GetCurrentLevelAchievement(level);
		return achievementsManager.IsAchievementDone(level, levelAch);
	}
	
	/// <summary>
	/// Unhides every level clip except those on the "ghost" label and hides the arena description;
	/// while it stays hidden, OnChooseRaceExec starts no level.
	/// </summary>
	void OnMouseBGRelease(CEvent evt)
	{
		for(int i = 0; i < mcLevels.Count; i++)
		{
			mcLevels[i].visible = true;
			if(mcLevels[i].currentLabel.Equals("ghost"))
			{
				mcLevels[i].visible = false;
			}
		}
		
		mcArenaDescription.visible = false;
	}
	
	void OnLevelSelectedEnter(CEvent evt)
	{
		(evt.currentTarget as MovieClip).getChildByName("mcLevelIconRollover").visible = true;
	}
	
	void OnLevelSelectedLeave(CEvent evt)
	{
		(evt.currentTarget as MovieClip).getChildByName("mcLevelIconRollover").visible = false;
	}
	
	/// <summary>
	/// Locks the chooser while a level loads. Buttons are disabled and hidden, LevelId is set from
	/// startLevelMsg, the progress text and bar are reset, and then the LoadLevel coroutine starts
	/// with the level's name. startLevelMsg.levelIndex must be a valid index into LevelNames.
	/// </summary>
	void LoadingInChooseRaceState()
	{
		DisableButton(btContinueToRace);
		DisableButton(btGarage);

		btGarage.visible = false;
		btContinueToRace.visible = false;

		btHelp.visible = false;
		
		btSoundOn.visible = false;
		btSoundOff.visible = false;
		
		btMenu.visible = false;
		
		gameManager.LevelId = startLevelMsg.levelIndex;
		
		Debug.Log("loading " + LevelNames[startLevelMsg.levelIndex]);

		tfLoading = mcPopupOffgame.getChildByName<TextField>("tfLoading");
		// Both lookups are null-checked, so a popup frame without these children still loads.
		if(tfLoading != null)
		{
			tfLoading.text = "0 %";
		}
		
		mcLoadingBar = mcPopupOffgame.getChildByName<MovieClip>("mcLoading");
		if(mcLoadingBar != null)
		{
			mcLoadingBar.visible = true;
			mcLoadingBar.gotoAndStop(1);
		}

		StartCoroutine(LoadLevel(DD_Interface.LevelNames[startLevelMsg.levelIndex]));
	}
	#endregion ChooseRace

	#region Garage_methods
	
	/// <summary>
	/// Refreshes the garage panel for the car currently shown: lock overlay, unlock sound, Continue
	/// state, check frame and mission text.
	/// </summary>
	public void UpdateVehicle()
	{
		Garage.VehicleConfiguration vehicleConfig = garage.GetVisualizedVehicleConfiguration();

		mcCarLocked.visible = ! vehicleConfig.unlocked;

		// The unlock sound is requested only for an unlocked car whose unlockedShowed flag is
		// still false, and the flag is set before the request.
		bool animPlay = vehicleConfig.unlocked && ! vehicleConfig.unlockedShowed;

		if(animPlay)
		{
			vehicleConfig.unlockedShowed = true;
			offgameSoundsManager.SendMessage("PlayUnlock");
		}

		Debug.Log("*** UpdateVehicle unlockAnim: " + animPlay);
		
		if(vehicleConfig.unlocked)
		{
			// Only an unlocked car becomes the garage's CurrentVehicleId, so a locked car on
			// display does not replace the selected one.
			SetupOffgameButton(btContinue, string.Empty);

			// NOTE: Сообщаем гаражу мэш текущего выбранного автомобиля
			garage.CurrentVehicleId = vehicleConfig.id;
		}
		else
		{
			// Locked cars ghost Continue, which also blocks the Space shortcut in OnGarageExec,
			// since that checks whether the button takes the mouse.
			GhostButton(btContinue);
		}
		
		// Frame 2 means unlocked and frame 1 locked; OnGarageEnter hides this clip, and this
		// method changes only its frame.
		mcGreenCheck.gotoAndStop(vehicleConfig.unlocked ? 2 : 1);
		
		mcChooseCar.getChildByName<MovieClip>("mcMissionModule").getChildByName<MovieClip>("mcMissionText").getChildByName<TextField>("tfCarLocked").visible = ! vehicleConfig.unlocked;
		// The mission module is shown only while the car is locked.
		mcChooseCar.getChildByName<MovieClip>("mcMissionModule").visible = ! vehicleConfig.unlocked;
		
		localizationUtils.AddTranslationText(mcChooseCar.getChildByName<MovieClip>("mcMissionModule").getChildByName<MovieClip>("mcMissionText").getChildByName<TextField>("tfMissionName"), "{secondary_mission}");
		// The car id goes into the key unchanged, so id 3 reads "{ingame_mission3}", unlike the
		// level keys, which add 1 to a zero-based index.
		localizationUtils.AddTranslationText(mcChooseCar.getChildByName<MovieClip>("mcMissionModule").getChildByName<MovieClip>("mcMissionText").getChildByName<TextField>("tfMissionDesc"), "{ingame_mission" + vehicleConfig.id + "}");
	}

	#endregion Garage_methods

	#region Garage_callbacks

	/// <summary>
	/// Builds mcChooseCar fresh on each entry, wires the menu, Continue and arrow buttons, hides
	/// both checks and ends with UpdateVehicle so the panel matches the displayed car.
	/// </summary>
	void OnGarageEnter(FSMObject self, float time)
	{
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		
		InitializeFade();
		StartFadeOut(0.0f);
		UpdateFade();
		StartFadeIn(0.5f);
		
		mcChooseCar = new MovieClip("Flash/demolition_derby.swf:mcChooseCarClass");
		stage.addChild(mcChooseCar);

		InitOffgameHelp();

		InitNavBarButtons(mcChooseCar);

		btMenu = mcChooseCar.getChildByName<MovieClip>("btMenu");
		SetupOffgameButton(btMenu, string.Empty);

		btContinue = mcChooseCar.getChildByName<MovieClip>("btContinue");
		SetupOffgameButton(btContinue, string.Empty);

		localizationUtils.AddTranslationText(mcChooseCar.getChildByName<TextField>("tfChooseCar"), "{garage_choose_car}");

		btChooseRight = mcChooseCar.getChildByName<MovieClip>("btChooseRight");
		btChooseLeft = mcChooseCar.getChildByName<MovieClip>("btChooseLeft");

		arrowsEnabled = true;
		
		SetupButton(btChooseRight, OnGarageBtChooseRightLeft);
		SetupButton(btChooseLeft, OnGarageBtChooseRightLeft);

		localizationUtils.AddTranslationText(mcChooseCar.getChildByName<MovieClip>("mcMissionModule").getChildByName<MovieClip>("mcMissionText").getChildByName<TextField>("tfMissionName"), "{secondary_mission}");
		// This text holds only until UpdateVehicle at the end rewrites tfMissionDesc from the
		// displayed car's id.
		localizationUtils.AddTranslationText(mcChooseCar.getChildByName<MovieClip>("mcMissionModule").getChildByName<MovieClip>("mcMissionText").getChildByName<TextField>("tfMissionDesc"), "{ingame_mission" + (playerData.GetCurrentLevel() + 1) + "}");

		MovieClip module = mcChooseCar.getChildByName<MovieClip>("mcMissionModule");
		MovieClip missionText = module.getChildByName<MovieClip>("mcMissionText");
		
		mcGreenCheck = module.getChildByName<MovieClip>("mcMissionGreenCheck");
		module.getChildByName<MovieClip>("mcRedCheck").visible = false;
		mcGreenCheck.visible = false;
		
		mcCarLocked = module.getChildByName<MovieClip>("mcCarLocked");

		localizationUtils.AddTranslationText(mcChooseCar.getChildByName<MovieClip>("mcMissionModule").getChildByName<MovieClip>("mcMissionText").getChildByName<TextField>("tfCarLocked"), "{garage_unlock}");

		UpdateVehicle();
	}

	void OnGarageExec(FSMObject self, float time)
	{
		UpdateFade();

		if(Input.GetKeyDown(KeyCode.Space) && btContinue.mouseEnabled)
		{
			// Space leads to the final reward page when lastReward is set, and otherwise back to
			// the race chooser.
			if(lastReward)
				State = FinalRewardPage;
			else
				State = ChooseRace;
		}

		// Arrow keys feed a synthetic MOUSE_DOWN on the matching arrow button into the click
		// handler, and are ignored while arrowsEnabled is false during a vehicle change.
		if(arrowsEnabled && Input.GetKeyDown(KeyCode.LeftArrow))
		{
			CEvent evt = new CEvent(MouseEvent.MOUSE_DOWN);
			evt.currentTarget = btChooseLeft;
			OnGarageBtChooseRightLeft(evt);
		}
		
		if(arrowsEnabled && Input.GetKeyDown(KeyCode.RightArrow))
		{
			CEvent evt = new CEvent(MouseEvent.MOUSE_DOWN);
			evt.currentTarget = btChooseRight;
			OnGarageBtChooseRightLeft(evt);
		}
	}
	
	void OnGarageExit(FSMObject self, float time)
	{
		// mcOffgame is hidden only if it exists. mcChooseCar and the help clip are detached, the
		// fade is reset and OnGarageEnd is broadcast under LevelRoot.
		if(mcOffgame != null)
		{
			mcOffgame.visible = false;
		}
		
		stage.removeChild(mcChooseCar);
		stage.removeChild(mcOffgameHelp);

		mcOffgameHelp = null;

		ResetFade();
		LevelRoot.Instance.BroadcastMessage("OnGarageEnd");
	}

	// Смена машины
	void OnGarageBtChooseRightLeft(CEvent evt)
	{
		Debug.Log("OnGarageBtChooseRightLeft ");
		offgameSoundsManager.SendMessage("PlayClick");
		
		MovieClip clip = evt.currentTarget as MovieClip;
		clip.gotoAndStop("dn");
		
		// Any clip other than btChooseRight counts as left, so the scene gets +1 or -1 through
		// ChangeVehicle.
		if(clip == btChooseRight)
		{
			LevelRoot.Instance.BroadcastMessage("ChangeVehicle", 1);
		}
		else
		{
			LevelRoot.Instance.BroadcastMessage("ChangeVehicle", -1);
		}
	}
	
	// Методы StateMachine, которые вызываются при закачивании отрезка iddle анимации.
	public void OnChangeVehicleEnter()
	{
		// The null check skips this before the garage UI is built; otherwise both arrows and the
		// arrow keys stay blocked until OnChangeVehicleExit.
		if(btChooseRight != null)
		{
			DisableButton(btChooseRight);
			DisableButton(btChooseLeft);
			arrowsEnabled = false;
		}
	}

	// Методы StateMachine, которые вызываются при построении следующего авто.
	public void OnChangeVehicleExit()
	{
		// Re-wires the arrows and refreshes the panel once the next car is built; UpdateVehicle
		// runs before arrowsEnabled is restored.
		if(btChooseRight != null)
		{
			SetupButton(btChooseRight, OnGarageBtChooseRightLeft);
			SetupButton(btChooseLeft, OnGarageBtChooseRightLeft);

			Debug.Log("OnChangeVehicleExit -> UpdateVehicle");

			UpdateVehicle();
			arrowsEnabled = true;
		}
	}

	#endregion Garage_callbacks

	#region FinalReward
	
	/// <summary>
	/// Serves both unlock popups: it sets the car type, shows the popup and localizes its text and
	/// two buttons.
	/// </summary>
	void ShowPopupCarUnlocked()
	{
		Debug.Log("*** ShowPopupCarUnlocked ***");
		
		unlockPopupType = UnlockPopupType.CarUnlocked;
		mcPopupCarUnlocked.visible = true;
		
		localizationUtils.AddTranslationText(mcPopupCarUnlocked.getChildByName<TextField>("tfPopup"), "{new_car_unlocked}");
		
		MovieClip btGoSee = mcPopupCarUnlocked.getChildByName<MovieClip>("btGoSee");
		MovieClip btCarUnlockedContinue = mcPopupCarUnlocked.getChildByName<MovieClip>("btCarUnlockedContinue");
		
		localizationUtils.AddTranslationButton(btGoSee, "{go_and_see}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.center, false);
		localizationUtils.AddTranslationButton(btCarUnlockedContinue, "{sp_continue}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.center, true);
	}
	
	/// <summary>
	/// Only hides the popup; unlockPopupType keeps its last value.
	/// </summary>
	void HideCarUnlockedPopup()
	{
		mcPopupCarUnlocked.visible = false;
	}
	
	void ShowWonderingModeUnlokedPopup()
	{
		Debug.Log("*** ShowWonderingModeUnlokedPopup ***");
		// The car popup and its two buttons, with the free-mode text; btGoSee tells them apart by the type.
		ShowPopupCarUnlocked();
		// The type and text are set after ShowPopupCarUnlocked, which would otherwise overwrite
		// them with the car values.
		unlockPopupType = UnlockPopupType.WonderingModeUnloked;
		localizationUtils.AddTranslationText(mcPopupCarUnlocked.getChildByName<TextField>("tfPopup"), "{reward_free_mode_unlocked}");
	}
	
	#endregion FinalReward
}
