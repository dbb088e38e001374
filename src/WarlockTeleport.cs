/*
 * Plays SFX_hit_low through AudioManager each time the object is enabled.
 */
using UnityEngine;

public class WarlockTeleport : MonoBehaviour {

    /** Sounds **/
    public AudioClip SFX_hit_low;

    void OnEnable()
    {
		AudioManager.PlaySound(SFX_hit_low);
    }
}
