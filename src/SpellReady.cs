/*
 * Shows the loaded spell. It tints the spell sprite through shader hue and saturation values,
 * drives the pulse aura animator with the color's enum value, can label the color for colorblind
 * players, and switches the ready particles. OnEnable resolves the children again each time the
 * object is enabled and leaves the particles stopped, so they appear only after
 * particlesVisible(true). The other methods use spell, pulseAura and particles, so they rely on
 * OnEnable having run.
 */
using UnityEngine;
using System.Collections;

public class SpellReady : MonoBehaviour
{
    Animator animator;
    // Aura
    public Transform pulseAura;

    // Assets
    Transform spell;

    // Particles
    ParticleSystem particles;
    private SpriteRenderer colorblind;

    // MonoBehaviour Methods
    void OnEnable()
    {
        spell = transform.Find("Spell");
        pulseAura = transform.Find("Pulse Aura");
        // Without a child named spell_ready, the particles come from the cache. Either way they
        // are parented here with emission stopped.
        if (transform.Find("spell_ready") == null)
        {
            particles = CacheManager.GetThis().GetFromCache("spell_ready", "particles").GetComponent<ParticleSystem> ();
        }
        else
        {
            particles = transform.Find("spell_ready").GetComponent<ParticleSystem>();
        }

        pulseAura.localScale = Vector3.one;

        pulseAura.GetComponent<Animator>().Play("Explosion");
        particles.transform.parent = transform;
        particles.transform.localPosition = new Vector3(0, 0, 81f);
        particles.Stop();
        Transform existingLabel = transform.Find("colorblind");
        colorblind = existingLabel != null ? existingLabel.GetComponent<SpriteRenderer>() : null;
    }

    // Public Methods

    public void SetSpriteColor(Config.SpriteColor spriteColor)
    {
        Vector2 colorize = Config.GetThis().colorizeForColor(spriteColor);
        spell.gameObject.GetComponent<Renderer>().material.SetFloat("_HueAdjust", colorize.x);
        spell.gameObject.GetComponent<Renderer>().material.SetFloat("_SaturationAdjust", colorize.y);

        pulseAura.gameObject.SetActive(true);
        pulseAura.GetComponent<Animator>().enabled = true;
        // Both animator parameters receive the enum's numeric value.
        pulseAura.GetComponent<Animator>().SetFloat("color", (float)spriteColor);
        pulseAura.GetComponent<Animator>().SetFloat("pulse_color", (float)spriteColor);
        
		// Bomb colors are mirrored on x, and other colors reset the scale, so a reused object
		// doesn't keep an earlier mirror.
		if (spriteColor == Config.SpriteColor.kBombA || spriteColor == Config.SpriteColor.kBombB)
        {
            spell.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
        }
        else
        {
            spell.transform.localScale = Vector3.one;
        }

        // The label is made only for colors up to kLastValidColor. It is created once at local
        // (-40, 0, -4), and its sprite is picked by the color's enum value.
        if (PlayerData.GetThis().colorBlindActivated && (int)spriteColor <= (int)Config.GetThis().kLastValidColor)
        {
            if (colorblind == null)
            {
                GameObject go = new GameObject();
                go.name = "colorblind";
                go.transform.parent = transform;
                go.transform.localPosition = new Vector3(-40f, 0.0f, -4f);
                colorblind = go.AddComponent<SpriteRenderer>();
            }
            colorblind.sprite = GameLayer.GetThis().gameUIA.colors_blind[(int)spriteColor];
        }

        // The label's visibility follows the setting on every call, including when the setting is
        // off.
        if (transform.Find("colorblind") != null)
        {
            transform.Find("colorblind").gameObject.SetActive(PlayerData.GetThis().colorBlindActivated);
        }
        
        spell.GetComponent<Animator>().Play("spell");
    }
	
	public IEnumerator ShowWithSpriteColor(Config.SpriteColor spriteColor)
	{
		spell.GetComponent<Animator>().Play("spell");
		pulseAura.GetComponent<Renderer>().enabled = true;
		
		SetSpriteColor(spriteColor);
		
		// Played last, so elastic replaces the spell state played in SetSpriteColor. Callers
		// yielding on this wait 0.42 s.
		spell.GetComponent<Animator>().Play("elastic");

        yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0.42f));
	}

    public void Deactivate()
    {
        // The object itself stays active. Only the spell child, the particles and the aura
        // renderer are hidden.
        spell.gameObject.SetActive(false);
        particlesVisible(false);
    }

    public void Activate()
    {
        // Activating the object runs OnEnable if it was inactive, and OnEnable stops the
        // particles, so they are started afterwards.
        gameObject.SetActive(true);
        spell.gameObject.SetActive(true);
        spell.GetComponent<Animator>().Play("spell");
        particlesVisible(true);
    }

	public void TintToBlack(bool tint)
	{
		if (tint) {
			// -1 darkens the spell sprite and 0 restores it. The aura is not affected.
			spell.gameObject.GetComponent<Renderer>().material.SetFloat("_ValueAdjust", -1f);
		}else {
			spell.gameObject.GetComponent<Renderer>().material.SetFloat("_ValueAdjust", 0f);
		}
	}

    public void restartPulseAura()
    {
        // Reactivated first, so the animations play on an active aura.
        pulseAura.gameObject.SetActive(true);
        pulseAura.GetComponent<Animator>().Play("Explosion");
        pulseAura.GetComponent<Animator>().Play("Pulse");
    }

    public void particlesVisible(bool visible)
    {
        if (visible)
        {
            particles.Play();
            // The aura renderer is shown and hidden together with the particles.
            pulseAura.GetComponent<Renderer>().enabled = true;
        }
        else
        {
            particles.Stop();
            pulseAura.GetComponent<Renderer>().enabled = false;
        }
    }
}
