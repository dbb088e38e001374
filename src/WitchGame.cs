/*
 * Controls the witch figure on the game screen. GetThis returns one shared instance, found by the
 * scene name WitchGame or taken from the cache, and OnDestroy clears it so the next call looks
 * again. WitchWithDress swaps in the skin object for a dress, takes its Animator and starts
 * idling. The other methods play animator states and sounds on that skin, so WitchWithDress has to
 * run before them.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WitchGame : MonoBehaviour
{
    static private WitchGame witchGame;
    public enum WitchMapStatus
    {
        Idle,
        Walking
    };

    public enum Mount
    {
        None,
        Tiger,
        Dragon
    }

    private int idle_times = 2;
    public Dress.Type type;
    public GameObject witch;
    public AudioClip[] witch_fire;
    public AudioClip spell_fire;
    public AudioClip SFX_enemy_xusked2;
    protected Animator animator;

    static public WitchGame GetThis()
    {
        if (witchGame == null)
        {
            GameObject witchgame = GameObject.Find("WitchGame");
            if (witchgame == null)
            {
                witchgame = CacheManager.GetThis().GetFromCache("WitchGame", "objects");
            }
            witchGame = witchgame.GetComponent<WitchGame>();
        }
        return witchGame;
    }

    void OnDestroy()
    {
        witchGame = null;
    }

    public void WitchWithDress(int dress)
    {
        if (witch != null)
        {
            DelayDestroy.Run(witch, 0);
        }
        // Dresses 0, 1 and 2 have their own skins; any other value gets the normal one.
        switch (dress)
        {
            case 0:
                witch = CacheManager.GetThis().GetFromCache("Witch_red", "witch");
                type = Dress.Type.Red;
                break;
            case 1:
                witch = CacheManager.GetThis().GetFromCache("Witch_yellow", "witch");
                type = Dress.Type.Yellow;
                break;
            case 2:
                witch = CacheManager.GetThis().GetFromCache("Witch_green", "witch");
                type = Dress.Type.Green;
                break;
            default:
                witch = CacheManager.GetThis().GetFromCache("Witch_normal", "witch");
                type = Dress.Type.Default;
                break;
        }
        witch.transform.parent = transform;
        witch.transform.localPosition = Vector3.zero;
        animator = witch.GetComponent<Animator>();
        DoIdleAnimation();
    }

    public void DoTowerIdleAnimation()
    {
        animator.Play("toweridle");
    }

    public void DoIdleAnimation()
    {
        // Random.Range on floats returns 2 up to 7.9, so the floor gives a blink count of 2 to 7.
        idle_times = (int)Mathf.Floor(Random.Range(2,7.9f));
        animator.Play("idle");
        animator.SetInteger("blink",idle_times);
    }

    public void DecrementIdleCounter()
    {
        idle_times--;
        animator.SetInteger("blink",idle_times);
    }

    public IEnumerator shoot()
    {
        animator.Play("shoot");
        // Clip 0 plays 40% of the time, clip 1 30% and clip 2 30%, so witch_fire needs three
        // entries. The spell sound follows 0.1 s later.
        float rnd = Random.Range(0f,1f);
        if (rnd <= 0.4f)
            AudioManager.PlaySound(witch_fire[0], false, "SFX");
        else if (rnd <= 0.7f)
            AudioManager.PlaySound(witch_fire[1], false, "SFX");
        else
            AudioManager.PlaySound(witch_fire[2], false, "SFX");
        yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0.1f));
        AudioManager.PlaySound(spell_fire, false, "SFX");
    }

    private void PlayShootEffect()
    {
        AudioManager.PlaySound(spell_fire, false, "SFX");
    }

    public void DoBurntAnimation()
    {
        animator.Play("burnt");
        AudioManager.PlaySound(SFX_enemy_xusked2, false, "SFX");
    }

    public void DoChewingGumAnimation()
    {
        animator.Play("chewingGum");
    }
}
