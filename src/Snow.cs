/*
 * Builds a camera-attached snow emitter whose particle emission rate is recalculated every second
 * from the camera's height on the map.
 */
using UnityEngine;

public class Snow : MonoBehaviour
{
    public ParticleSystem snowParticles;

    float zeroEmissionRatePosition;
    float originalEmissionRate;
    float newEmissionRate;
    float height;

    public static GameObject Init(MapLayer mapLayerIn)
    {
        GameObject go = new GameObject();
        go.name = "map_snow";
        Snow snow = go.AddComponent<Snow>();

        go.transform.parent = Camera.main.transform;
        go.transform.localPosition = new Vector3(0, 540, 0);
        PositionUtilities.SetZ(go.transform, mapLayerIn.mapScene.zMapEffects, false);

        GameObject snowParticles;
        snowParticles = CacheManager.GetThis().GetFromCache("map_snow_particles", "particles");
        snowParticles.transform.parent = go.transform;
        snowParticles.transform.localPosition = new Vector3(0, 0, -1);

        // Emission falls to zero at 70% of the map height; height is the remaining 30%, over which
        // it rises linearly.
        snow.zeroEmissionRatePosition = mapLayerIn.mapHeight * 0.7f;
        snow.snowParticles = snowParticles.GetComponent<ParticleSystem>();
        snow.originalEmissionRate = snow.snowParticles.emissionRate;
        snow.height = mapLayerIn.mapHeight - snow.zeroEmissionRatePosition;

        snow.Init();

        return go;
    }

    void Init() 
    {        
        InvokeRepeating("CalculateSnow", 0, 1);
    }

    void CalculateSnow() 
    {
        // Adds the same 540 offset the emitter sits at. Example: mapHeight 1000 puts zero at 700
        // with height 300, so a cameraY of 850 yields half the original rate.
        float cameraY = Camera.main.transform.position.y + 540;
        
        newEmissionRate = originalEmissionRate * ((cameraY - zeroEmissionRatePosition)/height);
        snowParticles.emissionRate = newEmissionRate;
    }

}
