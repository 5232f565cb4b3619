using UnityEngine;
using System;
using System.Collections.Generic;

using PRIVINEX;

using pumpkin.events;
using pumpkin.display;
using pumpkin.text;
using pumpkin.net;
using pumpkin.swf;


public partial class DD_Interface : FiniteStateMachine
{
	/// <summary>
	/// Shows the named popup as the top of the stack. firstTime is true only when the name was just
	/// appended, so the push and the pause happen once per entry.
	/// </summary>
	protected void 	ShowPopup(String name, Boolean firstTime)
	{			
		//stai mettendo in pausa per il popup?
		Boolean thereIsNoPause = (0 == popups.Count);
		
		//è un primo tutorial?
		if (firstTime)
		{		
			popups.AddLast(name);
			// Tutorial popups leave game time running; every other popup pauses the master time
			// source on its first showing only.
			if (!IsAPopupTutorial(name))
			{
				TimeManager.Instance.MasterSource.Pause();
			}
		}		
		
		//ma siamo dentro ad un popup o ad un tutorial nella pagina del tutorial delle collisioni?
		//in teoria serve ad uppare i popup sopra ai tutorial (a destra)

		if (IsAPopupTutorial(name))
		{						
			if ("tutorial" == name)//secondo pop-up
			{
				mcPopupIngame.gotoAndStop("help");
				mcPopupIngame.visible = false;
				mcPopupTutorial.visible = true;
				mcPopupTutorial.gotoAndPlay(1);
	
				mcPopupTutorial.addFrameScript("stop", delegate(CEvent frameEvent) 
				{
					mcPopupTutorial.gotoAndStop("stop");
				});						
			}
			else//primo pop up
			{	
				mcPopupIngame.gotoAndStop("help");
				mcPopupIngame.visible = false;
				mcPopupTutorial.visible = false;
			}

			
		}
		else
		{
			mcPopupIngame.visible = true;
			mcPopupTutorial.visible = false;
		}	
		
		//è il pop-up iniziale?
		if (thereIsNoPause)
		{			
			mcPopupIngame.gotoAndPlay(1);
			mcPopupIngame.addFrameScript("stop", delegate(CEvent frameEvent) {
			                                 	mcPopupIngame.gotoAndStop("stop");
			                                 });
		}		
		else
		{
			mcPopupIngame.gotoAndStop("stop");
		}	
		
		Debug.Log("ShowPopup " + name);
		
		switch (name)
		{
			case "paused":
				mcPopupIngame.gotoAndStop("paused");

				//inizializza il pulsante di play
				btPlayPopup = mcPopupIngame.getChildByName<MovieClip> ("btPlayPopup");				
				btRestartPopup = mcPopupIngame.getChildByName<MovieClip> ("btRestartPopup");
				SetupButton (btPlayPopup);
				SetupButton (btRestartPopup);
				btPlayPopup.visible = true;
		
				localizationUtils.AddTranslationText (mcPopupIngame.getChildByName<TextField> ("tfPopup"), "{ingame_paused}");
			break;
			case "quit":
				mcPopupIngame.gotoAndStop("quit");

				btYes = mcPopupIngame.getChildByName<MovieClip> ("btYes");
				btNo = mcPopupIngame.getChildByName<MovieClip> ("btNo");
				SetupButton (btYes);
				SetupButton (btNo);
				// btPlayPopup is whatever the last "paused" or "help" popup assigned, so one of
				// those must have run before "quit".
				btPlayPopup.visible = false;
				localizationUtils.AddTranslationText (mcPopupIngame.getChildByName<TextField> ("tfPopup"), "{ingame_quit}");
				
			break;
			case "help":			
				mcPopupIngame.gotoAndStop("help");
				btPlayPopup = mcPopupIngame.getChildByName<MovieClip> ("btPlayPopup");
				btPlayPopup.visible = true;

				localizationUtils.AddTranslationText (mcPopupIngame.getChildByName<TextField> ("tfHelp1"), "{help1}");
				localizationUtils.AddTranslationText (mcPopupIngame.getChildByName<TextField> ("tfHelp2"), "{help2}");
				localizationUtils.AddTranslationText (mcPopupIngame.getChildByName<TextField> ("tfHelp3"), "{help3}");
				localizationUtils.AddTranslationText (mcPopupIngame.getChildByName<TextField> ("tfHelp7"), "{ingame_tutorial_destroy1}");
			break;
			case "first_tutorial":
				mcPopupIngame.gotoAndStop("help");
				localizationUtils.AddTranslationText (mcPopupIngame.getChildByName<TextField> ("tfHelp1"), "{help1}");
				localizationUtils.AddTranslationText (mcPopupIngame.getChildByName<TextField> ("tfHelp2"), "{help2}");
			break;
			case "tutorial":
				localizationUtils.AddTranslationText (mcPopupTutorial.getChildByName<MovieClip> ("mcPopupTutorialIngame").getChildByName<TextField> ("tfHelp1"), "{help1}");
				localizationUtils.AddTranslationText (mcPopupTutorial.getChildByName<MovieClip> ("mcPopupTutorialIngame").getChildByName<TextField> ("tfHelp2"), "{help2}");
				localizationUtils.AddTranslationText (mcPopupTutorial.getChildByName<MovieClip> ("mcPopupTutorialIngame").getChildByName<TextField> ("tfHelp3"), "{help3}");
				localizationUtils.AddTranslationText (mcPopupTutorial.getChildByName<MovieClip> ("mcPopupTutorialIngame").getChildByName<TextField> ("tfHelp7"), "{ingame_tutorial_destroy1}");
			break;
		}			
	}
	
	
	/// <summary>
	/// Shows a popup by name. A name already in the stack is moved to the top; a new one is
	/// appended and may pause time.
	/// </summary>
	public void  ShowPopup(String name)
	{
		LinkedListNode<String> node = popups.Find (name);
		
		if (null != node)
		{
			//L'indice è stato trovato
			//Quindi rimuove e inserisce in coda
			popups.Remove (node);
			// Moving the existing node to the tail brings the popup back on top without adding a
			// second entry, and firstTime false keeps time from being paused twice.
			popups.AddLast (node);
				
			ShowPopup (name, false);
		}
		else
		{
			//L'indice non è stato trovato			
			ShowPopup (name, true);
		}
	}
	
	/// <summary>
	/// Rimuove l'ultimo popup, e riprende il gioco se non è un tutorial
	/// </summary>
	/// <returns>
	/// Il nome del popup rimosso
	/// </returns>
	public String RemovePopup()
	{		
		if (0 == popups.Count)
		{
			return null;
		}
		
		
		String name = popups.Last.Value;
		popups.RemoveLast ();
		
		mcPopupIngame.visible = false;
		
		switch (name)
		{
			case "paused":
				btPlayPopup.visible = false;
			break;
			case "tutorial":
				mcPopupTutorial.visible = false;
			break;
			case "popup_tutorial":
				mcPopupTutorial.visible = false;
			break;
		}
		
		if (!IsAPopupTutorial(name))
		{			
			// Resumes only for non-tutorial names, mirroring the pause in ShowPopup, so each
			// resume matches one earlier pause.
			TimeManager.Instance.MasterSource.Resume();
		}			
		
		if (IsAPopupTutorial(name))
		{				
			mcPopupTutorial.gotoAndPlay("stop");			
			mcPopupTutorial.addFrameScript("end", delegate(CEvent frameEvent) {
				mcPopupTutorial.gotoAndStop(1);
				EnableBtnHelp(true);				
			});

			EnableBtnHelp(true);
		}
		
		//controllo se c'e` un altro popup apertro
		if (popups.Count > 0)
		{
			// The popup below is shown again with firstTime false, so it is neither pushed nor
			// paused a second time.
			ShowPopup(popups.Last.Value, false);
		}
		
		return name;
	}
	
	protected Boolean IsAPopupTutorial(String name)
	{
		// Any name containing "tutorial" counts, so "first_tutorial" and "popup_tutorial" get the
		// same no-pause handling as "tutorial".
		return (name.IndexOf ("tutorial")>-1);
	}
	
	protected Boolean IsAQuitPopup(String name)
	{
		return (name.IndexOf ("quit")>-1);//capire dal nome se e` un popup di esci
	}
	
	public void RemoveAllEventFromButton(MovieClip m)
	{			
		m.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
		m.removeAllEventListeners(MouseEvent.MOUSE_ENTER);
		m.removeAllEventListeners(MouseEvent.MOUSE_LEAVE);				
	}
	
	/// <summary>
	/// As in the overload below, a listener is added only if that event has none yet, so a popup
	/// shown again does not stack handlers on its buttons.
	/// </summary>
	public void SetupButton(MovieClip mc)
	{
		mc.gotoAndStop("up");
		if (!mc.hasEventListener(MouseEvent.MOUSE_DOWN))
			mc.addEventListener(MouseEvent.MOUSE_DOWN, OnBtnsClick);
		if (!mc.hasEventListener(MouseEvent.MOUSE_ENTER))
			mc.addEventListener(MouseEvent.MOUSE_ENTER, OnBtnsEnter);
		if (!mc.hasEventListener(MouseEvent.MOUSE_LEAVE))
			mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnBtnsLeave);
	}
	
	public void SetupButton(MovieClip mc, EventDispatcher.EventCallback BtnUpCallback)
	{
		mc.gotoAndStop("up");
		
		// Each listener is added only if that event has none yet, so calling this again on the
		// same clip does not stack handlers; an earlier MOUSE_DOWN handler is kept and
		// BtnUpCallback is then ignored.
		if (!mc.hasEventListener(MouseEvent.MOUSE_LEAVE))
		{
			mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnBtnsLeave);				
		}
		
		if (!mc.hasEventListener(MouseEvent.MOUSE_DOWN)) {
			mc.addEventListener(MouseEvent.MOUSE_DOWN, BtnUpCallback);			
		}
		
		if (!mc.hasEventListener(MouseEvent.MOUSE_ENTER)) {
			mc.addEventListener(MouseEvent.MOUSE_ENTER, OnBtnsEnter);			
		}
		
		if (!mc.hasEventListener(MouseEvent.MOUSE_UP)) {
			mc.addEventListener(MouseEvent.MOUSE_UP, OnBtnsEnter);			
		}
		
		mc.mouseEnabled = true;
		// The whole clip takes the clicks, so the event target is the button itself and not one of
		// its child shapes.
		mc.mouseChildrenEnabled = false;
	}
	
	public void DisableButton(MovieClip mc)
	{
		mc.mouseEnabled = false;
		mc.removeAllEventListeners(MouseEvent.MOUSE_LEAVE);
		mc.removeAllEventListeners(MouseEvent.CLICK);			
		mc.removeAllEventListeners(MouseEvent.MOUSE_ENTER);
		mc.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
		mc.removeAllEventListeners(MouseEvent.MOUSE_UP);
		
		mc.gotoAndStop("up");
	}
	
	public void GhostButton(MovieClip mc)
	{
		mc.mouseEnabled = false;
		mc.removeAllEventListeners(MouseEvent.MOUSE_LEAVE);			
		mc.removeAllEventListeners(MouseEvent.MOUSE_UP);
		mc.removeAllEventListeners(MouseEvent.MOUSE_ENTER);
		mc.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
		
		// Same as DisableButton but leaves the clip on its "gh" frame, a visibly inactive state,
		// instead of "up".
		mc.gotoAndStop("gh");		
	}
	
	public void CreateFlyier (FlyiersOptions flyierOptions)
	{	
		//Durante l'ultimo istante di gioco non visualizza flyers
		if(gameManager.GameplayTime <= 0 ) 
			return;	
		
		MovieClip flyier;
			
		switch (flyierOptions.type)
		{
			default:
				flyier = new MovieClip ("Flash/demolition_derby.swf:mcSvolazFastBlinkClass");
			break;
	        case FlyiersOptions.FlyierType.OpponentElimination:
				flyier = new MovieClip ("Flash/demolition_derby.swf:mcSvolazzOpponentEliminatedClass");
			break;
		    case FlyiersOptions.FlyierType.StAtCheckPoint:
				flyier = new MovieClip ("Flash/demolition_derby.swf:mcSvolazzCheckpointClass");
			break;
	        case FlyiersOptions.FlyierType.ReadyGo:
				flyier = new MovieClip ("Flash/demolition_derby.swf:svolYellowBandAnimClass");
			break;
		    case FlyiersOptions.FlyierType.CheckFlag:
				flyier = new MovieClip ("Flash/demolition_derby.swf:svolazCheckFlagClass");
			break;
		    case FlyiersOptions.FlyierType.Bonus:
		    case FlyiersOptions.FlyierType.Malus:
		    case FlyiersOptions.FlyierType.MoreTime:
		    case FlyiersOptions.FlyierType.Text:
		    case FlyiersOptions.FlyierType.SpeedBad:
				flyier = new MovieClip ("Flash/demolition_derby.swf:mcSvolazTopMedAnimClass");
			break;
			case FlyiersOptions.FlyierType.Points:
				flyier = new MovieClip ("Flash/demolition_derby_bil.swf:mcSvolazScoreLeftToRightClass");
				
				//This garantees no overlapping
				foreach (MovieClip f in flyiersList)
				{
					MovieClip text = f.getChildByName<MovieClip>("mcText");
					if (null != text)
					{
						TextField textField = text.getChildByName<TextField>("tfLabel");
						if (null != textField && textField.text.Contains("+"))
						{							
							flyierOptions.y += 40;
						}
					}
				}
			break;
		    case FlyiersOptions.FlyierType.Reckless:
				flyier = new MovieClip ("Flash/demolition_derby.swf:mcSvolazzBonusClass");
			break;
		    case FlyiersOptions.FlyierType.SpeedTrapTutorial:
				flyier = new MovieClip ("Flash/demolition_derby.swf:mcSpeedTrapTutorialClass");
			break;
		    case FlyiersOptions.FlyierType.Turbo:
				flyier = new MovieClip ("Flash/demolition_derby.swf:mcSvolazTurboAnimClass");
			break;						
		}
		
		flyier.x = flyierOptions.x;
		flyier.y = flyierOptions.y;
		
		MovieClip mcText = flyier.getChildByName<MovieClip>("mcText");
		if (null != mcText)
		{
			localizationUtils.AddTranslationText (mcText.getChildByName<TextField>("tfLabel"), flyierOptions.flyierText);
		}
		
		//Hack to make blink
		if (null != flyier.getChildByName<MovieClip>("mcTextFX"))
		{
			localizationUtils.AddTranslationText (flyier.getChildByName<MovieClip>("mcTextFX").getChildByName<TextField>("tfLabel"), flyierOptions.flyierText);	
		}
		
		//gestisce lo scritte del FIRST AT CHECKPOINT XD
		if (flyierOptions.type == FlyiersOptions.FlyierType.StAtCheckPoint)
		{
			MovieClip mcScore = flyier.getChildByName<MovieClip> ("mcScore");
			
			if (null != mcScore)
			{
				// The checkpoint bonus label is fixed text here and is not translated.
				mcScore.getChildByName<TextField> ("tfLabel").text = "+200";		
			}
		}
		
		// Inserted at child index 8 in mcIngame, so the clip needs at least 8 children already.
		this.mcIngame.addChildAt (flyier, 8);
		flyier.gotoAndPlay (1);
		
		this.flyiersList.Add (flyier);
		
		
		
		//frame di fine animazione
		if (flyierOptions.type == FlyiersOptions.FlyierType.StAtCheckPoint)
		{
			flyier.addFrameScript ("end", StopFirstAtCkpFlyier);
		}
		else
		{
			flyier.addFrameScript ("end", StopFlyier);
		}
	}
	
	/* FLYERS DINAMICI */
	public void CreateDynamicFlyer(FlyiersOptions flyierOptions)
	{
		Boolean isEndFlyer = FlyiersOptions.FlyierType.GoodEnd == flyierOptions.type || 
			FlyiersOptions.FlyierType.BadEnd == flyierOptions.type || FlyiersOptions.FlyierType.TimesUp == flyierOptions.type;
		
		//Durante l'ultimo istante di gioco non visualizza flyers se non sono quelli di fine time
		if(gameManager.GameplayTime <= 0 && !isEndFlyer) 
			return;		
		
		
		//NOTA : questa funzione e` simile alla CreateFlyier, pero` questa crea flyers che poi vengono allineati dinamicamente
		//e se li modifica in maniera "fake" 
		//la piu` importante è la "mcText"  che modifica posizione e dimensioni stesse
		MovieClip dynamicFlyer;
		switch (flyierOptions.type)
		{
			case FlyiersOptions.FlyierType.ReadyGo:
			default:
				dynamicFlyer = new MovieClip ("Flash/demolition_derby_bil.swf:svolYellowBandAnimClass");
				dynamicFlyer.getChildByName<MovieClip> ("mcSvolIcons").visible = false;
				dynamicFlyer.getChildByName<MovieClip> ("mcSvolIcons").gotoAndStop(2);
				break;
			case FlyiersOptions.FlyierType.GoodEnd:
				dynamicFlyer = new MovieClip ("Flash/demolition_derby_bil.swf:svolYellowBandAnimClass");
				dynamicFlyer.getChildByName<MovieClip> ("mcSvolIcons").visible = true;
				dynamicFlyer.getChildByName<MovieClip> ("mcSvolIcons").gotoAndStop(2);
				break;
			case FlyiersOptions.FlyierType.BadEnd:
				dynamicFlyer = new MovieClip ("Flash/demolition_derby_bil.swf:svolYellowBandAnimClass");
				dynamicFlyer.getChildByName<MovieClip> ("mcSvolIcons").visible = false;
				dynamicFlyer.getChildByName<MovieClip> ("mcSvolIcons").gotoAndStop(1);
				break;
			case FlyiersOptions.FlyierType.TimesUp:
				dynamicFlyer = new MovieClip ("Flash/demolition_derby_bil.swf:svolYellowBandAnimClass");
				dynamicFlyer.getChildByName<MovieClip> ("mcSvolIcons").visible = false;
				dynamicFlyer.getChildByName<MovieClip> ("mcSvolIcons").gotoAndStop (1);
				break;
			case FlyiersOptions.FlyierType.MoreTime:
				dynamicFlyer = new MovieClip ("Flash/demolition_derby_bil.swf:svolYellowBandAnimClass");
				dynamicFlyer.getChildByName<MovieClip> ("mcSvolIcons").visible = true;
				dynamicFlyer.getChildByName<MovieClip> ("mcSvolIcons").gotoAndStop ("time");
				break;
			case FlyiersOptions.FlyierType.HurryUp:
				dynamicFlyer = new MovieClip ("Flash/demolition_derby_bil.swf:mcSvolazFastBlinkClass");
				dynamicFlyer.scaleX = 0.7f;
				dynamicFlyer.scaleY = 0.7f;		
			break;
			case FlyiersOptions.FlyierType.Bonus:
			case FlyiersOptions.FlyierType.Text:		
				dynamicFlyer = new MovieClip("Flash/demolition_derby_bil.swf:svolSideSmallClass");
				break;
		}
		
		dynamicFlyer.gotoAndStop(1);
		dynamicFlyer.x = flyierOptions.x;
		dynamicFlyer.y = flyierOptions.y;
		
		//flyer in the middle to centerize the text of the flyer
		MovieClip mcText = dynamicFlyer.getChildByName<MovieClip> ("mcText");
		MovieClip mcFlyer_right = mcText.getChildByName<MovieClip> ("mcFlyerRight");
		MovieClip mcFlyer_left = mcText.getChildByName<MovieClip> ("mcFlyerLeft");
		MovieClip mcFlyer_center = mcText.getChildByName<MovieClip> ("mcFlyerCenter");
		TextField tfText = mcText.getChildByName<TextField> ("tfText");
		
		localizationUtils.AddTranslationText (tfText, flyierOptions.flyierText);
		
		String text = tfText.text;
		// Width is the sum of glyph advances plus letter spacing for the translated text, plus 6.
		// For example 10 glyphs of 12 with spacing 1 give 130 + 6 = 136.
		Int32 margins = 6;
		
		Single letterSpacing = tfText.textFormat.letterSpacing;
		Single widthMinor = 0;
		
		for (int i=0; i<text.Length; i++)
		{							
			widthMinor += ((tfText.getGlyph(text[i]).charWidth + letterSpacing));
		}

		Int32 width =  Mathf.RoundToInt(widthMinor + margins);
		
		//per non avere la posizione decimale
		if(width%2 != 0) 
			width+=1;
		
		//this does the job, setting up scaleX to 1 at first to make difference
		//between the scaleX before and the new after
		mcFlyer_center.scaleX = 1;			
		// The centre piece is treated as 20 units wide at scale 1, less a share of the left cap;
		// with width 138 and a 10-unit left cap that is 6.9 - 0.6 = 6.3.
		mcFlyer_center.scaleX = (width / 20.0f) - (mcFlyer_left.width * 0.1f * 0.6f);
		
		// Whole-pixel width keeps the caps placed below from landing on fractions.
		mcFlyer_center.width = Mathf.RoundToInt (mcFlyer_center.width);
		
		//posizionamento dei due extremi a destra e sinistra
		mcFlyer_left.x = Mathf.RoundToInt (mcFlyer_center.x - ((mcFlyer_center.width*0.5f) + mcFlyer_left.width));
		mcFlyer_right.x = Mathf.FloorToInt (mcFlyer_center.x + ((mcFlyer_center.width*0.5f)));		
		
		//correct textField offset
		tfText.x = mcFlyer_left.x + (mcFlyer_left.width*0.3f); //il centro era a 1/6 di left e adesso e` a meta`!
		tfText.width = width;
		
		FixUVs (mcFlyer_center);
		
		//this fix hell due to the shape rounding, i was not able to find why
		//these offsets were set and not fix normally
		mcFlyer_left.x += 1;
		mcFlyer_right.x -= 1;
	    
		if (null != dynamicFlyer.getChildByName<MovieClip> ("mcSvolIcons"))
		{
			// The icon sits just to the right of the right cap, following the band's width.
			dynamicFlyer.getChildByName<MovieClip> ("mcSvolIcons").x = mcFlyer_right.x + mcFlyer_right.width;	
		}
		
		this.mcIngame.addChildAt (dynamicFlyer, 8);
		
		dynamicFlyer.gotoAndPlay (1);
				
		this.flyiersList.Add (dynamicFlyer);
		
		//frame di fine animazione
		dynamicFlyer.addFrameScript ("end", StopFlyier);			
	}
	
	
	/// <summary>
	/// Flyer degli impatti durante un incidente
	/// </summary>
	/// <param name="flyierOptions">
	/// A <see cref="FlyiersOptions"/>
	/// </param>
	public void CreateCollisionFlyer(FlyiersOptions flyierOptions)
	{
		//Durante l'ultimo istante di gioco non visualizza flyers
		if(gameManager.GameplayTime <= 0 ) 
			return;
		
		//cerca se esiste un flyer dello stesso tipo
		foreach (CollisionFlyer flyer in collisionsFlyersList)
		{
			// At most one collision flyer per type is queued; a repeat of a type already waiting
			// or playing is dropped, not restarted.
			if (flyer.type == flyierOptions.type)
			{
				return;	
			}
		}
		
		//crea un flyer di classe yellowband nella versione collision
		MovieClip dynamicFlyer = new MovieClip("Flash/demolition_derby_bil.swf:svolYellowBandAnimClass");
		dynamicFlyer.getChildByName<MovieClip> ("mcSvolIcons").visible = true;
		dynamicFlyer.getChildByName<MovieClip> ("mcSvolIcons").gotoAndStop("boom");
		
		dynamicFlyer.x = flyierOptions.x;
		dynamicFlyer.y = flyierOptions.y;
		
		//flyer in the middle to centerize the text of the flyer
		MovieClip mcText = dynamicFlyer.getChildByName<MovieClip>("mcText");
		MovieClip mcFlyer_right = mcText.getChildByName<MovieClip>("mcFlyerRight");
		MovieClip mcFlyer_left = mcText.getChildByName<MovieClip>("mcFlyerLeft");
		MovieClip mcFlyer_center = mcText.getChildByName<MovieClip>("mcFlyerCenter");
		TextField tfText = mcText.getChildByName<TextField>("tfText");
		
		localizationUtils.AddTranslationText (tfText, flyierOptions.flyierText);
		
		String text = tfText.text;
		Int32 margins = 6;
		
		Single letterSpacing = tfText.textFormat.letterSpacing;
		Single widthMinor = 0;
		
		for (int i=0; i<text.Length; i++)
		{
			widthMinor += ((tfText.getGlyph(text[i]).charWidth + letterSpacing));
		}

		// Truncated here, not rounded and not made even, so the band can come out one unit
		// narrower than the dynamic flyers for the same text.
		Int32 width = (Int32)(widthMinor + margins);
		
		//this does the job, setting up scaleX to 1 at first to make difference
		//between the scaleX before and the new after
		mcFlyer_center.scaleX = 1;			
		mcFlyer_center.scaleX = (width / 20.0f) - (mcFlyer_left.width * 0.1f * 0.6f);
		
		//posizionamento dei due extremi a destra e sinistra
		mcFlyer_right.x = mcFlyer_center.x + Mathf.RoundToInt( mcFlyer_center.width*0.5f);
		mcFlyer_left.x = mcFlyer_center.x - Mathf.RoundToInt( (mcFlyer_center.width*0.5f) + mcFlyer_left.width);		
		
		//correct textField offset
		tfText.x = mcFlyer_left.x + (mcFlyer_left.width*0.3f); //il centro era a 1/6 di left e adesso e` a meta`!
		
		tfText.width = width;
		
		FixUVs (mcFlyer_center);
		
		//this fix hell due to the shape rounding, i was not able to find why
		//these offsets were set and not fix normally
		mcFlyer_right.x -= 1;
		mcFlyer_left.x += 1;
	    
		if (null != dynamicFlyer.getChildByName<MovieClip> ("mcSvolIcons"))
		{
			dynamicFlyer.getChildByName<MovieClip> ("mcSvolIcons").x = mcFlyer_right.x + mcFlyer_right.width;	
		}
		
		CollisionFlyer collisionFlyer = new CollisionFlyer(dynamicFlyer, flyierOptions.type);		
		
		// The flyer is built stopped and is not added to the display list here;
		// UpdateCollisionFlyers attaches and starts it later.
		dynamicFlyer.gotoAndStop (1);
		
		this.collisionsFlyersList.Add (collisionFlyer);
		
		//frame di fine animazione
		dynamicFlyer.addFrameScript ("end", StopCollisionFlyier);		
	}
	
	public void StopFlyier(CEvent evt)
	{		
		MovieClip mc = evt.currentTarget as MovieClip;
		mc.gotoAndStop("end");
		mc.visible = false;		
		this.flyiersList.Remove (mc);
		
		mc.parent.removeChild (mc);
	}
	
	public void StopCollisionFlyier(CEvent evt)
	{		
		MovieClip mc = evt.currentTarget as MovieClip;
		mc.gotoAndStop("end");
		mc.visible = false;		
		
		
		//cerca il flyer corrispondente al currentTarget
		CollisionFlyer flyerToRemove = null;
		
		for (int i=0; i<collisionsFlyersList.Count; i++)
		{
			if (mc == collisionsFlyersList[i].collisionMc)
			{
				flyerToRemove = collisionsFlyersList[i];
			}
		}
		
		//rimuove il flyer
		if (null != flyerToRemove)
		{
			mc.parent.removeChild (mc);
			this.collisionsFlyersList.Remove (flyerToRemove);
		}
		
		// Always cleared, even when no match is found, so UpdateCollisionFlyers can start the next
		// one on its following call.
		collisionFlyerPlaying = false;
	}
	
	private void UpdateCollisionFlyers()
	{
		if (0 == collisionsFlyersList.Count)
			return;
		
		if (! collisionFlyerPlaying)
		{
			Debug.Log ("UpdateCollisionFlyers: flyer in lista: " + collisionsFlyersList.Count);
			//prende l'utimo e lo mette per la visulizzazione
			this.stage.addChildAt (collisionsFlyersList[collisionsFlyersList.Count-1].collisionMc, 8);
			collisionsFlyersList[collisionsFlyersList.Count-1].collisionMc.addFrameScript ("end", this.StopCollisionFlyier);
			collisionsFlyersList[collisionsFlyersList.Count-1].collisionMc.gotoAndPlay (1);
			
			collisionFlyerPlaying = true;
		}
	}
}
