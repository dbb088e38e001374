/*
 * Places a collectible moneybag or scroll on the map. Init maps a type string to a sprite, fades
 * the item in and, only on city01 of map01, shows a pulsing aura. OnEnable repeats that aura setup
 * when a pooled item is re-enabled. StopAura hides the aura, and Remove fades the item out before
 * destroying it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Mitem : MonoBehaviour
{
    public Sprite[] sprites;
    public Sprite[] auras;
    public enum Type
    {
        Moneybag,
        Scroll,
        None
    }

    public Type type;
    public string name;
    public string value;

    public Transform image;
    public Transform aura;

    public City city;
    bool fade;

    float moneybagFadeInDuration = 0.2f;
    float moneybagFadeOutDuration = 0.2f;

    /// <summary>
    /// Only the exact, case-sensitive strings "Moneybag" and "Tipscroll" map to a type; null, empty
    /// or any other text yields None.
    /// </summary>
    public static Type TypeForString(string typeIn) 
    {
        Type type = Type.None;
        if (!string.IsNullOrEmpty(typeIn))
        {
            if (typeIn.Equals("Moneybag"))
            {
                type = Type.Moneybag;
            }
            else if (typeIn.Equals("Tipscroll"))
            {
                type = Type.Scroll;
            }
        }
        
        return type;
    }

    public void Init(string typeStringIn, string nameIn, string valueIn, City cityIn, bool fadeIn)
    {
        value = valueIn;
        aura = transform.Find("aura");
        image = transform.Find("image");
        fade = fadeIn;
        city = cityIn;

        type = TypeForString(typeStringIn);
        name = nameIn;

        aura.gameObject.SetActive(false);
        StartCoroutine(FadeTo.GetThis().Run(this.transform, 0, 1));
        StartCoroutine(FadeTo.GetThis().Run(aura, 0,1));

        // A None item gets no sprite here and keeps whatever its SpriteRenderer already shows. A
        // scroll reads sprites[2], so the array needs at least three entries.
        switch (type)
        {
            case Type.Moneybag:
                image.GetComponent<SpriteRenderer>().sprite = sprites[0];
                break;
            case Type.Scroll:
                image.GetComponent<SpriteRenderer>().sprite = sprites[2];
                break;
        }
        if (city.name.Equals("city01") && city.MapName().Equals("map01")) {
            aura.gameObject.SetActive(true);
            if (type == Type.Scroll)
            {
                aura.GetComponent<SpriteRenderer>().sprite = auras[1];
            }
            else if (type == Type.Moneybag)
            {
                aura.GetComponent<SpriteRenderer>().sprite = auras[0];
            }
			StartCoroutine("StartAura");
		}
		// With fade set, the aura is first forced transparent and then brought to full opacity
		// over moneybagFadeInDuration (0.2 s).
		if (fade) {
            StartCoroutine(FadeTo.GetThis().Run(aura, 0, 0));
            StartCoroutine(FadeTo.GetThis().Run(aura, moneybagFadeInDuration, 1));
        }

    }

    void OnEnable() 
    {
        // city is null until Init runs, so an enable that comes before Init skips the aura. Later
        // re-enables of the same object repeat Init's aura setup.
        if (city != null && city.name.Equals("city01") && city.MapName().Equals("map01"))
        {
            aura.gameObject.SetActive(true);
            if (type == Type.Scroll)
            {
                aura.GetComponent<SpriteRenderer>().sprite = auras[1];
            }
            else if (type == Type.Moneybag)
            {
                aura.GetComponent<SpriteRenderer>().sprite = auras[0];
            }
			StartCoroutine("StartAura");
		}
    }

    public void StartAura()
    {
        StartCoroutine(StartAuraIE());
    }

    IEnumerator StartAuraIE()
    {
        // The pulse never ends on its own. Each half takes 1 s: first scale 1 at opacity 0.878,
        // then scale 1.2 at 0.94, so one cycle lasts 2 s.
        while (true) 
        {
            StartCoroutine(FadeTo.GetThis().Run(aura, 1f, 0.878f));
            yield return StartCoroutine(ScaleTo.GetThis().Run(aura, 1f, 1));
            StartCoroutine(FadeTo.GetThis().Run(aura, 1f, 0.94f));
            yield return StartCoroutine(ScaleTo.GetThis().Run(aura, 1f, 1.2f));
        }
    }

    public void StopAura()
    {
        StartCoroutine(StopAuraIE());
    }

    IEnumerator StopAuraIE()
    {
        StopCoroutine("StartAura");
        // Scrolls fade the aura to 0.1 opacity over 0.1 s before hiding it; moneybags and None
        // hide it at once.
        if (type == Type.Scroll)
        {
            yield return StartCoroutine(FadeTo.GetThis().Run(aura, .1f, .1f));
            aura.gameObject.SetActive(false);
        }
        else
        {
            aura.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Must be run as a coroutine. It waits for the 0.2 s fade-out to finish before handing the
    /// object to DelayDestroy with no delay.
    /// </summary>
    public IEnumerator Remove()
    {
        yield return StartCoroutine(FadeTo.GetThis().Run(this.transform, moneybagFadeOutDuration, 0));
        DelayDestroy.Run(this.transform.gameObject, 0);
    }
}
