/*
 * A floating menu button for one of four spell types is taken from an object cache by Init and set
 * up by InitComponent. Player unlock data decides whether it starts cooked. A cooked book shows
 * sprite index 1 and two particle children, while an uncooked one shows index 0 and a pulsing
 * tinted glow. SetCooked switches a book to cooked at runtime. The pause and resume methods hide
 * or restore these visuals and stop or restart the floating motion.
 */
using UnityEngine;
using System.Collections;
using System;

public class Spellbook : MonoBehaviour {
	public enum Type  {
		Candymagic,
		Sodabar,
		Summondragon,
		Magicprotection
	}

	/// <summary>
	/// Equals the number of Type values declared above.
	/// </summary>
	public static int spellbookAmount = 4;

	/// <summary>
	/// Index 0 is the frame used while uncooked and index 1 while cooked, so each array needs at
	/// least two sprites. book1 serves Summondragon, book2 Candymagic, book3 Magicprotection and
	/// book4 Sodabar.
	/// </summary>
	public Sprite[] book1;
	public Sprite[] book2;
	public Sprite[] book3;
	public Sprite[] book4;

	public bool cooked;
	public Type type;
	Transform glow;

	/// <summary>
	/// Kept so SetCooked can snap the book back here after the aura burst.
	/// </summary>
	Vector3 initialPosition;

	/// <summary>
	/// Reuses a cached "spellbook" object, which must carry a Spellbook component, instead of
	/// creating a new one.
	/// </summary>
	public static Spellbook Init(Type spellbookType, Vector3 initialPosition) {
		GameObject spellbookAsGameObject = CacheManager.GetThis().GetFromCache("spellbook", "objects");

		Spellbook spellbook = spellbookAsGameObject.GetComponent<Spellbook>();
		spellbook.InitComponent(spellbookType, initialPosition);
		return spellbook;
	}

	/// <summary>
	/// Any value outside the four cases yields black.
	/// </summary>
	public static Color ColorForType(Type spellbookType) {
		Color color = Color.black;
		switch (spellbookType) {
			case Type.Summondragon: color = new Color(1f, 1f, 0.855f); break;
			case Type.Candymagic: color = new Color(0.9f, 1f, 0.78f); break;
			case Type.Magicprotection: color = new Color(0.898f, 0.768f, 1f); break;
			case Type.Sodabar: color = new Color(0.8f, 0.827f, 1f); break;
			default: break;
		}

		return color;
	}

	public Sprite SpriteFrameForType(Type spellbookType, bool open) {
		
		switch (spellbookType) {
			case Type.Summondragon: {
				if (open) {
					return book1[0];
				}

				return book1[1];
			}
			case Type.Candymagic: {
				if (open) {
					return book2[0];
				}
				
				return book2[1];
			}
			case Type.Magicprotection: {
				if (open) {
					return book3[0];
				}
				
				return book3[1];
			}
			case Type.Sodabar: {
				if (open) {
					return book4[0];
				}
				
				return book4[1];
			}
			default: return null;
		}
	}

	public static string SuffixForType(Type spellbookType) {
		switch (spellbookType) {
			case Type.Summondragon: return "Summondragon"; 
			case Type.Candymagic: return "Candymagic"; 
			case Type.Magicprotection: return "Magicprotection"; 
			case Type.Sodabar: return "Sodabar"; 
			default: return null;
		}
	}

	public static string NameForType(Type spellbookType) {
		return "Spellbook_" + Spellbook.SuffixForType(spellbookType);
	}

	/// <summary>
	/// SpriteFrameForType is passed !cooked as its open flag, so an unlocked book gets the cooked
	/// frame.
	/// </summary>
	public void InitComponent(Type spellbookType, Vector3 initialPositionInit) {
		cooked = false;
		if (PlayerData.GetThis().UnlockedSpellbook(spellbookType)) {
			cooked = true;
		}

		GetComponent<MenuButton>().SetImage(SpriteFrameForType(spellbookType, !cooked));

		type = spellbookType;

		initialPosition = initialPositionInit;
		transform.position = initialPosition;

		glow = transform.Find("button/glow");

		if (cooked) {
			AddRegularParticles();
			AddCookedParticles();
		} else {
			// AddGlow reads both the type field and glow at once, so both must be assigned before
			// this line.
			StartCoroutine(AddGlow());
		}

		DoIdleAnimation();
	}

	public void SetCooked() {
		cooked = true;

		GetComponent<MenuButton>().SetImage(SpriteFrameForType(type, !cooked));

		// The aura burst appears at the current position before the book is moved back to
		// initialPosition.
		Vector3 burstPosition = transform.position;
		CityAura.Init(burstPosition, 4, 2.2f);

		transform.position = initialPosition;
		glow.gameObject.SetActive(false);

		AddRegularParticles();
		AddCookedParticles();
	}

	IEnumerator AddGlow() {
		glow.GetComponent<SpriteRenderer>().color = ColorForType(type);

		StartCoroutine(FadeTo.GetThis().Run(glow, 0f, 0.188f));
		float glowDelta = 1f;
		// glowDelta*10f/10f equals glowDelta, so each book picks one duration between 3.5 and 4.5
		// seconds.
		float glowDuration = (float)((3.5) + UnityEngine.Random.Range(0f, glowDelta*10f/10f));
		// Each cycle fades to alpha 0.3765 while growing to scale 1.2, then fades to 0.188 while
		// shrinking to 1. Only the scale coroutine is awaited, and since both use the same
		// duration they finish together.
		while (true) {
			StartCoroutine(FadeTo.GetThis().Run(glow, glowDuration, 0.3765f));
			yield return StartCoroutine(ScaleTo.GetThis().Run(glow, glowDuration, 1.2f));

			StartCoroutine(FadeTo.GetThis().Run(glow, glowDuration, 0.188f));
			yield return StartCoroutine(ScaleTo.GetThis().Run(glow, glowDuration, 1));
		}
	}

	void AddRegularParticles() {
		transform.Find("button/spellbook").gameObject.SetActive(true);
	}

	void AddCookedParticles() {
		transform.Find("button/spellbook_cooked").gameObject.SetActive(true);
	}
	
	void DoIdleAnimation() {
		StartCoroutine(Floating.GetThis().Run(transform, transform.Find("button/shadow"), 0.2f, 10, 5, 0.25f));
	}

	public string Name() {
		return Spellbook.NameForType(type);
	} 

	public string ShortName() {
		return Spellbook.SuffixForType(type);
	} 

	/// <summary>
	/// Removing the transform from Floating's elements list is how the floating motion is taken
	/// away here. Resume starts a new run with the same arguments as DoIdleAnimation.
	/// </summary>
	public void PauseSchedulerAndActions() {
		if (cooked) {
			transform.Find("button/spellbook").gameObject.SetActive(false);
			transform.Find("button/spellbook_cooked").gameObject.SetActive(false);
		}
		glow.gameObject.SetActive(false);

		Floating.GetThis().elements.Remove(transform);
	}

	public void ResumeSchedulerAndActions() {
		if (cooked) {
			transform.Find("button/spellbook").gameObject.SetActive(true);
			transform.Find("button/spellbook_cooked").gameObject.SetActive(true);
		}
		glow.gameObject.SetActive(true);

		StartCoroutine(Floating.GetThis().Run(transform, transform.Find("button/shadow"), 0.2f, 10, 5, 0.25f));
	}
}
