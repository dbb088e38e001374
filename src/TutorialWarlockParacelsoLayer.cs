/*
 * Four-step tutorial: text 01 leads to warlock activation and 02 to a shot, while 03 and 04 both
 * lead to waitingForFinalTouch. A touch in that state ends the tutorial at once, so text 04
 * appears only if another NextTutorialStep call arrives first.
 */
using System.Collections;
using UnityEngine;

public class TutorialWarlockParacelsoLayer : TutorialWarlockLayer
{
    public override IEnumerator NextTutorialStep()
	{
		
		switch (currentStep)
		{
		case 1:
			ShowBalloon(
				cachedText [warlockText + numberOfSteps.ToString ("00")] as string, tutorialDelayBeforeBalloonShow
			);
			yield return StartCoroutine(
				Utils.GetThis().WaitForSeconds(tutorialDelayBeforeBalloonShow + tutorialBalloonFadeDuration)
			);

			WaitingForWarlockActivation();
			break;
		case 2:
			ShowBalloon(
				cachedText [warlockText + numberOfSteps.ToString ("00")] as string, tutorialDelayBeforeBalloonShow
			);
			yield return StartCoroutine(
				Utils.GetThis().WaitForSeconds(tutorialDelayBeforeBalloonShow + tutorialBalloonFadeDuration)
			);

			WaitingForWarlockUsage();
			break;
		case 3:
			ShowBalloon(
				cachedText [warlockText + numberOfSteps.ToString ("00")] as string, tutorialDelayBeforeBalloonShow
			);
			yield return StartCoroutine(
				Utils.GetThis().WaitForSeconds(tutorialDelayBeforeBalloonShow + tutorialBalloonFadeDuration)
			);

			WaitingForFinalTouch();
			break;
		case 4:
			ShowBalloon(
				cachedText [warlockText + numberOfSteps.ToString ("00")] as string, tutorialDelayBeforeBalloonShow
			);
			yield return StartCoroutine(
				Utils.GetThis().WaitForSeconds(tutorialDelayBeforeBalloonShow + tutorialBalloonFadeDuration)
			);

			WaitingForFinalTouch();
			break;
		}

        // Both counters rise together, so step n shows text n; after step 4, further calls match
        // no case.
        numberOfSteps++;
		currentStep ++;
		
	}

}
