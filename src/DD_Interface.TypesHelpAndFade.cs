/*
 * Holds the nested data types and UI helpers of the DD_Interface state machine: a start-level
 * message, player progress kept in PlayerPrefs, flyer descriptors, the offgame help popup, and a
 * full-screen fade overlay. PlayerPersistentData reads its fields from PlayerPrefs when
 * constructed. Its Save writes them back, has the achievements and garage components on the object
 * tagged "GameManagers" save, then flushes. The fade runs on shared fields: InitializeFade assigns
 * stage and builds the overlay, StartFadeIn/StartFadeOut record start and end times and values,
 * and UpdateFade must be called each frame to move alpha until the end time passes.
 */
using System;
using UnityEngine;


using pumpkin.display;
using pumpkin.geom;

using pumpkin.events;
using pumpkin.text;
using pumpkin.core;

public partial class DD_Interface : FiniteStateMachine
{
	/// <summary>
	/// menu and popup take the implicit values 2 and 3.
	/// </summary>
	public enum LangSelectorType{eng=0,mono=1, menu, popup};


	public class StartLevelMessage
	{
		public int levelIndex;
		public bool goToStartPage=true;

		public StartLevelMessage(int _levelIndex, bool _goToStartPage)
		{
			levelIndex = _levelIndex;
			goToStartPage = _goToStartPage;
		}
	}


	public class PlayerPersistentData
	{
		int currentLevel; 
		int totalScore; 
		int bestScore;
		bool tutorialHasBeenShown;
		bool speedTrapTutorialEnabled = true;
		/// <summary>
		/// Load passes each field's current value as the PlayerPrefs default, so -1 here, and 0 for
		/// the ints above, is what a fresh install reads back.
		/// </summary>
		int wonderingModeLevel = -1;

		public PlayerPersistentData()
		{
			// Loading in the constructor means a new instance already reflects whatever was last
			// flushed by Save.
			Load();
		}

		public int GetTotalScore()
		{
			return totalScore;
		}

		public bool SpeedTrapTutorialEnabled()
		{
			return speedTrapTutorialEnabled;
		}

		public void SetSpeedTrapTutorialEnabled(bool value)
		{
			speedTrapTutorialEnabled = value;
		}

		public void SetTotalScore(int newTotalScore)
		{
			totalScore = newTotalScore;
			// bestScore only ever rises: with best 500, SetTotalScore(300) keeps 500, while
			// SetTotalScore(700) raises it to 700.
			if(bestScore < totalScore)
				bestScore = totalScore;
		}

		public int GetCurrentLevel()
		{
			return currentLevel;
		}

		public int WonderingModeLevel()
		{
			return wonderingModeLevel;
		}

		public void	SetWonderingModeLevel(int level)
		{
			wonderingModeLevel = level;
		}

		/*Returns true if it's the last one*/
		public bool NextLevel()
		{
			// Pre-increments, so the saved level moves even on the last call. With LevelsCount 7,
			// going from 6 to 7 returns true and leaves currentLevel at 7, one past the last
			// index.
			if(LevelsCount == ++currentLevel)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Clears only the level and running score; bestScore, both tutorial flags and
		/// wonderingModeLevel survive, and nothing is persisted until Save.
		/// </summary>
		public void Reset()
		{
			currentLevel = 0;
			totalScore = 0;
		}
		
		public bool TutorialHasBeenShown
		{
			get{return tutorialHasBeenShown;}
			set{tutorialHasBeenShown = value;}
		}
		public void Load()
		{
			// Bools are stored as 1/0 ints; a missing key gives 1 here (tutorial enabled) but 0
			// for tutorialShown below.
			speedTrapTutorialEnabled = PlayerPrefs.GetInt("speedTrapTutorialEnabled", 1) == 1? true:false;
			currentLevel = PlayerPrefs.GetInt("cl", currentLevel);
			totalScore = PlayerPrefs.GetInt("ts", totalScore);
			bestScore = PlayerPrefs.GetInt("bs", bestScore);
			tutorialHasBeenShown = PlayerPrefs.GetInt("tutorialShown", 0) == 1? true:false;
			wonderingModeLevel = PlayerPrefs.GetInt("wonderingModeLevel", wonderingModeLevel);
		}
		
		/// <summary>
		/// Requires an object tagged "GameManagers" with DD_Achievements and Garage components,
		/// since the lookups are dereferenced directly.
		/// </summary>
		public void Save()
		{
			PlayerPrefs.SetInt("speedTrapTutorialEnabled", speedTrapTutorialEnabled? 1:0);
			PlayerPrefs.SetInt("cl", currentLevel);
			PlayerPrefs.SetInt("ts", totalScore);
			Debug.Log("SAVE TOTAL SCORE" + totalScore);
			PlayerPrefs.SetInt("bs", bestScore);
			PlayerPrefs.SetInt("tutorialShown", tutorialHasBeenShown? 1:0);
			PlayerPrefs.SetInt("wonderingModeLevel", wonderingModeLevel);
			// Runs before PlayerPrefs.Save, so anything these components write to PlayerPrefs goes
			// out in the same flush.
			GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_Achievements>().SaveAchievements();
			GameObject.FindGameObjectWithTag("GameManagers").GetComponent<Garage>().SaveGarage();
			PlayerPrefs.Save();
		}
	}
	
	public enum UnlockPopupType
	{
		CarUnlocked = 0,
		WonderingModeUnloked = 1
	}

	#region OFFGAME HELP
	/// <summary>
	/// Builds the help overlay once from the SWF symbol on the "help" page, with arrows, Help and
	/// Menu hidden and texts bound to localization keys, then adds it to stage hidden;
	/// ShowOffgameHelp and HideOffgameHelp only toggle visibility.
	/// </summary>
	private void InitOffgameHelp()
	{
        mcOffgameHelp = new MovieClip("Flash/demolition_derby.swf:mcOffgameClass");
        mcPopupOffgameHelp = mcOffgameHelp.getChildByName<MovieClip>("mcPopupOffgame");
        mcPopupOffgameHelp.gotoAndStop("help");

        btHelpSoundOff = mcOffgameHelp.getChildByName<MovieClip>("btSoundOff");
		btHelpSoundOn = mcOffgameHelp.getChildByName<MovieClip>("btSoundOn");
		btHelpMenu = mcOffgameHelp.getChildByName<MovieClip>("btMenu");
		btHelpHelp = mcOffgameHelp.getChildByName<MovieClip>("btHelp");
		btHelpLeft = mcPopupOffgameHelp.getChildByName<MovieClip>("btHelpLeft");
		btHelpRight = mcPopupOffgameHelp.getChildByName<MovieClip>("btHelpRight");

		SetupButton(btHelpMenu);
		SetupButton(btHelpSoundOff);
		SetupButton(btHelpSoundOn);

		// Both arrows share one handler because with two pages either direction just flips to the
		// other one.
		SetupButton(btHelpLeft,  new EventDispatcher.EventCallback(OnHelpBtLeftRightRelease));
		SetupButton(btHelpRight,  new EventDispatcher.EventCallback(OnHelpBtLeftRightRelease));
		btHelpLeft.visible = false;
		btHelpRight.visible = false;

		// Exactly one of the two sound buttons shows, matching SoundsActive at the moment of init.
		btHelpSoundOn.visible = SoundsManager.Instance.SoundsActive;
		btHelpSoundOff.visible = !SoundsManager.Instance.SoundsActive;

		localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelp1"), "{help1}");	
		localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelp2"), "{help2}");	
		localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelp3"), "{help3}");	
		localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelp4"), "{help4}");	
		localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelp5"), "{help5}");	
		localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelp6"), "{help6}");		

        localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelpKillAll"), "{ingame_tutorial_destroy1}");


		btHelpBack = mcPopupOffgameHelp.getChildByName<MovieClip>("btBack");
		SetupButton(btHelpBack, new EventDispatcher.EventCallback(OnOffameHelpBtBackRelease));
		btHelpHelp.visible = false;
		btHelpMenu.visible = false;
        // Add the mcOffgameHelp to the front of the stage.
        stage.addChild(mcOffgameHelp);
        mcOffgameHelp.visible = false;
	}

	private void OnHelpBtLeftRightRelease(CEvent evt)
	{
		MovieClip bt = evt.currentTarget as MovieClip;
		bt.gotoAndStop("dn");

		// Any label other than "help" flips back to "help"; after the jump currentLabel is the new
		// page, so the branch below binds the texts for the page now shown.
		mcPopupOffgameHelp.gotoAndStop(mcPopupOffgameHelp.currentLabel.Equals("help")? "help2":"help");
		if(mcPopupOffgameHelp.currentLabel.Equals("help"))
		{
			localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelp1"), "{help1}");	
			localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelp2"), "{help2}");	
			localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelp3"), "{help3}");	
			localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelp4"), "{help4}");	
			localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelp5"), "{help5}");	
			localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelp6"), "{help6}");
		}
		else /*achievements*/
		{
			localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelpDiffLabel"), "{help_diff_brief}");	
			localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelpDiff1"), "{help_diff1}");	
			localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelpDiff2"), "{help_diff2}");	
			localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelpDiff3"), "{help_diff3}");	
			// On this page tfHelp2 is bound to the achievements explanation rather than {help2},
			// and the other branch rebinds it when flipping back.
			localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelp2"), "{help_achiev_expl}");

			localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelpAchiev1"), "{help_ach_pos}");	
			localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelpAchiev2"), "{help_ach_speed}");	
			localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelpAchiev3"), "{help_ach_time}");	
			localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelpAchiev4"), "{help_ach_damage}");	
			localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelpAchiev5"), "{help_ach_turbo}");	
			localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelpAchiev6"), "{help_ach_bonus}");	
		}
	}
	
	private void OnOffameHelpBtBackRelease(CEvent evt)
	{
		// Click sound is requested by method name through SendMessage on the sounds manager
		// object.
		offgameSoundsManager.SendMessage("PlayClick");
		MovieClip bt = evt.currentTarget as MovieClip;
		bt.gotoAndStop("dn");
		HideOffgameHelp();	
	}	

	
	private void ShowOffgameHelp()
	{
		mcOffgameHelp.visible = true;
	}
	
	private void HideOffgameHelp()
	{
		mcOffgameHelp.visible = false;
	}
	#endregion

	/// <summary>
	/// A positive _fadeEndTime marks a fade in progress; -1 means idle. Alpha is a linear blend:
	/// start 0, end 1, times 10 to 12, at t = 11 gives 0.5. Real time is used, so Time.timeScale
	/// does not affect the fade.
	/// </summary>
	private void UpdateFade()
	{
		if (_fadeEndTime > 0.0f)
		{
			// Check we have a duration, otherwise we return the end value!
			if (_fadeEndTime > _fadeStartTime)
			{
				float t = Time.realtimeSinceStartup;
				float normalisedTime = Mathf.Clamp01((t - _fadeStartTime) / (_fadeEndTime - _fadeStartTime));
				float inverseNormalisedTime = 1.0f - normalisedTime;
				
				mcFade.alpha = _fadeStartValue * inverseNormalisedTime + _fadeEndValue *normalisedTime;
				
				// Once time passes the end, alpha is pinned to the exact end value and the fade is
				// marked idle, so later calls do nothing.
				if (t > _fadeEndTime)
				{
					mcFade.alpha = _fadeEndValue;
					_fadeEndTime = -1.0f;
				}
			}
			else
			{
				// A zero-length fade (end time equal to start) snaps straight to the end value on
				// the next update.
				mcFade.alpha = _fadeEndValue;
				_fadeEndTime = -1.0f;
			}
		}
	}

	public void InitializeFade()
	{
		_fadeEndTime = -1f;

		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;		
		
		mcFade = new MovieClip("Flash/Utils.swf:mcFadeClass");
		// Size and offset come from Screen at init, so a later resolution change is not reflected
		// in the overlay.
		mcFade.scaleX = Screen.width/2.0f;
		mcFade.scaleY = Screen.height/2.0f;						
		mcFade.x = -Screen.width/2.0f;
		mcFade.y = -Screen.height/2.0f;
		mcFade.alpha = 0.0f;
		// Mouse is disabled so the overlay never swallows clicks meant for UI beneath it.
		mcFade.mouseEnabled = false;
		stage.addChild(mcFade);
	}
	
	private void ResetFade()
	{
		// Stops any running fade before detaching; the null check covers calls made before
		// InitializeFade.
		_fadeEndTime = -1f;
		if(mcFade == null)
			return;
		stage.removeChild(mcFade);
	}
	
	public void StartFadeOut(float duration)
	{
		if(mcFade == null)
			return;


	    _fadeStartTime = Time.realtimeSinceStartup;
		
		_fadeStartValue = mcFade.alpha;
		_fadeEndValue = 1.0f;
		
		// Duration scales with the distance still to cover: from alpha 0.4 with duration 2, the
		// fade lasts 1.2 s; from alpha 1 it lasts 0 and UpdateFade snaps at once.
		_fadeEndTime = _fadeStartTime + (duration * (_fadeEndValue - _fadeStartValue));
	}
	
	public void StartFadeIn(float duration)
	{
		if(mcFade == null)
			return;

		_fadeStartTime = Time.realtimeSinceStartup;
		
		_fadeStartValue = mcFade.alpha;
		_fadeEndValue = 0.0f;
		
		// Mirror of fade-out: from alpha 1 with duration 0.5 it lasts 0.5 s, from alpha 0.25 only
		// 0.125 s.
		_fadeEndTime = _fadeStartTime + (duration * (_fadeStartValue - _fadeEndValue));
	}
	
	public void ShowContinueButtons()
	{
		// On the start page no continue buttons appear; on every other state Menu shows, plus Play
		// Again or Try Again on the final or negative reward page.
		if(State == StartPage)
			return;
		
		btMenu.visible = true;
		if(State == FinalRewardPage)
			btPlayAgain.visible = true;
		else if(State == NegRewardPage)
			btTryAgain.visible = true;
	}
	
	public void LockInput()
	{
		Debug.Log("####### - LOCKING INPUT");
		// Only flips the inputEnabled flag and logs the change; callers pair it with UnlockInput.
		inputEnabled = false;
	}
	
	public void UnlockInput()
	{
		Debug.Log("####### - ENABLING INPUT");
		inputEnabled = true;
	}

	
	public class CollisionFlyer
	{
		public FlyiersOptions.FlyierType type;
		public MovieClip collisionMc;
		/// <summary>
		/// Both timers start at -1 and are not set by the constructor.
		/// </summary>
		public float delayTime = -1;
		public float elapsedTime = -1;

		public CollisionFlyer(MovieClip mc, FlyiersOptions.FlyierType t)
		{
			collisionMc = mc;
			type = t;
		}
	}
	
	public class FlyiersOptions
	{
		/// <summary>
		/// Values are implicit, 0 to 22 in declaration order, so inserting a member renumbers every
		/// later one.
		/// </summary>
		public enum FlyierType{GoodEnd, BadEnd, Bonus, Malus, MoreTime, HurryUp, Text, ReadyGo, Points, WeakCollision, GoodCollision, EpicCollision, SpeedGood, SpeedBad, Achievement, StAtCheckPoint, Reckless, SpeedTrapTutorial, VeloxBad, Turbo, OpponentElimination, CheckFlag, TimesUp}

		public FlyierType type;
		public int x;
		public int y;
		public string flyierText;
		
		public FlyiersOptions(FlyierType _type, string _text, int _x, int _y)
		{
			type = _type;
			flyierText = _text;
			x = _x;
			y = _y;
		}
	}
}
