/*
 * Runs a scripted tutorial on the warlock-room layer that teaches dragging the Nostradamus
 * warlock, held at index 2, into slot A. A status value drives NextStep as a state machine.
 * Starting shows the first right balloon, A waits for a tap, B waits for the drag while a hand
 * pointer demonstrates it, and C shows the left balloon. At Ended the warlock's slot is restored
 * and the menu is shown. Touch and button input both reach Touch, which forwards to the overridden
 * TouchBegan and TouchEnded. One cached instance is reused through GetThis.
 */
using System.Collections;
using UnityEngine;

public class TowerWarlockroomTutorial : TowerWarlockroomLayer
{
	/// <summary>
	/// AtoB and BtoC mark transitions in progress; no touch handler acts on them, so taps during
	/// balloon animations cannot advance the tutorial twice.
	/// </summary>
	public enum TutorialStatus
	{
		Starting,
		A,
		AtoB,
		B,
		BtoC,
		C,
		Ended
	}

	private float towerDialogFadeDuration = 0.2f;

	private float towerInterDialogDelay = 0.1f;

	private float towerHandStartDelay = 0.8f;

	private float towerHandFadeFuration = 0.2f;

	private float towerHandMoveDuration = 1.2f;

	private float towerHandPointerScaleDuration = 0.4f;

	private float towerHandPointerScaleIn = 0.8f;

	private float towerHandPointerScaleOut = 0.6f;

	private float towerHandEndDelay = 0.8f;

	public AudioClip SFX_menu_dialogue_click;

	public TutorialStatus status;

	private Warlock nostradamus;

	private Balloon rightBalloon;

	private Transform handPointer;

	private bool handHidden;

	private Vector3 originalNostradamusPosition;

	/// <summary>
	/// Shared instance, created once from the cache and reused by every GetThis call.
	/// </summary>
	private static TowerWarlockroomTutorial this_towerWarlockroomLayer;

	private Hashtable cachedText = new Hashtable();

	public static TowerWarlockroomTutorial GetThis()
	{
		if ((Object)this_towerWarlockroomLayer == (Object)null)
		{
			GameObject fromCache = CacheManager.GetThis().GetFromCache("tower_warlock_room_tutorial", "tower");
			this_towerWarlockroomLayer = fromCache.GetComponent<TowerWarlockroomTutorial>();
		}
		// Reactivates the object on every call, even when it was already cached.
		this_towerWarlockroomLayer.gameObject.SetActive(true);
		return this_towerWarlockroomLayer;
	}

	public static TowerWarlockroomTutorial Init(Transform parent)
	{
		GetThis().transform.parent = parent;
		this_towerWarlockroomLayer.InitComponent();
		return this_towerWarlockroomLayer;
	}

	public override void InitComponent()
	{
		base.gameObject.tag = "Layer";
		base.InitComponent();
		rightBalloon = null;
		status = TutorialStatus.Starting;
		// Index 2 of the base arrays is the tutorial warlock. Its slot is moved to x 560 with z
		// kept, and the C step restores the saved original.
		nostradamus = base.warlockArray[2];
		originalNostradamusPosition = base.warlockPositions[2];
		base.warlockPositions[2] = new Vector3(560f, 0f, base.warlockPositions[2].z);
		handPointer = null;
		handHidden = true;
		// Both listeners pass this layer's own transform, not the object under the touch.
		InputManager.GetThis().AddTouchListener(base.gameObject, delegate(bool touch, Vector2 pos)
		{
			Touch(touch, ((Component)this).transform);
		});
		InputManager.GetThis().AddButtonListener(base.gameObject, delegate(bool press)
		{
			Touch(press, ((Component)this).transform);
		}, InputButtonListener.ButtonType.Shoot);
		((Component)nostradamus).transform.localPosition = base.warlockPositions[2];
		// Recreated on each init, so texts from an earlier run are dropped.
		cachedText = new Hashtable();
		rightBalloon = Balloon.CreateBalloon(Balloon.Type.Up, selected: false, string.Empty);
		((Component)rightBalloon).transform.parent = base.transform;
		rightBalloon.DeactivateCollider();
		((Component)rightBalloon).transform.localPosition = new Vector3(43f, 293f, 0f);
		PositionUtilities.SetZ(((Component)rightBalloon).transform, zTowerDialogs, local: true);
		rightBalloon.Hide(instant: true);
		base.leftBalloon = Balloon.CreateBalloon(Balloon.Type.Middle, selected: false, string.Empty);
		((Component)base.leftBalloon).transform.parent = base.transform;
		base.leftBalloon.DeactivateCollider();
		base.leftBalloon.SetPosition(Balloon.Type.Up);
		PositionUtilities.SetZ(((Component)base.leftBalloon).transform, zTowerDialogs, local: true);
		base.leftBalloon.Hide(instant: true);
		// Pre-wraps the three dialogue strings, Tower_Changewarlock01 to 03, to the balloon width,
		// measured with the right balloon's text mesh.
		for (int i = 1; i <= 3; i++)
		{
			cachedText["Tower_Changewarlock0" + i] = TextUtilities.WrapText(Balloon.maxTextWidth, rightBalloon.textMesh, StringResources.GetThis().GetString("Tower_Changewarlock0" + i, string.Empty));
		}
		StartCoroutine(NextStep());
	}

	private void Touch(bool touch, Transform element)
	{
		// Once the tutorial has ended, input aimed at the layer itself is ignored; since both
		// listeners pass this transform, they have no effect after the end.
		if (status == TutorialStatus.Ended && (Object)element == (Object)base.transform)
		{
			return;
		}
		if (touch)
		{
			TouchBegan(element);
		}
		else
		{
			TouchEnded(element);
		}
	}

	public void CheckTutorialStep()
	{
		// A, B and C all advance the same way; the two branches start the same NextStep.
		if (status == TutorialStatus.B)
		{
			StartCoroutine(NextStep());
		}
		else if (status == TutorialStatus.A || status == TutorialStatus.C)
		{
			StartCoroutine(NextStep());
		}
	}

	protected override void TouchBegan(Transform element)
	{
		if (status == TutorialStatus.Ended)
		{
			base.TouchBegan(element);
			return;
		}
		base.returned = false;
		base.time = 0f;
		// During B only a touch on the Nostradamus warlock hides the hint and reaches base drag
		// handling; touches on anything else are not passed on.
		if (status == TutorialStatus.B && (Object)((Component)element).GetComponent<Warlock>() != (Object)null && ((Component)element).GetComponent<Warlock>().type == Warlock.Type.Nostradamus)
		{
			StartCoroutine(HideDialog(rightBalloon));
			base.TouchBegan(element);
		}
		Moveing();
	}

	protected override void TouchEnded(Transform element)
	{
		if (status == TutorialStatus.Ended)
		{
			base.TouchEnded(element);
			return;
		}
		base.returned = false;
		base.time = 0f;
		// In A and C any release advances the tutorial.
		if (status == TutorialStatus.A || status == TutorialStatus.C)
		{
			StartCoroutine(NextStep());
		}
		else if (status == TutorialStatus.B)
		{
			if ((Object)((Component)element).GetComponent<Warlock>() != (Object)null && ((Component)element).GetComponent<Warlock>().type == Warlock.Type.Nostradamus)
			{
				// A drop that touches slot A advances to BtoC. Otherwise the warlock is sent back,
				// its tower circle is removed, and the hand and the hint are shown again.
				if (PositionUtilities.CheckCollision(slotAPosition, element.position, element.position))
				{
					StartCoroutine(NextStep());
					base.TouchEnded(element);
				}
				else
				{
					// The return slot is found by using the warlock's type value as an index into
					// warlockPositions.
					ReturnElement(element, base.warlockPositions[(int)((Component)element).GetComponent<Warlock>().type], true);
					RemoveTowerCircle(element);
					ShowHand();
					StartCoroutine(ShowDialog(rightBalloon));
				}
			}
			else
			{
				ShowHand();
				StartCoroutine(ShowDialog(rightBalloon));
			}
		}
		base.moved = false;
		Moveing();
	}

	private IEnumerator NextStep()
	{
		switch (status)
		{
		case TutorialStatus.Starting:
			SetRightDialogString(cachedText["Tower_Changewarlock01"] as string);
			yield return StartCoroutine(ShowDialog(rightBalloon));
			status = TutorialStatus.A;
			break;
		case TutorialStatus.A:
			// Status changes before the first yield, so input arriving during the hide and show
			// waits sees AtoB and is ignored.
			status = TutorialStatus.AtoB;
			AudioManager.PlaySound(SFX_menu_dialogue_click, false, "SFX");
			yield return StartCoroutine(HideDialog(rightBalloon));
			SetRightDialogString(cachedText["Tower_Changewarlock02"] as string);
			yield return StartCoroutine(ShowDialog(rightBalloon));
			status = TutorialStatus.B;
			ShowHand();
			((Behaviour)((Component)this).gameObject.GetComponent<BoxCollider2D>()).enabled = false;
			break;
		case TutorialStatus.B:
			status = TutorialStatus.BtoC;
			RemoveHand();
			yield return StartCoroutine(HideDialog(rightBalloon));
			SetLeftDialogString(cachedText["Tower_Changewarlock03"] as string);
			yield return StartCoroutine(ShowDialog(base.leftBalloon));
			status = TutorialStatus.C;
			((Behaviour)((Component)this).gameObject.GetComponent<BoxCollider2D>()).enabled = true;
			break;
		case TutorialStatus.C:
			status = TutorialStatus.Ended;
			// Restores the slot saved in InitComponent before the balloons go back to the cache.
			base.warlockPositions[2] = originalNostradamusPosition;
			AudioManager.PlaySound(SFX_menu_dialogue_click, false, "SFX");
			yield return StartCoroutine(HideDialog(base.leftBalloon));
			RemoveDialog(base.leftBalloon);
			RemoveDialog(rightBalloon);
			((Behaviour)((Component)this).gameObject.GetComponent<BoxCollider2D>()).enabled = false;
			EndTutorial();
			break;
		}
	}

	private void SetRightDialogString(string text)
	{
		rightBalloon.SetText(text);
	}

	private void SetLeftDialogString(string text)
	{
		base.leftBalloon.SetText(text);
	}

	private IEnumerator ShowDialog(Balloon dialog)
	{
		// Show receives true only for the right balloon.
		bool rightBalloonText = dialog == rightBalloon;
		if ((Object)dialog != (Object)null)
		{
			dialog.Show(rightBalloonText, instant: false);
			// Each show and hide waits towerInterDialogDelay, 0.1 s, so NextStep's yields space
			// the balloon changes apart.
			yield return new WaitForSeconds(towerInterDialogDelay);
		}
	}

	private IEnumerator HideDialog(Balloon dialog)
	{
		dialog.Hide();
		yield return new WaitForSeconds(towerInterDialogDelay);
	}

	private void RemoveDialog(Balloon dialog)
	{
		CacheManager.GetThis().ReturnToCache(((Component)dialog).gameObject);
	}

	private void ShowHand()
	{
		// The hand_pointer child is looked up and activated only on first use.
		if ((Object)handPointer == (Object)null)
		{
			handPointer = base.transform.Find("hand_pointer");
			((Component)handPointer).gameObject.SetActive(true);
			PositionUtilities.SetZ(handPointer, zTowerHandPointer, true);
		}
		// The hand travels from the tutorial warlock's temporary slot to the fixed point (-450,
		// 95, -115).
		StartCoroutine(TouchHandPointer(base.warlockPositions[2], new Vector3(-450f, 95f, -115f)));
	}

	private IEnumerator TouchHandPointer(Vector3 fromPoint, Vector3 toPoint)
	{
		// Returns at once if a loop is already running, so repeated ShowHand calls do not stack
		// loops.
		if (!handHidden)
		{
			yield break;
		}
		handHidden = false;
		((Component)handPointer).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
		// The hand rests at scale 0.8; the loop shrinks it to 0.6 to mimic a press and returns to
		// 0.8.
		handPointer.localScale = new Vector3(towerHandPointerScaleIn, towerHandPointerScaleIn, 1f);
		// One cycle takes 3.6 s: a 0.4 s shrink while fading in over 0.2 s, a 1.2 s move, a 0.4 s
		// grow, then a 1.6 s wait while fading out. Only HideHand sets handHidden to end the loop.
		while (!handHidden)
		{
			handPointer.position = fromPoint;
			StartCoroutine(FadeTo.GetThis().Run(handPointer, towerHandFadeFuration, 1f));
			yield return StartCoroutine(ScaleTo.GetThis().Run(handPointer, towerHandPointerScaleDuration, towerHandPointerScaleOut));
			yield return StartCoroutine(MoveTo.Run(handPointer, towerHandMoveDuration, toPoint, MoveTo.Movement.Lineal));
			yield return StartCoroutine(ScaleTo.GetThis().Run(handPointer, towerHandPointerScaleDuration, towerHandPointerScaleIn));
			StartCoroutine(FadeTo.GetThis().Run(handPointer, towerHandFadeFuration, 0f));
			yield return new WaitForSeconds(towerHandEndDelay * 2f);
		}
	}

	private void HideHand()
	{
		handHidden = true;
		StartCoroutine(FadeTo.GetThis().Run(handPointer, towerHandFadeFuration, 0f));
	}

	private void RemoveHand()
	{
		((Component)handPointer).gameObject.SetActive(false);
	}

	/// <summary>
	/// Called only from the C step, after both balloons have been returned to the cache.
	/// </summary>
	private void EndTutorial()
	{
		base.towerLayer.menu.Show(true, true);
		PrepareTransitionEnter();
	}
}
