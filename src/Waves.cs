/*
 * Builds the map's wave decorations from a per-map JSON config and replays them in staggered
 * groups. InitWaves creates one child object per config group and places every wave sprite in it,
 * keeping wavesGroups and groupMovement aligned by index. DoWaves starts the groups in three
 * staggered sets, and each wave animates on its own coroutine. groupAnimatingWaves counts the
 * running waves so that FinishWave restarts a group only after its last wave ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class Waves : MonoBehaviour
{
	private const float kIpadFactor = 2f;
	private const int maxWaveGroups = 30;
	public MapLayer mapLayer;
	private const float waveMovementDuration = 3f;
	private const int waveSuperGroups = 3;
	private const float waveSuperGroupDelay = 3f;
	private const float waveMaxOpacity = 0.62f;
	private const float waveMinOpacity = 0f;
	private int numberOfGroups;
	private int zMapDetailsUpper = -6;
	private List<Vector2> groupMovement = new List<Vector2>();
	private List<Transform> wavesGroups = new List<Transform>();
	private int[] groupAnimatingWaves = new int[maxWaveGroups];
	public static GameObject Init(MapLayer mapLayerIn, float z)
	{
		Transform transform = mapLayerIn.transform.Find("waves");
		if (transform != null)
		{
			UnityEngine.Object.Destroy(transform.gameObject);
		}
		transform = new GameObject().transform;
		transform.name = "waves";
		transform.parent = mapLayerIn.transform;
		transform.localPosition = new Vector3(0f, 0f, z);
		transform.gameObject.AddComponent<Waves>().mapLayer = mapLayerIn;
		transform.GetComponent<Waves>().InitWaves();
		return transform.gameObject;
	}
	public void InitWaves()
	{
		string currentMap = PlayerData.GetThis().currentMap;
		TextAsset textAsset = Resources.Load("data/Maps/" + currentMap + "_waves_config", typeof(TextAsset)) as TextAsset;
		Hashtable hashtable = MJsonTools.hashtableFromJson(textAsset.text);
		// Hashtable enumeration order is unspecified, so group indices follow hashtable order
		// rather than file order; both lists are appended together so an index means the same
		// group in each.
		foreach (DictionaryEntry dictionaryEntry in hashtable)
		{
			Hashtable groupDictionary = dictionaryEntry.Value as Hashtable;
			Vector2 movement = Utils.GetThis().Vector2DFromString(MJsonTools.GetKey<string>(groupDictionary, "movement"));
			this.groupMovement.Add(Utils.GetThis().CorrectPosition(movement));
			Transform group = new GameObject().transform;
			group.name = (string)dictionaryEntry.Key;
			group.parent = base.transform;
			this.wavesGroups.Add(group);
			foreach (Hashtable waveDictionary in (groupDictionary["waves"] as ArrayList))
			{
				string path = "wave_" + MJsonTools.GetKey<string>(waveDictionary, "wave");
				float scale = MJsonTools.GetFloat(waveDictionary, "scale", 0f);
				float rotation = MJsonTools.GetFloat(waveDictionary, "rotation", 0f);
				Vector2 position = Utils.GetThis().Vector2DFromString(MJsonTools.GetKey<string>(waveDictionary, "position"));
				position = Utils.GetThis().CorrectPosition(position);
				rotation = Utils.GetThis().CorrectRotation(rotation);
				if (currentMap == "map02")
				{
					// On map02 the config positions are relative to the map layer's xIni and yIni
					// origin, so that origin is added here.
					Vector2 mapOrigin = new Vector2(base.transform.parent.GetComponent<MapLayer>().xIni, base.transform.parent.GetComponent<MapLayer>().yIni);
					position += mapOrigin;
				}
				Transform fromCache = CacheManager.GetThis().GetFromCache(path, "Map").transform;
				fromCache.parent = group;
				fromCache.localScale = new Vector3(scale, scale, 1f);
				fromCache.eulerAngles = new Vector3(0f, 0f, rotation);
				fromCache.position = new Vector3(position.x, position.y, (float)this.zMapDetailsUpper);
				base.StartCoroutine(FadeTo.GetThis().Run(fromCache, 0f, 0f));
			}
		}
		for (int i = 0; i < maxWaveGroups; i++)
		{
			this.groupAnimatingWaves[i] = 0;
		}
		base.StartCoroutine(this.DoWaves());
	}
	public void Destroy()
	{
		foreach (Transform group in base.transform)
		{
			foreach (Transform wave in group)
			{
				DelayDestroy.Run(wave.gameObject, 0f);
			}
		}
		DelayDestroy.Run(base.gameObject, 0f);
	}
	private System.Collections.IEnumerator DoWaves()
	{
		int i = 0;
		while (i < waveSuperGroups)
		{
			int z = i;
			while (z < this.wavesGroups.Count)
			{
				// Groups are split by index modulo 3, and set i waits 3 * i seconds before each of
				// its groups: with seven groups, 0, 3 and 6 start at once, 1 and 4 at 3 and 6
				// seconds, and 2 and 5 at 12 and 18 seconds.
				yield return new WaitForSeconds(waveSuperGroupDelay * i);
				this.DoWaveGroup(z);
				z += waveSuperGroups;
			}
			i++;
		}
		yield break;
	}
	private void DoWaveGroup(int waveGroupIndex)
	{
		foreach (Transform child in this.wavesGroups[waveGroupIndex])
		{
			base.StartCoroutine(this.DoWaveAnimation(child, waveGroupIndex));
		}
	}
	private System.Collections.IEnumerator DoWaveAnimation(Transform child, int waveGroupIndex)
	{
		// The increment runs before the first yield, so DoWaveGroup counts every wave of the group
		// before any can finish and drop the counter to zero.
		this.groupAnimatingWaves[waveGroupIndex]++;
		float randomDelay = 0.5f + (float)UnityEngine.Random.Range(0, 3) / 2f;
		yield return new WaitForSeconds(randomDelay);
		// Off-screen waves skip the animation but still finish, so they do not hold up the group's
		// restart.
		if (MapLayer.GetThis().ElementVisible(child, 10f))
		{
			// The wave jumps instantly by the group's movement, then glides back over 3 seconds
			// while the fade plays, ending where it began.
			yield return base.StartCoroutine(MoveBy.Run(child, 0f, this.groupMovement[waveGroupIndex]));
			child.GetComponent<Animator>().Play("fade");
			base.StartCoroutine(MoveBy.Run(child, waveMovementDuration, -this.groupMovement[waveGroupIndex]));
			yield return new WaitForSeconds(4.65f);
			child.GetComponent<Animator>().Play("none");
		}
		this.FinishWave(child, waveGroupIndex);
		yield break;
	}
	private void FinishWave(Transform wave, int groupIndex)
	{
		this.groupAnimatingWaves[groupIndex]--;
		if (this.groupAnimatingWaves[groupIndex] == 0)
		{
			this.DoWaveGroup(groupIndex);
		}
	}
}
