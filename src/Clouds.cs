/*
 * Builds the map's cloud layer. Init creates a clouds container under the map layer, pulls four
 * clouds from the cache at fixed positions and gives each one a shadow. It then starts a short
 * drift on every cloud, after which the cloud settles into its idle animation.
 */
using UnityEngine;
using System.Collections;

public class Clouds : MonoBehaviour 
{
	public AudioClip SFX_map_eagle;
	
	public MapLayer mapLayer;
	
	private const float cloudMovementDuration = 5         ;
	private const float cloudMovementDistance = 25;
	
	public float z;
	
	public static GameObject Init(MapLayer mapLayerIn, float zIn)
	{	
		GameObject clouds = new GameObject();
		clouds.name = "clouds";
		clouds.transform.parent = mapLayerIn.transform;
		
		Clouds newClouds = clouds.AddComponent<Clouds>();
		newClouds.z = zIn;
		// Adds a Cloud entry to the Map cache group before AddCloud fetches clouds from it.
		CacheManager.GetThis().AddToCache("Cloud", "Map", 1);
		newClouds.AddCloud(new Vector3(272, 1548, zIn));
		newClouds.AddCloud(new Vector3(328, 1528, zIn));
		newClouds.AddCloud(new Vector3(530, 1598, zIn));
		newClouds.AddCloud(new Vector3(490, 1554, zIn));
		
		newClouds.CloudAnimation();
	
		return clouds;
	}

	public void AddCloud(Vector3 position) 
	{
		Transform cloud = CacheManager.GetThis().GetFromCache("Cloud", "Map").transform;
		cloud.parent = transform;
		cloud.localPosition = Utils.GetThis().CorrectPosition(position);
		
		cloud.Find("image").GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.94f);
		//shadow
		Transform shadow = cloud.Find("image/shadow");
		shadow.transform.localScale = new Vector3(2, 2, 1);
		// The shadow, at double scale, sits half the cloud image's width to the right, 160 units
		// below and at z 1.
		shadow.transform.localPosition = new Vector3(cloud.Find("image").GetComponent<SpriteRenderer>().bounds.size .x/2, -160, 1);
	}
	
	public void CloudAnimation()
	{
		foreach(Transform cloud in transform)
		{
			StartCoroutine(DoFloatAnimation(cloud));
		}
	}
	
	/// <summary>
	/// One random factor r sets both the offset (25r on x and on y) and the duration (2.5r s). For
	/// r = 0.4 the cloud moves by (10, 10) over 1 s before idle plays.
	/// </summary>
	IEnumerator DoFloatAnimation(Transform cloud)
	{
		float randomFactor = Random.Range(0f, 1f);
		var targetPosition = new Vector3( cloudMovementDistance * randomFactor, cloudMovementDistance * randomFactor);
		
		yield return StartCoroutine(MoveBy.Run(cloud, 2.5f * randomFactor, targetPosition));
		
		cloud.GetComponent<Animator>().Play("idle");
		
	}
	
}
