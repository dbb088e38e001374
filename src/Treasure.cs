/*
 * Drives one collectible coin or mana bottle from spawn to collection. Init sets its value,
 * animation and particle colors, hooks a touch listener when pickable, and with float drop starts
 * DropOut. DropOut plays a drop sound, arcs the object outward by latitude and leaves it floating.
 * Outside the tutorial, pickable drops that are not picked then fade away through Disappear and
 * TreasureLayer.WillRemoveTreasure. PickTreasure stops those coroutines, returns the value at once
 * and starts PickTreasureIE. That coroutine flies the object to a counter on the GamePlayerData,
 * credits it and hands it to TreasureLayer.RemoveTreasure.
 */
using UnityEngine;
using System.Collections;
using static Config;

public class Treasure : MonoBehaviour
{
    //Other
    private bool multiplayer = false;

    public enum TreasureType
    {
        treasureCoin,
        treasureMana,
        treasureItem
    }

    /// <summary>
    /// Drop and pick sounds; a null clip makes AudioManager.PlaySound return without playing.
    /// </summary>
    public AudioClip SFX_coin_drop;
    public AudioClip SFX_diamond_drop;
    public AudioClip SFX_mana_drop;
    public AudioClip SFX_coin_get;
    public AudioClip SFX_mana_get;
    public AudioClip SFX_diamond_get;

    //Values
    [HideInInspector]
    private int value;
    [HideInInspector]
    public TreasureType type;
    [HideInInspector]
    private Color particleStartColor;
    [HideInInspector]
    private Color particleEndColor;
    [HideInInspector]
    private ParticleSystem particleSparks;
    [HideInInspector]
    private Vector3 position;
    [HideInInspector]
    private Latitude latitude;
    /// <summary>
    /// Set by PickTreasureIE so the pick body runs once per Init, and read by Disappear to skip its
    /// animation once a pick has begun.
    /// </summary>
    [HideInInspector]
    public bool beingPicked = false;
    [HideInInspector]
    private bool floatDrop;
    [HideInInspector]
    private bool pickable;
    [HideInInspector]
    private bool tutorial;
    private float actualTime = 0;
    [HideInInspector]
    public GamePlayerData gamePlayerData;
    /// <summary>
    /// End distance of the DropOut arc; the middle point sits at two thirds of it, 100.
    /// </summary>
    private float coinDropOutRadius = 150;

    /// <summary>
    /// Secret bonus coins are pickable and land in place with no spill arc. With no float drop,
    /// DropOut does not run: the coin fades in at once and stays until picked.
    /// </summary>
    public void InitBonusSecret(int valueInit, Vector3 positionInit, GamePlayerData gamePlayerDataInit)
    {
        Init(TreasureType.treasureCoin, valueInit, positionInit, Latitude.None, 0, false, false, gamePlayerDataInit, true, false);
    }
  
    /// <summary>
    /// Expects a child named coin with a ParticleAnimator and a ParticleSystem, plus an Animator
    /// and a CircleCollider2D on this object. The 2D position becomes a local position at z 0.
    /// Re-enabling the collider and resetting beingPicked lets the same object be initialized again
    /// after a pick turned them off.
    /// </summary>
    public void Init(TreasureType typeInit, int valueInit, Vector2 positionInit, Latitude latitudeInit, float delay, bool tutorialInit, bool multiplayer, GamePlayerData gamePlayerDataInit, bool pickableInit, bool floatDropInit = true)
    {
        multiplayer = false;
        value = valueInit;
        type = typeInit;
        position = new Vector3(positionInit.x, positionInit.y, 0);
        floatDrop = floatDropInit;
        latitude = latitudeInit;
        transform.localScale = Vector3.one;
        pickable = pickableInit;
        tutorial = tutorialInit;
        
        gamePlayerData = gamePlayerDataInit;

        transform.localPosition = position;

        transform.GetComponent<CircleCollider2D>().enabled = true;

        // Adds one treasureAura under the key that AddGold and AddSoda later take an aura from.
        CacheManager.GetThis().AddToCache("treasureAura", "objects", 1);

        // Coin tiers by value: 250 and up uses coin3 with red particles, 100 to 249 uses coin1
        // with yellow, and below 100 uses coin2 with grey. A value of 120 picks coin1. Other types
        // play potion.
        if (type == TreasureType.treasureCoin)
        {
            if (value >= 250)
            {
                if (!multiplayer)
                {

                    GetComponent<Animator>().Play("coin3");
                }
                else
                {
                    GetComponent<Animator>().Play("coin3_multiplayer");
                }
                particleStartColor = new Color(1, 0.4f, 0.4f, 1);
                particleEndColor = new Color(1, 0.2f, 0.2f, 0);
            }
            else if (value >= 100)
            {
                if (!multiplayer)
                {

                    GetComponent<Animator>().Play("coin1");
                }
                else
                {
                    GetComponent<Animator>().Play("coin1_multiplayer");
                }

		        particleStartColor = new Color(1, 1, 0.4f, 1);
		        particleEndColor = new Color(1, 1, 0.4f, 1);
            }
            else
            {
                if (!multiplayer)
                {

                    GetComponent<Animator>().Play("coin2");
                }
                else
                {
                    GetComponent<Animator>().Play("coin2_multiplayer");
                }

                particleStartColor = new Color(0.6f, 0.6f, 0.6f, 1);
                particleEndColor = new Color(0.6f, 0.6f, 0.6f, 0);
            }
        }
        else
        {
            GetComponent<Animator>().Play("potion");
        }



        ParticleAnimator psa = transform.Find("coin").GetComponent<ParticleAnimator>();

        Color[] particlesColors = psa.colorAnimation;

        // Spreads the colors from start to end at t = 0, 0.25, 0.5 and onward; Color.Lerp clamps
        // t, so any slot past the fifth holds the end color.
        for (int i = 0; i < particlesColors.Length; i++)
        {
            particlesColors[i] = Color.Lerp(particleStartColor, particleEndColor, 0.25f * i);
        }

        psa.colorAnimation = particlesColors;

        beingPicked = false;

        // Only pickable treasure listens for touches, which are passed to
        // TreasureLayer.PickTreasure with this object.
        if (!pickable)
        {
            StartCoroutine(FadeTo.GetThis().Run(transform, 0.0f, 0.5647f));

        }
        else
        {
            InputManager.GetThis().AddTouchListener(gameObject, (bool touch, Vector2 pos) =>
            {
                TreasureLayer.GetThis().PickTreasure(touch, gameObject);
            });
        }


        particleSparks = transform.Find("coin").GetComponent<ParticleSystem>();

        transform.Find("coin").gameObject.SetActive(true);


        // Runs FadeTo with 0, 0 first. A treasure without float drop then gets FadeTo with 0, 1
        // and no DropOut, so it stays where it was placed.
        StartCoroutine(FadeTo.GetThis().Run(transform, 0, 0));
        
        if(floatDrop)
            StartCoroutine(DropOut(delay));
        else
        {

            StartCoroutine(FadeTo.GetThis().Run(transform, 0, 1));
        }

    }

    /// <summary>
    /// Waits the delay, plays the drop sound and starts the sparks. When a latitude is given, it
    /// moves along a curve through middlePoint to endPoint.
    /// </summary>
    private IEnumerator DropOut(float delay)
    {

        if (delay != 0)
        {
            yield return (StartCoroutine(Utils.GetThis().WaitForSeconds(delay)));
        }




        // Coins under 50 use the coin drop sound and those of 50 or more the diamond one, so a 120
        // coin sounds as a diamond though it shows coin1. The item type plays no drop sound.
        if (type == TreasureType.treasureCoin)
        {
            if (value < 50)
            {
                AudioManager.PlaySound(SFX_coin_drop);
            }
            else
            {
                AudioManager.PlaySound(SFX_diamond_drop);
            }
        }

        if (type == TreasureType.treasureMana)
        {
            AudioManager.PlaySound(SFX_mana_drop);
        }



        GetComponent<Animator>().Play("none");
        particleSparks.Play();

        if (latitude != Latitude.None)
        {
            Vector3 middlePoint = Vector3.zero;
            Vector3 endPoint = Vector3.zero;

            // Each case takes polar offsets from the current position, with the middle point at
            // radius 100 and the end at 150. For N the middle is at 60 degrees, about (+50,
            // +86.6), and the end is straight up at (+0, +150).
            switch (latitude)
            {
                case Latitude.N:
                    middlePoint = new Vector3(transform.position.x + (coinDropOutRadius * 2 / 3) * Mathf.Cos(60 * Mathf.Deg2Rad), transform.position.y + (coinDropOutRadius * 2 / 3) * Mathf.Sin(60 * Mathf.Deg2Rad), transform.position.z);
                    endPoint = new Vector3(transform.position.x + coinDropOutRadius * Mathf.Cos(90 * Mathf.Deg2Rad), transform.position.y + coinDropOutRadius * Mathf.Sin(90 * Mathf.Deg2Rad), transform.position.z);
                    break;
                case Latitude.NE:
                    middlePoint = new Vector3(transform.position.x + (coinDropOutRadius * 2 / 3) * Mathf.Cos(60 * Mathf.Deg2Rad), transform.position.y + (coinDropOutRadius * 2 / 3) * Mathf.Sin(60 * Mathf.Deg2Rad), transform.position.z);
                    endPoint = new Vector3(transform.position.x + coinDropOutRadius * Mathf.Cos(30 * Mathf.Deg2Rad), transform.position.y + coinDropOutRadius * Mathf.Sin(30 * Mathf.Deg2Rad), transform.position.z);
                    break;

                case Latitude.SE:
                    middlePoint = new Vector3(transform.position.x + (coinDropOutRadius * 2 / 3) * Mathf.Cos(360 * Mathf.Deg2Rad), transform.position.y + (coinDropOutRadius * 2 / 3) * Mathf.Sin(360 * Mathf.Deg2Rad), transform.position.z);
                    endPoint = new Vector3(transform.position.x + coinDropOutRadius * Mathf.Cos(330 * Mathf.Deg2Rad), transform.position.y + coinDropOutRadius * Mathf.Sin(330 * Mathf.Deg2Rad), transform.position.z);
                    break;

                case Latitude.S:
                    middlePoint = new Vector3(transform.position.x + (coinDropOutRadius * 2 / 3) * Mathf.Cos(300 * Mathf.Deg2Rad), transform.position.y + (coinDropOutRadius * 2 / 3) * Mathf.Sin(300 * Mathf.Deg2Rad), transform.position.z);
                    endPoint = new Vector3(transform.position.x + coinDropOutRadius * Mathf.Cos(270 * Mathf.Deg2Rad), transform.position.y + coinDropOutRadius * Mathf.Sin(270 * Mathf.Deg2Rad), transform.position.z);
                    break;

                case Latitude.SW:
                    middlePoint = new Vector3(transform.position.x + (coinDropOutRadius * 2 / 3) * Mathf.Cos(180 * Mathf.Deg2Rad), transform.position.y + (coinDropOutRadius * 2 / 3) * Mathf.Sin(180 * Mathf.Deg2Rad), transform.position.z);
                    endPoint = new Vector3(transform.position.x + coinDropOutRadius * Mathf.Cos(210 * Mathf.Deg2Rad), transform.position.y + coinDropOutRadius * Mathf.Sin(210 * Mathf.Deg2Rad), transform.position.z);
                    break;

                case Latitude.NW:
                    middlePoint = new Vector3(transform.position.x + (coinDropOutRadius * 2 / 3) * Mathf.Cos(120 * Mathf.Deg2Rad), transform.position.y + (coinDropOutRadius * 2 / 3) * Mathf.Sin(120 * Mathf.Deg2Rad), transform.position.z);
                    endPoint = new Vector3(transform.position.x + coinDropOutRadius * Mathf.Cos(150 * Mathf.Deg2Rad), transform.position.y + coinDropOutRadius * Mathf.Sin(150 * Mathf.Deg2Rad), transform.position.z);
                    break;
                // Any other latitude logs an error and pauses the editor, leaving both points at
                // zero.
                default:
                    Debug.LogError("FATAL ERROR in [trasure dropOut]: Wrong latitude (lat: " + latitude + ").");
                    Debug.Break();
                    break;
            }

            //Reposition inside cam
            if(endPoint.x > 880f)
                endPoint.x = 880f;
            // Together with the x cap of 880, the end point's y is held to -460 through 460; the
            // middle point is not clamped.
            if (endPoint.y > 460f)
                endPoint.y = 460f;
            if (endPoint.y < -460f)
                endPoint.y = -460f;


            // Tutorial drops float without expiring. In TutorialWarlockEliphaLayer they move in a
            // straight line to (100, -350) over 2 seconds instead of following the arc.
            if (tutorial)
            {
                if (GameLayer.GetThis() is TutorialWarlockEliphaLayer) {                    
                    yield return (StartCoroutine(MoveTo.Run(transform, 2.0f, new Vector3(100, -350, transform.position.z), MoveTo.Movement.Lineal)));
                    StartCoroutine(Floating.GetThis().Run(transform, 0.1f, 20.0f, 20.0f));
                }
                else
                {
                    yield return (StartCoroutine(MoveTo.RunCurve(transform, 0.5f, middlePoint, endPoint)));
                    StartCoroutine(Floating.GetThis().Run(transform, 0.1f, 20.0f, 20.0f));
                }

                
            }
            else if (pickable)
            {
                // Pickable drops float for 3 seconds after landing and then Disappear;
                // non-pickable ones float with no time limit.
                yield return (StartCoroutine(MoveTo.RunCurve(transform, 0.5f, middlePoint, endPoint)));
                StartCoroutine(Floating.GetThis().Run(transform, 0.1f, 20.0f, 20.0f));
                yield return (StartCoroutine(Utils.GetThis().WaitForSeconds(3.0f)));
                StartCoroutine(Disappear());
      
            }
            else
            {
                yield return (StartCoroutine(MoveTo.RunCurve(transform, 0.5f, middlePoint, endPoint)));
                StartCoroutine(Floating.GetThis().Run(transform, 0.1f, 20.0f, 20.0f));
            }
        }
        else if (pickable)
        {
            // With no latitude, only pickable drops do anything more. They wait 3 seconds in
            // place, then start floating and disappearing together.
            yield return (StartCoroutine(Utils.GetThis().WaitForSeconds(3.0f)));
            StartCoroutine(Floating.GetThis().Run(transform, 0.1f, 20.0f, 20.0f));
            StartCoroutine(Disappear());
        }
    }

    /// <summary>
    /// The 2.95 second wait lets the disappear animation play before TreasureLayer is told to
    /// remove the object. A pick in between ends this coroutine through StopAllCoroutines.
    /// </summary>
    private IEnumerator Disappear()
    {
        if(!beingPicked)
            GetComponent<Animator>().Play("dissapear");

        yield return (StartCoroutine(Utils.GetThis().WaitForSeconds(2.95f)));

        TreasureLayer.GetThis().WillRemoveTreasure(gameObject);
    }

    /// <summary>
    /// StopAllCoroutines ends DropOut, Disappear and the Floating runs started from this component,
    /// so the object stops before the pick flight. The value comes back at once, before the flight
    /// ends.
    /// </summary>
    public int PickTreasure(GamePlayerData gamePlayerData)
    {
        StopAllCoroutines();
        StartCoroutine(PickTreasureIE(gamePlayerData));
        return (value);
    }

    private IEnumerator PickTreasureIE(GamePlayerData gamePlayerData)
    {
        if (!beingPicked)
        {
            beingPicked = true;

            GetComponent<Animator>().Play("none");
            // Turning the collider off keeps the object from being touched again during its
            // flight.
            transform.GetComponent<CircleCollider2D>().enabled = false;
            particleSparks.Stop();

            StartCoroutine(FadeTo.GetThis().Run(transform, 0, 1));
            Vector3 destiny = Vector3.zero;

            if (type == TreasureType.treasureCoin)
            {
                if (value < 50)
                {
                    AudioManager.PlaySound(SFX_coin_get);
                }
                else
                {
                    AudioManager.PlaySound(SFX_diamond_get);
                }

                // The gold is added and the counter shown before the 0.6 second flight; the aura
                // appears only after arrival.
                destiny = gamePlayerData.GoldCounterPosition();
                destiny.z = transform.position.z;

                gamePlayerData.AddGold(value);
                gamePlayerData.UpdateAndShowGoldCounter();

                yield return (StartCoroutine (MoveTo.Run (transform, 0.6f, destiny, MoveTo.Movement.Lineal)));

                AddGold(value, gamePlayerData);

                TreasureLayer.GetThis().RemoveTreasure(gameObject, true);
            }
            else if (type == TreasureType.treasureMana)
            {
                if (tutorial)
                {
                    if (GameLayer.GetThis() is TutorialWarlockEliphaLayer) {
                        ((TutorialWarlockEliphaLayer)GameLayer.GetThis()).EliphaTutorialSodaPicked();
                    }
                }

                // Takes the transform off Floating's element list so it no longer floats while
                // flying.
                Floating.GetThis().elements.Remove(transform);

                AudioManager.PlaySound(SFX_mana_get);

                //Fill dial
                if (!gamePlayerData.SodaBottlesMaxed())
                {
                    destiny = gamePlayerData.SodaBottlePosition();
                    destiny.z = transform.position.z;
                    yield return (StartCoroutine(MoveTo.Run (transform, 0.6f, destiny, MoveTo.Movement.Lineal)));
                    yield return (StartCoroutine(ScaleTo.GetThis().Run(transform, 0.6f, 0.5f)));
                }
                else
                {
                    // With the soda bottles full, the bottle flies to the gold counter instead.
                    destiny = gamePlayerData.GoldCounterPosition();
                    destiny.z = transform.position.z;

                    gamePlayerData.UpdateAndShowGoldCounter();
                    yield return (StartCoroutine(MoveTo.Run(transform, 0.6f, gamePlayerData.GoldCounterPosition(), MoveTo.Movement.Lineal)));
                    yield return (StartCoroutine(ScaleTo.GetThis().Run(transform, 0.6f, 0.5f)));
                }
                
                // AddSoda runs before AddSodaBottles, so it sees the same full-bottle state that
                // chose the flight target above.
                AddSoda(gamePlayerData);
                gamePlayerData.AddSodaBottles(1);
                
                TreasureLayer.GetThis().RemoveTreasure(gameObject, true);
            }
        }
    }

    /// <summary>
    /// Returns a child named PickTreasure to CacheManager when one exists; nothing else is
    /// released.
    /// </summary>
    public void Dealloc()
    {
        if (transform.Find("PickTreasure") != null) {
            CacheManager.GetThis().ReturnToCache(transform.Find("PickTreasure").gameObject);
        }
    }

    /// <summary>
    /// Takes a treasureAura from the cache, places it at the gold counter at z -6 and passes it to
    /// DelayDestroy with 0.5.
    /// </summary>
    void AddGold(int value, GamePlayerData gamePlayerData)
    {
        GameObject goldAuraClone = CacheManager.GetThis().GetFromCache("treasureAura", "objects");

        Vector3 gold = gamePlayerData.GoldCounterPosition();
        goldAuraClone.transform.position = new Vector3(gold.x, gold.y , -6);
        DelayDestroy.Run(goldAuraClone, 0.5f);
    }

    /// <summary>
    /// With full bottles it shows the gold aura. Otherwise the aura appears the same way at the
    /// soda bottle position.
    /// </summary>
    void AddSoda(GamePlayerData gamePlayerData)
    {
        if (gamePlayerData.SodaBottlesMaxed())
        {
            AddGold(TreasureLayer.GetThis().SodaBottlesGoldValue(), gamePlayerData);
            return;
        }

        GameObject goldAuraClone = CacheManager.GetThis().GetFromCache("treasureAura", "objects");

        Vector3 soda = gamePlayerData.SodaBottlePosition();
        goldAuraClone.transform.position = new Vector3(soda.x, soda.y, -6);
        DelayDestroy.Run(goldAuraClone, 0.5f);
    }
}
