/*
 * Runs the Papus tutorial in three calls: text 01 followed by activation, text 02 followed by a
 * shot, and text 03 followed by a final touch. Its balloon uses the Down-at-Middle layout that
 * Init picks for Papus, and the final touch returns to RunMapScene.
 */
using System.Collections;
using UnityEngine;

public class TutorialWarlockPapusLayer : TutorialWarlockLayer
{

	public override IEnumerator NextTutorialStep()
	{
		switch(currentStep)
		{
		case 1:
			ShowBalloon(cachedText[warlockText + numberOfSteps.ToString("00")] as string, tutorialDelayBeforeBalloonShow);
			yield return StartCoroutine (Utils.GetThis().WaitForSeconds (tutorialDelayBeforeBalloonShow + tutorialBalloonFadeDuration));
		    
			WaitingForWarlockActivation();
			break;
		case 2:
			ShowBalloon(cachedText [warlockText + numberOfSteps.ToString ("00")] as string, tutorialDelayBeforeBalloonShow);
			yield return StartCoroutine (Utils.GetThis().WaitForSeconds (tutorialDelayBeforeBalloonShow + tutorialBalloonFadeDuration));
		    
			WaitingForWarlockUsage();
			break;
		case 3:
			ShowBalloon(cachedText [warlockText + numberOfSteps.ToString ("00")] as string, tutorialDelayBeforeBalloonShow);
			yield return StartCoroutine (Utils.GetThis().WaitForSeconds (tutorialDelayBeforeBalloonShow + tutorialBalloonFadeDuration));
		    
			WaitingForFinalTouch();
			break;
		}

		numberOfSteps++;
		currentStep ++;
	}

}
