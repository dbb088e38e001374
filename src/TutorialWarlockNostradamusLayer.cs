/*
 * Three-step tutorial: each call shows the next cached text and waits for the show delay plus the
 * fade. It then asks for warlock activation, then a shot, then a final touch that loads
 * RunTowerTutorialScene. Both counters rise after the switch, so calls beyond step 3 only
 * increment them.
 */
using System.Collections;
using UnityEngine;

public class TutorialWarlockNostradamusLayer : TutorialWarlockLayer
{
	public override IEnumerator NextTutorialStep()
	{
		switch (currentStep)
		{
		case 1:
			ShowBalloon(cachedText[warlockText + numberOfSteps.ToString ("00")] as string, tutorialDelayBeforeBalloonShow);
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(tutorialDelayBeforeBalloonShow + tutorialBalloonFadeDuration));
		    
			WaitingForWarlockActivation();
			break;
		case 2:
			ShowBalloon(cachedText [warlockText + numberOfSteps.ToString ("00")] as string, tutorialDelayBeforeBalloonShow);
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(tutorialDelayBeforeBalloonShow + tutorialBalloonFadeDuration));
		    
			WaitingForWarlockUsage();
			break;
		case 3: 
			ShowBalloon(cachedText [warlockText + numberOfSteps.ToString ("00")] as string, tutorialDelayBeforeBalloonShow);
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(tutorialDelayBeforeBalloonShow + tutorialBalloonFadeDuration));
		    
			WaitingForFinalTouch();
			break;
		}

		numberOfSteps++;
		currentStep ++;
	}
}
