/*
 * Attaches the yellow temple particle at local z +1, reusing an existing child or taking one from
 * the cache.
 */
using UnityEngine;

public class TempleYellow : MonoBehaviour
{
    public void Init()
    {
        Transform particle = transform.Find("temple_yellow_particle");
        
        if (particle == null) {
            particle = CacheManager.GetThis().GetFromCache("temple_yellow_particle", "particles").transform;
        }
		particle.parent = this.transform;
		particle.localPosition = new Vector3 (0, 0, +1);
    }
}
