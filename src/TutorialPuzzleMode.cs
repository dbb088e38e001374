/*
 * Shows three balloon texts for puzzle mode, advancing one per press, before normal play starts.
 * InitIE caches the texts, hides an arrow and sets it sliding, then enables input. AddInputs sends
 * layer touches and the Shoot button to Touch, and turns off the shooter and the spell ready
 * object. TouchIE moves currentStep forward on each accepted press and shows the arrow only with
 * the second text. After the third text it removes the arrow and balloon and calls
 * StartAfterTutorial.
 */
using UnityEngine;
using System.Collections;

// TUTORIAL FOR PUZZLE MODE SHOWS 3 DIFFERENT STEPS :
// 1. INTRODUCES PUZZLE MODE
// 2. POINTS TO POPSICLES IN THE TOP SIDE OF THE SCREEN - TO EXPLAIN THAT POPSICLES CAN'T FALL 
// 3. TELLS PLAYER ITS A FALLING GAME MODE

public class TutorialPuzzleMode : GameLayer
{
    public AudioClip soundMenuDialogue; // SFX
    Balloon balloon;
    int currentStep;
    Transform puzzleArrow;
    string[] cachedString;
    
    #region UNITY_CALLBACKS
    public void Init()
    {
        StartCoroutine(InitIE());
    }
    #endregion

    #region INPUTS
    protected override void AddInputs()
    {
        // ADD TOUCH MOVEMENTS
        InputManager.GetThis().AddTouchListener(gameObject,
            (bool touch, Vector2 pos) =>
            {
                Touch(touch);
            });

        // The shooter and spell ready object are disabled, so during the tutorial presses only
        // page through texts.
        InputManager.GetThis().SetEnabled(shooter, false);

        InputManager.GetThis().AddButtonListener(gameObject,
            (bool press) =>
            {
                Touch(press);
            }, InputButtonListener.ButtonType.Shoot);

        InputManager.GetThis().SetEnabled(spell_ready.gameObject, false);
    }
    #endregion

    #region INTRO
    IEnumerator InitIE()
    {
        gameObject.tag = "Layer";
        InputManager.actualTag = "Layer";

        // SET FIRST STEP OF TUTORIAL TEXT
        balloon = Balloon.CreateBalloon(Balloon.Type.Middle, false);
        balloon.DeactivateCollider();
        balloon.transform.parent = transform;
        // Places the balloon at a fixed local spot, with a Z in front of the layer's other
        // tutorial pieces.
        balloon.transform.localPosition = new Vector3(150, 0, -201);
        
        cachedString = new string[3];
        cachedString[0] = TextUtilities.WrapText(Balloon.maxTextWidth, balloon.textMesh, StringResources.GetThis().GetString("TutorialPuzzlemode_01"));
        cachedString[1] = TextUtilities.WrapText(Balloon.maxTextWidth, balloon.textMesh, StringResources.GetThis().GetString("TutorialPuzzlemode_02"));
        cachedString[2] = TextUtilities.WrapText(Balloon.maxTextWidth, balloon.textMesh, StringResources.GetThis().GetString("TutorialPuzzlemode_03"));
        
        currentStep = 0;
        balloon.SetText(cachedString[currentStep]);
        balloon.Show(false, false);

        // DO FADE INTO THE TUTORIAL BALLOON
        puzzleArrow = transform.Find("arrow");
        // The arrow's alpha is set to 0 at once. It keeps moving unseen until step 1 makes it
        // visible.
        yield return StartCoroutine(FadeTo.GetThis().Run(puzzleArrow, 0, 0f));
        // Started by name so that StopCoroutine("DoArrowAnimation") in TouchIE can stop it; the
        // string must match the method name.
        StartCoroutine("DoArrowAnimation");
        yield return StartCoroutine(FadeTo.GetThis().Run(balloon.transform, 0, 1f));


        yield return StartCoroutine(ScaleTo.GetThis().Run(balloon.transform, 0f, 0.8f));
        yield return StartCoroutine(ScaleTo.GetThis().Run(balloon.transform, 0.4f, 1f));

        WaitingForTouch();

        // WAIT FOR PLAYER
        ActivateAllInput();
    }

    IEnumerator DoArrowAnimation() {
        // Endless back and forth: 10 units right over 0.6 seconds, then 10 back, so the arrow
        // returns to its start on each cycle.
        while(true) {
            yield return StartCoroutine(MoveBy.Run(puzzleArrow, 0.6f, new Vector3(10, 0, 0)));
            yield return StartCoroutine(MoveBy.Run(puzzleArrow, 0.6f, new Vector3(-10, 0, 0)));
        }
    }
    #endregion

    #region TUTORIAL
    void WaitingForTouch()
    {
        waitingForTouch = true;
    }
    #endregion

    #region INPUTS
    void Touch(bool touch)
    {
        // Only presses advance the tutorial; releases are dropped here.
        if(!touch)
        {
            return;    
        }

        StartCoroutine(TouchIE(touch));
    }
    
    IEnumerator TouchIE(bool touch)
    {
        if(waitingForTouch)
        {
            // Cleared before any yield, so presses during the text swap are ignored until
            // WaitingForTouch runs.
            waitingForTouch = false;

            currentStep++;

            // Trace: presses move currentStep from 0 to 1 and from 1 to 2, showing texts 1 and 2.
            // The third press makes it 3 and takes the else branch.
            if(currentStep < 3)
            {
                AudioManager.PlaySound(soundMenuDialogue, false, "SFX");

                // The arrow is visible only while text 1 is shown, and is hidden again for text 2.
                if(currentStep == 1) {
                    StartCoroutine(FadeTo.GetThis().Run(puzzleArrow, 0f, 1f));
                }
                else {
                    StartCoroutine(FadeTo.GetThis().Run(puzzleArrow, 0f, 0f));
                }

                yield return StartCoroutine(FadeTo.GetThis().Run(balloon.transform, 0.3f, 0));
                balloon.SetText(cachedString[currentStep]);
                yield return StartCoroutine(FadeTo.GetThis().Run(balloon.transform, 0, 1f));


                yield return StartCoroutine(ScaleTo.GetThis().Run(balloon.transform, 0f, 0.8f));
                yield return StartCoroutine(ScaleTo.GetThis().Run(balloon.transform, 0.4f, 1f));
                WaitingForTouch();
            }
            else
            {
                StopCoroutine("DoArrowAnimation");
                DelayDestroy.Run(puzzleArrow.gameObject);
                // The balloon goes back to the cache rather than being destroyed.
                CacheManager.GetThis().ReturnToCache(balloon.gameObject);
                // Base inputs are registered before StartAfterTutorial hands control to normal
                // play.
                base.AddInputs();
                StartAfterTutorial();
            }
        }
    }
    #endregion
}
