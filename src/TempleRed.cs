/*
 * Attaches the red temple particle, reusing an existing child or taking one from the cache, and
 * lets callers toggle the object's BoxCollider2D.
 */
using UnityEngine;

public class TempleRed : MonoBehaviour
{
    public void Init()
    {
        Transform particle = transform.Find("temple_red_particle");
        
        if (particle == null) {
            particle = CacheManager.GetThis().GetFromCache("temple_red_particle", "particles").transform;
        }
		particle.parent = this.transform;
		particle.localPosition = new Vector3 (0, 0, +1);
    }

    public void SetColliderEnabled(bool enabled)
    {
        GetComponent<BoxCollider2D>().enabled = enabled;  
    }
}
