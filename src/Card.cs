/*
 * Drives one card in a pairs game, from pooled setup through flipping to its result animations.
 * Init takes a pooled object from CacheManager, and InitComponent resets it, finds its child
 * transforms and picks the face sprite by the card's key string. All Flip overloads lead to the
 * five-argument coroutine, which squeezes the card edge-on, swaps the visible side through the
 * private Flip and widens it again. The other animations chain ScaleTo, RotateBy, MoveBy and
 * FadeTo coroutines, all started on this component, so StopFloat's StopAllCoroutines ends every
 * one of them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Card : MenuButton
{
    public AudioClip SFX_warlock_move;
    public AudioClip SFX_pairs_items;

    /// <summary>
    /// Key that selects sprites and the colorblind marker; it is kept apart from the GameObject
    /// name, which Init sets to "card_" plus this key.
    /// </summary>
    public string name;
    private Transform colorblind;

    public Transform backSpriteFrame;
    public Transform upSpriteFrame;
    public Transform text;
    public Transform correctTick;
    public Sprite itemSpriteFrame;
    private Transform activeBorder;

    /// <summary>
    /// True while the up sprite shows; it is set by InitComponent and toggled only by the private
    /// Flip.
    /// </summary>
    public bool faceUp;
    /// <summary>
    /// Raised for the whole Flip coroutine and cleared after the sprite swap, before any callback
    /// message is sent.
    /// </summary>
    public bool flipping;
    public bool finish;
    private Vector3 position;

    public float price;

    private System.Action<bool> action;
    public bool disabled;

    public Sprite skull;
    public Sprite candy_blue;
    public Sprite candy_green;
    public Sprite candy_red;
    public Sprite candy_orange;
    public Sprite candy_pink;
    public Sprite candy_purple;
    public Sprite candy_yellow;
    public Sprite bag_candy;
    public Sprite chococoin;
    public Sprite money_bag;
    public Sprite diamond;
    public Sprite x2;
    public Sprite x4;
    public Sprite bubblegum;
    public Sprite bubblegum3;
    public Sprite soda;
    public Sprite bomb1;
    public Sprite bomb2;
    public Sprite ice_cream;
    public Sprite unopened;

    public Sprite item_candy_blue;
    public Sprite item_candy_green;
    public Sprite item_candy_red;
    public Sprite item_candy_orange;
    public Sprite item_candy_pink;
    public Sprite item_candy_purple;
    public Sprite item_candy_yellow;
    public Sprite item_bag_candy;
    public Sprite item_chococoin;
    public Sprite item_money_bag;
    public Sprite item_diamond;
    public Sprite item_x2;
    public Sprite item_x4;

    private static Dictionary<string, int> ux;

    private static Dictionary<string, int> uy;

    /// <summary>
    /// Local z given to particle effects and the flip aura, set beyond the card's own z values of
    /// -5 and -6.
    /// </summary>
    private int zPairsParticles = -15;
    private float pairsFlipDuration = 0.25f;
    private float pairsScaleDuration = 0.25f;
    private float pairsScaleUp = 1.4f;
    private float pairsRotateDuration = 0.2f;
    private float pairsRotateAngle = 12.0f;
    private float pairsCardTickDuration = 0.1f;
    private float zPairsInactiveCard = -5.0f;
    private float zPairsActiveCard = -6.0f;
    private float pairsSkullDuration = 0.9f;
    private float pairsSkullScaleUp = 1.4f;
    private float pairsActiveSkullDuration = 1.0f;
    private float pairsActiveSkullScaleUp = 1.16f;
    private float pairsActiveSkullScaleDown = 1.1f;
    private float pairsActiveDuration = 1.0f;
    private float pairsActiveScaleUp = 1.06f;
    private float pairsActiveBorderFadeIn = 224.0f;
    private float pairsActiveBorderFadeOut = 128.0f;

    /// <summary>
    /// Maps a key to its face sprite, so InitComponent can pick the sprite from the card's name.
    /// Any key not listed, including null since a string switch sends null to default, falls back
    /// to the unopened sprite.
    /// </summary>
    public Sprite CardSpriteFrame(string nameInit)
    {
        switch (nameInit)
        {
            case "Skull":
                return skull;

            case "CandyBlue":
                return candy_blue;

            case "CandyGreen":
                return candy_green;

            case "CandyRed":
                return candy_red;

            case "CandyOrange":
                return candy_orange;

            case "CandyPink":
                return candy_pink;

            case "CandyPurple":
                return candy_purple;

            case "CandyYellow":
                return candy_yellow;

            case "BagCandy":
                return bag_candy;

            case "Chococoin":
                return chococoin;
                
            case "MoneyBag":
                return money_bag;
                
            case "Diamond":
                return diamond;
                
            case "x2":
                return x2;
                
            case "x4":
                return x4;
                
            case "ChewingGum":
                return bubblegum;
                
            case "ChewingGum3":
                return bubblegum3;
                
            case "SodaBottle":
                return soda;
                
            case "Bomb1":
                return bomb1;
                
            case "Bomb2":
                return bomb2;
                
            case "Icecream":
                return ice_cream;

            default:
                return unopened;
        }
    }

    /// <summary>
    /// Only the collectible keys (candies, bag, coin, money bag, diamond and multipliers) have item
    /// sprites. Skull, bombs, gum, soda, ice cream and unknown keys return null, so itemSpriteFrame
    /// is null for those cards.
    /// </summary>
    public Sprite ItemSpriteFrame(string nameInit)
    {
        switch (nameInit)
        {
            case "CandyBlue":
                return item_candy_blue;

            case "CandyGreen":
                return item_candy_green;

            case "CandyRed":
                return item_candy_red;

            case "CandyOrange":
                return item_candy_orange;

            case "CandyPink":
                return item_candy_pink;

            case "CandyPurple":
                return item_candy_purple;

            case "CandyYellow":
                return item_candy_yellow;

            case "BagCandy":
                return item_bag_candy;

            case "Chococoin":
                return item_chococoin;

            case "MoneyBag":
                return item_money_bag;

            case "Diamond":
                return item_diamond;

            case "x2":
                return item_x2;

            case "x4":
                return item_x4;

            default:
                return null;
        }
    }
    /// <summary>
    /// Reuses a pooled "card" object and renames it, for example "CandyRed" gives "card_CandyRed".
    /// It assumes the cached object carries a Card component.
    /// </summary>
    public static Card Init(string nameInit, Vector3 position, bool upSideOnly = false)
    {
        var thisObject = CacheManager.GetThis().GetFromCache("card", "objects");
        thisObject.name = "card_" + nameInit;
        thisObject.GetComponent<Card>().InitComponent(nameInit, position, upSideOnly);
        return thisObject.GetComponent<Card>();
    }

    /// <summary>
    /// Resets every piece of state, since the object may come back from the cache: text, tick,
    /// flipping and price. Children are found by path under this transform, so a missing child
    /// leaves a null that fails on first use.
    /// </summary>
    public void InitComponent(string nameInit, Vector3 positionInit, bool upSideOnly)
    {
        SetText(string.Empty, false, 400);

        position = positionInit;
        name = nameInit;
        transform.localPosition = position;
        backSpriteFrame = transform.Find("button/back_sprite_frame");
        upSpriteFrame = transform.Find("button/image");
        activeBorder = transform.Find("button/border_open_card");
        correctTick = transform.Find("button/correct_tick");
        correctTick.gameObject.SetActive(false);

        // The marker sits at local (55, -55, -1) and stays hidden until the face is showing.
        colorblind = Colorblind.Init(transform, name, PlayerData.GetThis().colorBlindActivated);
        colorblind.localPosition = new Vector3(55, -55, -1);
        colorblind.gameObject.SetActive(false);

        upSpriteFrame.GetComponent<SpriteRenderer>().sprite = CardSpriteFrame(name);

        // Face-down start shows the back and fills itemSpriteFrame; face-up-only cards show the
        // marker here without checking PlayerData's colorblind flag, unlike the private Flip.
        if (!upSideOnly)
        {
            itemSpriteFrame = ItemSpriteFrame(name);
            backSpriteFrame.gameObject.SetActive(true);
            upSpriteFrame.gameObject.SetActive(false);
            faceUp = false;
        }
        else
        {
            colorblind.gameObject.SetActive(true);
            faceUp = true;
        }

        flipping = false;
        price = 0;
    }

    /// <summary>
    /// Pooled particles are parented to the card at the particle z and passed to DelayDestroy.Run
    /// with a delay argument of 1.
    /// </summary>
    public void AddFlipParticles()
    {
        GameObject particles = CacheManager.GetThis().GetFromCache("pairs_flip", "particles");
        particles.transform.parent = transform;
        particles.transform.localPosition = new Vector3(0, 0, zPairsParticles);
        DelayDestroy.Run(particles, 1);
    }

    /// <summary>
    /// Convenience overload that flips with the aura and sound and no callback.
    /// </summary>
    public IEnumerator Flip(bool animate = true)
    {
        yield return StartCoroutine(Flip(animate, true, null, string.Empty, true));
    }

    public IEnumerator Flip(bool animate, GameObject obj, string method)
    {
        yield return StartCoroutine(Flip(animate, true, obj, method, true));
    }

    /// <summary>
    /// Overload that chooses the aura and sound but sends no callback.
    /// </summary>
    public IEnumerator Flip(bool animate, bool aura, bool sound)
    {
        yield return StartCoroutine(Flip(animate, aura, null, string.Empty, sound));
    }

    public IEnumerator Flip(bool animate, bool aura, GameObject obj, string method)
    {
        yield return StartCoroutine(Flip(animate, aura, obj, method, true));
    }

    /// <summary>
    /// The sound and aura apply only when turning face-up, because faceUp is read before the swap.
    /// When animated, x shrinks to 0.01 over 0.125 s (half of 0.25), the sides swap, then x returns
    /// to 1 over 0.125 s, while y is kept. If method is non-empty, obj must be non-null to receive
    /// SendMessage.
    /// </summary>
    public IEnumerator Flip(bool animate, bool aura, GameObject obj, string method, bool sound)
    {
        flipping = true;

        if (animate)
        {
            if (!faceUp)
            {
                if(sound)
                {
                    AudioManager.PlaySound(SFX_warlock_move);  
                }    
                                      
                if(aura)
                {
                    CityAura.Init(new Vector3(transform.position.x, transform.position.y, zPairsParticles), 1, 1);
                }
            }

            // The swap happens while the card is edge-on, so the change between sides is not seen.
            yield return StartCoroutine(ScaleTo.GetThis().Run(transform, pairsFlipDuration / 2, new Vector3(0.01f, transform.localScale.y, 1)));
            Flip();
            yield return StartCoroutine(ScaleTo.GetThis().Run(transform, pairsFlipDuration / 2, new Vector3(1, transform.localScale.y, 1)));

            // Cleared before the message, so the receiver finds the flip finished.
            flipping = false;

            if (!string.IsNullOrEmpty(method))
            {
                obj.SendMessage(method);
            }
        }
        else
        {
            Flip();
            flipping = false;
            if (!string.IsNullOrEmpty(method))
            {
                obj.SendMessage(method);
            }
        }
    }

    /// <summary>
    /// Sets the shader's _HiliteValue on both sides, so the highlight holds whichever side is
    /// visible. Renderer.material gives this renderer its own material instance, so other cards are
    /// not lit.
    /// </summary>
    public override void Focus()
    {
        focus = true;
        backSpriteFrame.gameObject.GetComponent<Renderer>().material.SetFloat("_HiliteValue", 0.18f);
        upSpriteFrame.gameObject.GetComponent<Renderer>().material.SetFloat("_HiliteValue", 0.18f);
    }

    public override void NoFocus()
    {
        focus = false;
        backSpriteFrame.gameObject.GetComponent<Renderer>().material.SetFloat("_HiliteValue", 0.0f);
        upSpriteFrame.gameObject.GetComponent<Renderer>().material.SetFloat("_HiliteValue", 0.0f);
    }

    /// <summary>
    /// Toggles which child is active and then faceUp. The marker follows faceUp only while
    /// colorblind mode is on; otherwise it keeps its last state.
    /// </summary>
    private void Flip()
    {
        if (faceUp)
        {
            backSpriteFrame.gameObject.SetActive(true);
            upSpriteFrame.gameObject.SetActive(false);
        }
        else
        {
            backSpriteFrame.gameObject.SetActive(false);
            upSpriteFrame.gameObject.SetActive(true);
        }
        faceUp = !faceUp;

        if (PlayerData.GetThis().colorBlindActivated)
        {
            colorblind.gameObject.SetActive(faceUp);
        }
    }

    /// <summary>
    /// Same pooling as the flip particles, but with a delay argument of 2.
    /// </summary>
    public void AddCorrectParticles()
    {
        GameObject particles = CacheManager.GetThis().GetFromCache("pairs_correct", "particles");
        particles.transform.parent = transform;
        particles.transform.localPosition = new Vector3(0, 0, zPairsParticles);

        DelayDestroy.Run(particles, 2);
    }

    /// <summary>
    /// The card pops to 1.4 over 0.25 s and back to 1.0 over 0.25 s, then the tick appears and
    /// fades to full over 0.1 s, about 0.6 s in all.
    /// </summary>
    public IEnumerator AnimateCorrect()
    {
        AddCorrectParticles();
        yield return StartCoroutine(ScaleTo.GetThis().Run(transform, pairsScaleDuration, pairsScaleUp));
        yield return StartCoroutine(ScaleTo.GetThis().Run(transform, pairsScaleDuration, 1.0f));

        correctTick.gameObject.SetActive(true);
        yield return StartCoroutine(FadeTo.GetThis().Run(correctTick, pairsCardTickDuration, 1.0f));
    }

    /// <summary>
    /// ScaleBack runs alongside without being waited on. The rotations +24, -36, +24 and -12
    /// degrees sum to 0, so the card ends at its starting angle after 4 × 0.2 = 0.8 s.
    /// </summary>
    public IEnumerator AnimateWrong()
    {
        ScaleBack();
        yield return StartCoroutine(RotateBy.Run(transform, pairsRotateDuration, 2 * pairsRotateAngle));
        yield return StartCoroutine(RotateBy.Run(transform, pairsRotateDuration, -3 * pairsRotateAngle));
        yield return StartCoroutine(RotateBy.Run(transform, pairsRotateDuration, 2 * pairsRotateAngle));
        yield return StartCoroutine(RotateBy.Run(transform, pairsRotateDuration, -1 * pairsRotateAngle));
    }

    /// <summary>
    /// Unlike the other particle helpers, this one starts the system explicitly with Play.
    /// </summary>
    public void AddSkullParticles()
    {
        GameObject particles = CacheManager.GetThis().GetFromCache("pairs_skull", "particles");
        particles.transform.parent = transform;
        particles.transform.localPosition = new Vector3(0, 0, zPairsParticles);

        particles.GetComponent<ParticleSystem>().Play();
        DelayDestroy.Run(particles, 1);
    }

    /// <summary>
    /// Needs a parent with a PairsLayer component. With a duration of 0.9, the card grows to 1.4
    /// over 0.18 s, holds for 0.27 s and eases to 1.1 over 0.45 s, while DoAnimation shakes it
    /// sideways in parallel. It then starts the endless pulse by name, so StopCoroutine with that
    /// string can end it.
    /// </summary>
    public IEnumerator AnimateSkull()
    {
        transform.parent.GetComponent<PairsLayer>().ShakeScreen();
        PositionUtilities.SetZ(transform, zPairsActiveCard);
        AddSkullParticles();
        StartCoroutine(DoAnimation());
        yield return StartCoroutine(ScaleTo.GetThis().Run(transform, pairsSkullDuration * 0.2f, pairsSkullScaleUp));
        yield return new WaitForSeconds(pairsSkullDuration * 0.3f);
        yield return StartCoroutine(ScaleTo.GetThis().Run(transform, pairsSkullDuration * 0.5f, pairsActiveSkullScaleDown));
        StartCoroutine("DoSkullAnimation");
    }

    /// <summary>
    /// Pulses between 1.16 and 1.1, taking 0.5 s per leg, and never exits by itself; only stopping
    /// coroutines or deactivating the object ends it.
    /// </summary>
    IEnumerator DoSkullAnimation()
    {
        while (true)
        {
            yield return StartCoroutine(ScaleTo.GetThis().Run(transform, pairsActiveSkullDuration / 2.0f, pairsActiveSkullScaleUp));
            yield return StartCoroutine(ScaleTo.GetThis().Run(transform, pairsActiveSkullDuration / 2.0f, pairsActiveSkullScaleDown));
        }
    }

    /// <summary>
    /// Registers doAction through MenuButton's Init with an empty second argument.
    /// </summary>
    public void AddInputs(System.Action doAction)
    {
        this.Init(doAction, string.Empty);
    }

    public void StartFloat()
    {
        // Runs on this component, which is why StopFloat can end it.
        StartCoroutine(Floating.GetThis().Run(transform, 0.2f, 10, 5));
    }

    public void StopFloat()
    {
        // Stops every coroutine on this card, including flips, pulses and the skull loop, not just
        // the floating.
        StopAllCoroutines();
    }

    /// <summary>
    /// Waits 0.18 s, then moves +100, -200 and +100 in x, taking 0.18 s each for no net shift, then
    /// waits 0.18 s, filling the skull's 0.9 s.
    /// </summary>
    IEnumerator DoAnimation()
    {
        yield return new WaitForSeconds(pairsSkullDuration * 0.2f);
        yield return StartCoroutine(MoveBy.Run(transform, pairsSkullDuration * 0.2f, new Vector3(100.0f, 0, 0)));
        yield return StartCoroutine(MoveBy.Run(transform, pairsSkullDuration * 0.2f, new Vector3(-200.0f, 0, 0)));
        yield return StartCoroutine(MoveBy.Run(transform, pairsSkullDuration * 0.2f, new Vector3(100.0f, 0, 0)));
        yield return new WaitForSeconds(pairsSkullDuration * 0.2f);
    }

    /// <summary>
    /// Raises the card to the active z and shows the border at 0.9 scale and local z 1. The
    /// "border_open" state requires an Animator on this object.
    /// </summary>
    public void Activate()
    {
        PositionUtilities.SetZ(transform, zPairsActiveCard);
        activeBorder.localScale = new Vector3(0.9f, 0.9f, 1.0f);
        activeBorder.gameObject.SetActive(true);
        PositionUtilities.SetZ(activeBorder, 1.0f);
        GetComponent<Animator>().Play("border_open");
    }

    /// <summary>
    /// Endless pulse to 1.06 and back, taking 0.5 s per leg.
    /// </summary>
    private IEnumerator DoActivateAnimation()
    {
        while (true)
        {
            yield return StartCoroutine(ScaleTo.GetThis().Run(transform, pairsActiveDuration / 2.0f, pairsActiveScaleUp));
            yield return StartCoroutine(ScaleTo.GetThis().Run(transform, pairsActiveDuration / 2.0f, 1.0f));
        }
    }

    /// <summary>
    /// Undoes Activate: the card returns to the inactive z, the Animator goes to "none", and the
    /// border fades over 0.5 s before it is hidden.
    /// </summary>
    public IEnumerator Deactivate()
    {
        PositionUtilities.SetZ(transform, zPairsInactiveCard);
        GetComponent<Animator>().Play("none");
        yield return StartCoroutine(FadeTo.GetThis().Run(activeBorder, pairsActiveDuration / 2.0f, 0.0f));
        activeBorder.gameObject.SetActive(false);
    }

    /// <summary>
    /// Timeline: the sound plays at 0.35 s, and at 0.4 s a parallel shrink to 0 and a 1080° spin
    /// (three turns) run for 1.2 s. The border fade starts at 1.4 s and ends at 1.6 s, when the
    /// spin also ends.
    /// </summary>
    public IEnumerator Disappear()
    {
        yield return new WaitForSeconds(0.35f);
        AudioManager.PlaySound(SFX_pairs_items);
        yield return new WaitForSeconds(0.05f);
        StartCoroutine(ScaleTo.GetThis().Run(transform, 1.2f, 0f));
        StartCoroutine(RotateBy.Run(transform, 1.2f, 1080f));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(FadeTo.GetThis().Run(activeBorder, 0.2f, 0.0f));
    }

    public void ScaleBack()
    {
        // Started without waiting, so callers continue while the scale returns to 1 over 0.5 s.
        StartCoroutine(ScaleTo.GetThis().Run(transform, pairsActiveDuration / 2.0f, 1.0f));
    }
}
