/*
 * Animates a flock of pigeons that repeatedly crosses the map from one edge to beyond the far
 * side. Init parents a container to the map layer and fills it with one of three preset flocks. It
 * then sets the per-map margins x and y before starting the crossing, the only code that reads
 * them. Each pigeon bobs in place through its own coroutine, while RepositionOnMapEdgeIE moves and
 * rotates the whole container and restarts itself after every flight.
 */
using System;
using System.Collections;
using UnityEngine;

public class Pigeon : MonoBehaviour
{
	public MapLayer mapLayer;
	public float x;
	public float y;
	private float pigeonStartFrame = 1f;
	private float pigeonEndFrame = 7f;
	private float pigeonFrameInterval = 0.15f;
	private float pigeonFlyTime = 28f;
	public static GameObject Init(MapLayer mapLayerIn, float z)
	{
		GameObject gameObject = new GameObject();
		gameObject.name = "pigeons";
		gameObject.transform.parent = mapLayerIn.transform;
		gameObject.transform.localPosition = new Vector3(0f, 0f, z);
		gameObject.AddComponent<Pigeon>().mapLayer = mapLayerIn;
		gameObject.GetComponent<Pigeon>().AddRandomFlock();
		if (mapLayerIn.mapName.Equals("map02"))
		{
			gameObject.GetComponent<Pigeon>().x = 540f;
			gameObject.GetComponent<Pigeon>().y = 240f;
		}
		else
		{
			gameObject.GetComponent<Pigeon>().x = 240f;
			gameObject.GetComponent<Pigeon>().y = 240f;
		}
		gameObject.GetComponent<Pigeon>().RepositionOnMapEdge();
		return gameObject;
	}
	private void AddRandomFlock()
	{
		// Range(0, 3) yields 0, 1 or 2, giving flocks of 10, 3 or 7 pigeons.
		this.AddFlock(UnityEngine.Random.Range(0, 3));
	}
	private void AddFlock(int pigeonFlock)
	{
		switch (pigeonFlock)
		{
		case 0:
		default:
			this.AddPigeon(new Vector3(-100f, 16f, 0f), 0.65f);
			this.AddPigeon(new Vector3(-80f, -30f, 0f), 0.55f);
			this.AddPigeon(new Vector3(-50f, 10f, 0f), 0.85f);
			this.AddPigeon(new Vector3(-10f, 40f, 0f), 0.9f);
			this.AddPigeon(new Vector3(0f, 0f, 0f), 1f);
			this.AddPigeon(new Vector3(8f, -60f, 0f), 0.7f);
			this.AddPigeon(new Vector3(16f, 90f, 0f), 0.5f);
			this.AddPigeon(new Vector3(40f, 70f, 0f), 0.8f);
			this.AddPigeon(new Vector3(50f, 10f, 0f), 1.2f);
			this.AddPigeon(new Vector3(110f, -10f, 0f), 0.5f);
			return;
		case 1:
			this.AddPigeon(new Vector3(-100f, 16f, 0f), 0.55f);
			this.AddPigeon(new Vector3(-60f, 50f, 0f), 0.85f);
			this.AddPigeon(new Vector3(-60f, 0f, 0f), 0.65f);
			return;
		case 2:
			this.AddPigeon(new Vector3(0f, 0f, 0f), 1f);
			this.AddPigeon(new Vector3(8f, -60f, 0f), 0.9f);
			this.AddPigeon(new Vector3(16f, 90f, 0f), 0.8f);
			this.AddPigeon(new Vector3(40f, 70f, 0f), 0.5f);
			this.AddPigeon(new Vector3(50f, 10f, 0f), 0.55f);
			this.AddPigeon(new Vector3(70f, 40f, 0f), 0.7f);
			this.AddPigeon(new Vector3(110f, -10f, 0f), 1f);
			return;
		}
	}
	private void Destroy()
	{
		foreach (Transform transform in base.transform)
		{
			DelayDestroy.Run(transform.gameObject, 0f);
		}
		DelayDestroy.Run(base.gameObject, 0f);
	}
	private void AddPigeon(Vector3 position, float scale)
	{
		Transform fromCache = CacheManager.GetThis().GetFromCache("Pigeon", "Map").transform;
		fromCache.parent = base.transform;
		fromCache.localScale = new Vector3(scale, scale, 1f);
		// Smaller pigeons are tinted darker: scale 0.5 gives 20, so each channel is 235/255, about
		// 0.92; scales above 1, such as 1.2, go negative and clamp to 0, leaving full white.
		float darkening = (1f - scale) * 40f;
		if (darkening < 0f)
		{
			darkening = 0f;
		}
		fromCache.GetComponent<SpriteRenderer>().color = new Color((255f - darkening) / 255f, (255f - darkening) / 255f, (255f - darkening) / 255f);
		float randomFactor = UnityEngine.Random.Range(0f, 1f);
		base.StartCoroutine(this.DoPigeonAnimation(fromCache, position, randomFactor, scale));
	}
	private IEnumerator DoPigeonAnimation(Transform pigeon, Vector3 position, float randomFactor, float scale)
	{
		// This works out to the pigeon's scale, so smaller pigeons bob faster; movement grows with
		// scale and the random factor, e.g. scale 0.8 and factor 0.5 give a 0.8 s swing of 4.8
		// units.
		float pigeonIntraFloatDuration = 0.5f + scale - 0.5f;
		float movement = 12f * randomFactor * scale;
		pigeon.localPosition = position;
		// The first half-swing takes only a random fraction of the normal time, so pigeons start
		// at different phases instead of bobbing in unison.
		yield return base.StartCoroutine(MoveBy.Run(pigeon, pigeonIntraFloatDuration * randomFactor, new Vector3(-movement, -movement)));
		while (true)
		{
			// Visibility is tested on the flock container with a margin of 10, polling once per
			// frame, so the whole flock stops bobbing while off screen.
			while (!MapLayer.GetThis().ElementVisible(base.transform, 10f))
			{
				yield return null;
			}
			// The two moves cancel out, keeping each pigeon between its start position and that
			// position shifted by -movement on both axes.
			yield return base.StartCoroutine(MoveBy.Run(pigeon, pigeonIntraFloatDuration, new Vector3(movement, movement)));
			yield return base.StartCoroutine(MoveBy.Run(pigeon, pigeonIntraFloatDuration, new Vector3(-movement, -movement)));
		}
	}
	private void UpdateRotationAndFlip(Vector3 origin, Vector3 destination)
	{
		float num = -48f;
		if (destination.x < 0f)
		{
			num *= 1.5f;
		}
		// Rad2Deg converts radians to degrees. The flock is turned to face from its start point
		// toward its destination.
		base.transform.eulerAngles = Vector3.back * (Mathf.Rad2Deg * Utils.calcAngleWithPoints(destination.x, destination.y, origin.x, origin.y));
	}
	private void RepositionOnMapEdge()
	{
		base.StartCoroutine(this.RepositionOnMapEdgeIE());
	}
	private IEnumerator RepositionOnMapEdgeIE()
	{
		MapLayer.MapEdge edge = (MapLayer.MapEdge)UnityEngine.Random.Range(0, 3);
		Vector3 newPosition = Vector3.zero;
		switch (edge)
		{
		case MapLayer.MapEdge.Left:
			newPosition = new Vector3(0f - this.x, (float)UnityEngine.Random.Range(0, this.mapLayer.mapHeight / 2));
			break;
		case MapLayer.MapEdge.Right:
			newPosition = new Vector3((float)this.mapLayer.mapWidth + this.x, (float)UnityEngine.Random.Range(0, this.mapLayer.mapHeight / 2));
			break;
		case MapLayer.MapEdge.Top:
			newPosition = new Vector3((float)UnityEngine.Random.Range(0, this.mapLayer.mapWidth), (float)this.mapLayer.mapHeight + this.y);
			break;
		case MapLayer.MapEdge.Bottom:
			newPosition = new Vector3((float)UnityEngine.Random.Range(0, this.mapLayer.mapWidth), 0f - this.y);
			break;
		}
		newPosition.z = base.transform.position.z;
		base.transform.position = newPosition;
		int randA = UnityEngine.Random.Range(0, 81);
		int randB = UnityEngine.Random.Range(0, 81);
		Vector3 newDirection = new Vector3(0.2f + (float)randA / 100f, 0.2f + (float)randB / 100f);
		Vector2 destination = Vector2.zero;
		switch (edge)
		{
		case MapLayer.MapEdge.Left:
			// The target lies past the opposite edge, with the cross coordinate anywhere from half
			// a map before to half a map after it, and twice (x, y) pushes it further out; with
			// width 2000 and margins 240, a left start at x = -240 ends at x = 2480.
			destination = new Vector3((float)this.mapLayer.mapWidth, UnityEngine.Random.Range(-0.5f, 1.5f) * (float)this.mapLayer.mapHeight, 0f);
			destination += new Vector2(this.x, this.y) * 2f;
			break;
		case MapLayer.MapEdge.Right:
			destination = new Vector3(0f, UnityEngine.Random.Range(-0.5f, 1.5f) * (float)this.mapLayer.mapHeight, 0f);
			destination -= new Vector2(this.x, this.y) * 2f;
			break;
		case MapLayer.MapEdge.Top:
			destination = new Vector3(UnityEngine.Random.Range(-0.5f, 1.5f) * (float)this.mapLayer.mapWidth, 0f, 0f);
			destination -= new Vector2(this.x, this.y) * 2f;
			break;
		case MapLayer.MapEdge.Bottom:
			destination = new Vector3(UnityEngine.Random.Range(-0.5f, 1.5f) * (float)this.mapLayer.mapWidth, (float)this.mapLayer.mapHeight, 0f);
			destination += new Vector2(this.x, this.y) * 2f;
			break;
		}
		this.UpdateRotationAndFlip(newPosition, destination);
		// The container flies in a straight line for 28 seconds, then a new coroutine picks a
		// fresh edge, so crossings repeat indefinitely.
		yield return base.StartCoroutine(MoveTo.Run(base.transform, this.pigeonFlyTime, new Vector3(destination.x, destination.y, base.transform.position.z), MoveTo.Movement.Lineal));
		this.RepositionOnMapEdge();
		yield break;
	}
}
