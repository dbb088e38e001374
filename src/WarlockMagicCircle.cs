/*
 * Drives the magic circle shown for a warlock. WarlockMagicCircleWithType takes the type's circle
 * prefab from the cache, and Init finds the two rings and gives each a random starting angle.
 * ActivateCircle and Show fade the rings in. Hide fades them out and deactivates them, and
 * StartScalingDown fades and shrinks them before hiding. The show flag is shared state that lets a
 * running Show override a Hide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WarlockMagicCircle: MonoBehaviour
{
	float kInnerCicleRotationSpeed = 7.5f;
	float kOuterCicleRotationSpeed = 10;
	float kCircleMinScaleFactor = 0.7f;

	bool show;
	Transform innerCircle;
	Transform outerCircle;
	public Warlock.Type warlockType;


	public WarlockMagicCircle()
	{
	}

	public static WarlockMagicCircle WarlockMagicCircleWithType(Warlock.Type _warlockType)
	{
		GameObject go = null;

		switch(_warlockType)
		{
		case Warlock.Type.Paracelso:
			go = CacheManager.GetThis().GetFromCache("Paracelso_circle", "warlocks");
			break;
		case Warlock.Type.Elipha:
			go = CacheManager.GetThis().GetFromCache("Elipha_circle", "warlocks");
			break;
		case Warlock.Type.Nostradamus:
			go = CacheManager.GetThis().GetFromCache("Nostradamus_circle", "warlocks");
			break;
		case Warlock.Type.Papus:
			go = CacheManager.GetThis().GetFromCache("Papus_circle", "warlocks");
			break;
		case Warlock.Type.Giordano:
			go = CacheManager.GetThis().GetFromCache("Giordano_circle", "warlocks");
			break;
		case Warlock.Type.Ogmios:
			go = CacheManager.GetThis().GetFromCache("Ogmios_circle", "warlocks");
			break;
		}

		go.transform.name = "warlock_circle";
		WarlockMagicCircle magicCircle = go.GetComponent<WarlockMagicCircle>();
		magicCircle.Init();

		return magicCircle;
	}



	public void Init()
	{
		innerCircle = transform.Find("innerCircle");
		outerCircle = transform.Find("outerCircle");

		innerCircle.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
		outerCircle.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
	}

	public void ActivateCircle()
	{
		// Stops any fade or scale-down in progress so it does not fight the reset to full scale
		// and the 0.5 s fade-in.
		StopAllCoroutines();
		show = false;
		gameObject.SetActive(true);
		innerCircle.gameObject.SetActive(true);
		outerCircle.gameObject.SetActive(true);

		innerCircle.localScale = Vector3.one;
		outerCircle.localScale = Vector3.one;
		StartCoroutine(FadeTo.GetThis().Run(innerCircle,0.5f,1));
		StartCoroutine(FadeTo.GetThis().Run(outerCircle,0.5f,1));
	}
	public void Show()
	{
		StopAllCoroutines();
		StartCoroutine(Show(innerCircle));
		StartCoroutine(Show(outerCircle));
	}
	public IEnumerator Show(Transform obj)
	{
		obj.gameObject.SetActive(true);
		// While this 0.1 s fade-in runs, show is true and Hide leaves the rings alone. Both Show
		// coroutines share the flag, so whichever finishes first clears it.
		show = true;

		obj.localScale = Vector3.one;
		yield return StartCoroutine(FadeTo.GetThis().Run(obj, 0.1f, 1));
		show = false;
	}

	public void Hide()
	{
		StartCoroutine(Hide(innerCircle));
		StartCoroutine(Hide(outerCircle));
	}

	public IEnumerator Hide(Transform obj)
	{
		if(show == false)
		{
			yield return  StartCoroutine(FadeTo.GetThis().Run(obj, 0.2f, 0));
			// Resets scale to 1, undoing the 0.7 shrink from StartScalingDownIE, before the ring
			// is deactivated.
			obj.localScale = Vector3.one;
			obj.gameObject.SetActive(false);
		}
	}

	public void StartScalingDown()
	{
		StopAllCoroutines();
		StartCoroutine("StartScalingDownIE");
	}

	public IEnumerator StartScalingDownIE()
	{
		show = false;
		float duration = 0.6f;

		// Fades both rings out over 0.6 s, then shrinks them to 0.7 scale over another 0.6 s. Hide
		// then resets their scale and deactivates them.
		StartCoroutine(FadeTo.GetThis().Run(innerCircle, duration, 0));
		yield return StartCoroutine(FadeTo.GetThis().Run(outerCircle, duration, 0));

		StartCoroutine(ScaleTo.GetThis().Run(innerCircle, duration, kCircleMinScaleFactor));
		yield return StartCoroutine(ScaleTo.GetThis().Run(outerCircle, duration, kCircleMinScaleFactor));

		StartCoroutine(Hide(innerCircle));
		yield return  StartCoroutine(Hide(outerCircle));
	}
}
