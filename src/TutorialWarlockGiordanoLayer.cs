/*
 * Runs a three-step warlock tutorial. Each NextTutorialStep call shows the text keyed by
 * numberOfSteps, waits the show delay plus the fade, and then waits in turn for warlock
 * activation, warlock usage and a final touch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialWarlockGiordanoLayer : TutorialWarlockLayer
{
     public override IEnumerator NextTutorialStep()
    {
        switch (currentStep)
        {
            case 1:
                ShowBalloon(cachedText[warlockText + numberOfSteps.ToString ("00")] as string, tutorialDelayBeforeBalloonShow);
                yield return StartCoroutine (Utils.GetThis ().WaitForSeconds(tutorialDelayBeforeBalloonShow + tutorialBalloonFadeDuration));

                WaitingForWarlockActivation();

                break;
            case 2:
                ShowBalloon(cachedText[warlockText + numberOfSteps.ToString ("00")] as string, tutorialDelayBeforeBalloonShow);
                yield return StartCoroutine (Utils.GetThis ().WaitForSeconds(tutorialDelayBeforeBalloonShow + tutorialBalloonFadeDuration));
                WaitingForWarlockUsage();

                break;
            case 3:
                ShowBalloon(cachedText[warlockText + numberOfSteps.ToString ("00")] as string, tutorialDelayBeforeBalloonShow);
                yield return StartCoroutine (Utils.GetThis ().WaitForSeconds(tutorialDelayBeforeBalloonShow + tutorialBalloonFadeDuration));
                WaitingForFinalTouch();

                break;
        }

        // Both counters advance after every call, whichever case ran, so each call reads the next
        // two-digit text key.
        numberOfSteps++;
        currentStep++;
    }
}
