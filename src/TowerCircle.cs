/*
 * Animates a rotating circle sprite that grows and fades in when activated and shrinks and fades
 * out when deactivated. Init hides it at once, sets the small scale, starts an endless rotation
 * and then runs Activate. The active flag stops Activate and DeactivateWithEndBlock from running
 * again while the circle is already in that state.
 */
using System.Collections;
using UnityEngine;

public class TowerCircle : MonoBehaviour
{
	private bool active;

	private float towerCircleInitialScale = 0.5f;

	private float towerCircleFinalScale = 1f;

	private float towerCircleRotationDuration = 16f;

	private float towerCircleFadeDuration = 0.1f;

	private float towerCircleOpacity = 0.88f;

	private Color towerCircleGreen = new Color(0.47f, 1f, 0.47f, 1f);

	public TowerCircle Init()
	{
		StartCoroutine(FadeTo.GetThis().Run(base.transform, 0f, 0f));
		base.transform.localScale = new Vector3(towerCircleInitialScale, towerCircleInitialScale, 1f);
		StartCoroutine(RotateBy.ForEverRun(base.transform, towerCircleRotationDuration, 360f));
		active = false;
		StartCoroutine(Activate());
		return this;
	}

	public IEnumerator Activate()
	{
		if (!active)
		{
			active = true;
			// Scale and fade run one after the other, so showing takes 0.2 s: 0.1 s growing from
			// 0.5 to 1, then 0.1 s fading to 0.88 opacity.
			yield return StartCoroutine(ScaleTo.GetThis().Run(((Component)this).transform, towerCircleFadeDuration, new Vector3(towerCircleFinalScale, towerCircleFinalScale, 1f)));
			yield return StartCoroutine(FadeTo.GetThis().Run(((Component)this).transform, towerCircleFadeDuration, towerCircleOpacity));
		}
	}

	public IEnumerator DeactivateWithEndBlock(GameObject obj = null, string method = null)
	{
		if (active)
		{
			active = false;
			yield return StartCoroutine(ScaleTo.GetThis().Run(((Component)this).transform, towerCircleFadeDuration, new Vector3(towerCircleInitialScale, towerCircleInitialScale, 1f)));
			yield return StartCoroutine(FadeTo.GetThis().Run(((Component)this).transform, towerCircleFadeDuration, 0f));
			// The message is sent only after both steps finish, and only when both an object and a
			// method name are given.
			if ((Object)obj != (Object)null && !string.IsNullOrEmpty(method))
			{
				obj.SendMessage(method);
			}
		}
	}

	public void DeactiveAndRemove()
	{
		StartCoroutine(DeactivateWithEndBlock());
		DelayDestroy.Run(base.gameObject, 0f);
	}

	public void TintGreen()
	{
		// The colour is assigned only when it differs from the current one.
		if (base.GetComponent<SpriteRenderer>().color != towerCircleGreen)
		{
			base.GetComponent<SpriteRenderer>().color = towerCircleGreen;
		}
	}

	public void Untint()
	{
		if (base.GetComponent<SpriteRenderer>().color != Color.white)
		{
			base.GetComponent<SpriteRenderer>().color = Color.white;
		}
	}
}
