/*
 * Runs the Paracelso warlock's freeze-and-stomp power on the enemies currently selected in the
 * grid. When any enemies are selected, Shoot shows a staff aura and starts a jump sequence: the
 * warlock leaps off the top, drops onto the selector's position, shakes the screen, leaps again
 * and lands back at its own anchor. ParacelsoEnemyGridFreezeEnemies runs the enemy side on its own
 * clock. It freezes the selection, explodes it after ParacelsoJumpDuration and finishes the shot
 * after ParacelsoPostJumpDuration. Both sides read the same powerDictionary_ timings, so the
 * explosion matches the landing only while those sums follow the animation's waits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class WarlockParacelso : Warlock
{
    private Transform staffAura;
    public AudioClip SFX_shout1_paracelso;
    public AudioClip SFX_jump_paracelso;
    public AudioClip SFX_windice_paracelso;
    public AudioClip SFX_hit_paracelso;
    
    public static WarlockParacelso Paracelso()
    {
        GameObject warlockGO = CacheManager.GetThis().GetFromCache("Paracelso", "warlocks");
        WarlockParacelso warlock = warlockGO.GetComponent<WarlockParacelso>();
        warlock.warlock_animation = warlockGO.GetComponent<Animator>();
        warlock.Init();

        return warlock;
    }
    
    public override void Init()
    {
        InitWithSpritePlist("warlock1", "warlock1");
        
        type = Type.Paracelso;
        
        PostInit();
    }

    /// <summary>
    /// The aura's display time; it is also the first term of ParacelsoJumpDuration, which keeps the
    /// two in step.
    /// </summary>
    public static float kParacelsoFrozenEnemyParticlesDuration = 1.0f;
    public static float kWarlockParacelsoAnimationFrameInterval = 0.1f;

    /// <summary>
    /// With no enemy selected nothing happens, not even base.Shoot.
    /// </summary>
    public override void Shoot()
    {
        if (EnemyGrid.GetThis().selectedEnemies.Count > 0)
        {
            base.Shoot();

            staffAuraActivation();
            StartCoroutine(paracelsoJumpAnimation());
        }
    }
    
    
    /// <summary>
    /// Looks up the aura child each time and restarts its idle animation before fading it in over
    /// 0.2 s.
    /// </summary>
    private void staffAuraActivation() {
        
        staffAura = transform.Find("staffAura");
        staffAura.gameObject.SetActive(true);
        staffAura.gameObject.GetComponent<Animator>().Play("idle");
        
        StartCoroutine(FadeTo.GetThis().Run(staffAura, 0.2f, 1));
    }
    
    
    private void staffAuraDeactivation() {
        
        staffAura.gameObject.SetActive(false);

    }
    
    private IEnumerator paracelsoJumpAnimation() {
        
        // The delay duration that should be printed to contemplate the paracelso's staff aura
        yield return StartCoroutine(Utils.GetThis().WaitForSeconds(kParacelsoFrozenEnemyParticlesDuration));
        
        // The aditional delay before the antigravity jump, including the frozen particles duration to control the final time
        yield return StartCoroutine(Utils.GetThis().WaitForSeconds(MJsonTools.GetFloat(powerDictionary_, "DelayBeforeJump")));
        
        staffAuraDeactivation();
        yield return StartCoroutine(FadeTo.GetThis().Run(staffAura, 0.2f, 0));
        

        
        AudioManager.PlaySound(SFX_jump_paracelso, false, "SFX");
        
        warlock_animation.Play("jump");
        
        // Raises z by zMaxEnemyZOrder while the warlock is airborne; the matching subtraction
        // before the final landing restores it.
        PositionUtilities.SetZ(transform, transform.localPosition.z + EnemyGrid.GetThis().zMaxEnemyZOrder, true);
        yield return StartCoroutine(MoveBy.Run(transform, MJsonTools.GetFloat(powerDictionary_, "JumpUpDuration"), new Vector3(0, 1200, 0)));
        
        yield return StartCoroutine(MoveTo.Run(transform, MJsonTools.GetFloat(powerDictionary_, "DelayUntilFall"), new Vector3(transform.localPosition.x, 1200, transform.localPosition.z), MoveTo.Movement.Lineal));
        
        // While off screen, the warlock is moved above the selector at world y 700, so the fall
        // starts over the target.
        transform.position = new Vector3(selector.transform.position.x, 700, transform.position.z);
        
        
        warlock_animation.Play("fall");
        
        AudioManager.PlaySound(SFX_shout1_paracelso, false, "SFX");
        
        // The selector's position taken relative to the parent, used as the landing point.
        Vector3 finalPosition = selector.transform.position - transform.parent.position ;
        finalPosition.z = transform.position.z;

        yield return StartCoroutine(MoveTo.Run(transform, MJsonTools.GetFloat(powerDictionary_, "FallingDuration"), finalPosition, MoveTo.Movement.Lineal));
        
        GameObject fall_explosion = CacheManager.GetThis().GetFromCache("fall_explosion", "objects");
        // Placed one unit along +z from the warlock and destroyed after 2 s.
        fall_explosion.transform.position = transform.position + Vector3.forward;
        
        DelayDestroy.Run(fall_explosion, 2.0f);

        StartCoroutine(GameLayer.GetThis().ShakeScreen());
        
        yield return StartCoroutine(Utils.GetThis().WaitForSeconds(MJsonTools.GetFloat(powerDictionary_, "DelayAfterFall")));
        
        warlock_animation.Play("jump");
        
        yield return StartCoroutine(MoveBy.Run(transform, MJsonTools.GetFloat(powerDictionary_, "JumpUpDuration"), new Vector3(0, 1200, 0)));
        yield return StartCoroutine(MoveTo.Run(transform, MJsonTools.GetFloat(powerDictionary_, "DelayUntilFall"), new Vector3(transform.localPosition.x, 1200, transform.localPosition.z), MoveTo.Movement.Lineal));
        
        // Repositioned above its own anchor for the return fall, which ends at local (0, 0).
        transform.localPosition = new Vector3(0, 700, transform.position.z);

        warlock_animation.Play("fall");

        PositionUtilities.SetZ(transform, transform.localPosition.z - EnemyGrid.GetThis().zMaxEnemyZOrder, true);
        yield return StartCoroutine(MoveTo.Run(transform, MJsonTools.GetFloat(powerDictionary_, "FallingDuration"), new Vector3(0, 0, transform.localPosition.z), MoveTo.Movement.Lineal));
        warlock_animation.Play("idle");



    }

    /// <summary>
    /// The snow effect lasts 5 s and is pushed back in z by kZGameWarlockShoot; the wind sound
    /// follows 0.2 s later.
    /// </summary>
    protected override IEnumerator ParacelsoAddSnow()
    {
    
        GameObject snowParticles = CacheManager.GetThis().GetFromCache("snow", "particles");
        DelayDestroy.Run(snowParticles, 5f);

        snowParticles.transform.parent = GameLayer.GetThis().transform;
        snowParticles.transform.position += Vector3.back * GameLayer.kZGameWarlockShoot;

        yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0.2f));

        AudioManager.PlaySound(SFX_windice_paracelso, false, "SFX");

    }

    // Paracelso
    private float ParacelsoJumpDuration()
    {
        // Time from shooting until the first landing. With DelayBeforeJump 0.5, JumpUpDuration
        // 0.4, DelayUntilFall 0.3 and FallingDuration 0.3 it gives 1 + 0.5 + 0.4 + 0.3 + 0.3 + 0.5
        // = 3.0 s; the extra 0.5 covers the 0.2 s aura fade plus a margin.
        return kParacelsoFrozenEnemyParticlesDuration +
            MJsonTools.GetFloat(powerDictionary_, "DelayBeforeJump") +
            MJsonTools.GetFloat(powerDictionary_, "JumpUpDuration") +
            MJsonTools.GetFloat(powerDictionary_, "DelayUntilFall") +
            MJsonTools.GetFloat(powerDictionary_, "FallingDuration") +
            0.5f;
    }

    private float ParacelsoPostJumpDuration()
    {
        // Length of the second leap after the stomp, again with 0.5 s added to the configured
        // steps.
        return MJsonTools.GetFloat(powerDictionary_, "DelayAfterFall") + 0.5f +
            MJsonTools.GetFloat(powerDictionary_, "JumpUpDuration") +
            MJsonTools.GetFloat(powerDictionary_, "DelayUntilFall") +
            MJsonTools.GetFloat(powerDictionary_, "FallingDuration");
    }

    protected override IEnumerator ParacelsoEnemyGridFreezeEnemies()
    {
        foreach (Enemy enemy in EnemyGrid.GetThis().selectedEnemies)
        {
            enemy.paracelsoDestructionFreeze();
        }
        // The enemies stay frozen until the warlock has landed on them.
        yield return StartCoroutine(Utils.GetThis().WaitForSeconds(ParacelsoJumpDuration()));

        ParacelsoEnemyGridDestruction();

        yield return StartCoroutine(Utils.GetThis().WaitForSeconds(ParacelsoPostJumpDuration()));

        // Finishes the shot, then removes every EnemyGrid child named ice.
        DidShoot();

        foreach (Transform child in EnemyGrid.GetThis().transform)
        {
            if (child.gameObject.name == "ice")
            {
                DelayDestroy.Run(child.gameObject, 0);
            }
        }
    }

    private void ParacelsoEnemyGridDestruction()
    {
        AudioManager.PlaySound(SFX_hit_paracelso, false, "SFX");

        foreach (Enemy enemy in EnemyGrid.GetThis().selectedEnemies)
        {
            enemy.paracelsoDestructionExplode();
        }

        // Called after the explosions with a null target and a null callback.
        GameLayer.GetThis().CheckCascadeWithEndTarget(null, null);
    }
}
