/*
 * Runs the result screens shown after a race (win, loss and game-complete) as state callbacks of
 * the interface state machine, plus some in-race interface helpers. Each Enter callback builds its
 * offgame panel, fills its text fields and hides its buttons. Each Exec callback runs every tick:
 * it plays a panel sound as the animation passes set frames, shows the buttons after a delay, and
 * moves to the next state on Space. Each Exit callback takes the panel off the stage. Reward and
 * race callbacks share fields such as rewardAnimSndId, showButtonsTimer, lastReward, killed and
 * totalOpponents, which OnInitRace and the race events fill before the result screens read them.
 */
using UnityEngine;
using DD_Data;
using pumpkin;
using pumpkin.text;
using pumpkin.events;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.media;
using pumpkin.utils;
using System.Collections.Generic;

public partial class DD_Interface : FiniteStateMachine
{
    #region Events

    #region Mobile

    #endregion

    #region Offgame

    /// <summary>
    /// Builds the win screen for the level just finished. The level index comes from the
    /// wondering-mode selection when that mode is on, and from the saved progress otherwise. The
    /// same index drives the mission text, the vehicle unlock and the progress update further down.
    /// </summary>
    private void OnRewardEnter(FiniteStateMachine.FSMObject self, float time)
    {
        // The overlay camera name is set before stage is read from the overlay instance, so the
        // stage belongs to the UI camera.
        MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
        stage = MovieClipOverlayCameraBehaviour.instance.stage;

        int currentLevel = inWonderingMode ? selectedLevelInWonderingMode : playerData.GetCurrentLevel();
        DD_Achievements.AchievementType completedAchievement = GetCurrentLevelAchievement(currentLevel);


        bool isSecondaryMissionCompleted = achievementsManager.IsAchievementDone(currentLevel, completedAchievement);

        // Zero starts the frame-driven sound sequence in OnRewardExec.
        rewardAnimSndId = 0;

        offgameSoundsManager.SendMessage("PlayMusic");
        InitOffgame("reward");

        InitOffgameHelp();               

        mcRewardAnim = mcPopupOffgame.getChildByName<MovieClip>("mcRewardAnim");
        mcRewardAnim.gotoAndPlay(1);        
        
        tfLevelLabel = mcRewardAnim.getChildByName<MovieClip>("mcRewLevelName").getChildByName<TextField>("tfLevelLabel");
        tfCurrentScore = mcRewardAnim.getChildByName<MovieClip>("mcRewDatas").getChildByName<TextField>("tfCurrentScore");
        tfCurrentScoreLabel = mcRewardAnim.getChildByName<MovieClip>("mcRewDatas").getChildByName<TextField>("tfCurrentScoreLabel");
        
        tfEnergyLabel = mcRewardAnim.getChildByName<MovieClip>("mcRewDatas").getChildByName<TextField>("tfEnergyLabel");
        tfEnergyValue = mcRewardAnim.getChildByName<MovieClip>("mcRewDatas").getChildByName<TextField>("tfEnergyValue");
        tfEnergyScore = mcRewardAnim.getChildByName<MovieClip>("mcRewDatas").getChildByName<TextField>("tfEnergyScore");
        
        tfExtraCar = mcRewardAnim.getChildByName<MovieClip>("mcRewDatas").getChildByName<TextField>("tfExtraCar");
        tfExtraCarValue = mcRewardAnim.getChildByName<MovieClip>("mcRewDatas").getChildByName<TextField>("tfExtraCarValue");
        tfExtraCarScore = mcRewardAnim.getChildByName<MovieClip>("mcRewDatas").getChildByName<TextField>("tfExtraCarScore");
        
        tfTotalScoreLabel = mcRewardAnim.getChildByName<MovieClip>("mcRewTotalScore").getChildByName<TextField>("tfTotalScoreLabel");
        tfTotalScore = mcRewardAnim.getChildByName<MovieClip>("mcRewTotalScore").getChildByName<TextField>("tfTotalScore");

        tfFreeModeUnlockedLabel = mcRewardAnim.getChildByName<MovieClip>("mcRewDatas").getChildByName<TextField>("tfFreeModeUnlockedLabel");

        MovieClip mc = mcPopupOffgame.getChildByName<MovieClip>("mcSecondaryMissionModule");
        mc.getChildByName<MovieClip>("mcCarLocked").visible = false;

        
        mcMissionText = mc.getChildByName<MovieClip>("mcMissionText");                       
        
        tfMissionName = mcMissionText.getChildByName<TextField>("tfMissionName");
        tfMissionDesc = mcMissionText.getChildByName<TextField>("tfMissionDesc");

        mcMissionText.getChildByName<TextField>("tfCarLocked").visible = false;

        localizationUtils.AddTranslationText(tfMissionName, "{secondary_mission}");

        // The key uses the one-based level number, so index 2 gives "{ingame_mission3}".
        localizationUtils.AddTranslationText(tfMissionDesc, "{ingame_mission" + (currentLevel + 1).ToString() + "}");


        mcUnlockedItemText = mcPopupOffgame.getChildByName<MovieClip>("mcUnlockedItemText");
        mcPopupCarUnlocked = mcOffgame.getChildByName<MovieClip>("mcPopupCarUnlocked");
        mcPopupCarUnlocked.visible = false;

        tfUnlockedItem = mcUnlockedItemText.getChildByName<TextField>("tfUnlockedItem");
        tfNewLook = mcPopupOffgame.getChildByName<TextField>("tfNewLook");
       

        // Same one-based number as above. Level index 4 gives the key "{reward_level5_completed}"
        // below.
        string stlevel = inWonderingMode ? (selectedLevelInWonderingMode + 1).ToString() : (playerData.GetCurrentLevel() + 1).ToString();

        

        localizationUtils.AddTranslationText(tfLevelLabel, "{reward_level" + stlevel + "_completed}");
        localizationUtils.AddTranslationText(tfCurrentScoreLabel, "{reward_current_score}");
        localizationUtils.AddTranslationText(tfBonusScoreLabel, "{reward_bonus_score}");
        localizationUtils.AddTranslationText(tfEnergyLabel, "{reward_energy_left}");
        localizationUtils.AddTranslationText(tfExtraCar, "{reward_extra_car}");
        localizationUtils.AddTranslationText(tfTotalScoreLabel, "{reward_total_score}");
        localizationUtils.AddTranslationText(tfAchievLabel, "{reward_achiev_completed}");
        localizationUtils.AddTranslationText(tfUnlockedItem, "{reward_unlocked_item}");

        Debug.Log("************************** HasCompletedLevelAchievements ************************** " + achievementsManager.HasCompletedLevelAchievements());

        
        // When the level's achievements are complete, the vehicle with the next index
        // (currentLevel + 1) is unlocked and the unlocked-item text is shown.
        if (achievementsManager.HasCompletedLevelAchievements())
        {
            garage.UnlockVehicle(currentLevel + 1);
            tfUnlockedItem.visible = true;
        }

        else
        {
            tfUnlockedItem.visible = false;
        }

        // The mission module is hidden only when the secondary mission is done but the level's
        // achievements are not all complete. In every other case it is shown, with a green check
        // if the mission is done and a red one if not.
        mc.visible = !isSecondaryMissionCompleted || achievementsManager.HasCompletedLevelAchievements();

        
        if (mc.visible)
        {
            mc.getChildByName<MovieClip>("mcMissionGreenCheck").visible = isSecondaryMissionCompleted;
            mc.getChildByName<MovieClip>("mcRedCheck").visible = !isSecondaryMissionCompleted;
        }
        
         btRewardContinue = mcPopupOffgame.getChildByName<MovieClip>("btRewardContinue");
        
        SetupOffgameButton(btRewardContinue, string.Empty);
        
        btRewardGarage = mcPopupOffgame.getChildByName<MovieClip>("btRewardGarage");
        
        SetupOffgameButton(btRewardGarage, string.Empty);

        // The buttons wait for the panel animation, or for the unlock popup when one is pending.
        btRewardContinue.visible = false;
        btRewardGarage.visible = false;
        // A negative value means no unlock popup is pending. OnRewardExec uses it to decide who
        // shows the buttons.
        showUnlockPopupTime = -1f;

        int health = interfaceHealth;
        int score = gameManager.Score;
        // killed and totalOpponents are cached by OnInitRace. Kills above the destruction target
        // count as extra cars.
        int extraCars = killed - totalOpponents;

        int extraCarPoints = extraCars * 300;
        int energyPoints = health * 10;
        // Worked example: 12 kills against a target of 10 give 2 extra cars and 600 points. 75
        // health gives 750 points. With a race score of 5000 the total is 6350.
        int totalScore = score + energyPoints + extraCarPoints; 

        
        tfExtraCarValue.text = extraCars.ToString();
        tfEnergyValue.text = health.ToString() + "%";
        tfCurrentScore.text = score.ToString();
        tfExtraCarScore.text = extraCarPoints.ToString();
        tfEnergyScore.text = energyPoints.ToString();
        tfTotalScore.text = totalScore.ToString();

        bool showPopup = false;
        bool freeModeUnlocked = false;
        playerData.SetTotalScore(totalScore);

        
        // Progress only moves in normal mode. Replaying a level in wondering mode leaves the saved
        // level and the wondering-mode level as they are.
        if (!inWonderingMode)
        {
            int previousWonderingModeLevel = playerData.WonderingModeLevel();

            // A negative wondering-mode level means the mode had never been unlocked. This level's
            // completion unlocks it, and the label switches to the "unlocked" key.
            if (playerData.WonderingModeLevel() < 0)
            {
                freeModeUnlocked = true;
            }

            // The level is read before NextLevel runs, so it is the level just completed. Max
            // keeps the value from going down: finishing level 2 after reaching 3 leaves it at 3.
            playerData.SetWonderingModeLevel(Mathf.Max(playerData.WonderingModeLevel(), playerData.GetCurrentLevel()));

            // lastReward holds what NextLevel returns. On Space, OnRewardExec uses it to choose
            // the final reward page over race selection.
            lastReward = playerData.NextLevel();
            // The popup is shown only when the wondering-mode level went up. From -1 to 0 it
            // shows; from 3 to 3 it does not.
            showPopup = previousWonderingModeLevel < playerData.WonderingModeLevel();

            localizationUtils.AddTranslationText(tfFreeModeUnlockedLabel, freeModeUnlocked ? "{reward_free_mode_unlocked}" : "{reward_free_mode}");
        }
                

                
        tfFreeModeUnlockedLabel.visible = showPopup && !inWonderingMode;
        
        playerData.Save();

        if (showPopup)
        {
            // The entry time is stored so that OnRewardExec can open the popup five seconds later.
            showUnlockPopupTime = time;
            unlockPopupType = UnlockPopupType.WonderingModeUnloked;
        }

        // After saving, the game manager's score is replaced by the total that playerData reports.
        gameManager.Score = playerData.GetTotalScore();
    }

    /// <summary>
    /// Runs every tick on the win screen. rewardAnimSndId moves through stages 0 to 5. Each stage
    /// waits for the animation to pass a frame (18, 28, 44, 86, 93), plays the panel sound and
    /// moves to the next stage. Stage 5 ends the sequence at -1.
    /// </summary>
    private void OnRewardExec( FiniteStateMachine.FSMObject self, float time )
    {
        if ( rewardAnimSndId >= 0 )
        {
            if ( rewardAnimSndId == 0 )
            {
                if (mcRewardAnim.currentFrame > 18)
                {
                    offgameSoundsManager.SendMessage("PlayRewardPanel");
                    rewardAnimSndId = 1;
                }
            }
            else if ( rewardAnimSndId == 1 )
            {
                if (mcRewardAnim.currentFrame > 28)
                {
                    offgameSoundsManager.SendMessage("PlayRewardPanel");
                    rewardAnimSndId = 2;
                }
            }
            else if ( rewardAnimSndId == 2 )
            {
                if (mcRewardAnim.currentFrame > 44)
                {
                    offgameSoundsManager.SendMessage("PlayRewardPanel");
                    rewardAnimSndId = 3;
                }
            }
                        
            else if (rewardAnimSndId == 3)
            {
                if (mcRewardAnim.currentFrame > 86)
                {
                    offgameSoundsManager.SendMessage("PlayRewardPanel");
                    rewardAnimSndId = 4;
                }
            }
            else if (rewardAnimSndId == 4)
            {
                if (mcRewardAnim.currentFrame > 93)
                {
                    offgameSoundsManager.SendMessage("PlayRewardPanel");
                    rewardAnimSndId = 5;
                }
            }
            else if ( rewardAnimSndId == 5 )
            {
                rewardAnimSndId = -1;

                // The buttons appear here only when no popup is pending. Otherwise the popup
                // branch below shows them.
                if (showUnlockPopupTime < 0f)
                {
                    btRewardContinue.visible = true;
                    btRewardGarage.visible = true;
                }
            }

        }
        

        // Only a stored time above zero counts as a pending popup. It opens once more than five
        // seconds of the state time have passed, then the time is set back to -1 so it opens only
        // once.
        if (showUnlockPopupTime > 0f && time - showUnlockPopupTime > 5f)
        {
            if (unlockPopupType == UnlockPopupType.WonderingModeUnloked)
            {
                ShowWonderingModeUnlokedPopup();
            }
            else if (unlockPopupType == UnlockPopupType.CarUnlocked)
            {
                ShowPopupCarUnlocked();
            }
            offgameSoundsManager.SendMessage("PlayUnlockPopup");
            showUnlockPopupTime = -1f;

            btRewardContinue.visible = true;
            btRewardGarage.visible = true;

        }

        // Space first closes an open car-unlock popup and brings back the buttons. Only a later
        // press leaves the screen.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (mcPopupCarUnlocked.visible)
            {
                HideCarUnlockedPopup();
                btRewardContinue.visible = true;
            btRewardGarage.visible = true;
            }
            else
            {
                if (lastReward)
                {
                    State = FinalRewardPage;                   
                }

                else
                {
                    State = ChooseRace;                  
                }
            }
        }
    }

    /// <summary>
    /// Hides the panel and removes both the panel and its help layer from the stage. mcOffgameHelp
    /// is set to null so the next screen's help starts fresh.
    /// </summary>
    private void OnRewardExit( FiniteStateMachine.FSMObject self, float time )
    {
        mcOffgame.visible = false;
        stage.removeChild(mcOffgame);
        stage.removeChild(mcOffgameHelp);
        mcOffgameHelp = null;
        Debug.Log("ON REWARD EXIT");
    }

    /// <summary>
    /// Builds the loss screen. The race score is shown and saved as a high score, then the game
    /// manager's score goes back to the stored total, so a lost race adds nothing to progress.
    /// </summary>
    private void OnNegRewardEnter(FiniteStateMachine.FSMObject self, float time)
    {
        rewardAnimSndId = 0;
        MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
        stage = MovieClipOverlayCameraBehaviour.instance.stage;

        Debug.Log("ON NEGATIVE REWARD ENTER");
        offgameSoundsManager.SendMessage("PlayMusic");
        InitOffgame("negreward");
        InitOffgameHelp();
        mcNegRewardAnim = mcPopupOffgame.getChildByName<MovieClip>("mcNegRewardAnim");
        tfLevelLabel = mcNegRewardAnim.getChildByName<MovieClip>("mcLevelName").getChildByName<TextField>("tfLevelLabel");
        tfTotalScoreLabel = mcNegRewardAnim.getChildByName<MovieClip>("mcTotalScore").getChildByName<TextField>("tfTotalScoreLabel");
        tfTotalScore = mcNegRewardAnim.getChildByName<MovieClip>("mcTotalScore").getChildByName<TextField>("tfTotalScore");
        btTryAgain = mcPopupOffgame.getChildByName<MovieClip>("btTryAgain");
        SetupOffgameButton(btTryAgain, string.Empty);

        btNegRewardGarage = mcPopupOffgame.getChildByName<MovieClip>("btNegRewardGarage");

        SetupOffgameButton(btNegRewardGarage, string.Empty);

        localizationUtils.AddTranslationText(tfLevelLabel, "{reward_neg_lost}");
        localizationUtils.AddTranslationText(tfTotalScoreLabel, "{reward_total_score}");
        // The text is set before Score is replaced below, so it shows this race's score.
        tfTotalScore.text = gameManager.Score.ToString();
        int highScore = gameManager.Score;
        gameManager.Score = playerData.GetTotalScore();
        // showButtonsTimer holds the time the screen opened. The buttons stay hidden until two
        // seconds have passed, then it goes back to -1 so they are shown once.
        showButtonsTimer = -1f;
        btTryAgain.visible = false;
        btMenu.visible = false;
        // The race score is handed to the object tagged "GameManagers" through SendMessage.
        GameObject.FindGameObjectWithTag("GameManagers").SendMessage("SaveHighscore", highScore);
                

        showButtonsTimer = TimeManager.Instance.MasterSource.TotalTime;
    }

    private void OnNegRewardExec(FiniteStateMachine.FSMObject self, float time)
    {

        // Same frame-driven sound sequence as the win screen, with three stages (frames 18, 38,
        // 44) that end at -1.
        if (rewardAnimSndId >= 0)
        {
            if (rewardAnimSndId == 0)
            {
                if (mcNegRewardAnim.currentFrame > 18)
                {
                    offgameSoundsManager.SendMessage("PlayRewardPanel");
                    rewardAnimSndId = 1;
                }
            }
            else if (rewardAnimSndId == 1)
            {
                if (mcNegRewardAnim.currentFrame > 38)
                {
                    offgameSoundsManager.SendMessage("PlayRewardPanel");
                    rewardAnimSndId = 2;
                }
            }
            else if (rewardAnimSndId == 2)
            {
                if (mcNegRewardAnim.currentFrame > 44)
                {
                    offgameSoundsManager.SendMessage("PlayRewardPanel");
                    rewardAnimSndId = -1;
                }
            }
        }

        // Both checks compare against the same start time. Whichever passes first resets
        // showButtonsTimer, so the buttons are shown only once.
        if (showButtonsTimer > 0f && TimeManager.Instance.MasterSource.TotalTime - showButtonsTimer >= 2f)
        {
            showButtonsTimer = -1f;
            btTryAgain.visible = true;
            btMenu.visible = true;
        }


        // Space goes to race selection at any time, even before the buttons are shown.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            State = ChooseRace;
            
        }
        if (showButtonsTimer > 0f && TimeManager.Instance.MasterSource.TotalTime - showButtonsTimer > 2f)
        {
            showButtonsTimer = -1f;
            btTryAgain.visible = true;
            btMenu.visible = true;
        }
    }

    /// <summary>
    /// Same clean-up as OnRewardExit.
    /// </summary>
    private void OnNegRewardExit(FiniteStateMachine.FSMObject self, float time)
    {
        mcOffgame.visible = false;
        stage.removeChild(mcOffgame);
        stage.removeChild(mcOffgameHelp);
        mcOffgameHelp = null;
        Debug.Log("ON REWARD EXIT");
    }

    /// <summary>
    /// Builds the screen shown after the last level. The displayed score and the saved high score
    /// are read from the game manager before the buttons are hidden. Saved progress is reset and
    /// saved here, so the next run starts from the beginning.
    /// </summary>
    private void OnFinalRewardEnter(FiniteStateMachine.FSMObject self, float time)
    {
        MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
        stage = MovieClipOverlayCameraBehaviour.instance.stage;

        Debug.Log("ON FINAL REWARD ENTER");

        offgameSoundsManager.SendMessage("StopMusic");
        offgameSoundsManager.SendMessage("PlayEndGame");
        InitOffgame("finalreward");
        InitOffgameHelp();
        mcFinalRewAnim = mcPopupOffgame.getChildByName<MovieClip>("mcFinalRewAnim");
        tfLevelLabel = mcFinalRewAnim.getChildByName<MovieClip>("mcLevelName").getChildByName<TextField>("tfLevelLabel"); 
        tfTotalScoreLabel = mcFinalRewAnim.getChildByName<MovieClip>("mcTotalScore").getChildByName<TextField>("tfTotalScoreLabel");
        tfTotalScore = mcFinalRewAnim.getChildByName<MovieClip>("mcTotalScore").getChildByName<TextField>("tfTotalScore");
        
        localizationUtils.AddTranslationText(tfLevelLabel, "{flyer_game_complete}");
        localizationUtils.AddTranslationText(tfTotalScoreLabel, "{reward_total_score}");
        tfTotalScore.text = gameManager.Score.ToString();

        btPlayAgain = mcPopupOffgame.getChildByName<MovieClip>("btPlayAgain");
        
        SetupOffgameButton(btPlayAgain, string.Empty);

        rewardAnimSndId = 0;

        // Reset runs before Save, so the cleared progress is written at once rather than when the
        // screen closes.
        playerData.Reset();
        playerData.Save();

        int highScore = gameManager.Score;

        btPlayAgain.visible = false;
        btMenu.visible = false;        

        GameObject.FindGameObjectWithTag("GameManagers").SendMessage("SaveHighscore", highScore);

        showButtonsTimer = TimeManager.Instance.MasterSource.TotalTime;
    }

    private void OnFinalRewardExec(FiniteStateMachine.FSMObject self, float time)
    {
        // Two-stage sound sequence at frames 20 and 30, ending at -1.
        if (rewardAnimSndId >= 0)
        {
            if (rewardAnimSndId == 0)
            {
                if (mcFinalRewAnim.currentFrame > 20)
                {
                    offgameSoundsManager.SendMessage("PlayRewardPanel");
                    rewardAnimSndId = 1;
                }
            }
            else if (rewardAnimSndId == 1)
            {
                if (mcFinalRewAnim.currentFrame > 30)
                {
                    offgameSoundsManager.SendMessage("PlayRewardPanel");
                    rewardAnimSndId = -1;
                }
            }
        }

        // Space returns to the start page. The buttons below appear two seconds after entry, in
        // the same way as on the loss screen.
        if (Input.GetKeyDown(KeyCode.Space))
        {           

            State = StartPage;
        }
        if (showButtonsTimer > 0f && TimeManager.Instance.MasterSource.TotalTime - showButtonsTimer > 2f)
        {
            showButtonsTimer = -1f;
            btPlayAgain.visible = true;
            btMenu.visible = true;
        }

    }

    private void OnFinalRewardExit(FiniteStateMachine.FSMObject self, float time)
    {
        mcOffgame.visible = false;
        stage.removeChild(mcOffgame);
        Debug.Log("ON FINAL REWARD EXIT");
        stage.removeChild(mcOffgameHelp);
        mcOffgameHelp = null;

        // Clearing lastReward here means a later win screen does not go to this page unless
        // NextLevel sets it again.
        lastReward = false;
    }



    #endregion
    #endregion

    #region API
    /// <summary>
    /// Health as shown by the interface. OnRewardEnter reads it to compute energy points, at 10
    /// points for each unit.
    /// </summary>
    public int InterfaceHealth
    {
        get { return interfaceHealth; }
        set { interfaceHealth = value; }
    }
    public bool PercentEnergyBarNeeded
    {
        get { return percentEnergyBarNeeded; }
    }

    /// <summary>
    /// Wires the help and sound buttons found in the given clip. The sound buttons follow
    /// SoundsActive, so only the one matching the current setting is visible.
    /// </summary>
    public void InitNavBarButtons(MovieClip mc){        
        btSoundOff = mc.getChildByName<MovieClip>("btSoundOff");
        btSoundOn = mc.getChildByName<MovieClip>("btSoundOn");
        btHelp = mc.getChildByName<MovieClip>("btHelp");
        SetupButton(btHelp);
        btHelpEnabled = true;
        SetupButton(btSoundOff);
        SetupButton(btSoundOn);

        btSoundOn.visible = SoundsManager.Instance.SoundsActive;
        btSoundOff.visible = !SoundsManager.Instance.SoundsActive;
    }

    /// <summary>
    /// Shows the kill counter and caches the destruction target and count. OnRewardEnter later uses
    /// them to work out extra cars.
    /// </summary>
    private void OnInitRace()
    {
        Debug.Log(" ");
        tfTotalOpponents.text = "/" + gameManager.DestructionTarget.ToString();
        tfKilled.text = gameManager.DestructionCount.ToString();

        totalOpponents = gameManager.DestructionTarget;
        killed = gameManager.DestructionCount;
    }

    /// <summary>
    /// Hides the three nav-bar buttons through the fields set by InitNavBarButtons. Those fields
    /// must be set before this runs.
    /// </summary>
    public void HideNavBarButtons(MovieClip mc)
    {
        bool visible = false;
        btHelp.visible = visible;
        btSoundOn.visible = visible;
        btSoundOff.visible = visible;
    }
        
    public DD_Achievements.AchievementType GetCurrentLevelAchievement(int l)
    {
        Debug.Log("GetCurrentLevelAchievement " + l);

        // Only the presence of a type in the returned dictionary is checked. The achievement info
        // values are not read.
        Dictionary<DD_Achievements.AchievementType, DD_Achievements.AchievementInfo> infos = achievementsManager.GetLevelAchievements(l);

        // Achievement types are scanned in enum order from TRAP_ACTIVATION to ENERGY_MIN.
        // The first one the level defines is returned, and NONE when it defines none in that
        // range.
        for (int i = (int)DD_Achievements.AchievementType.TRAP_ACTIVATION; i <= (int)DD_Achievements.AchievementType.ENERGY_MIN; i++)
        {
            if (infos.ContainsKey((DD_Achievements.AchievementType)i))
            {
                return (DD_Achievements.AchievementType)i;
            }
        }

    

        return DD_Achievements.AchievementType.NONE;
    }

    /// <summary>
    /// Shows the trap-ready flyer and plays its sound only while the game is in the Race state.
    /// Calls at any other time do nothing.
    /// </summary>
    void TrapTriggerActive(bool trapActive)
    {

        if (trapActive && gameManager.GameState == DD_GameManager.GameStates.Race)
        {
            CreateDynamicFlyer(new FlyiersOptions(FlyiersOptions.FlyierType.Text, "{flyer_trap_ready}", 720, 387));
            soundsManager.SendMessage("PlayGeneralGameSound", DD_SoundsManager.GeneralGameSounds.trapActive);
        }
    }

    /// <summary>
    /// Counts toward the destroy mission only when that mission is active and the turbo is on at
    /// the moment of the kill.
    /// </summary>
    void OnOpponentDie()
    {
        if (isAchievDestroyActive && turboBoost.TurboOn)
        {
            Debug.Log("******************* OnOpponentDie");
            int currentLevel = inWonderingMode ? selectedLevelInWonderingMode : playerData.GetCurrentLevel();
            DD_Achievements.AchievementType achievType = GetCurrentLevelAchievement(currentLevel);

            if (tfMissionNumber != null)
            {
                achievementsCounter++;

                // The counter keeps rising but the text stops at the target. With a target of 5, a
                // sixth kill leaves the counter at 6 and the text at 5.
                if (achievementsCounter <= gameManager.DestructionTarget)
                {
                    tfMissionNumber.text = achievementsCounter.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Uses the same counter as OnOpponentDie and caps the display at the same destruction target,
    /// but counts only while the traps mission is active.
    /// </summary>
    void OnTrapActivationByPlayer()
    {
        if (isAchievTrapsActive)
        {
            Debug.Log("******************* OnTrapActivationByPlayer");

            if (tfMissionNumber != null)
            {
                achievementsCounter++;

                if (achievementsCounter <= gameManager.DestructionTarget)
                {
                    tfMissionNumber.text = achievementsCounter.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Acts only while the mission module is visible. It plays the fail sound and restarts the
    /// module and the red check from "start".
    /// </summary>
    void AchievementFailed(DD_Achievements.AchievementType t)
    {
        if (mcMissionModule != null && mcMissionModule.visible)
        {
            soundsManager.SendMessage("PlayGeneralGameSound", DD_SoundsManager.GeneralGameSounds.achiev_failed);
            mcMissionModule.gotoAndStop("start");
            mcRedCheckIngame.visible = true;
            mcRedCheckIngame.gotoAndPlay("start");

            mcMissionModule.gotoAndPlay("start");

            // On reaching "end", each clip stops there and hides itself, so the result plays only
            // once.
            mcMissionModule.addFrameScript("end", n =>
            {
                mcMissionModule.gotoAndStop("end");
                mcMissionModule.visible = false;
            });
            mcRedCheckIngame.addFrameScript("end", n =>
                {
                    mcRedCheckIngame.gotoAndStop("end");
                    mcRedCheckIngame.visible = false;
                });
        }
    }

    /// <summary>
    /// Unlike AchievementFailed, this does not check whether the module is visible. It plays the
    /// green check and the module from "start".
    /// </summary>
    void AchievementCompleted(DD_Achievements.AchievementType t)
    {
        if (mcMissionModule != null)
        {
            mcMissionModule.gotoAndStop("start");
            mcGreenCheckIngame.visible = true;
            mcGreenCheckIngame.gotoAndPlay("start");
            mcMissionModule.gotoAndPlay("start");

            mcMissionModule.addFrameScript("end", n =>
            {
                mcMissionModule.gotoAndStop("end");

                // The module's "end" script removes itself after it runs, so a later replay of the
                // clip does not hide it again. The green check's script stays in place.
                mcMissionModule.addFrameScript("end", null);
                mcMissionModule.visible = false;
            });

            mcGreenCheckIngame.addFrameScript("end", n =>
            {
                mcGreenCheckIngame.gotoAndStop("end");

                mcGreenCheckIngame.visible = false;
            });
        }
    }
    #region Ingame popup

    /// <summary>
    /// The popup holds two sets of buttons on different frames. It is stopped on frame 1 to look up
    /// Yes/No, then on frame 2 to look up play and restart, and left hidden on frame 2.
    /// </summary>
    public void InitIngamePopup()
    {
        mcPopupIngame = mcIngame.getChildByName<MovieClip>("mcPopupIngame");
        mcPopupIngame.gotoAndStop(1);
        btYes = mcPopupIngame.getChildByName<MovieClip>("btYes");
        btNo = mcPopupIngame.getChildByName<MovieClip>("btNo");
        SetupButton(btYes);
        SetupButton(btNo);
        mcPopupIngame.gotoAndStop(2);
        btPlayPopup = mcPopupIngame.getChildByName<MovieClip>("btPlayPopup");
        btRestartPopup = mcPopupIngame.getChildByName<MovieClip>("btRestartPopup");
        SetupButton(btPlayPopup);
        SetupButton(btRestartPopup);
        mcPopupIngame.visible = false;
    }
    #endregion Ingame popup

    #endregion
}
