/*
 * Runs the Papus warlock's column-sweeping laser power. PapusCreateArrow places a selection arrow
 * on the last grid column, and a timer then calls PapusMoveArrow to step it one column at a time,
 * wrapping back once it passes the wall columns. ShootPapusWithColumn only records the wanted
 * column. The sweep stops when it next lands there, waits a configured delay, and
 * PapusMoveArrowDidFinish sends one staggered laser to each live enemy in that column. The
 * inherited papusActiveLasers_ counter ties the lasers together: each laser end decrements it, and
 * the arrow is removed and DidShoot called once it reaches zero. PapusCreateArrow must run before
 * the column is recorded, since it resets the stop column to -1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class WarlockPapus : Warlock
{

    // Eye fire
    private Transform eyeFire_;

    // Eye flash
    private Transform eyeFlash_;
    /// <summary>
    /// Total eye-flash time from the power config, split evenly between fading in and fading out.
    /// </summary>
    private float eyeFlashDuration_;

    // Arrow
    private Transform papusSelectionArrow_;
    /// <summary>
    /// Column the sweep should stop at; -1 means no stop has been requested yet.
    /// </summary>
    private int papusStopArrowAtColumn_;

    // Sound Effects
    public AudioClip SFX_menu_click;
    public AudioClip SFX_enemy_shield;
    public AudioClip SFX_spell_bounce;

    /// <summary>
    /// Takes a Papus instance from the cache, hands it the object's Animator and runs Init, so
    /// callers receive a ready warlock.
    /// </summary>
    public static WarlockPapus Papus()
    {
        GameObject warlockGO = CacheManager.GetThis().GetFromCache("Papus", "warlocks");
        WarlockPapus warlock = warlockGO.GetComponent<WarlockPapus>();
        warlock.warlock_animation = warlockGO.GetComponent<Animator>();
        warlock.Init();

        return warlock;
    }

    public override void Init()
    {
        InitWithSpritePlist("warlock4", "warlock4");

        type = Type.Papus;

        eyeFire_ = null;
        eyeFlash_ = transform.Find("eye_flash");
        eyeFlashDuration_ = MJsonTools.GetFloat(powerDictionary_, "EyeFlashDuration");

        transform.localScale = Vector3.one * 0.9f;

        PostInit();
    }

    private Vector3 UnanchoredPosition()
    {
        Vector3 newPosition = transform.parent.position;
        return newPosition - (new Vector3(3, 6, 0));
    }

    // Animation
    public override void DoActivationAnimation()
    {
        base.DoActivationAnimation();
        // Run as a coroutine so the half-second eye-fire delay does not hold up the activation
        // animation.
        StartCoroutine(CreateEyeFire());
    }

    public IEnumerator CreateEyeFire()
    {
        // eyeFire_ stays null until this wait ends, so DidShoot or Cancel running earlier skip
        // hiding it, and the fire is then shown only if the power is still on.
        yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0.5f));

        eyeFire_ = this.transform.Find("eye_fire");
        eyeFire_.gameObject.SetActive(status == Status.Active || status == Status.Shooting);
    }

    public override void DidShoot()
    {
        if (eyeFire_ != null)
            eyeFire_.gameObject.SetActive(false);
        base.DidShoot();
    }

    public override void Cancel()
    {
        if (eyeFire_ != null)
            eyeFire_.gameObject.SetActive(false);
        base.Cancel();
    }

    // Power
    public override void PapusCreateEyeFlash()
    {
        StartCoroutine(DoPapusCreateEyeFlash());
    }

    /// <summary>
    /// Fades the flash to full over half of eyeFlashDuration_ and back to zero over the other half,
    /// so 0.4 gives 0.2 s each way. Every laser calls this, so staggered lasers can start
    /// overlapping fades on the same flash.
    /// </summary>
    private IEnumerator DoPapusCreateEyeFlash()
    {
        eyeFlash_.gameObject.SetActive(true);
        yield return StartCoroutine(FadeTo.GetThis().Run(eyeFlash_, eyeFlashDuration_ / 2, 1));
        yield return StartCoroutine(FadeTo.GetThis().Run(eyeFlash_, eyeFlashDuration_ / 2, 0));
        eyeFlash_.gameObject.SetActive(false);
    }

    /// <summary>
    /// Does not fire straight away: it marks the shot as started, pays the cost and records the
    /// column, and the lasers wait for the sweeping arrow to reach that column.
    /// </summary>
    public override void ShootPapusWithColumn(int column)
    {
        // Mark warlock animation as Shooting
        GameLayer.GetThis().WarlockShootDidStart();
        status = Status.Shooting;
        ShootPowerPapusWithColumn(column);
    }

    private void ShootPowerPapusWithColumn(int column)
    {
        RemoveActiveEffects();

        GameLayer.GetThis().stopWaitingForTouch();

        GameLayer.GetThis().currentTurnGamePlayerData_.AddSodaBottles(ManaCost());

        // Only stores the column; PapusMoveArrow compares against it after each step.
        PapusStopArrowAtColumn(column);
    }

    // Arrow
    public override void PapusCreateArrow()
    {
        papusArrowStopped_ = false;
        papusStopArrowAtColumn_ = -1;

        // The sweep starts at the highest column index, which is also the column it wraps back to.
        papusLastEnemyColumn_ = papusCurrentEnemyColumn = EnemyGrid.GetThis().ColumnCount() - 1;

        papusSelectionArrow_ = CacheManager.GetThis().GetFromCache("papusSelectionArrow", "warlocks").transform;

        // x is the centre of a column counted leftwards from kMaxXPos. With kGridWidth 100, column
        // 2 sits at kMaxXPos - 300 + 50 = kMaxXPos - 250, so higher indices lie further left.
        papusSelectionArrow_.position = new Vector3(Config.kMaxXPos - Config.kGridWidth * (papusCurrentEnemyColumn + 1) + Config.kGridWidth / 2f, Config.kMaxYPos - 5f, -GameLayer.kZGameWarlockSelector);
        papusSelectionArrow_.parent = GameLayer.GetThis().transform;
        papusSelectionArrow_.localScale = new Vector3(1.25f, 1, 1);

        // The interval depends on level, so level 2 reads ArrowSpeedLevel2. It is both the first
        // delay and the repeat period.
        float arrowTimeGap = MJsonTools.GetFloat(powerDictionary_, "ArrowSpeedLevel" + level);

        // Invoked by name, and CancelInvoke in PapusStopArrow uses the same string, so both must
        // change if the method is renamed.
        InvokeRepeating("PapusMoveArrow", arrowTimeGap, arrowTimeGap);
    }

    private void PapusMoveArrow()
    {
        papusCurrentEnemyColumn--;

        // Columns below WallColumns() are skipped: with 8 columns and 2 wall columns the arrow
        // visits 7, 6, 5, 4, 3, 2 and then returns to 7.
        if (papusCurrentEnemyColumn < EnemyGrid.GetThis().WallColumns())
        {
            papusCurrentEnemyColumn = papusLastEnemyColumn_;
        }

        papusSelectionArrow_.position = new Vector3(Config.kMaxXPos - Config.kGridWidth * (papusCurrentEnemyColumn + 1) + Config.kGridWidth / 2f, 440f, papusSelectionArrow_.position.z);

        AudioManager.PlaySound(SFX_menu_click, false, "SFX");

        // Checked after the step, so the stop only triggers on a column the sweep actually visits,
        // from WallColumns() up to the last one.
        if (papusStopArrowAtColumn_ != -1 && papusStopArrowAtColumn_ == papusCurrentEnemyColumn)
        {
            StartCoroutine(PapusStopArrow());
        }
    }

    /// <summary>
    /// papusArrowStopped_ makes repeat calls do nothing until PapusCreateArrow clears it.
    /// Cancelling the invoke first freezes papusCurrentEnemyColumn, which PapusMoveArrowDidFinish
    /// reads as the target after the configured delay.
    /// </summary>
    public override IEnumerator PapusStopArrow()
    {
        if (!papusArrowStopped_)
        {
            papusArrowStopped_ = true;

            CancelInvoke("PapusMoveArrow");

            yield return StartCoroutine(Utils.GetThis().WaitForSeconds(MJsonTools.GetFloat(powerDictionary_, "DelayBeetweenStopAndShoot")));

            PapusMoveArrowDidFinish();
        }
    }

    private void PapusStopArrowAtColumn(int column)
    {
        papusStopArrowAtColumn_ = column;
    }

    public override void PapusRemoveArrow()
    {
        DelayDestroy.Run(papusSelectionArrow_.gameObject, 0f);
    }

    private void PapusMoveArrowDidFinish()
    {
        // Retrieve targetColumn
        int targetColumn = papusCurrentEnemyColumn;

        // Tint mask to black if required
        if (MJsonTools.GetBool(powerDictionary_, "UseBlackScreen", false))
        {
            GameLayer.GetThis().tintScreenToBlack();
        }

        EnemyGrid.GetThis().finishInmunityOpacity();

        // Lasers creation
        List<Enemy> enemiesInColumn = EnemyGrid.GetThis().enemiesArrayAtColumn(targetColumn);
        bool anyEnemy = false;
        // Walks backwards because entries are removed from the list inside the loop.
        for (int i = enemiesInColumn.Count - 1; i >= 0; i--)
        {
            Enemy enemy = enemiesInColumn[i];
            // Null and dying enemies are dropped. Immune ones stay in the list, so they still get
            // a laser and a shield reaction, but they do not set anyEnemy.
            if (enemy != null && enemy.status != Enemy.Status.Dying)
            {
                if (!enemy.ImmuneToWarlockType(type))
                {
                    enemy.PapusPreDie();
                    anyEnemy = true;
                }
            }
            else
            {
                enemiesInColumn.Remove(enemy);
            }
        }

        if (!anyEnemy)
        {
            // Reached when no live, non-immune enemy stood in the column, which includes an empty
            // column.
            PlayerData.GetThis().UnlockAward(39);
        }

        //  Lasers loop
        int sortOrder = 0;
        // One laser per enemy left in the list, each delayed by DelayBeetweenLasers times its
        // index: with 0.1 the delays are 0, 0.1 and 0.2 s.
        papusActiveLasers_ = 0;
        foreach (Enemy enemy in enemiesInColumn)
        {
            papusActiveLasers_++;
            StartCoroutine(PapusLaserWithDestination(enemy, MJsonTools.GetFloat(powerDictionary_, "DelayBeetweenLasers") * sortOrder++));
        }

        // With no lasers, no PapusLaserDidEnd call will come, so the shot is finished here.
        if (papusActiveLasers_ == 0)
        {
            PapusRemoveArrow();
            DidShoot();
        }
    }

    private IEnumerator PapusLaserWithDestination(Enemy enemy, float delay)
    {
        // The target is captured before the stagger delay, so the laser flies to where the enemy
        // stood when the coroutine started.
        Vector3 finalPosition = enemy.transform.position;

        float laserMovementDuration = MJsonTools.GetFloat(powerDictionary_, "LaserMovementDuration");

        GameObject laser = CacheManager.GetThis().GetFromCache("laser", "warlocks");
        laser.SetActive(false);

        // This shared field is overwritten by each laser, but each coroutine reads it before its
        // first wait, so staggered lasers do not disturb each other's setup.
        papusInitialLaserPosition_ = transform.position + new Vector3(115, 15, 0);
        // The laser starts fully transparent and stays inactive until its delay ends.
        laser.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        float xDist = (finalPosition.x - papusInitialLaserPosition_.x);
        float yDist = (finalPosition.y - papusInitialLaserPosition_.y);
        float distance = Mathf.Sqrt(xDist * xDist + yDist * yDist) + 12;

        // Converts radians to degrees with Rad2Deg. Atan divides dy by dx, so a target straight
        // above or below the start divides by zero.
        var angle = -Mathf.Rad2Deg * Mathf.Atan((finalPosition.y - papusInitialLaserPosition_.y) / (finalPosition.x - papusInitialLaserPosition_.x));

        laser.transform.eulerAngles = Vector3.back * angle;

        laser.transform.localScale = new Vector3(0.5f, 0.5f, 1);

        laser.transform.parent = GameLayer.GetThis().transform;
        laser.transform.localPosition = new Vector3(papusInitialLaserPosition_.x, papusInitialLaserPosition_.y, papusInitialLaserPosition_.z - 1);

        // Particles creation
        GameObject particlesGO = CacheManager.GetThis().GetFromCache("spell_fired", "particles");

        ParticleSystem particles = particlesGO.GetComponent<ParticleSystem>();

        particles.startColor = Config.GetThis().ParticleColorForSpriteColor(Config.SpriteColor.kRed);
        particles.transform.parent = laser.transform;
        // The particles are parented to the laser and sit behind it, so they travel with it.
        particles.transform.localPosition = new Vector3(-70, 0, 5);

        float delayUntilFade = 0.02f;

        yield return StartCoroutine(Utils.GetThis().WaitForSeconds(delay));

        laser.SetActive(true);
        PapusCreateEyeFlash();
        PapusLaserSound();

        particles.Play();

        // LaserMovementDuration is split 2/5 for the grow and 3/5 for the flight, so 0.5 gives 0.2
        // s of scaling and then 0.3 s of movement.
        yield return StartCoroutine(ScaleTo.GetThis().Run(laser.transform, laserMovementDuration / 5 * 2, 1));

        // Not awaited: the waits below run alongside the flight. They show the laser after 0.02 s
        // and then wait out the rest of the 3/5, so the hit lines up with arrival.
        StartCoroutine(MoveTo.Run(laser.transform, laserMovementDuration / 5 * 3, finalPosition, MoveTo.Movement.Lineal));

        // Smooth shoot / hit transition annimation
        yield return StartCoroutine(Utils.GetThis().WaitForSeconds(delayUntilFade));

        laser.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);

        // Initial delay to synchronize first frame appearance without delay
        yield return StartCoroutine(Utils.GetThis().WaitForSeconds(laserMovementDuration / 5 * 3 - delayUntilFade));

        // Immunity is checked again on arrival, and immune enemies end the laser here. Otherwise
        // the enemy receives this object and the name PapusLaserDidEnd, so a rename must be
        // matched there. Every laser has to produce exactly one end call for the counter to reach
        // zero.
        if (enemy.ImmuneToWarlockType(type))
        {
            if (enemy.status != Enemy.Status.Dying)
            {
                enemy.ShowAnimatedShield();
                AudioManager.PlaySound(SFX_enemy_shield, false, "SFX");
            }
            PapusLaserDidEnd();
        }
        else
        {
            enemy.PapusDestructionWithEndTarget(this.gameObject, "PapusLaserDidEnd");
        }

        // Last frames
        DelayDestroy.Run(laser, 0);
        particles.Stop();

        // Emission stops at arrival, but the particle object is kept 2.6 s longer so particles
        // already emitted can finish.
        yield return StartCoroutine(Utils.GetThis().WaitForSeconds(2.6f));

        DelayDestroy.Run(particles.gameObject, 0);
    }

    /// <summary>
    /// DidShoot runs only after the last laser ends; if the list was empty, PapusMoveArrowDidFinish
    /// finishes the shot itself.
    /// </summary>
    private void PapusLaserDidEnd()
    {
        papusActiveLasers_--;
        if (papusActiveLasers_ == 0)
        {
            PapusRemoveArrow();
            DidShoot();
        }
    }

    private void PapusLaserSound()
    {
        AudioManager.PlaySound(SFX_spell_bounce, false, "SFX");
    }

}
