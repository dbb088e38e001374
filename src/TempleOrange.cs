/*
 * Attaches the orange temple particle to this object at local z +1, reusing an existing child or
 * fetching one from the cache.
 */
using UnityEngine;

public class TempleOrange : MonoBehaviour
{
    public void Init()
    {
        Transform particle = transform.Find("temple_orange_particle");
        
        if (particle == null) {
            particle = CacheManager.GetThis().GetFromCache("temple_orange_particle", "particles").transform;
        }
		particle.parent = this.transform;
		particle.localPosition = new Vector3 (0, 0, +1);
	}
}
