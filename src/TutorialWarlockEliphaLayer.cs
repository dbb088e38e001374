/*
 * Runs six warlock tutorial steps. Each NextTutorialStep call shows the balloon text keyed by
 * numberOfSteps and, in most cases, waits the show delay plus the fade and then sets a waiting
 * mode. Both counters advance at the end of every call. EliphaTutorialSodaPicked resets
 * tutorialStatus and runs the next step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialWarlockEliphaLayer : TutorialWarlockLayer {

    bool appiraterAlreadyShown = false;

    public override IEnumerator NextTutorialStep()
    {
        switch (currentStep)
        {
            case 1:
                // The text key is warlockText plus numberOfSteps padded to two digits, so 3 gives
                // "03".
                ShowBalloon(cachedText[warlockText + numberOfSteps.ToString ("00")] as string, tutorialDelayBeforeBalloonShow);
                yield return StartCoroutine (Utils.GetThis ().WaitForSeconds(tutorialDelayBeforeBalloonShow + tutorialBalloonFadeDuration));

                WaitingForTouchActive();

                break;
            case 2:
                ShowBalloon(cachedText[warlockText + numberOfSteps.ToString ("00")] as string, tutorialDelayBeforeBalloonShow);
                yield return StartCoroutine (Utils.GetThis ().WaitForSeconds(tutorialDelayBeforeBalloonShow + tutorialBalloonFadeDuration));

                WaitingForWarlockActivation();

                break;
            case 3:
                ShowBalloon(cachedText[warlockText + numberOfSteps.ToString ("00")] as string, tutorialDelayBeforeBalloonShow);
                yield return StartCoroutine (Utils.GetThis ().WaitForSeconds(tutorialDelayBeforeBalloonShow + tutorialBalloonFadeDuration));
                // Combined with the increment at the end, the text counter moves by 2 here while
                // currentStep moves by 1. Example: with numberOfSteps at 5 in case 3, case 4 reads
                // text "07".
                numberOfSteps++; // This number follows possible balloon text (if there are more than one)
                WaitingForWarlockUsage();

                break;
            case 4:
                // No wait and no waiting mode are set here; the text is shown and both counters
                // advance.
                ShowBalloon(cachedText[warlockText + numberOfSteps.ToString ("00")] as string, tutorialDelayBeforeBalloonShow);
                numberOfSteps++; // This number follows possible balloon text (if there are more than one)
                break;
            case 5:
                ShowBalloon(cachedText[warlockText + numberOfSteps.ToString ("00")] as string, tutorialDelayBeforeBalloonShow);
                yield return StartCoroutine (Utils.GetThis ().WaitForSeconds(tutorialDelayBeforeBalloonShow + tutorialBalloonFadeDuration));

                WaitingForTouchActive();

                break;
            case 6:
                ShowBalloon(cachedText[warlockText + numberOfSteps.ToString ("00")] as string, tutorialDelayBeforeBalloonShow);
                yield return StartCoroutine (Utils.GetThis ().WaitForSeconds(tutorialDelayBeforeBalloonShow + tutorialBalloonFadeDuration));

                WaitingForFinalTouch();

                break;
        }

        // Runs for any currentStep, including values outside 1 to 6, which show nothing.
        numberOfSteps++;
        currentStep++;
    }

    public void EliphaTutorialSodaPicked () {
        // Resets the status to none before moving on to the next step.
        tutorialStatus = TutorialStatus.none;
        StartCoroutine (NextTutorialStep ());
    }
}
