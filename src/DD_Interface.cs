/*
 * Runs the start page's language selector in one of four layouts picked by langSelType: mono,
 * menu, popup and eng. InitMultilanguageInterface finds the selector clips under mcStartpage,
 * shows the frame for the chosen layout, hooks the flag clips' mouse events and sets the starting
 * language. The mouse handlers then switch languages through Localizations, in ways that depend on
 * the same layout value. Some events fire a web request once, and languageEventsCounter decides
 * which ones. The rest of this part is the page ids and the many clip and text-field fields shared
 * with the other parts of the class, plus a deferred removal of a tutorial popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.swf;
using pumpkin.text;

public partial class DD_Interface : FiniteStateMachine
{
    // STATIC FIELDS
    public static int LevelsCount = 7;
    /// <summary>
    /// Scene names of the playable levels, in order; CurrentLevel returns the index of the loaded
    /// scene in this array.
    /// </summary>
    public static string[] LevelNames = { "level_1", "level_2", "level_3", "level_4", "level_5", "level_6", "level_7" };
    /// <summary>
    /// One letter per entry, drawn from "e", "m" and "h"; this array has ten entries, while
    /// LevelNames has seven.
    /// </summary>
    protected string[] levelsDifficulties = { "e", "e", "e", "e", "m", "m", "m", "h", "h", "h"};

    /// <summary>
    /// Integer page ids, all distinct, running from -2 through 8.
    /// </summary>
    public static int Void = -2;
    public static int Loading = -1;
    public static int StartPage = 0;
    public static int IngamePage = 1;
    public static int RewardPage = 2;
    public static int NegRewardPage = 3;
    public static int FinalRewardPage = 4;
    public static int EmptyPage = 5;
    public static int ChooseRace = 6;
    public static int Garage = 7;
    public static int LoadingGaragePage = 8;

    // PROTECTED FIELDS
    protected Stage stage;
    public PlayerPersistentData playerData;
    protected DD_GameManager gameManager;
    protected Garage garage;
    protected DD_SoundsManager soundsManager;
    protected DD_OffgameSoundsManager offgameSoundsManager;
    protected int turboValue;
    protected TurboBoost turboBoost;
    protected LocalizationUtils localizationUtils;
    protected bool wrongWayActive;
    protected bool loadingFromCheat;
    protected int levelToLoadFromCheat;
    protected bool isAchievTrapsActive;
    protected bool isAchievDestroyActive;
    /// <summary>
    /// Request targets for LaunchLangEvent; each one is sent by a specific language event in
    /// InitMultilanguageInterface or OnFlagsClick.
    /// </summary>
    private const string totalwreckage_en_version_only = "http://ads.publisher.example/RealMedia/ads/adstream_sx.ads/publisher.example/totalwreckage_en_version_only/184856@x01";
    private const string totalwreckage_non_en = "http://ads.publisher.example/RealMedia/ads/adstream_sx.ads/publisher.example/totalwreckage_non_en/184856@x01";
    private const string totalwreckage_click_en_flag = "http://ads.publisher.example/RealMedia/ads/adstream_sx.ads/publisher.example/totalwreckage_click_en_flag/184856@x01";
    private const string totalwreckage_return_to_original_language = "http://ads.publisher.example/RealMedia/ads/adstream_sx.ads/publisher.example/totalwreckage_return_to_original_language/184856@x01";
    private const string totalwreckage_cs_version_only = "http://ads.publisher.example/RealMedia/ads/adstream_sx.ads/publisher.example/totalwreckage_cs_version_only/184856@x01";
    private const string totalwreckage_jp_version_only = "http://ads.publisher.example/RealMedia/ads/adstream_sx.ads/publisher.example/totalwreckage_jp_version_only/184856@x01";
    private const string totalwreckage_in_version_only = "http://ads.publisher.example/RealMedia/ads/adstream_sx.ads/publisher.example/totalwreckage_in_version_only/184856@x01";
    //lang sel
    protected MovieClip mcLangFlags;
    protected MovieClip mcLanguageSelectorModule;
    protected MovieClip mcFlagMenuAnim;
    protected MovieClip mcFlagMenu;
    protected MovieClip mcFlagPopup;
    /// <summary>
    /// Entries of the flag menu or flag popup; they are filled only in the menu and popup layouts,
    /// from children named "mcLang1" to "mcLang13", and stay null in the others.
    /// </summary>
    protected MovieClip[] mcLang = new MovieClip[13];
    /// <summary>
    /// Chooses the selector layout; it is cast to int to pick the frame of
    /// mcLanguageSelectorModule, so enum values must match that clip's frame numbers.
    /// </summary>
    public LangSelectorType langSelType = LangSelectorType.mono;
    /// <summary>
    /// Cleared at the end of InitMultilanguageInterface, so the first-visit request and the
    /// automatic popup happen on the first call only.
    /// </summary>
    public bool firstTimeInStartPage = true;
    /// <summary>
    /// True while the flag popup is open; OnLangEnter then ignores hovering over the main flag
    /// button.
    /// </summary>
    public bool disableInputForLang;
    //lang end
    public int languageEventsCounter;
    protected bool energyLowShown;
    protected bool energyFinishedShown;

    // PROTECTED FIELDS, IN-GAME SCREEN
    protected MovieClip mcOffgame;
    protected MovieClip mcPopupOffgame;
    protected MovieClip mcPopupCarUnlocked;
    protected MovieClip mcPopup;
    protected TextField tfLevelLabel;
    protected TextField tfTotalScoreLabel;
    protected TextField tfTotalScore;
    protected TextField tfEnergyLabel;
    protected TextField tfEnergyScore;
    protected TextField tfEnergyValue;
    protected TextField tfTimeScore;
    protected TextField tfTimeValue;
    protected TextField tfCurrentScoreLabel;
    protected TextField tfCurrentScore;
    protected TextField tfAchievLabel;
    protected MovieClip btMenu;
    protected MovieClip btBack;
    protected MovieClip btTryAgain;
    protected MovieClip btPlayAgain;
    protected MovieClip mcNorronorLogo;
    protected string currentStateLabel;
    protected int totalGameScore;
    protected int timeSavedScore;

    // PRIVATE FIELDS
    private StartLevelMessage startLevelMsg;
    private TextField tfLoading;

    // PROTECTED FIELDS, MAP SCREEN
    protected MovieClip mcStartpage;
    protected MovieClip mcBriefPage;
    protected MovieClip btPlaySP;
    protected MovieClip btContinueSP;
    protected MovieClip btMoreGames;
    protected MovieClip btHighscore;
    protected MovieClip btFreeMode;
    protected MovieClip mcBlackFade;
    protected MovieClip btPrev;
    protected MovieClip btNext;
    protected MovieClip mcPopupSP;
    protected MovieClip btPopupSPYes;
    protected MovieClip btPopupSPNo;
    protected MovieClip mcLoadingBar;
    protected MovieClip btGarage;
    protected MovieClip mcArenaDescription;
    protected List<MovieClip> mcLevels;
    protected MovieClip btContinueToRace;
    protected MovieClip mcArenaPhotos;
    protected MovieClip mcRoad;
    protected MovieClip mcCursorGlow;
    protected MovieClip mcMouseBG;
    protected MovieClip[] btArenas;
    protected MovieClip mcLevelName;
    protected TextField tfLevelName;
    protected TextField tfChooseRaceLabel;
    protected TextField tfMissionLabel;
    protected TextField tfMissionDescription;
    protected TextField tfMissionTitle;
    protected float fillBarBlinkFrequency = 0.3f;
    protected float blinkFillBarTimer = -1.0f;
    protected int blinkFillBarFrame = 1;
    protected string[] currentLevelAchievements;
    protected string[] currentLevelStars;
    protected bool levelCanStart;
    protected int playButtonWidth = 80;
    protected int continueButtonWidth = 130;
    protected int playAgainButtonWidth = 160;
    protected int buttonsWidth = 160;
    protected int tryAgainButtonWidth = 140;
    protected bool inWonderingMode;
    protected bool levelInfoWasVisible;
    protected DD_Achievements achievementsManager;
    protected int selectedLevelInWonderingMode = -1;
    protected MovieClip mcChooseCar;
    protected MovieClip btChooseRight;
    protected MovieClip btChooseLeft;
    protected bool arrowsEnabled = false;
    protected MovieClip mcCarLocked;
    protected MovieClip mcGreenCheck;
    protected TextField tfCost;
    protected TextField tfCredit;
    protected TextField tfFeedbackLabel;
    protected MovieClip btContinue;

    // PROTECTED FIELDS, REWARD SCREEN
    protected float lastClickPressTime = -1.0f;
    protected bool inputEnabled = true;
    protected MovieClip btRewardContinue;
    protected MovieClip btRewardGarage;
    protected MovieClip mcRewardLevel;
    protected TextField tfBonusScoreLabel;
    protected TextField tfBonus;
    protected TextField tfBonusScore;
    protected TextField tfExtraCar;
    protected TextField tfExtraCarValue;
    protected TextField tfExtraCarScore;
    protected TextField tfAchiev1;
    protected TextField tfAchiev2;
    protected TextField tfAchiev3;
    protected TextField tfNewLook;
    protected MovieClip[] mcAchievIcons;
    protected MovieClip[] mcStars;
    protected MovieClip mcMissionText;
    protected MovieClip mcUnlockedItemText;
    protected TextField tfMissionName;
    protected TextField tfMissionDesc;
    protected TextField tfUnlockedItem;
    protected TextField tfFreeModeUnlockedLabel;
    protected bool lastReward;
    protected UnlockPopupType unlockPopupType;
    protected float showUnlockPopupTime;
    protected int rewardAnimSndId;
    protected MovieClip mcRewardAnim;
    protected TextField tfTryAgainLabel;
    protected MovieClip btNegRewardGarage;
    protected MovieClip mcNegRewardAnim;
    protected MovieClip mcFinalRewAnim;

    // PROTECTED FIELDS, INGAME SCREEN
    protected MovieClip mcIngame;
    protected MovieClip mc3Dhud;
    protected MovieClip mcTimeScoreUI;
    protected MovieClip mcTurboBar;
    protected MovieClip mcDamageBar;
    protected MovieClip mcProgressBar;
    protected MovieClip mcPlayerCheck;
    protected MovieClip mcMissionModule;
    protected MovieClip mcKillCount;
    protected TextField tfKilled;
    protected TextField tfTotalOpponents;
    protected TextField tfMissionNumber;
    protected TextField tfMissionTotal;
    protected MovieClip mcSkullGlow;
    protected MovieClip mcGreenCheckIngame;
    protected MovieClip mcRedCheckIngame;
    protected float nearestSpeedTrapTrackPos;
    protected MovieClip[] mcCheckpoints;
    protected MovieClip[] mcSpeedTraps;
    protected MovieClip btAudio;
    protected MovieClip btSoundOff;
    protected MovieClip btSoundOn;
    protected MovieClip btHelp;
    protected MovieClip btPlay;
    protected MovieClip btPause;
    protected MovieClip btQuit;
    protected MovieClip mcAchiev;
    protected MovieClip mcCountdown;
    protected TextField tfScoreLabel;
    protected TextField tfScore;
    protected TextField tfTimeLabel;
    protected TextField tfTime;
    protected TextField tfPos;
    protected TextField tfPosLetters;
    protected TextField[] tfSpeed;
    protected bool timeIsRed;
    protected MovieClip mcPopupIngame;
    protected MovieClip mcPopupTutorial;
    protected MovieClip btYes;
    protected MovieClip btNo;
    protected MovieClip btPlayPopup;
    protected MovieClip btRestartPopup;
    protected MovieClip mcSvolaz;
    protected MovieClip mcSvolazCombo;
    protected bool collisionFlyerPlaying;
    protected bool dropActive;
    protected bool targetAcquiredMessageSent;
    protected string comboString;
    protected int trackPerc;
    protected VehiclePhysics playerPhysics;
    protected TrapManager trapManager;
    protected bool[] achievAlreadyWon;
    protected bool[] achievFailed;
    protected int interfacePlayerPos;
    protected VehicleRaceData playerRaceData;
    protected VehicleTrackData playerTrackData;
    protected int killed;
    protected int interfaceActivationTrapTime;
    protected int totalOpponents;
    protected int speed;
    protected int bonusCompletedNum;
    protected float interfaceTime;
    protected int achievementsCounter;
    protected int interfaceHealth;
    protected bool percentEnergyBarNeeded;
    protected bool levelStarted;
    protected List<MovieClip> flyiersList = new List<MovieClip>();
    protected List<CollisionFlyer> collisionsFlyersList = new List<CollisionFlyer>();
    /// <summary>
    /// DeferTutorialDone reads the last entry of this list, so the newest popup sits at the end.
    /// </summary>
    protected LinkedList<string> popups = new LinkedList<string>();
    protected float achievPopupTimer = -1.0f;
    protected float achievePopupInterval = 5.0f;
    protected float popupTutorialTimer = -1.0f;
    protected float popupTutorialInterval = 5.0f;
    protected float _kmh;
    protected int _kmhInt;
    protected float showButtonsTimer = -1.0f;
    protected MovieClip mcIntroMask;
    protected bool introMaskStopped;
    private int scoreToAdd;

    // PROTECTED FIELDS, HELP PAGE
    protected MovieClip mcOffgameHelp;
    protected MovieClip mcPopupOffgameHelp;

    protected MovieClip btHelpBack;
    protected MovieClip btHelpSoundOn;
    protected MovieClip btHelpSoundOff;
    protected MovieClip btHelpMenu;
    protected MovieClip btHelpHelp;
    protected MovieClip btHelpLeft;
    protected MovieClip btHelpRight;
    protected bool btHelpEnabled = true;
    protected bool btQuitEnabled = true;

    // PROTECTED FIELDS, BRIEF PAGE
    protected List<pumpkin.display.GraphicsDrawOP> drawOps = new List<pumpkin.display.GraphicsDrawOP>();

    // PROTECTED FIELDS, FADE SCREEN
    protected MovieClip mcFade;
    protected float _fadeEndTime;
    protected float _fadeStartTime;
    protected float _fadeStartValue;
    protected float _fadeEndValue;

    //** Properties
    public PlayerPersistentData PlayerData
    {
        get { return playerData; }
    }

    public int CurrentLevel
    {
        // Returns -1 when the loaded scene is not a level scene; for example, a scene named
        // "level_3" gives 2.
        get { return System.Array.IndexOf(LevelNames, Application.loadedLevelName); }
    }

    public MovieClip Ingame
    {
        get { return mcIngame; }
    }

    public float LastClickPressTime
    {
        get { return lastClickPressTime; }
    }

    public bool InputEnabled
    {
        get { return this.inputEnabled; }
    }

    /// <summary>
    /// Needs mcStartpage to be assigned already. MultilanguageExec and the mouse handlers need the
    /// clips and the mcLang entries this method stores.
    /// </summary>
    private void InitMultilanguageInterface()
    {
        this.mcLanguageSelectorModule = this.mcStartpage.getChildByName<MovieClip>("mcSPUIelements").getChildByName<MovieClip>("mcLanguageSelectorModule");
        this.mcLangFlags = this.mcLanguageSelectorModule.getChildByName<MovieClip>("mcLangFlags");
        // The enum value becomes the frame number, which shows the right selector layout.
        this.mcLanguageSelectorModule.gotoAndStop((int)this.langSelType);
        // The flag's frame labels are upper-case language codes, so the current code is
        // upper-cased to pick the frame.
        this.mcLangFlags.gotoAndStop(Localizations.Instance.currentLanguage.ToUpper());
        this.mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
        this.mcLangFlags.addEventListener(MouseEvent.CLICK, new EventDispatcher.EventCallback(this.OnFlagsClick));
        this.mcLangFlags.addEventListener(MouseEvent.MOUSE_ENTER, new EventDispatcher.EventCallback(this.OnLangEnter));
        this.mcLangFlags.addEventListener(MouseEvent.MOUSE_LEAVE, new EventDispatcher.EventCallback(this.OnLangLeave));
        // CheckValidLanguage can map the raw mcLanguage code to another one; a result other than
        // "en" marks the starting language as non-English.
        bool startLanguageNotEnglish = !Localizations.Instance.CheckValidLanguage(Localizations.Instance.mcLanguage).Equals("en");
        switch (langSelType)
        {
            // In mono mode one flag toggles between the original language and English, and the
            // flag always shows the language the next click will switch to.
            case LangSelectorType.mono:
                // The assignment just after this one sets the same property again, using the
                // CheckValidLanguage result.
                this.mcLanguageSelectorModule.visible = Localizations.Instance.mcLanguage != "en";
                mcLanguageSelectorModule.visible = startLanguageNotEnglish;
                // When the current language is not mcLanguage the next click goes back to
                // mcLanguage, so that flag is shown; otherwise the next click goes to English and
                // "EN" is shown.
                if (Localizations.Instance.currentLanguage != Localizations.Instance.mcLanguage)
                {
                    this.mcLangFlags.gotoAndStop(Localizations.Instance.mcLanguage.ToUpper());
                }
                else
                {
                    this.mcLangFlags.gotoAndStop("EN");
                }
                this.mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
                // On the first visit exactly one request is sent. A non-English start raises
                // languageEventsCounter from 0 to 1, which lets OnFlagsClick send its own two
                // requests later. The jp, cs and in branches run only when CheckValidLanguage
                // reports "en" for those codes.
                if (firstTimeInStartPage)
                {
                    if (Localizations.Instance.mcLanguage != "en" && startLanguageNotEnglish)
                    {
                        this.StartCoroutine(LaunchLangEvent(totalwreckage_non_en));
                        languageEventsCounter++;
                    }
                    else if (Localizations.Instance.mcLanguage == "jp")
                        this.StartCoroutine(LaunchLangEvent(totalwreckage_jp_version_only));
                    else if (Localizations.Instance.mcLanguage == "cs")
                        this.StartCoroutine(LaunchLangEvent(totalwreckage_cs_version_only));
                    else if (Localizations.Instance.mcLanguage == "in")
                        this.StartCoroutine(LaunchLangEvent(totalwreckage_in_version_only));
                    else
                        this.StartCoroutine(LaunchLangEvent(totalwreckage_en_version_only));
                }
                break;
            // Menu mode keeps a drop-down of flags hidden until the main flag is clicked; frame 1
            // of mcFlagMenuAnim is the closed state.
            case LangSelectorType.menu:
                this.mcFlagMenuAnim = mcLanguageSelectorModule.getChildByName<MovieClip>("mcFlagMenuAnim");
                this.mcFlagMenuAnim.gotoAndStop(1);
                this.mcFlagMenu = mcFlagMenuAnim.getChildByName<MovieClip>("mcFlagMenu");
                // Frame counter+1 of each entry shows one language, and OnLangClick later reads
                // that frame's label as the language code.
                for (int counter = 0; counter < this.mcLang.Length; ++counter)
                {
                    this.mcLang[counter] = mcFlagMenu.getChildByName<MovieClip>("mcLang" + (counter + 1).ToString());
                    this.mcLang[counter].gotoAndStop(counter + 1);
                    this.mcLang[counter].addEventListener(MouseEvent.CLICK, new EventDispatcher.EventCallback(this.OnLangClick));
                    this.mcLang[counter].addEventListener(MouseEvent.MOUSE_ENTER, new EventDispatcher.EventCallback(this.OnLangEnter));
                    this.mcLang[counter].addEventListener(MouseEvent.MOUSE_LEAVE, new EventDispatcher.EventCallback(this.OnLangLeave));
                    this.mcLang[counter].getChildByName<MovieClip>("mcFlagOver").visible = false;
                }
                mcFlagMenuAnim.visible = false;
                break;
            // Popup mode opens the flag popup by itself only on the first visit and blocks
            // main-flag hovering while it is open.
            case LangSelectorType.popup:
                this.mcFlagPopup = mcLanguageSelectorModule.getChildByName<MovieClip>("mcFlagPopup");
                for (int counter = 0; counter < this.mcLang.Length; ++counter)
                {
                    this.mcLang[counter] = this.mcFlagPopup.getChildByName<MovieClip>("mcLang" + (counter + 1).ToString());
                    this.mcLang[counter].gotoAndStop(counter + 1);
                    this.mcLang[counter].addEventListener(MouseEvent.CLICK, new EventDispatcher.EventCallback(this.OnLangClick));
                    this.mcLang[counter].addEventListener(MouseEvent.MOUSE_ENTER, new EventDispatcher.EventCallback(this.OnLangEnter));
                    this.mcLang[counter].addEventListener(MouseEvent.MOUSE_LEAVE, new EventDispatcher.EventCallback(this.OnLangLeave));
                    this.mcLang[counter].getChildByName<MovieClip>("mcFlagOver").visible = false;
                }
                this.mcFlagPopup.visible = this.firstTimeInStartPage;
                this.disableInputForLang = this.mcFlagPopup.visible;
                // The close button only hides the popup and lifts the hover block; it leaves the
                // language as it is.
                this.mcFlagPopup.getChildByName<MovieClip>("mcClosePopup").addEventListener(MouseEvent.CLICK, n =>
                {
                    this.mcFlagPopup.visible = false;
                    this.disableInputForLang = false;
                });
                break;
            // English-only mode forces English, hides the flag and removes the three listeners
            // added at the top of this method, so the hidden flag no longer reacts.
            case LangSelectorType.eng:
                this.mcLangFlags.gotoAndStop("en");
                this.mcLangFlags.visible = false;
                Localizations.Instance.changeLanguage("en");
                this.mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
                this.mcLangFlags.removeAllEventListeners(MouseEvent.CLICK);
                this.mcLangFlags.removeAllEventListeners(MouseEvent.MOUSE_ENTER);
                this.mcLangFlags.removeAllEventListeners(MouseEvent.MOUSE_LEAVE);
                break;
        }
        this.firstTimeInStartPage = false;
    }

    /// <summary>
    /// Reads Input directly, so it has to be called every frame to catch the click. It closes the
    /// open flag menu when the mouse is pressed while neither a menu entry nor the main flag is
    /// hovered.
    /// </summary>
    private void MultilanguageExec()
    {
        // The langSelType check comes before IsLangEntryHovered and short-circuits it, which
        // matters because mcLang holds null entries outside menu and popup modes.
        if (Input.GetMouseButtonDown(0) && this.langSelType == LangSelectorType.menu && (!IsLangEntryHovered() && !this.mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible))
        {
            // Jumping to "end" skips the closing animation that OnLangClick plays.
            this.mcFlagMenuAnim.gotoAndStop("end");
            this.mcFlagMenuAnim.visible = false;
        }
    }

    /// <summary>
    /// Uses the visible "mcFlagOver" highlight, set by OnLangEnter and cleared by OnLangLeave, as
    /// the hover flag for each entry.
    /// </summary>
    private bool IsLangEntryHovered()
    {
        bool hovered = false;
        for (int index = 0; index < this.mcLang.Length; ++index)
        {
            if (this.mcLang[index].getChildByName<MovieClip>("mcFlagOver").visible)
                hovered = true;
        }
        return hovered;
    }

    /// <summary>
    /// Handles a click on a menu or popup entry. The clicked entry's frame label becomes the
    /// language code, the main flag is set to match, the menu or popup is closed, and the language
    /// is applied.
    /// </summary>
    private void OnLangClick(CEvent evt)
    {
        if (!this.inputEnabled)
            return;
        // Finds which entry was clicked by locating the event's target in mcLang.
        int index = System.Array.IndexOf<MovieClip>(this.mcLang, evt.currentTarget as MovieClip);
        // Labels are upper-case frame names, so they are lowered to form language codes, for
        // example "DE" becomes "de".
        Localizations.Instance.currentLanguage = this.mcLang[index].currentLabel.ToLower();
        this.mcLangFlags.gotoAndStop(this.mcLang[index].currentLabel.ToUpper());
        // Plays the closing animation from "stop" and attaches a frame script to stop and hide the
        // menu once it reaches "end".
        if (this.langSelType == LangSelectorType.menu)
        {
            this.mcFlagMenuAnim.gotoAndPlay("stop");
            this.mcFlagMenuAnim.addFrameScript("end", n =>
            {
                this.mcFlagMenuAnim.gotoAndStop("end");
                this.mcFlagMenuAnim.visible = false;
            });
        }
        // Picking a language also closes the popup and lifts the hover block that the popup set.
        if (this.langSelType == LangSelectorType.popup)
        {
            this.mcFlagPopup.visible = false;
            this.disableInputForLang = false;
        }
        // Applied after the UI updates above, with the same lower-cased label written to
        // currentLanguage.
        Localizations.Instance.changeLanguage(this.mcLang[index].currentLabel.ToLower());
        this.mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
    }

    private void OnLangEnter(CEvent evt)
    {
        if (!this.inputEnabled)
            return;
        MovieClip movieClip = evt.currentTarget as MovieClip;
        // While the popup is open, hovering over the main flag does not highlight it, but hovering
        // over popup entries still does.
        if (movieClip.name.Equals("mcLangFlags") && this.disableInputForLang)
            return;
        movieClip.getChildByName<MovieClip>("mcFlagOver").visible = true;
    }

    /// <summary>
    /// Clears the highlight on whichever flag clip the pointer left.
    /// </summary>
    private void OnLangLeave(CEvent evt)
    {
        if (!this.inputEnabled)
            return;
        ((evt.currentTarget as MovieClip).getChildByName<MovieClip>("mcFlagOver")).visible = false;
    }

    /// <summary>
    /// Unity's WWW sends a POST when given a body, here a single byte; the coroutine waits until
    /// the request ends and never reads the response.
    /// </summary>
    private IEnumerator LaunchLangEvent(string langEvt)
    {
        yield return new WWW(langEvt, new byte[1]);
    }

    /// <summary>
    /// The main flag's click does something different in each layout: it toggles the language in
    /// mono mode, opens or closes the drop-down in menu mode, and reopens the popup in popup mode.
    /// </summary>
    private void OnFlagsClick(CEvent evt)
    {
        if (!this.inputEnabled)
            return;
        switch (this.langSelType)
        {
            case LangSelectorType.mono:
                this.mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
                // Going back from English to the original language; the flag then shows "EN" as
                // the next target.
                if (Localizations.Instance.currentLanguage != Localizations.Instance.mcLanguage)
                {
                    Localizations.Instance.changeLanguage(Localizations.Instance.mcLanguage);
                    this.mcLangFlags.gotoAndStop("EN");

                    // The counter moves 0 to 1 at the first-visit request and 1 to 2 on the first
                    // switch to English. This return request fires only at 2, then moves to 3, so
                    // every later toggle sends nothing.
                    if (languageEventsCounter == 2)
                    {
                        this.StartCoroutine(LaunchLangEvent(totalwreckage_return_to_original_language));
                        languageEventsCounter++;
                    }
                }
                else if (Localizations.Instance.currentLanguage != "en")
                {
                    // Switching to English, when the current language is already mcLanguage and is
                    // not English; the flag then shows mcLanguage as the next target.
                    Localizations.Instance.changeLanguage("en");
                    this.mcLangFlags.gotoAndStop(Localizations.Instance.mcLanguage.ToUpper());

                    // Fires only when the first-visit request raised the counter to 1, that is,
                    // after a non-English start.
                    if (languageEventsCounter == 1)
                    {
                        this.StartCoroutine(LaunchLangEvent(totalwreckage_click_en_flag));
                        languageEventsCounter++;
                    }
                }
                break;
            case LangSelectorType.menu:
                // "stop" is the label where the open animation rests, so being on it means the
                // menu is open and this click closes it by playing on to "end".
                if (this.mcFlagMenuAnim.currentLabel == "stop")
                {
                    this.mcFlagMenuAnim.gotoAndPlay("stop");
                    this.mcFlagMenuAnim.addFrameScript("end", n => this.mcFlagMenuAnim.gotoAndStop("end"));
                }
                else
                {
                    // The menu is closed, so it is shown, played from frame 1 and made to halt at
                    // "stop" by a frame script.
                    this.mcFlagMenuAnim.visible = true;
                    this.mcFlagMenuAnim.gotoAndPlay(1);
                    this.mcFlagMenuAnim.addFrameScript("stop", n => this.mcFlagMenuAnim.gotoAndStop("stop"));
                }
                break;
            // Reopens the popup and blocks main-flag hovering until an entry or the close button
            // is clicked.
            case LangSelectorType.popup:
                this.mcFlagPopup.visible = true;
                this.disableInputForLang = true;
                break;
        }
    }

    /// <summary>
    /// Waits until the end of the current frame before looking at the popup list, then calls
    /// RemovePopup only when the newest entry passes IsAPopupTutorial; an empty list does nothing.
    /// </summary>
    private IEnumerator DeferTutorialDone()
    {
        yield return new WaitForEndOfFrame();
        if (popups.Count > 0 && IsAPopupTutorial(popups.Last.Value))
            RemovePopup();
    }

    /// <summary>
    /// Starts DeferTutorialDone instead of removing the popup right away, so the check happens
    /// after this frame's processing has finished.
    /// </summary>
    private void TutorialDone()
    {
        this.StartCoroutine(DeferTutorialDone());
    }
}
