/*
 * Runs the map rain effect and its thunder flashes. Init attaches a pooled rain object to the main
 * camera and reuses or adds its particle child. It then clears the thunder state and starts
 * ScheduleThunder. ScheduleThunder and Thunder start each other in an endless chain, toggling the
 * map layer's thundering state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Rain : MonoBehaviour
{
	public static float rainThunderFadeInDuration = 0.032f;
	float rainThunderFadeOutDuration = 0.55f;
    float rainThunderDuration = 0.05f;
    float rainThunderRepeatInterval = 0.1f;
    float rainThunderMinimunDelay = 20f;

    public ParticleSystem snowParticles;

    public AudioClip SFX_thunder;

    public MapLayer mapLayer;

    public static GameObject Init(MapLayer mapLayerIn)
    {
        GameObject rain = CacheManager.GetThis().GetFromCache("map_rain", "objects");
        rain.GetComponent<Rain>().mapLayer = mapLayerIn;

        // Parenting to the main camera keeps the rain 800 units above the view centre as the
        // camera moves.
        rain.transform.parent = Camera.main.transform;
        rain.transform.localPosition = new Vector3(0, 800, 0);
        PositionUtilities.SetZ(rain.transform, mapLayerIn.mapScene.zMapEffects, false);

        GameObject rainParticles;
        // A reused rain object already holds its particles, so new ones are fetched only when no
        // "rain" child exists.
        if (rain.transform.Find("rain"))
        {
            rainParticles = rain.transform.Find("rain").gameObject;
        }
        else
        {
            rainParticles = CacheManager.GetThis().GetFromCache("rain", "particles");
            rainParticles.transform.parent = rain.transform;
        }
        rainParticles.transform.localPosition = new Vector3(0, 0, -1);

        rain.GetComponent<Rain>().BackToNormal();

        rain.GetComponent<Rain>().StartCoroutine(rain.GetComponent<Rain>().ScheduleThunder());

        return rain;

    }

    public IEnumerator ScheduleThunder()
    {
        BackToNormal();
        // Random.Range with ints returns 0 to 99. With the 0.05 s added below, the wait runs from
        // 20.05 s to 25.0 s.
        float thunderDelay = Random.Range(0, 100) / 20f + rainThunderMinimunDelay;
        yield return new WaitForSeconds(rainThunderDuration + thunderDelay);
        StartCoroutine(Thunder());
    }

    public void BackToNormal()
    {
        mapLayer.IsThundering(false);
    }

    IEnumerator Thunder()
    {
        // Two flashes: after 0.414 s the layer thunders for 0.182 s and pauses 0.232 s. It
        // thunders again for 0.282 s, and the next delay is scheduled 0.032 s later.
        yield return new WaitForSeconds(rainThunderDuration + rainThunderFadeInDuration);

        yield return new WaitForSeconds(rainThunderRepeatInterval * 3 + rainThunderFadeInDuration);
        // start thunder
        AudioManager.PlaySound(SFX_thunder, false, "SFX");
        mapLayer.IsThundering(true);
        yield return new WaitForSeconds(rainThunderFadeInDuration);

        yield return new WaitForSeconds(rainThunderDuration*3);
        // back normal
        mapLayer.IsThundering(false);
        yield return new WaitForSeconds(rainThunderFadeInDuration);

        yield return new WaitForSeconds(rainThunderRepeatInterval * 2);
        mapLayer.IsThundering(true);
        yield return new WaitForSeconds(rainThunderFadeInDuration);

        yield return new WaitForSeconds(rainThunderDuration*5);
        mapLayer.IsThundering(false);
        yield return new WaitForSeconds(rainThunderFadeInDuration);

        StartCoroutine(ScheduleThunder());
    }
}
