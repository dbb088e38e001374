/*
 * Shows texts 01, 02 and 03 in turn, and after each one waits for the delay plus the fade before
 * asking for warlock activation, then a shot, then a final touch that returns to RunMapScene.
 * During that wait tutorialStatus stays as the caller left it, which is none in the shown callers.
 */
using System.Collections;
using UnityEngine;

public class TutorialWarlockOgmiosLayer : TutorialWarlockLayer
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
		}

		numberOfSteps++;
		currentStep ++;
	}


}
