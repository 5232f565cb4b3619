using UnityEngine;
using System.Collections;
using pumpkin.display;
using pumpkin.text;
using System.Collections.Generic;
using System;
using pumpkin.filters;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.managers;
using DALTETEC.Core.FSM;
using pumpkin.swf;
using pumpkin.net;
using pumpkin.swf.analytics;
using pumpkin.display.cameraBehaviours;

/// <summary>
/// Demolition Derby
/// INTERFACE LOGIC MANAGER
/// </summary>
public partial class DD_Interface : FiniteStateMachine {
	private void StartInterface() {
		playerData = new PlayerPersistentData();
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_GameManager>();
		garage = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<Garage>();
		offgameSoundsManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_OffgameSoundsManager>();
		localizationUtils = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<LocalizationUtils>();
		achievementsManager = gameManager.GetComponent<DD_Achievements>();
		Localizations.Instance.initialize();
		Localizations.Instance.listeners.Add(this.gameObject);
		Localizations.Instance.listeners.Add(localizationUtils.gameObject );
		Debug.Log("START INTERFACE" + playerData.GetCurrentLevel());
		

		//****************************************
		// STRUCTURE FSM
		//****************************************
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		
		DALTETEC.Core.FSM.Object<FSMObject, int>.Function doNothing = delegate(FiniteStateMachine.FSMObject self, float time) {
		};
		
		
	
		// ALL state
		fsmObject.AddState(Void, doNothing, doNothing, doNothing);
		
		
		
		fsmObject.AddState( EmptyPage, new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnEmptyPageEnter),
                                                    new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnEmptyPageExec),
                                                    new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnEmptyPageExit));
		
		fsmObject.AddState( LoadingGaragePage, new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnLoadingGaragePageEnter),
                                                    new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnLoadingGaragePageExec),
                                                    new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnLoadingGaragePageExit));		
		
		fsmObject.AddState( Loading, new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnLoadingEnter),
                                                    new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnLoadingExec),
                                                    new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnLoadingExit));
	
		fsmObject.AddState( StartPage, new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnStartEnter),
                                                    new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnStartExec),
                                                    new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnStartExit));		

		fsmObject.AddState( IngamePage, new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnIngameEnter),
                                                    new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnIngameExec),
                                                    new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnIngameExit));		

		fsmObject.AddState( RewardPage, new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnRewardEnter),
                                                    new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnRewardExec),
                                                    new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnRewardExit));		
		
		fsmObject.AddState( NegRewardPage, new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnNegRewardEnter),
                                                    new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnNegRewardExec),
                                                    new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnNegRewardExit));		

		fsmObject.AddState( FinalRewardPage, new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnFinalRewardEnter),
                                                    new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnFinalRewardExec),
                                                    new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnFinalRewardExit));		
		fsmObject.AddState( ChooseRace, new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnChooseRaceEnter),
                                                    new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnChooseRaceExec),
                                                    new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnChooseRaceExit));		

		fsmObject.AddState( Garage, new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnGarageEnter),
                                                    new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnGarageExec),
                                                    new DALTETEC.Core.FSM.Object<FSMObject, int>.Function( OnGarageExit));
	}
	
	//****************************************
	// PUBLIC METHODS
	//****************************************
	public void ShowInterface() {
		if("startup" == Application.loadedLevelName) {
			State = StartPage;
		} else if("garage" == Application.loadedLevelName) {
			State = Garage;
		} else {
			State = IngamePage;
		}
	}

	private void StartLevel(StartLevelMessage msg) {
		startLevelMsg = msg;
		State = Loading;
	}
	
	private void StartLevelFromChooseRace(StartLevelMessage msg) {
		startLevelMsg = msg;
		LoadingInChooseRaceState();
	}
	
	private void GoToReward() {
		Debug.Log("GoToReward...");
		if(gameManager.GameOverType == DD_GameManager.GameOverTypes.Eliminated || gameManager.GameOverType == DD_GameManager.GameOverTypes.Timeout) {
			State = NegRewardPage;
		} else if(gameManager.GameOverType == DD_GameManager.GameOverTypes.Finished) {
			State = RewardPage;
		} else {
			State = StartPage;
		}
	}
	
	private void GoToGarage() {
		State = Garage;
	}
	
	public void GoToRewardCheat() {
		achievementsManager.GoToRewardCheatWithAchievDone();
		State = RewardPage;
	}

	public void GoToNegRewardCheat() {
		State = NegRewardPage;
	}

	public void GoToFinalRewardCheat() {
		State = FinalRewardPage;
	}


	private void OnPause() {
		if(btPause != null) {
			btPause.visible = false;
			btPlay.visible = true;
		}
		PauseFlyiers();
		if(mcTurboBar != null && mcTurboBar.currentFrame == 6) {
				mcTurboBar.getChildByName<MovieClip>("mcTurboFullAnim").stop();
		}
		if(State == IngamePage) {
			if(popups.Count == 0 || IsAPopupTutorial(popups.Last.Value)) {
				ShowPopup("paused");
			}
		}
	}
	
	private void OnResume() {
		if(btPause != null) {
			btPause.visible = true;
			btPlay.visible = false;
		}
		UnpauseFlyiers();
		if(mcTurboBar != null && mcTurboBar.currentFrame == 6) {
				mcTurboBar.getChildByName<MovieClip>("mcTurboFullAnim").play();
		}
	}
	
	private void UpdateScore(int score) {
		if(tfScore != null) {
			tfScore.text = score.ToString();
		}
	}
	
	private void UpdateTurboBar(int value) {
	}
	
	public void SetState(int state) {
		State = state;
	}
	//****************************************
	
	
	//****************************************
	// PRIVATE METHODS
	//****************************************

	public void InitOffgame(string offgameLabel) {
		mcOffgame = new MovieClip("Flash/demolition_derby.swf:mcOffgameClass");
		stage.addChild(mcOffgame);
		mcPopupOffgame = mcOffgame.getChildByName<MovieClip>("mcPopupOffgame");
		mcPopupOffgame.gotoAndStop(offgameLabel);
		InitNavBarButtons(mcOffgame);
		btMenu = mcOffgame.getChildByName<MovieClip>("btMenu");
		SetupOffgameButton(btMenu);
	}
	
	public void SetupOffgameButton(MovieClip mc, string txt = "") {
		mc.mouseEnabled = true;
		mc.gotoAndStop("up");
		
		if(!mc.hasEventListener(MouseEvent.MOUSE_DOWN)) {
			mc.addEventListener(MouseEvent.MOUSE_DOWN, OnOffgameBtnsClick);
		}
		if(!mc.hasEventListener(MouseEvent.MOUSE_ENTER)) {
			mc.addEventListener(MouseEvent.MOUSE_ENTER, OnOffgameBtnsEnter);
		}
		if(!mc.hasEventListener(MouseEvent.MOUSE_LEAVE)) {
			mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnOffgameBtnsLeave);
		}
		if(!mc.hasEventListener(MouseEvent.MOUSE_UP)) {
			mc.addEventListener(MouseEvent.MOUSE_UP, OnOffgameBtnsEnter);
		}
	}
	
	public void OnTranslationBtnsEnter(LocalizedButton bt) {
	}
	
	public void OnTranslationBtnsLeave(LocalizedButton bt) {
	}
	
	public void OnTranslationBtnsClick(LocalizedButton bt) {
		offgameSoundsManager.SendMessage("PlayClick");
		switch(bt.mc.name) {
			case "btContinue":
				if(lastReward) {
					State = FinalRewardPage;
				} else {
					State = ChooseRace;
				}
			break;

			case "btContinueSP":
					State = ChooseRace;
			break;
			case "btCarUnlockedContinue":
				HideCarUnlockedPopup();
			break;
			case "btGoSee":
				if(unlockPopupType == UnlockPopupType.CarUnlocked) {
					HideCarUnlockedPopup();
					LoadGarage();
				} else if(unlockPopupType == UnlockPopupType.WonderingModeUnloked) {
					HideCarUnlockedPopup();
					inWonderingMode = true;
					State = ChooseRace;
				}
			break;
			case "btPlaySP":
				if(btContinueSP.visible) {
					mcPopupSP.visible = true;
				} else {
					mcPopupSP.visible = false;
					playerData.Reset();
					playerData.Save();
					gameManager.Score = 0;
						LoadGarage();
				}
			break;
			case "btMoreGames":
				Application.ExternalEval("window.open('http://www.norronor.com','_blank')");
			break;
			case "btFreeMode":
				inWonderingMode = true;
				State = ChooseRace;
			break;
		}
	}
	
	public void OnOffgameBtnsClick(CEvent evt) {
		MovieClip mcButton = evt.currentTarget as MovieClip;
		mcButton.gotoAndStop("dn");
		offgameSoundsManager.SendMessage("PlayClick");
		switch(mcButton.name) {
			case "btMenu":
				State = StartPage;
			break;
			case "btBack":
				HideOffgameHelp();
			break;
			case "mcNorronorLogo":
			case "mcNorronor":
				if(State != IngamePage) {
					Application.ExternalEval("window.open('http://www.norronor.com','_blank')");
				}
			break;
			case "btContinue":
				if(State == Garage) {
						if(lastReward) {
							State = FinalRewardPage;
						} else {
							State = ChooseRace;
						}
				}
			break;
			case "btContinueToRace":
				if(State == ChooseRace && inWonderingMode && selectedLevelInWonderingMode >= 0) {
					SendMessage("StartLevelFromChooseRace", new StartLevelMessage(selectedLevelInWonderingMode, false));
				}
			break;
			case "btTryAgain":
			case "btRewardContinue":
					if(lastReward) {
						State = FinalRewardPage;
					} else {
						State = ChooseRace;
					}
			break;
			case "btNegRewardGarage":
			case "btRewardGarage":
					LoadGarage();
			break;
			case"btPlayAgain":
				State = StartPage;
			break;
			case "btHighscore":
				GameObject.FindGameObjectWithTag("GameManagers").SendMessage("ShowHighscores", new NorronorAPIManager.HighscoreData(0, string.Empty));
			break;
			case "btGarage":
				LoadGarage();
			break;
		}
	}
	
	public void OnOffgameBtnsEnter(CEvent evt) {
		(evt.currentTarget as MovieClip).gotoAndStop("ov");
	}
	
	
	public void OnOffgameBtnsLeave(CEvent evt) {
		(evt.currentTarget as MovieClip).gotoAndStop("up");
	}
	
	
	public void SetSmallButtonChildrenState(MovieClip mc, string stateLabel) {
		mc.gotoAndStop(stateLabel);
		mc.getChildByName<MovieClip>("mcButtonSmallRightUp").gotoAndStop(stateLabel);
		mc.getChildByName<MovieClip>("mcButtonSmallLeftUp").gotoAndStop(stateLabel);
		mc.getChildByName<MovieClip>("mcButtonSmallFillUp").gotoAndStop(stateLabel);
	}
	

	
	IEnumerator LoadLevel(string name) {
		float startLevelTime = Time.realtimeSinceStartup;
		while (!Application.CanStreamedLevelBeLoaded(name))
		{
			float streamPerc = Application.GetStreamProgressForLevel(name);
			if(tfLoading != null) {
				tfLoading.text = Mathf.RoundToInt(streamPerc * 10).ToString() + "%";
			}
			if(mcLoadingBar != null) {
				mcLoadingBar.gotoAndStop(Mathf.RoundToInt(streamPerc * 10));
			}
			yield return new WaitForEndOfFrame();
		}
		transform.parent.SendMessage("OnLoadNewLevel");
		AsyncOperation asyncOp = Application.LoadLevelAsync(name);
		while(!asyncOp.isDone) {
			if(tfLoading != null) {
				tfLoading.text = (10 + Mathf.RoundToInt(asyncOp.progress * 90)).ToString() + "%";
			}
			if(mcLoadingBar != null) {
				mcLoadingBar.gotoAndStop(10 + Mathf.RoundToInt(asyncOp.progress * 90));
			}
			yield return new WaitForEndOfFrame();
		}
		
		if(mcLoadingBar != null) {
			mcLoadingBar.gotoAndStop(100);
		}
		ClearStage();
		yield return new WaitForEndOfFrame();
		GameObject.FindGameObjectWithTag("GameManagers").SendMessage("OnLevelStarted_Managers", startLevelMsg);
		if(startLevelMsg.goToStartPage) {
			State = StartPage;
		}
	}
	
	private void GoToOffgame() {
		LevelRoot.Instance.BroadcastMessage("StopRallenty", SendMessageOptions.DontRequireReceiver);
		StartCoroutine(ReturnToOffgame("empty_scene"));
	}
	
	IEnumerator ReturnToOffgame(string name) {
		State = Void;
		while (!Application.CanStreamedLevelBeLoaded(name))
		{
			float streamPerc = Application.GetStreamProgressForLevel(name);
			yield return new WaitForEndOfFrame();
		}
		GameObject.FindGameObjectWithTag("GameManagers").transform.parent.parent = null;
		AsyncOperation asyncOp = Application.LoadLevelAsync(name);
		while(!asyncOp.isDone) {
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame();
		ResetFade();
		GoToReward();
	}

	public void LoadGarage() {
		StartCoroutine(LoadingGarage());
	}

	IEnumerator LoadingGarage() {
		Debug.Log("LoadingGarage");
		State = LoadingGaragePage;
		string sceneName = "garage";
		while (!Application.CanStreamedLevelBeLoaded(sceneName))
		{
			
			float streamPerc = Application.GetStreamProgressForLevel(sceneName);
			if(tfLoading != null) {
				tfLoading.text = Mathf.RoundToInt(streamPerc * 10).ToString() + "%";
			}
			
			if(mcLoadingBar != null) {
				mcLoadingBar.gotoAndStop(Mathf.RoundToInt(streamPerc * 10));
			}
			yield return new WaitForEndOfFrame();
		}
		
		Debug.Log("LoadLevelAsync " + sceneName);
		GameObject.FindGameObjectWithTag("GameManagers").transform.parent.parent = null;
		AsyncOperation asyncOp = Application.LoadLevelAsync(sceneName);
		while(!asyncOp.isDone) {
			if(tfLoading != null) {
				tfLoading.text  = (10 + Mathf.RoundToInt(asyncOp.progress * 90)).ToString() + "%";
			}
			if(mcLoadingBar != null) {
				mcLoadingBar.gotoAndStop(10 + Mathf.RoundToInt(asyncOp.progress * 90));
			}
			yield return new WaitForEndOfFrame();
		}
		
		Debug.Log("############### LoadingGarage");
		yield return new WaitForEndOfFrame();
		GameObject.FindGameObjectWithTag("GameManagers").SendMessage("OnGarageStarted_Managers", startLevelMsg);
	}
	
	
	//============================================
	
	private void OnEmptyPageEnter(FiniteStateMachine.FSMObject self, float time) {
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		Debug.Log("################# OnEmptyPageEnter");

		mcFade = new MovieClip("Flash/Utils.swf:mcFadeClass");
		mcFade.scaleX = Screen.width / 2f;
		mcFade.scaleY = Screen.height / 2f;
		mcFade.x = -Screen.width / 2f;
		mcFade.y = -Screen.height / 2f;
		mcFade.alpha = 100;
		stage.addChild(mcFade);
	}
	
	private void OnEmptyPageExec(FiniteStateMachine.FSMObject self, float time) {
	}
	
	private void OnEmptyPageExit(FiniteStateMachine.FSMObject self, float time) {
		stage.removeChild(mcFade);
		
		Debug.Log("################# OnEmptyPageExit");
	}
	
	private void OnLoadingEnter(FiniteStateMachine.FSMObject self, float time) {
		InitOffgame("chooseLevel");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfLoadingLabel"), "{loading}");

		HideNavBarButtons(mcOffgame);
		btMenu.visible = false;
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp1"), "{help1}");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp2"), "{help2}");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp3"), "{help3}");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp4"), "{help4}");
		tfLoading = mcPopupOffgame.getChildByName<TextField>("tfLoading");
		if(tfLoading != null) {
			tfLoading.text = "0 %";
		}
		mcLoadingBar = mcPopupOffgame.getChildByName<MovieClip>("mcLoading");
		if(mcLoadingBar != null) {
			mcLoadingBar.gotoAndStop(1);
		}
		
		if(startLevelMsg.levelIndex < 0) {
			Debug.Log("loading empty_scene");
			gameManager.LevelId = 0;
			StartCoroutine(LoadLevel("empty_scene"));
		} else {
			gameManager.LevelId = startLevelMsg.levelIndex;
		#if UNITY_IOS && !UNITY_EDITOR
			gameManager.LevelId = 0;
		#endif
			StartCoroutine(LoadLevel(LevelNames[startLevelMsg.levelIndex]));
		}
	}
	
	private void OnLoadingExec(FiniteStateMachine.FSMObject self, float time) {
	}
	
	private void OnLoadingExit(FiniteStateMachine.FSMObject self, float time) {
		Debug.Log("LOADING EXIT");
	}
	
	private void OnRestart() {
		Debug.Log("LevelNames[startLevelMsg.levelIndex] " + LevelNames[startLevelMsg.levelIndex]);
		StartCoroutine(LoadLevel(LevelNames[startLevelMsg.levelIndex]));
	}
	
	//============================================
	// FADES
	//============================================
	
	private void InitFade() {
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		if(stage != null) {
			InitOffgame("loading");
			btBack = mcPopupOffgame.getChildByName<MovieClip>("btBack");

			HideNavBarButtons(mcOffgame);
			btMenu.visible = false;
			btBack.visible = false;
		}
	}
	
	private void PlayFade(string labelToPlay, string labelToStop) {
		mcBlackFade.gotoAndStop(labelToPlay);
		mcBlackFade.play();
		mcBlackFade.addFrameScript(labelToStop, StopFade);
	}
	
	private void StopFade(CEvent evt) {
		MovieClip mc = evt.currentTarget as MovieClip;
		mc.stop();
		stage.removeChild(mc);
	}
	
	//============================================

		private void OnStartEnter(FiniteStateMachine.FSMObject self, float time) {
		Debug.Log("STARTPAGE enter " + playerData.GetCurrentLevel());
		inWonderingMode = false;
		
		offgameSoundsManager.SendMessage("PlayMusic");

		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		
		mcStartpage = new MovieClip("Flash/demolition_derby.swf:mcStartpageUIanimClass");
		mcStartpage.gotoAndStop("start");
		stage.addChild(mcStartpage);
		
		MovieClip mcSPUIElements = mcStartpage.getChildByName<MovieClip>("mcSPUIelements");
			
		MovieClip mcMenuButtons = mcStartpage.getChildByName<MovieClip>("mcMenuButtons");

		
		mcPopupSP = mcStartpage.getChildByName<MovieClip>("mcPopupSP");
		localizationUtils.AddTranslationText(mcPopupSP.getChildByName<TextField>("tfPopup"),"{save_data_overwritten}");
		btPopupSPYes = mcPopupSP.getChildByName<MovieClip>("btYes");
		btPopupSPYes.name = "btPopupSPYes";
		btPopupSPNo = mcPopupSP.getChildByName<MovieClip>("btNo");
		btPopupSPNo.name = "btPopupSPNo";
		SetupButton(btPopupSPYes);
		SetupButton(btPopupSPNo);
		mcPopupSP.visible = false;

		
		btHighscore = mcStartpage.getChildByName<MovieClip>("btHighscore");
		
		btPlaySP= mcMenuButtons.getChildByName<MovieClip>("btPlaySP");
		btContinueSP= mcMenuButtons.getChildByName<MovieClip>("btContinueSP");
		btMoreGames= mcMenuButtons.getChildByName<MovieClip>("btMoreGames");
		btFreeMode= mcMenuButtons.getChildByName<MovieClip>("btFreeMode");
		btMoreGames.mouseChildrenEnabled = true;
		
		localizationUtils.AddTranslationButton(btPlaySP, "{sp_play}", LocalizedButton.ButtonType.big, LocalizedButton.Alignment.right);
		localizationUtils.AddTranslationButton(btContinueSP, "{sp_continue}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.right);
		localizationUtils.AddTranslationButton(btFreeMode, "{sp_freemode}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.right);
		
		btContinueSP.visible = playerData.GetCurrentLevel() >= 1 && playerData.GetCurrentLevel() < LevelNames.Length;
		btHighscore.visible = true;

		btFreeMode.visible = playerData.WonderingModeLevel() >= 0;

		SetupOffgameButton(btHighscore);

		// MC LOGO
		mcNorronorLogo = mcSPUIElements.getChildByName<MovieClip>("mcNorronor");
		if(!mcNorronorLogo.hasEventListener(MouseEvent.CLICK)) {
			mcNorronorLogo.addEventListener(MouseEvent.CLICK, OnOffgameBtnsClick);
		}
		localizationUtils.AddTranslationButton(btMoreGames, "{moregames}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.right);

		InitOffgameHelp();
		InitNavBarButtons(mcStartpage);
		
		gameManager.Score = playerData.GetTotalScore();
		InitMultilanguageInterface();
	}
	
	private void OnStartExec(FiniteStateMachine.FSMObject self, float time) {
		MultilanguageExec();
	}
	
	private void OnStartExit(FiniteStateMachine.FSMObject self, float time) {
		RemoveAllEventFromButton(btPlaySP);
		RemoveAllEventFromButton(btContinueSP);
		RemoveAllEventFromButton(btMoreGames);
		stage.removeChild(mcStartpage);
		stage.removeChild(mcOffgame);
		mcStartpage = null;

		stage.removeChild(mcOffgameHelp);
		disableInputForLang = false;
	}
}
