/*
 * Spawns twenty butterflies under one parent object and runs each through its own endless flight
 * cycle. Init builds the container and calls InitComponent, which picks a random colour and facing
 * for each butterfly. AddButterflyType then takes the sprite from CacheManager, parents it and
 * starts its coroutine. Each cycle waits, fades in, drifts by three random offsets, fades out and
 * starts a fresh cycle from a new point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Butterflies : MonoBehaviour
{
	public enum Type
	{
		White,
		Yellow
	}
	private float butterflyArea = 600f;
	private float butterflyMovementArea = 100f;
	private float butterflyFrameInterval = 0.08f;
	private List<Transform> butterflies = new List<Transform>();
	public static GameObject Init(Transform parent)
	{
		GameObject gameObject = new GameObject();
		gameObject.name = "butterflies";
		gameObject.transform.parent = parent;
		gameObject.AddComponent<Butterflies>().InitComponent();
		return gameObject;
	}
	public void InitComponent()
	{
		for (int i = 0; i < 20; i++)
		{
			this.AddRandomButterfly();
		}
	}
	private void AddRandomButterfly()
	{
		Butterflies.Type butterflyType;
		// Range(0, 100) returns 0 to 99, so 51 to 99 picks White and 0 to 50 picks Yellow; the
		// facing below uses the same test.
		if (UnityEngine.Random.Range(0, 100) > 50)
		{
			butterflyType = Butterflies.Type.White;
		}
		else
		{
			butterflyType = Butterflies.Type.Yellow;
		}
		bool flipX;
		if (UnityEngine.Random.Range(0, 100) > 50)
		{
			flipX = true;
		}
		else
		{
			flipX = false;
		}
		this.AddButterflyType(butterflyType, flipX);
	}
	public void Destroy()
	{
		foreach (Transform transform in base.transform)
		{
			DelayDestroy.Run(transform.gameObject, 0f);
		}
		DelayDestroy.Run(base.gameObject, 0f);
	}
	private void AddButterflyType(Butterflies.Type butterflyType, bool flipX)
	{
		Transform transform;
		if (butterflyType == Butterflies.Type.Yellow)
		{
			transform = CacheManager.GetThis().GetFromCache("butterfly_yellow", "Map").transform;
		}
		else
		{
			transform = CacheManager.GetThis().GetFromCache("butterfly_white", "Map").transform;
		}
		if (flipX)
		{
			// A negative x scale mirrors the sprite horizontally; unflipped butterflies keep the
			// cached object's own scale.
			transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		transform.transform.parent = base.transform;
		this.butterflies.Add(transform);
		base.StartCoroutine(FadeTo.GetThis().Run(transform, 0f, 0f));
		base.StartCoroutine(this.DoRandomButterflyAnimtion(transform));
	}
	private IEnumerator DoRandomButterflyAnimtion(Transform butterfly)
	{
		butterfly.localPosition = new Vector3(UnityEngine.Random.Range(0f, this.butterflyArea), UnityEngine.Random.Range(0f, this.butterflyArea), 0f);
		// Integer division trims the random part to 0 to 9, so the wait is 4 to 13 seconds; for
		// example 57 gives 4 + 5 = 9.
		float randomDelay = (float)(4 + UnityEngine.Random.Range(0, 100) / 10);
		// Each axis is 100 minus a value in 0 to 200, so every step moves roughly -100 to +100
		// from wherever the butterfly currently is.
		Vector3 positionA = new Vector3(this.butterflyMovementArea - UnityEngine.Random.Range(0f, this.butterflyMovementArea * 2f), this.butterflyMovementArea - UnityEngine.Random.Range(0f, this.butterflyMovementArea * 2f), 0f);
		Vector3 positionB = new Vector3(this.butterflyMovementArea - UnityEngine.Random.Range(0f, this.butterflyMovementArea * 2f), this.butterflyMovementArea - UnityEngine.Random.Range(0f, this.butterflyMovementArea * 2f), 0f);
		Vector3 positionC = new Vector3(this.butterflyMovementArea - UnityEngine.Random.Range(0f, this.butterflyMovementArea * 2f), this.butterflyMovementArea - UnityEngine.Random.Range(0f, this.butterflyMovementArea * 2f), 0f);
		yield return new WaitForSeconds(randomDelay);
		yield return base.StartCoroutine(FadeTo.GetThis().Run(butterfly, 0.2f, 1f));
		yield return base.StartCoroutine(MoveBy.Run(butterfly, 3f, positionA));
		yield return base.StartCoroutine(MoveBy.Run(butterfly, 3f, positionB));
		yield return base.StartCoroutine(MoveBy.Run(butterfly, 3f, positionC));
		yield return base.StartCoroutine(FadeTo.GetThis().Run(butterfly, 0.2f, 0f));
		// A new coroutine is started instead of looping, so the next cycle re-randomises start
		// point, delay and offsets while this one ends.
		base.StartCoroutine(this.DoRandomButterflyAnimtion(butterfly));
		yield break;
	}
}
