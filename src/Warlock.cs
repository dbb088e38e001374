/*
 * Implements the shared behaviour of the warlock characters: static helpers map between the Type
 * enum, display names, power-data keys and per-type immunity flags read from config, and the
 * component drives a press-and-hold lifecycle. A press on an Inactive warlock is handed to
 * GameLayer; Update adds up hold time and calls Activate after the threshold, which resets
 * per-type state, spawns effects and starts the type's power (selector, arrow, slide, colour
 * cycling or menu). Holding an Active warlock cancels it the same way. Shoot spends soda and runs
 * the power coroutine, and both DidShoot and Cancel end in the Deactivate coroutine, which returns
 * status to Inactive. InitWithSpritePlist must run before PostInit, because PostInit reads
 * powerDictionary_ and the "warlock" child found there.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Warlock : MonoBehaviour
{
  

    /// <summary>
    /// Set to None by InitWithSpritePlist and chosen per instance afterwards; every per-type switch
    /// below branches on it.
    /// </summary>
    public Warlock.Type type;
    /// <summary>
    /// Inactive becomes Active in Activate, Shooting in Shoot, and Animating in Cancel or
    /// Deactivate, and goes back to Inactive at the end of Deactivate. OnTouchMage ignores all
    /// touches while Animating.
    /// </summary>
    public Warlock.Status status;
    /// <summary>
    /// Only the Elipha branches use it: loaded from "EnemiesForLevel"+level on activation and
    /// decreased by one on each shot.
    /// </summary>
    public int shotsRemaining;
    /// <summary>
    /// Resolved in PostInit and resumeSchedulerAndActions. Ogmios is fixed at 2, and a -1 from
    /// PlayerData becomes 1. It is appended to power-data keys, so level 2 reads "Range2" and
    /// "ManaCost2".
    /// </summary>
    public int level;
    public int range;
    /// <summary>
    /// Hold flag polled by Update; it is checked before canceling, so the cancel timer only
    /// advances while no activation hold is in progress.
    /// </summary>
    public bool activating;
    public bool canceling;
    /// <summary>
    /// Seconds accumulated by Update and reset to 0 by StartActivating and StartCanceling
    /// respectively.
    /// </summary>
    private float timeActivating_;
    private float timeCanceling_;
    /// <summary>
    /// Prefab instantiated as a child on each Activate and destroyed 0.5 s later.
    /// </summary>
    public GameObject external_circle;
    /// <summary>
    /// Parsed from the JSON asset in InitWithSpritePlist; it holds the Range, ManaCost,
    /// EnemiesForLevel, ChangeColorSpeedLevel and UseBlackScreen values read below.
    /// </summary>
    public Hashtable powerDictionary_;
    private GameObject chargingParticles;
    private GameObject activeParticles;
    private GameObject levelUpParticles_;
    private Transform levelUpIcon_;
    public bool tutorial;
    public static int kWarlockAmount = 6;
    /// <summary>
    /// Update compares with a strict greater-than, so at 60 fps activation fires after roughly 36
    /// to 37 frames of continuous hold.
    /// </summary>
    public static float kWarlockTimeToActivation = 0.6f;
    public static float kWarlockTimeToCancelation = 0.6f;
    public static float kWarlockAnimationFrameInterval = 0.08f;
    public static int kWarlockMinimumIdleWithoutBlink = 2;
    public static int kWarlockIdleWithoutBlinkVariation = 5;
    public static int kWarlockEliphaMinimumIdleWithoutBlink = 6;
    public static int kWarlockEliphaIdleWithoutBlinkVariation = 10;
    public static int kWarlockExtraArea = 22;
    /// <summary>
    /// CreateMagicCircle assigns it only when no "warlock_circle" child exists. StartCanceling and
    /// StopCanceling dereference it, so they rely on Activate having run first.
    /// </summary>
    private WarlockMagicCircle magicCircle;
    public WarlockSelector selector;
    /// <summary>
    /// Balloon shown when activatePower finds no enemy the power can affect. It is built once,
    /// reused, and nulled by RemoveAllEnemiesImmuneMessage.
    /// </summary>
    private Balloon allEmiesImmuneMessage_;
    public bool portalActivated;
    protected bool isFlipped_;
    public Transform warlock;
    /// <summary>
    /// True from Elipha's activation until its first shot. That first shot charges soda and lowers
    /// music, and DeactivatePower uses false as the sign that the music needs restoring.
    /// </summary>
    private bool eliphaFirstShot_;
    protected TextMesh eliphaLbShotsRemaining_;
    /// <summary>
    /// Both Giordano colour fields are reset to kColorNone in LoadWarlockUsage.
    /// </summary>
    protected Config.SpriteColor giordanoStopAtColor_;
    public Config.SpriteColor giordanoCurrentSelectedColor;
    protected Transform giordanoVortexAura;
    protected Transform giordanoVortex;
    /// <summary>
    /// Snapshot of GameLayer's soda count, taken when Ogmios activates.
    /// </summary>
    protected int currentSoda_;
    protected bool ogmiosFreeCost_;
    /// <summary>
    /// Reset to 0 on activation. shootPower uses it to choose the soda cost and the award check.
    /// </summary>
    public int ogmiosSelectedButton;
    protected OgmiosMenu ogmiosPowerMenu_;
    /// <summary>
    /// The Papus fields below are reset in LoadWarlockUsage: last column to -1, laser count to 0,
    /// width to 470.
    /// </summary>
    public int papusCurrentEnemyColumn;
    protected bool papusArrowStopped_;
    protected int papusLastEnemyColumn_;
    protected int papusActiveLasers_;
    protected Vector3 papusInitialLaserPosition_;
    protected float papusLaserWidth_;
    /// <summary>
    /// DoIdleAnimation and DoActivationAnimation look this up lazily from the "warlock" child.
    /// Selected, Deselected, DoBurntAnimation and DoCancelAnimationAndDeactivate use it without
    /// that check.
    /// </summary>
    public Animator warlock_animation;

    public AudioClip SFX_warlock_charge;
    public AudioClip SFX_warlock_ready;
    public AudioClip SFX_warlock_wait;
    public AudioClip SFX_enemy_xusked2;
    public AudioClip SFX_fire_paracelso;
    public AudioClip SFX_call_nostradamus;



    /// <summary>
    /// Re-reads immunitiesDict[name]["Color"] from config on every call; None and any unlisted
    /// value give false.
    /// </summary>
    public static bool ColorImmunityForWarlock(Warlock.Type warlockType)
    {
        switch (warlockType)
        {
            case Warlock.Type.Paracelso:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Paracelso", "Color");
            case Warlock.Type.Elipha:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Elipha", "Color");
            case Warlock.Type.Nostradamus:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Nostradamus", "Color");
            case Warlock.Type.Papus:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Papus", "Color");
            case Warlock.Type.Giordano:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Giordano", "Color");
            case Warlock.Type.Ogmios:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Ogmios", "Color");
            default:
                return false;
        }
    }

    /// <summary>
    /// Same lookup with the "Grey" key, except for Giordano: when the player's Giordano level is
    /// above 1 it reads "LevelUpGrey" instead. For example, level 2 reads LevelUpGrey, while level
    /// 1 or -1 reads Grey.
    /// </summary>
    public static bool GreyImmunityForWarlock(Warlock.Type warlockType)
    {
        switch (warlockType)
        {
            case Warlock.Type.Paracelso:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Paracelso", "Grey");
            case Warlock.Type.Elipha:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Elipha", "Grey");
            case Warlock.Type.Nostradamus:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Nostradamus", "Grey");
            case Warlock.Type.Papus:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Papus", "Grey");
            case Warlock.Type.Giordano:
                if (PlayerData.GetThis().LevelForWarlock(Warlock.Type.Giordano) > 1)
                {
                    return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Giordano", "LevelUpGrey");
                }
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Giordano", "Grey");
            case Warlock.Type.Ogmios:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Ogmios", "Grey");
            default:
                return false;
        }
    }

    /// <summary>
    /// Same pattern as the other immunity lookups, using the "White" key.
    /// </summary>
    public static bool WhiteImmunityForWarlock(Warlock.Type warlockType)
    {
        switch (warlockType)
        {
            case Warlock.Type.Paracelso:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Paracelso", "White");
            case Warlock.Type.Elipha:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Elipha", "White");
            case Warlock.Type.Nostradamus:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Nostradamus", "White");
            case Warlock.Type.Papus:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Papus", "White");
            case Warlock.Type.Giordano:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Giordano", "White");
            case Warlock.Type.Ogmios:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Ogmios", "White");
            default:
                return false;
        }
    }

    /// <summary>
    /// Same pattern, using the "Bomb" key.
    /// </summary>
    public static bool BombImmunityForWarlock(Warlock.Type warlockType)
    {
        switch (warlockType)
        {
            case Warlock.Type.Paracelso:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Paracelso", "Bomb");
            case Warlock.Type.Elipha:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Elipha", "Bomb");
            case Warlock.Type.Nostradamus:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Nostradamus", "Bomb");
            case Warlock.Type.Papus:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Papus", "Bomb");
            case Warlock.Type.Giordano:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Giordano", "Bomb");
            case Warlock.Type.Ogmios:
                return MJsonTools.GetBool(Config.GetThis().immunitiesDict, "Ogmios", "Bomb");
            default:
                return false;
        }
    }

    /// <summary>
    /// Case-insensitive, so "PAPUS" gives Papus. A null or empty string skips ToLower, matches no
    /// case and falls to None.
    /// </summary>
    public static Warlock.Type TypeForName(string warlockName)
    {
        if (!String.IsNullOrEmpty(warlockName))
        {
            warlockName = warlockName.ToLower();
        }
        switch (warlockName)
        {
            case "paracelso":
                return Warlock.Type.Paracelso;
            case "elipha":
                return Warlock.Type.Elipha;
            case "nostradamus":
                return Warlock.Type.Nostradamus;
            case "papus":
                return Warlock.Type.Papus;
            case "giordano":
                return Warlock.Type.Giordano;
            case "ogmios":
                return Warlock.Type.Ogmios;
            default:
                return Warlock.Type.None;
        }
    }

    /// <summary>
    /// Inverse of TypeForName for the six named types; None gives null, unlike WarlockNameForType,
    /// which returns "None".
    /// </summary>
    public static string NameForType(Warlock.Type warlockType)
    {
        switch (warlockType)
        {
            case Warlock.Type.Paracelso:
                return "Paracelso";
            case Warlock.Type.Elipha:
                return "Elipha";
            case Warlock.Type.Nostradamus:
                return "Nostradamus";
            case Warlock.Type.Papus:
                return "Papus";
            case Warlock.Type.Giordano:
                return "Giordano";
            case Warlock.Type.Ogmios:
                return "Ogmios";
            default:
                return null;
        }
    }

    /// <summary>
    /// Maps each type to its power key "warlock1" to "warlock6"; this numbering does not follow the
    /// enum's ordinal order. None gives null.
    /// </summary>
    public static string PowerNameForType(Warlock.Type warlockType)
    {
        switch (warlockType)
        {
            case Warlock.Type.Paracelso:
                return "warlock1";
            case Warlock.Type.Elipha:
                return "warlock2";
            case Warlock.Type.Nostradamus:
                return "warlock3";
            case Warlock.Type.Papus:
                return "warlock4";
            case Warlock.Type.Giordano:
                return "warlock5";
            case Warlock.Type.Ogmios:
                return "warlock6";
            default:
                return null;
        }
    }

    /// <summary>
    /// An unrecognised name becomes None, and WarlockForType then returns null.
    /// </summary>
    public static Warlock WarlockForName(string warlockName) {
        Warlock.Type power = Warlock.TypeForName(warlockName);
        return Warlock.WarlockForType(power);
    }

    /// <summary>
    /// Delegates to each subclass's static factory; None and unlisted values fall through and
    /// return null.
    /// </summary>
    public static Warlock WarlockForType(Warlock.Type warlockType) {
        Warlock result = null;
        switch (warlockType) {
            case Warlock.Type.Paracelso:
                return WarlockParacelso.Paracelso();

            case Warlock.Type.Elipha:
                return WarlockElipha.Elipha();

            case Warlock.Type.Nostradamus:
                return WarlockNostradamus.Nostradamus();

            case Warlock.Type.Papus:
                return WarlockPapus.Papus();

            case Warlock.Type.Giordano:
                return WarlockGiordano.Giordano();

            case Warlock.Type.Ogmios:
                return WarlockOgmios.Ogmios();
        }
        return result;
    }

    public virtual void Init() { }

    /// <summary>
    /// Like NameForType, but any value without a case, None included, yields the string "None"
    /// instead of null.
    /// </summary>
    public static string WarlockNameForType(Warlock.Type type)
    {
        switch (type)
        {
            case Warlock.Type.None:
                return "None";

            case Warlock.Type.Paracelso:
                return "Paracelso";

            case Warlock.Type.Elipha:
                return "Elipha";

            case Warlock.Type.Nostradamus:
                return "Nostradamus";

            case Warlock.Type.Papus:
                return "Papus";

            case Warlock.Type.Giordano:
                return "Giordano";

            case Warlock.Type.Ogmios:
                return "Ogmios";

        }

        return "None";
    }

    public static Warlock WarlockForAvatar(int avatarID, Warlock.Type power, int level, Vector3 position)
    {
        return WarlockAvatar.avatarWithID(avatarID, power, level, position);
    }

    /// <summary>
    /// Resources.Load returns null when the asset is missing, so reading .text then throws. Every
    /// lifecycle field is reset here, including type to None, so the caller has to set type after
    /// this call and before PostInit.
    /// </summary>
    public void InitWithSpritePlist(string spritePlist, string powerPlist)
    {
        string text = ((TextAsset)Resources.Load("data/Warlocks/" + powerPlist, typeof(TextAsset))).text;
        this.powerDictionary_ = MJsonTools.hashtableFromJson(text);
        this.isFlipped_ = false;
        this.type = Warlock.Type.None;
        this.status = Warlock.Status.Inactive;
        this.shotsRemaining = 0;
        this.chargingParticles = null;
        this.activeParticles = null;
        this.levelUpParticles_ = null;
        this.magicCircle = null;
        this.activating = false;
        this.canceling = false;
        this.timeActivating_ = 0f;
        this.timeCanceling_ = 0f;
        this.selector = null;
        this.allEmiesImmuneMessage_ = null;
        this.portalActivated = false;
        this.ogmiosFreeCost_ = false;

        // Both listeners ignore the touch position; they forward only the flag.
        InputManager.GetThis().AddTouchListener(base.gameObject, delegate (bool touch, Vector2 pos)
        {
            this.OnTouchMage(touch);
        });
        InputManager.GetThis().AddCancelListener(base.gameObject, delegate (bool cancel, Vector2 pos)
        {
            this.OnCancelTouchMage(cancel);
        });
        // The animated body is the child named "warlock"; the level-up icon, Giordano's float
        // effect and the lazy animator lookup all depend on it.
        this.warlock = base.transform.Find("warlock");
    }

    /// <summary>
    /// Acts only when called with false. In that case it abandons any pending activation or cancel
    /// hold, just as a release does in OnTouchMage.
    /// </summary>
    private void OnCancelTouchMage(bool touch)
    {
        if (touch) {
            return;
        }
        if (this.activating)
        {
            this.StopActivating();
        }
        if (this.canceling)
        {
            this.StopCanceling(true);
        }
    }

    /// <summary>
    /// A press on an Inactive warlock is handed to GameLayer rather than starting activation
    /// directly. A press in any other non-animating state tries StartCanceling, which acts only
    /// when status is Active, so a press while Shooting does nothing. Releasing stops whichever
    /// hold is pending.
    /// </summary>
    public void OnTouchMage(bool touch) {
        if (this.status == Warlock.Status.Animating)
        {
            return;
        }
        if (touch)
        {
            if (this.status == Warlock.Status.Inactive)
            {
                GameLayer.GetThis().startActivatingWarlock(this);
                return;
            }
            if (!this.tutorial)
            {
                this.StartCanceling();
            }
        } else {
            if (this.activating) {
                this.StopActivating();
            }
            if (this.canceling) {
                this.StopCanceling(true);
            }
        }
    }

    /// <summary>
    /// The Deactivate coroutine started at the end holds status at Animating for 0.5 s, so touches
    /// are ignored during that time. It then sets Inactive and notifies GameLayer.
    /// </summary>
    public void PostInit()
    {
        if (Warlock.Type.Ogmios == this.type)
        {
            this.level = 2;
        }
        else
        {
            this.level = PlayerData.GetThis().LevelForWarlock(this.type);
            if (this.level == -1)
            {
                this.level = 1;
            }
        }
        // For example, at level 2 this reads the "Range2" entry of the power dictionary.
        this.range = MJsonTools.GetInt(this.powerDictionary_, "Range" + this.level);
        this.addLevelUpIndicator();
        base.StartCoroutine(Deactivate());
    }

    private void dealloc()
    {
        this.UnloadWarlockUsage();
        this.powerDictionary_ = null;
        this.dealloc();
    }

    /// <summary>
    /// Only the level-up icon is tinted here; overrides can tint the rest.
    /// </summary>
    public virtual void SetColor(Color color)
    {
        if (this.levelUpIcon_ != null)
        {
            this.levelUpIcon_.GetComponent<SpriteRenderer>().color = color;
        }
    }

    /// <summary>
    /// Only the level-up particle system is stopped; no other effects are paused.
    /// </summary>
    public void pauseSchedulerAndActions() {
        if (this.levelUpParticles_ != null)
        {
            this.levelUpParticles_.GetComponent<ParticleSystem>().Stop();
        }
    }

    /// <summary>
    /// Recomputes level with the same rules as PostInit, so a level change in PlayerData since then
    /// shows up in the icon and particles added next.
    /// </summary>
    public void resumeSchedulerAndActions()
    {
        if (Warlock.Type.Ogmios == this.type)
        {
            this.level = 2;
        }
        else
        {
            this.level = PlayerData.GetThis().LevelForWarlock(this.type);
            if (this.level == -1)
            {
                this.level = 1;
            }
        }
        this.AddLevelUpParticles();
        if (this.levelUpParticles_ != null)
        {
            this.levelUpParticles_.GetComponent<ParticleSystem>().Play();
        }
        this.DoIdleAnimation();
    }

    /// <summary>
    /// At level 2 or higher it reuses an existing "leveled_up_icon" child or takes one from the
    /// cache, and starts it floating. Below level 2 it destroys whichever icon exists.
    /// </summary>
    private void addLevelUpIndicator()
    {
        if (this.level >= 2)
        {
            if (this.warlock.Find("leveled_up_icon") != null)
            {
                this.levelUpIcon_ = this.warlock.Find("leveled_up_icon");
            }
            else
            {
                this.levelUpIcon_ = CacheManager.GetThis().GetFromCache("leveled_up_icon", "Objects").transform;
            }
            this.levelUpIcon_.parent = this.warlock;
            this.levelUpIcon_.localPosition = new Vector3(-80f, 80f, -1f);
            // StopAllCoroutines halts every coroutine this component has started, for example a
            // running Deactivate or shootPower, before the float starts.
            StopAllCoroutines();
            StartCoroutine(Floating.GetThis().Run(this.levelUpIcon_, 0.2f, 10f, 5f));
        }
        else if (this.levelUpIcon_ != null)
        {
            DelayDestroy.Run(this.levelUpIcon_.gameObject, 0f);
        }
        else if (this.warlock.Find("leveled_up_icon") != null)
        {
            DelayDestroy.Run(this.warlock.Find("leveled_up_icon").gameObject, 0f);
        }
    }

    /// <summary>
    /// Reuses an existing "warlock_level_up" child when there is one, so repeated resumes do not
    /// stack particle systems.
    /// </summary>
    public void AddLevelUpParticles() {
        this.addLevelUpIndicator();
        if (this.level >= 2) {
            Transform existingLevelUp = base.transform.Find("warlock_level_up");
            if (existingLevelUp == null)
            {
                this.levelUpParticles_ = CacheManager.GetThis().GetFromCache("warlock_level_up", "particles");
                this.levelUpParticles_.transform.parent = base.transform;
                this.levelUpParticles_.transform.localPosition = Vector3.forward;
            }
            else {
                this.levelUpParticles_ = existingLevelUp.gameObject;
            }
        }
    }

    /// <summary>
    /// Called by Activate just before activatePower, so each activation starts from clean per-type
    /// state. Paracelso and Nostradamus have nothing to reset.
    /// </summary>
    public void LoadWarlockUsage()
    {
        switch (this.type)
        {
            case Warlock.Type.Elipha:
                this.eliphaFirstShot_ = false;
                this.eliphaLbShotsRemaining_ = null;
                return;

            case Warlock.Type.Papus:
                this.papusLastEnemyColumn_ = -1;
                this.papusArrowStopped_ = false;
                this.papusInitialLaserPosition_ = Vector3.zero;
                this.papusLaserWidth_ = 470f;
                this.papusActiveLasers_ = 0;
                return;

            case Warlock.Type.Giordano:
                this.giordanoCurrentSelectedColor = Config.SpriteColor.kColorNone;
                this.giordanoStopAtColor_ = Config.SpriteColor.kColorNone;
                return;

            case Warlock.Type.Ogmios:
                this.ogmiosSelectedButton = 0;
                break;
            default:
                return;
        }
    }

    /// <summary>
    /// Only Nostradamus has anything to tear down; Deactivate calls this after its wait.
    /// </summary>
    public void UnloadWarlockUsage()
    {
        if (this.type == Warlock.Type.Nostradamus)
        {
            this.NostradamusRemoveSlide();
        }
    }

    public void Selected()
    {
        this.warlock_animation.Play("selected");
    }
    public void Deselected()
    {
        this.warlock_animation.Play("no_selected");
    }

    /// <summary>
    /// Activate clears activating, so it fires only once per hold. After Cancel the cancel timer is
    /// zeroed; when status was not Active, Cancel leaves canceling set, and the timer starts
    /// counting again.
    /// </summary>
    private void Update()
    {
        if (this.activating)
        {
            this.timeActivating_ += Time.deltaTime;
            if (this.timeActivating_ > Warlock.kWarlockTimeToActivation)
            {
                this.Activate();
                return;
            }
        }
        else if (this.canceling)
        {
            this.timeCanceling_ += Time.deltaTime;
            if (this.timeCanceling_ > Warlock.kWarlockTimeToCancelation)
            {
                this.Cancel();
                this.timeCanceling_ = 0f;
            }
        }
    }

    /// <summary>
    /// Reuses any existing "warlock_circle" child; otherwise it builds a type-specific circle just
    /// behind the warlock at local z 2.
    /// </summary>
    public void CreateMagicCircle()
    {
        Transform existingCircle = base.transform.Find("warlock_circle");
        if (existingCircle == null)
        {
            this.magicCircle = WarlockMagicCircle.WarlockMagicCircleWithType(this.type);
            this.magicCircle.transform.parent = base.transform;
            this.magicCircle.transform.localPosition = new Vector3(0f, 0f, 2f);
        }
    }

    /// <summary>
    /// Giordano's idle float is stopped while charging, and StopActivating or DeactivatePower
    /// restore it through prepareWarlock. The charge particles are reused when a "warlock_charge"
    /// child is already present.
    /// </summary>
    public void StartActivating()
    {
        this.activating = true;
        this.timeActivating_ = 0f;
        if (Warlock.Type.Giordano == this.type)
        {
            Floating.GetThis().StopEffect(base.transform.Find("warlock"));
        }
        AudioManager.PlaySound(this.SFX_warlock_charge, false, "SFX");
        if (base.transform.Find("warlock_charge") != null)
        {
            this.chargingParticles = base.transform.Find("warlock_charge").gameObject;
            return;
        }
        this.chargingParticles = CacheManager.GetThis().GetFromCache("warlock_charge", "particles");
        this.chargingParticles.transform.parent = base.transform;
        this.chargingParticles.transform.localPosition = new Vector3(0f, 0f, 1f);
    }

    /// <summary>
    /// The guard makes repeated releases harmless; the particles are removed only while a hold is
    /// actually in progress.
    /// </summary>
    public void StopActivating()
    {
        if (this.activating)
        {
            this.activating = false;
            this.RemoveActivatingParticles();
            if (Warlock.Type.Giordano == this.type)
            {
                this.prepareWarlock();
            }
        }
    }

    /// <summary>
    /// Relies on chargingParticles having been set by StartActivating, which is why callers invoke
    /// it only after an activation hold.
    /// </summary>
    public void RemoveActivatingParticles()
    {
        this.chargingParticles.GetComponent<ParticleSystem>().Stop();
        DelayDestroy.Run(this.chargingParticles, 0f);
    }

    /// <summary>
    /// Stops the looping wait sound that Activate starts and hides the magic circle.
    /// </summary>
    protected void RemoveActiveEffects()
    {
        AudioManager.StopLoopedSound(this.SFX_warlock_wait);
        if (this.magicCircle != null)
        {
            this.magicCircle.Hide();
        }
    }

    /// <summary>
    /// Status becomes Active and activating is cleared first, so Update stops counting.
    /// LoadWarlockUsage must precede activatePower, because activatePower writes into the same
    /// fields; for Elipha, eliphaFirstShot_ is reset to false and then set to true.
    /// </summary>
    public void Activate()
    {
        this.status = Warlock.Status.Active;
        this.activating = false;
        this.LoadWarlockUsage();
        GameLayer gameLayer = GameLayer.GetThis();
        gameLayer.warlockDidActivate();
        EnemyGrid.GetThis().inmunityOpacityEnemiesForWarlock(this.type);
        this.RemoveActivatingParticles();
        this.DoActivationAnimation();
        AudioManager.PlaySound(this.SFX_warlock_ready, false, "SFX");
        AudioManager.PlaySound(this.SFX_warlock_wait, true, "SFX");
        this.CreateMagicCircle();
        this.magicCircle.ActivateCircle();
        GameObject externalCircle = UnityEngine.Object.Instantiate<GameObject>(this.external_circle);
        externalCircle.transform.parent = base.transform;
        externalCircle.transform.localPosition = new Vector3(0f, 0f, 2f);
        DelayDestroy.Run(externalCircle, 0.5f);
        // When a "warlock_selected" child already exists, no new particles are fetched, and
        // activeParticles keeps whatever it held before.
        Transform existingSelected = base.transform.Find("warlock_selected");
        if (existingSelected == null)
        {
            this.activeParticles = CacheManager.GetThis().GetFromCache("warlock_selected", "particles");
            this.activeParticles.transform.parent = base.transform;
            this.activeParticles.transform.localPosition = new Vector3(0f, 0f, 1f);
        }
        this.activatePower();
    }

    /// <summary>
    /// Paracelso, Elipha and Giordano first ask EnemyGrid whether any enemy can be affected. If
    /// none can, they show the immune balloon and start no input mode, and the warlock stays Active
    /// until a cancel hold. Papus and Nostradamus skip that check.
    /// </summary>
    private void activatePower()
    {
        switch (this.type)
        {
            case Warlock.Type.Paracelso:
                if (EnemyGrid.GetThis().enemiesAvailableForWarlock(this.type))
                {
                    this.CreateSelector();
                    GameLayer.GetThis().startWaitingForTouch("selector");
                }
                else
                {
                    this.createAllEnemiesImmuneMessage();
                }
                return;

            case Warlock.Type.Elipha:
                if (EnemyGrid.GetThis().enemiesAvailableForWarlock(this.type))
                {
                    this.shotsRemaining = MJsonTools.GetInt(this.powerDictionary_, "EnemiesForLevel" + this.level);
                    this.eliphaFirstShot_ = true;
                    this.EliphaCreateShotsIndicator();
                    this.EliphaShowShotsIndicator();
                    this.CreateSelector();
                    GameLayer.GetThis().startWaitingForTouch("selector");
                    return;
                }
                this.createAllEnemiesImmuneMessage();
                return;

            case Warlock.Type.Papus:
                this.PapusCreateArrow();
                GameLayer.GetThis().startWaitingForTouch("shoot");
                return;

            case Warlock.Type.Nostradamus:
                StartCoroutine(this.NostradamusAddSlide());
                GameLayer.GetThis().startWaitingForTouch("slider");
                return;

            case Warlock.Type.Giordano:
                if (EnemyGrid.GetThis().enemiesAvailableForWarlock(this.type))
                {
                    GameLayer.GetThis().startWaitingForTouch("shoot");
                    this.giordanoCurrentSelectedColor = Config.GetThis().kFirstColor;
                    this.GiordanoChangeSelectedColorWithFadeDuration(0.1f);
                    base.GetComponent<WarlockGiordano>().onlyOneCOlor = false;
                    // The colour-change interval comes from "ChangeColorSpeedLevel"+level with a
                    // default of 0. Cancel and DeactivatePower stop this repetition through
                    // CancelInvoke and prepareWarlock.
                    base.InvokeRepeating("GiordanoChangeSelectedColor", 0f, MJsonTools.GetFloat(this.powerDictionary_, "ChangeColorSpeedLevel" + this.level, 0f));
                    return;
                }
                this.createAllEnemiesImmuneMessage();
                return;

            case Warlock.Type.Ogmios:
                this.currentSoda_ = GameLayer.GetThis().getCurrentSoda();
                this.OgmiosShowMenu();
                GameLayer.GetThis().startWaitingForOgmiosMenu();
                break;

            default:
                return;
        }
    }

    /// <summary>
    /// The balloon is built hidden only on the first call; every call then shows it.
    /// </summary>
    protected void createAllEnemiesImmuneMessage()
    {
        if (this.allEmiesImmuneMessage_ == null)
        {
            this.allEmiesImmuneMessage_ = Balloon.CreateBalloon(Balloon.Type.Middle, false, string.Empty);
            this.allEmiesImmuneMessage_.transform.parent = base.transform;
            this.allEmiesImmuneMessage_.transform.localPosition = new Vector3(530f, 55f, 0f);
            PositionUtilities.SetZ(this.allEmiesImmuneMessage_.transform, -100f, true);
            this.allEmiesImmuneMessage_.SetText(TextUtilities.WrapText(Balloon.maxTextWidth, this.allEmiesImmuneMessage_.textMesh, StringResources.GetThis().GetString("Warlock_NotPossible", string.Empty)));
            this.allEmiesImmuneMessage_.Hide(true);
        }
        this.allEmiesImmuneMessage_.Show(false, false);
    }

    /// <summary>
    /// The 0.2 s destroy delay leaves time for Hide to take effect. Clearing the field makes the
    /// next create build a fresh balloon.
    /// </summary>
    private void RemoveAllEnemiesImmuneMessage()
    {
        if (this.allEmiesImmuneMessage_ != null)
        {
            this.allEmiesImmuneMessage_.Hide();
            DelayDestroy.Run(this.allEmiesImmuneMessage_.gameObject, 0.2f);
            this.allEmiesImmuneMessage_ = null;
        }
    }

    /// <summary>
    /// Runs outside the normal lifecycle: status, the activating and canceling flags, and GameLayer
    /// are left untouched. Only portalActivated and visuals change, and the cached circle rotates
    /// endlessly, while its "magic_circle0" child is removed after 0.6 s.
    /// </summary>
    public void ActivateForFinalStage()
    {
        this.portalActivated = true;

        this.DoActivationAnimation();
        GameObject magic_circle = CacheManager.GetThis().GetFromCache("magic_circle", "objects");
        magic_circle.transform.parent = base.transform;
        magic_circle.transform.localPosition = Vector3.forward;
        magic_circle.transform.Find("magic_circle").localScale = new Vector3(0.5f, 0.5f, 1f);
        magic_circle.transform.localScale = Vector3.one;
        base.StartCoroutine(RotateBy.ForEverRun(magic_circle.transform, 10f, 360f));
        DelayDestroy.Run(magic_circle.transform.Find("magic_circle0").gameObject, 0.6f);
    }

    public void DoBurntAnimation()
    {
        this.warlock_animation.Play("burnt");
        AudioManager.PlaySound(this.SFX_enemy_xusked2, false, "SFX");
    }

    public virtual void DoIdleAnimation()
    {
        if (this.warlock_animation == null)
        {
            this.warlock_animation = base.transform.Find("warlock").GetComponent<Animator>();
        }
        this.warlock_animation.Play("idle");
    }

    public virtual void DoActivationAnimation()
    {
        if (this.warlock_animation == null)
        {
            this.warlock_animation = base.transform.Find("warlock").GetComponent<Animator>();
        }
        this.warlock_animation.Play("activation");
    }

    /// <summary>
    /// Status stays Animating for the 0.5 s wait, which blocks touches. Per-type usage is unloaded
    /// only after that wait. The GameLayer notification is skipped when no instance is returned.
    /// </summary>
    public IEnumerator Deactivate() {
        this.status = Warlock.Status.Animating;
        this.DeactivatePower();
        if (this.activeParticles != null)
        {
            this.activeParticles.GetComponent<ParticleSystem>().Stop();
            DelayDestroy.Run(this.activeParticles, 0f);
        }
        this.DoIdleAnimation();
        this.RemoveActiveEffects();
        yield return base.StartCoroutine(Utils.GetThis().WaitForSeconds(0.5f));
        this.UnloadWarlockUsage();
        this.canceling = false;
        this.status = Warlock.Status.Inactive;
        if (GameLayer.GetThis() != null) {
            GameLayer.GetThis().WarlockDeactivate();
        }
    }

    /// <summary>
    /// Elipha restores music only if a shot lowered it, meaning eliphaFirstShot_ is already false.
    /// Giordano restores its pre-activation pose through prepareWarlock.
    /// </summary>
    private void DeactivatePower()
    {
        switch (this.type)
        {
            case Warlock.Type.Paracelso:
                this.RemoveAllEnemiesImmuneMessage();
                return;

            case Warlock.Type.Elipha:
                this.RemoveAllEnemiesImmuneMessage();
                if (!this.eliphaFirstShot_)
                {
                    AudioManager.SetAudioCategoryValue("Music", 0.7f);
                }
                this.EliphaHideShotsIndicator();
                return;

            case Warlock.Type.Giordano:
                this.prepareWarlock();
                this.RemoveAllEnemiesImmuneMessage();
                return;
            default:
                return;
        }
    }

    /// <summary>
    /// Paracelso and Elipha need at least one selected enemy, or the call returns with status
    /// unchanged. Setting Shooting before the coroutine means a press can no longer start a cancel,
    /// since StartCanceling needs Active.
    /// </summary>
    public virtual void Shoot()
    {
        if ((this.type == Warlock.Type.Paracelso || this.type == Warlock.Type.Elipha) && EnemyGrid.GetThis().selectedEnemies.Count <= 0)
        {
            return;
        }

        GameLayer.GetThis().WarlockShootDidStart();
        this.status = Warlock.Status.Shooting;
        StartCoroutine(this.shootPower());
    }

    /// <summary>
    /// Music drops to 0.35 for every type except Elipha, which lowers it only on its first shot.
    /// Soda is taken by adding a negative amount unless the mode is FullUnlock.
    /// </summary>
    private IEnumerator shootPower()
    {
        if (this.type != Warlock.Type.Elipha)
        {
            AudioManager.SetAudioCategoryValue("Music", 0.35f);
        }
        switch (this.type)
        {
            case Warlock.Type.Paracelso:
                if (MJsonTools.GetBool(this.powerDictionary_, "UseBlackScreen", false))
                {
                    GameLayer.GetThis().tintScreenToBlack();
                }
                this.selector.Disable();
                this.RemoveActiveEffects();
                AudioManager.PlaySound(this.SFX_fire_paracelso, false, "SFX");
                if (PlayerData.mode != PlayerData.Mode.FullUnlock)
                {
                    GameLayer.GetThis().currentTurnGamePlayerData_.AddSodaBottles(-this.ManaCost());
                }
                StartCoroutine(this.ParacelsoAddSnow());
                StartCoroutine(this.ParacelsoEnemyGridFreezeEnemies());
                break;
            case Warlock.Type.Elipha:
                // If EnemiesForLevel2 were 3, three shots would each consume one and destroy
                // enemies, but only the first would charge ManaCost. Once the count is 0, further
                // calls do nothing in this branch.
                if (this.shotsRemaining > 0)
                {
                    if (this.eliphaFirstShot_)
                    {
                        AudioManager.SetAudioCategoryValue("Music", 0.35f);
                        if (PlayerData.mode != PlayerData.Mode.FullUnlock)
                        {
                            GameLayer.GetThis().currentTurnGamePlayerData_.AddSodaBottles(-this.ManaCost());
                        }
                        this.eliphaFirstShot_ = false;
                    }
                    this.shotsRemaining--;
                    this.EliphaEnemyGridDestruction();
                }
                break;
            case Warlock.Type.Papus:
                this.RemoveActiveEffects();
                if (PlayerData.mode != PlayerData.Mode.FullUnlock)
                {
                    GameLayer.GetThis().currentTurnGamePlayerData_.AddSodaBottles(-this.ManaCost());
                }
                StartCoroutine(this.PapusStopArrow());
                break;
            case Warlock.Type.Nostradamus:
                this.RemoveActiveEffects();
                GameLayer.GetThis().stopWaitingForSlide();
                this.NostradamusRemoveSlide();
                if (PlayerData.mode != PlayerData.Mode.FullUnlock)
                {
                    GameLayer.GetThis().currentTurnGamePlayerData_.AddSodaBottles(-this.ManaCost());
                }
                AudioManager.PlaySound(this.SFX_call_nostradamus, false, "SFX");
                // The delay before the robot enters is the
                // "DelayBeetweenStaffActivationAndBigRobot" entry, spelled as shown, and defaults
                // to 0 seconds.
                yield return base.StartCoroutine(Utils.GetThis().WaitForSeconds(MJsonTools.GetFloat(this.powerDictionary_, "DelayBeetweenStaffActivationAndBigRobot", 0f)));
                this.NostradamusRobotEnter();
                break;
            case Warlock.Type.Giordano:
                this.RemoveActiveEffects();
                if (PlayerData.mode != PlayerData.Mode.FullUnlock)
                {
                    GameLayer.GetThis().currentTurnGamePlayerData_.AddSodaBottles(-this.ManaCost());
                }
                this.GiordanoStopChangingColor();
                break;
            case Warlock.Type.Ogmios:
                // Ogmios charges by selected button through OgmiosSodaNeededForLevel rather than
                // ManaCost. The award unlock needs button 3 and a non-zero cost for it.
                GameLayer.GetThis().warlockOgmiosSelection(0);
                this.RemoveActiveEffects();
                if (MJsonTools.GetBool(this.powerDictionary_, "UseBlackScreen", false))
                {
                    GameLayer.GetThis().tintScreenToBlack();
                }
                GameLayer.GetThis().stopWaitingForOgmiosMenu();
                DelayDestroy.Run(this.ogmiosPowerMenu_.gameObject, 0f);
                if (this.ogmiosSelectedButton == 3 && this.OgmiosSodaNeededForLevel(this.ogmiosSelectedButton) != 0)
                {
                    PlayerData.GetThis().UnlockAward(14);
                }
                if (PlayerData.mode != PlayerData.Mode.FullUnlock)
                {
                    GameLayer.GetThis().currentTurnGamePlayerData_.AddSodaBottles(-this.OgmiosSodaNeededForLevel(this.ogmiosSelectedButton));
                }
                this.OgmiosDestroyEnemies();
                break;
        }
    }

    /// <summary>
    /// Base behaviour is the common wrap-up; an override that replaces it would need to call
    /// generalDidShoot itself to reach Deactivate.
    /// </summary>
    public virtual void DidShoot()
    {
        this.generalDidShoot();
    }

    /// <summary>
    /// Pairs with the tintScreenToBlack calls made in shootPower when UseBlackScreen is set.
    /// </summary>
    private void generalDidShootPower()
    {
        if (MJsonTools.GetBool(this.powerDictionary_, "UseBlackScreen", false))
        {
            GameLayer.GetThis().tintBackScreen();
        }
    }
    /// <summary>
    /// Restores the screen, enemy opacity, 0.7 music and selection first. It then asks GameLayer
    /// for a cascade check that targets DidShootEnd on this object, stops touch waiting and
    /// deactivates.
    /// </summary>
    protected void generalDidShoot()
    {
        this.generalDidShootPower();
        EnemyGrid.GetThis().finishInmunityOpacity();
        AudioManager.SetAudioCategoryValue("Music", 0.7f);
        GameLayer.GetThis().enemyGrid.UnselectAllEnemies();
        GameLayer.GetThis().CheckCascadeWithEndTarget(base.gameObject, "DidShootEnd");
        GameLayer.GetThis().stopWaitingForTouch();
        StartCoroutine(this.Deactivate());
    }

    /// <summary>
    /// Always reports the shot as the last one.
    /// </summary>
    public void DidShootEnd()
    {
        GameLayer.GetThis().WarlockDidShootWithIsLastShoot(true);
    }

    /// <summary>
    /// Only an Active warlock can begin canceling. The circle shrinks while Update counts toward
    /// Cancel, and StopCanceling shows it again if the hold ends early.
    /// </summary>
    public void StartCanceling()
    {
        if (this.status == Warlock.Status.Active)
        {
            this.canceling = true;
            this.magicCircle.StartScalingDown();
            this.timeCanceling_ = 0f;
        }
    }

    /// <summary>
    /// Also ignored once status is Inactive, so a late release after deactivation does not show the
    /// circle again.
    /// </summary>
    public void StopCanceling(bool cancel = true)
    {
        if (this.canceling && this.status != Warlock.Status.Inactive)
        {
            this.canceling = false;
            this.magicCircle.Show();
        }
    }

    /// <summary>
    /// Only acts while Active. Status goes to Animating at once, so touches are blocked through the
    /// roughly 0.36 s cancel animation and the 0.5 s Deactivate wait.
    /// </summary>
    public virtual void Cancel()
    {
        if (this.status == Warlock.Status.Active)
        {
            this.status = Warlock.Status.Animating;
            this.canceling = false;
            this.cancelPower();
            GameLayer.GetThis().warlockDidCancel(this);
            this.RemoveSelector();
            EnemyGrid.GetThis().finishInmunityOpacity();
            StartCoroutine(this.DoCancelAnimationAndDeactivate());
        }
    }

    /// <summary>
    /// Paracelso and Elipha have no case here, because their selector is removed by RemoveSelector
    /// in Cancel. Papus and Giordano must stop their repeating invokes, or those would keep firing
    /// after cancel.
    /// </summary>
    private void cancelPower()
    {
        switch (this.type)
        {
            case Warlock.Type.Papus:
                base.CancelInvoke("PapusMoveArrow");
                this.PapusRemoveArrow();
                return;

            case Warlock.Type.Nostradamus:
                this.NostradamusRemoveSlide();
                return;

            case Warlock.Type.Giordano:
                base.CancelInvoke("GiordanoChangeSelectedColor");
                EnemyGrid.GetThis().UnselectAllEnemies();
                EnemyGrid.GetThis().UnselectAllEnemies();
                this.GiordanoRemoveAllSelectorsWithFadeDuration(0.1f);
                return;

            case Warlock.Type.Ogmios:
                DelayDestroy.Run(this.ogmiosPowerMenu_.gameObject, 0f);
                GameLayer.GetThis().warlockOgmiosSelection(0);
                GameLayer.GetThis().stopWaitingForOgmiosMenu();
                return;
        }
    }

    /// <summary>
    /// Plays the cancel animation for 0.36 s before starting Deactivate.
    /// </summary>
    private IEnumerator DoCancelAnimationAndDeactivate()
    {
       
        this.warlock_animation.Play("cancelation");
        yield return base.StartCoroutine(Utils.GetThis().WaitForSeconds(0.36f));
        base.StartCoroutine(this.Deactivate());
        GameLayer.GetThis().stopWaitingForTouch();
    }

    /// <summary>
    /// The key is "ManaCost"+level, so a level 3 Paracelso reads ManaCost3. Ogmios always reads
    /// ManaCost1 even though its level is fixed at 2.
    /// </summary>
    public int ManaCost()
    {
        if (this.type != Warlock.Type.Ogmios)
        {
            return MJsonTools.GetInt(this.powerDictionary_, "ManaCost" + this.level);
        }
        return MJsonTools.GetInt(this.powerDictionary_, "ManaCost1");
    }

    /// <summary>
    /// Keeps the selector's x and y and sets its z from the enemy grid's maximum z minus the
    /// selector offset.
    /// </summary>
    public void CreateSelector()
    {
        this.selector = WarlockSelector.SelectorWithWarlock(this);
        this.selector.transform.position = new Vector3(this.selector.transform.position.x, this.selector.transform.position.y, (float)(EnemyGrid.GetThis().zMaxEnemyZOrder - GameLayer.kZGameWarlockSelector));
        this.selector.Enable();
    }

    /// <summary>
    /// Removal runs as a coroutine, and the selector field is not cleared afterwards.
    /// </summary>
    public void RemoveSelector() {
        if (this.selector != null)
        {
            base.StartCoroutine(this.selector.Remove());
        }
    }

    /// <summary>
    /// Empty defaults for the per-type hooks; a subclass that does not override one does nothing at
    /// that step.
    /// </summary>
    protected virtual void EliphaCreateShotsIndicator() { }
    protected virtual void EliphaShowShotsIndicator() { }
    protected virtual void EliphaHideShotsIndicator() { }
    protected virtual void EliphaEnemyGridDestruction() { }
    public virtual void ShootGiordanoWithColor(Config.SpriteColor spriteColor) { }
    protected virtual void GiordanoChangeSelectedColor() { }
    protected virtual void prepareWarlock() { }
    protected virtual void GiordanoChangeSelectedColorWithFadeDuration(float fadeDuration) { }
    protected virtual void GiordanoStopChangingColor() { }
    protected virtual void GiordanoRemoveAllSelectorsWithFadeDuration(float fadeDuration) { }
    /// <summary>
    /// Default waits zero seconds, so the yield in activatePower completes without a slide.
    /// </summary>
    public virtual IEnumerator NostradamusAddSlide() {
        yield return base.StartCoroutine(Utils.GetThis().WaitForSeconds(0f));
    }
    public virtual void NostradamusRemoveSlide() { }
    public virtual void NostradamusUpdateSlidePosition(float position) { }
    public virtual void NostradamusRobotEnter() { }
    public virtual void ShootOgmiosWithButton(int button) { }
    protected virtual void OgmiosShowMenu() { }
    /// <summary>
    /// With the base value of 0, an Ogmios shot costs no soda and the award check in shootPower
    /// cannot pass unless this is overridden.
    /// </summary>
    protected virtual int OgmiosSodaNeededForLevel(int level)
    {
        return 0;
    }
    protected virtual void OgmiosDestroyEnemies() { }
    public virtual void OgmiosFreeCost() { }
    public virtual void SelectEnemies(int level) { }
    public virtual void ShootPapusWithColumn(int column) { }
    public virtual void PapusCreateArrow() { }
    public virtual IEnumerator PapusStopArrow()
    {
        yield return base.StartCoroutine(Utils.GetThis().WaitForSeconds(0f));
    }

    public virtual void PapusRemoveArrow() { }
    public virtual void PapusCreateEyeFlash() { }
    protected virtual IEnumerator ParacelsoAddSnow()
    {
        yield return base.StartCoroutine(Utils.GetThis().WaitForSeconds(0f));
    }
    protected virtual IEnumerator ParacelsoEnemyGridFreezeEnemies()
    {
        yield return base.StartCoroutine(Utils.GetThis().WaitForSeconds(0f));
    }

    /// <summary>
    /// The ordinal order differs from the power key numbering, where Paracelso is warlock1, and
    /// None sits apart at 100. Code should go through the switch helpers rather than casting to
    /// int.
    /// </summary>
    public enum Type
    {
        Elipha,
        Giordano,
        Nostradamus,
        Paracelso,
        Papus,
        Ogmios,
        None = 100
    }

    /// <summary>
    /// Inactive accepts activation presses, Active accepts cancel holds, Animating ignores touches,
    /// and Shooting ignores cancel presses until DidShoot deactivates.
    /// </summary>
    public enum Status
    {
        Inactive,
        Active,
        Animating,
        Shooting
    }
}
