/*
 * Shows four balloon texts for timed mode, one per press, then starts normal play. InitIE caches
 * the texts, makes the arrow invisible and starts it sliding, then enables input once the first
 * text has popped in. AddInputs routes touches and the Shoot button to Touch and disables the
 * shooter and spell ready inputs. TouchIE raises currentStep on each accepted press and shows the
 * arrow with the third text only. The fourth press stops and destroys the arrow and balloon and
 * calls StartAfterTutorial.
 */
using UnityEngine;
using System.Collections;

// TUTORIAL FOR TIMED MODE SHOWS 4 DIFFERENT STEPS :
// 1. INTRODUCES TIMED MODE
// 2. POINTS TIMED GOALS - LETS PLAYER KNOW THERE ARE TASKS
// 3. POINTS TO TIME LEFT 


public class TutorialTimedMode : GameLayer
{
    public AudioClip soundMenuDialogue; // SFX
    Balloon balloon;
    int currentStep;
    Transform timedArrow;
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

        // Turning off the shooter and spell ready object keeps presses from doing anything but
        // advancing the text.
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
        balloon.transform.localPosition = new Vector3(150, 0, -201);
        
        // Four texts, indexes 0 to 3, one per value of currentStep before the tutorial ends.
        cachedString = new string[4];
        cachedString[0] = TextUtilities.WrapText(Balloon.maxTextWidth, balloon.textMesh, StringResources.GetThis().GetString("TutorialTimemode_01"));
        cachedString[1] = TextUtilities.WrapText(Balloon.maxTextWidth, balloon.textMesh, StringResources.GetThis().GetString("TutorialTimemode_02"));
        cachedString[2] = TextUtilities.WrapText(Balloon.maxTextWidth, balloon.textMesh, StringResources.GetThis().GetString("TutorialTimemode_03"));
        
        cachedString[3] = TextUtilities.WrapText(Balloon.maxTextWidth, balloon.textMesh, StringResources.GetThis().GetString("TutorialTimemode_04"));

        currentStep = 0;
        balloon.SetText(cachedString[currentStep]);
        balloon.Show(false, false);

        // DO FADE INTO THE TUTORIAL BALLOON
        timedArrow = transform.Find("arrow");
        // Sets the arrow's alpha to 0 at once, so it slides unseen until step 2.
        yield return StartCoroutine(FadeTo.GetThis().Run(timedArrow, 0f, 0));
        // Started by name so that StopCoroutine("DotimedArrowAnimation") can end it; the name
        // string must match the method exactly.
        StartCoroutine("DotimedArrowAnimation");
        yield return StartCoroutine(FadeTo.GetThis().Run(balloon.transform, 0, 1f));
        yield return StartCoroutine(ScaleTo.GetThis().Run(balloon.transform, 0f, 0.8f));
        yield return StartCoroutine(ScaleTo.GetThis().Run(balloon.transform, 0.4f, 1f));

        WaitingForTouch();

        // WAIT FOR PLAYER
        ActivateAllInput();
    }

    IEnumerator DotimedArrowAnimation() {
        // Endless loop moving the arrow 10 units right and back, 0.6 seconds each way.
        while(true) {
            yield return StartCoroutine(MoveBy.Run(timedArrow, 0.6f, new Vector3(10, 0, 0)));
            yield return StartCoroutine(MoveBy.Run(timedArrow, 0.6f, new Vector3(-10, 0, 0)));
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
        // Releases are ignored; only a press can advance.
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
            // Cleared before the first yield, so extra presses during the swap animation do
            // nothing until WaitingForTouch runs.
            waitingForTouch = false;

            currentStep ++;

            // Trace: three presses show texts 1, 2 and 3. The fourth press sets currentStep to 4,
            // which takes the else branch.
            if(currentStep < 4)
            {
                AudioManager.PlaySound(soundMenuDialogue, false, "SFX");

                // The arrow is shown only with text 2 and hidden for texts 1 and 3.
                if(currentStep == 2) {
                    StartCoroutine(FadeTo.GetThis().Run(timedArrow, 0f, 1f));
                }
                else {
                    StartCoroutine(FadeTo.GetThis().Run(timedArrow, 0f, 0f));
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
                StopCoroutine("DotimedArrowAnimation");
                //HIDE BALLOON
                DelayDestroy.Run(timedArrow.gameObject);
                // Unlike the puzzle tutorial, the balloon here is handed to DelayDestroy rather
                // than returned to a cache.
                DelayDestroy.Run(balloon.gameObject);

                // Base inputs are added before StartAfterTutorial starts normal play.
                base.AddInputs();
                StartAfterTutorial();
            }
        }
    }
    #endregion
}
