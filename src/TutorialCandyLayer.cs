/*
 * Runs a four-text candy menu tutorial on a game layer before normal play. InitIE caches the
 * wrapped texts, shows the first one, readies the spell ready object and only then enables input.
 * AddInputs routes layer touches, the Shoot button, touches on the spell ready object and the
 * CandyMenuBall button into Touch. Touch sends presses to TouchBegan and releases to TouchEnded.
 * These methods share currentStep and waitingForTouch: releases advance steps 0 and 1, CandyPicked
 * moves step 2 to 3, and the next release at step 3 saves progress and hands control to normal
 * play.
 */
using UnityEngine;
using System.Collections;

public class TutorialCandyLayer : GameLayer
{
    public AudioClip soundMenuDialogueClick; // SFX
    /// <summary>
    /// Seconds for each half of the pointer pulse in ShowCandyMenuHand, so one full shrink-and-grow
    /// cycle takes 1.4 seconds.
    /// </summary>
    float tutorialHandTouchAnimationDuration = 0.7f;
    /// <summary>
    /// Scale the pointer shrinks to at the bottom of each pulse before it grows back to 1.
    /// </summary>
    float tutorialHandScaleWhenTouching = 0.6f;
    /// <summary>
    /// Set once CandyPickedIE accepts a pick at step 2. After that, further picks and spell ready
    /// presses at that step are ignored.
    /// </summary>
    bool finishedCandySelection = false; 
    Balloon balloon;
    int currentStep;
    /// <summary>
    /// Set by the first accepted spell ready press at step 2, so TouchBegan calls OnTouchCandyMenu
    /// only once.
    /// </summary>
    bool pickCandy;
    /// <summary>
    /// Wrapped balloon texts indexed by currentStep; only indexes 0 to 3 are filled and read.
    /// </summary>
    string[] cachedString;
    /// <summary>
    /// Guards the end branch of TouchEnded, so saving and StartAfterTutorial run once even if
    /// several releases arrive at step 3.
    /// </summary>
    bool tutorialEnded;

    #region UNITY_CALLBACKS
    public void Init()
    {
        StartCoroutine(InitIE());    
    }
    #endregion

    #region INPUTS
    protected override void AddInputs()
    {   
        InputManager.GetThis().AddTouchListener(gameObject,
            (bool touch, Vector2 pos) =>
            {
                Touch(touch);
            });

        InputManager.GetThis().AddButtonListener(gameObject,
            (bool press) =>
            {
                Touch(press);
            }, InputButtonListener.ButtonType.Shoot);

        // Touches on the spell ready object carry its name, so TouchBegan and TouchEnded can tell
        // them apart from touches anywhere on the layer.
        InputManager.GetThis().AddTouchListener(spell_ready.gameObject,
            (bool touch, Vector2 pos) =>
            {
                Touch(touch, "spell_ready_obj");
            });

        // The CandyMenuBall button counts the same as touching the spell ready object.
        InputManager.GetThis().AddButtonListener(gameObject,
            (bool press) =>
            {
                Touch(press, "spell_ready_obj");
            }, InputButtonListener.ButtonType.CandyMenuBall);
    }
    #endregion

    #region INNIT
    IEnumerator InitIE() 
    {
        gameObject.tag = "Layer";
        InputManager.actualTag = "Layer";
        //SET GAMESTATUS
        gameStatus = GameLayer.GameStatus.SpellReady;
        
        // SET INITIAL TEXT STEP
        balloon = Balloon.CreateBalloon(Balloon.Type.Up, false);
        balloon.DeactivateCollider();
        balloon.transform.parent = transform;
        PositionUtilities.SetZ(balloon.transform, -1.0f, true);
        // Texts are wrapped once against the balloon's text mesh, so each step change only swaps
        // in a prepared string.
        cachedString = new string[12];
        cachedString[0] = TextUtilities.WrapText(Balloon.maxTextWidth, balloon.textMesh, StringResources.GetThis().GetString("Tutorialcandy_01"));
        cachedString[1] = TextUtilities.WrapText(Balloon.maxTextWidth, balloon.textMesh, StringResources.GetThis().GetString("Tutorialcandy_02"));
        cachedString[2] = TextUtilities.WrapText(Balloon.maxTextWidth, balloon.textMesh, StringResources.GetThis().GetString("Tutorialcandy_03"));
        
        cachedString[3] = TextUtilities.WrapText(Balloon.maxTextWidth, balloon.textMesh, StringResources.GetThis().GetString("Tutorialcandy_04"));
        
        currentStep = 0;
        balloon.SetText(cachedString[currentStep]);
        balloon.Show(false, false);

        ActivateAimingUI();

        // SPELL READY
        spell_ready.Activate();
        StartCoroutine(spell_ready.ShowWithSpriteColor(Config.SpriteColor.kGreen));

        // organize ordering
        PositionUtilities.SetZ(transform.Find("spell_ready_obj"), -210f, true);
        // The candy menu gets a Z one unit more negative than the spell ready object, which keeps
        // a fixed depth order between the two.
        PositionUtilities.SetZ(transform.Find("candy_menu"), -211f, true);

        CandyMenu().SetCandyCountForSecondTutorial();

        finishedCandySelection = false;

        waitingForTouch = false;
        pickCandy = false;
        
        // FADE IN BALLOON
        yield return StartCoroutine(FadeTo.GetThis().Run(balloon.transform, 0, 1f));
        yield return StartCoroutine(ScaleTo.GetThis().Run(balloon.transform, 0f, 0.8f));
        yield return StartCoroutine(ScaleTo.GetThis().Run(balloon.transform, 0.4f, 1f));
        
        WaitingForTouch();

        // Input comes on last, so no touch can advance the tutorial before the first text has
        // finished appearing.
        ActivateAllInput();
    }

    #endregion

    #region TUTORIAL
    void WaitingForTouch()
    {
        waitingForTouch = true;
    }

    public override void ToggleCandyMenuDidFinish()
    {
        // While the candy menu is in tutorial mode, the base handling on menu close is skipped;
        // the step advance comes from CandyPicked instead.
        if(CandyMenu().IsTutorial()) {
            return;
        }

        base.ToggleCandyMenuDidFinish();
    }
    
    /// <summary>
    /// Shows text index 3 after a candy is picked. From here on, a release goes to the end branch
    /// of TouchEnded.
    /// </summary>
    IEnumerator LastTutorialText()
    {
        currentStep += 1;
        AudioManager.PlaySound(soundMenuDialogueClick, false, "SFX");
        yield return StartCoroutine(FadeTo.GetThis().Run(balloon.transform, 0.3f, 0));
        balloon.SetText(cachedString[currentStep]);
        yield return StartCoroutine(FadeTo.GetThis().Run(balloon.transform, 0f, 1f));
        yield return StartCoroutine(ScaleTo.GetThis().Run(balloon.transform, 0f, 0.8f));
        yield return StartCoroutine(ScaleTo.GetThis().Run(balloon.transform, 0.4f, 1f));
        
        WaitingForTouch();
    }
    
    IEnumerator ShowCandyMenuHand()
    {
        // SHOW POINTER
        transform.Find("pointer").localPosition = new Vector3(-250, -65, -225);
        StartCoroutine(FadeTo.GetThis().Run(transform.Find("pointer"), 0, 1f));
        
        // DO POINTER ANIMATION
        while(true)
        {
            yield return StartCoroutine(ScaleTo.GetThis().Run(transform.Find("pointer"), tutorialHandTouchAnimationDuration, tutorialHandScaleWhenTouching));
            yield return StartCoroutine(ScaleTo.GetThis().Run(transform.Find("pointer"), tutorialHandTouchAnimationDuration, 1f));
        }
    }
    #endregion

    #region INPUTS
    void Touch(bool touch, string obj = "")
    {
        if(touch)
        {
            TouchBegan(touch, obj);
        }
        else
        {
            StartCoroutine(TouchEnded(touch, obj));
        }
    }
    
    void TouchBegan(bool touch, string obj)
    {
        // SPECIFIC RULE TO DEAL WITH STEP 2 of text, player can only touch orange candy, otherwise it will soft lock tutorial
        if(currentStep == 2 && waitingForTouch) {
            // can pick spell once
            if(!finishedCandySelection && obj == "spell_ready_obj" && !pickCandy) {
                OnTouchCandyMenu(touch);
                pickCandy = true;
            }
            else {
                return;
            }
        }
        
        // Clearing marks this press as taken. TouchEnded or CandyPickedIE sets the flag again.
        if(waitingForTouch) {
            // we already receive input, we are processing it
            waitingForTouch = false;
        }
    }
    
    IEnumerator TouchEnded(bool touch, string obj)
    {
        if(currentStep < 3)
        {
            // currentStep is raised before the first yield, so a second release during the fade
            // finds step 1 and does not repeat this branch.
            if (currentStep == 0) {
                StartCoroutine(ShowCandyMenuHand());
                currentStep += 1;
                AudioManager.PlaySound(soundMenuDialogueClick, false, "SFX");
                yield return StartCoroutine(FadeTo.GetThis().Run(balloon.transform, 0.3f, 0));
                balloon.SetText(cachedString[currentStep]);
                yield return StartCoroutine(FadeTo.GetThis().Run(balloon.transform, 0f, 1f));
                yield return StartCoroutine(ScaleTo.GetThis().Run(balloon.transform, 0f, 0.8f));
                yield return StartCoroutine(ScaleTo.GetThis().Run(balloon.transform, 0.4f, 1f));
                WaitingForTouch();
            }
            else if(currentStep == 1 && obj == "spell_ready_obj") {
                OnTouchCandyMenu(true);
                currentStep += 1;

                // HIDE POINTER FADE ANIMATION
                StartCoroutine(FadeTo.GetThis().Run(transform.Find("pointer"), 0, 1f));
                transform.Find("pointer").localPosition = new Vector3(-100, 150, -225);

                AudioManager.PlaySound(soundMenuDialogueClick, false, "SFX");
                yield return StartCoroutine(FadeTo.GetThis().Run(balloon.transform, 0.3f, 0));
                balloon.SetText(cachedString[currentStep]);
                yield return StartCoroutine(FadeTo.GetThis().Run(balloon.transform, 0f, 1f));
                yield return StartCoroutine(ScaleTo.GetThis().Run(balloon.transform, 0f, 0.8f));
                yield return StartCoroutine(ScaleTo.GetThis().Run(balloon.transform, 0.4f, 1f));
                WaitingForTouch();
            }

            // Runs after either branch's animation has finished, and at once at step 2, where
            // advancing waits for CandyPicked.
            waitingForTouch = true;
        }
        else        
        {
            if(tutorialEnded) {
                yield break;
            }
            tutorialEnded = true;

            PlayerData.GetThis().candyTutorialPlayed = true;
            // Records that the candy tutorial was played before control returns to normal play.
            PlayerData.GetThis().SaveSharedPlayerData(true);
            
            // Update spell colors as clear is destroyed
            gameUIA.SetNextSpriteColor(Config.SpriteColor.kOrange);
            // Registers the base layer's inputs alongside the tutorial's own before play resumes.
            base.AddInputs();
            
            StartAfterTutorial();

            //HIDE BALLOON
            DelayDestroy.Run(balloon.gameObject);

            // destroy!
            Destroy(GetComponent<BoxCollider2D>());
        }
    }
    #endregion

    #region MENU RELATED
    /// <summary>
    /// Entry point for a candy selection; it only has an effect at step 2 before any candy has been
    /// chosen.
    /// </summary>
    public void CandyPicked()
    {
        StartCoroutine(CandyPickedIE());
    }
    
    IEnumerator CandyPickedIE() {
        if(!finishedCandySelection && currentStep == 2) {

            // HIDE POINTER FADE ANIMATION
            StartCoroutine(FadeTo.GetThis().Run(transform.Find("pointer"), 0, 0f));
            
            // Set before the wait, so a second pick during the half second is ignored.
            finishedCandySelection = true;
            // wait for pick candy menu to close before advancing tutorial!
            yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0.5f));
            
            StartCoroutine(LastTutorialText());
            // LastTutorialText has already raised currentStep to 3 before its first yield, so a
            // release even during its fade reaches the end branch.
            waitingForTouch = true;
        }
    }
    #endregion
}
