/*
 * Shows an illustration popup with a title, a description and an OK button for a Warlock or
 * Spellbook node. Init takes an instance from the cache, parents it with a z offset under the
 * given transform and calls InitComponent. InitComponent picks the sprite and localized text from
 * the node's type. Closing plays a back sound, sends ItemPopupDidClose to the parent and destroys
 * the popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupIllustration : MonoBehaviour
{
	List<MenuButton> popupMenu;

	public AudioClip SFX_menu_back;

	float itemPopupFadeDuration = 0.1f;
	float popupCloseFadeDuration = 0.1f;

	public static PopupIllustration Init(Transform parent, Transform node, float time = 0.1f)
	{
		GameObject popupItem = CacheManager.GetThis().GetFromCache("popup_illustration", "popups");
		popupItem.name = "popup";
		// One chained assignment sets both the object's tag and InputManager.actualTag to Popup.
		popupItem.tag = InputManager.actualTag = "Popup";

		popupItem.transform.parent = parent;
		// Puts the popup 20 units below the z value that ZOrderOfHighestChildren reports for the
		// parent.
		PositionUtilities.SetZ(popupItem.transform, PositionUtilities.ZOrderOfHighestChildren(parent) - 20, true);

		popupItem.GetComponent<PopupIllustration>().InitComponent(node, time);

		return popupItem.GetComponent<PopupIllustration>();
	}

	public void InitComponent(Transform node, float time)
	{
		// Fades in over itemPopupFadeDuration, 0.1 s.
		StartCoroutine(FadeTo.GetThis().Run(transform, itemPopupFadeDuration, 1));

		// Warlock is checked first. A node with neither component gets only the fade, with no text
		// or sprite set.
		if (node.GetComponent<Warlock>() != null)
		{
			InitComponent(node.GetComponent<Warlock>());
		}
		else if (node.GetComponent<Spellbook>() != null)
		{
			InitComponent(node.GetComponent<Spellbook>());
		}
	}

	public Sprite candymagic;
	public Sprite elipha;
	public Sprite giordano;
	public Sprite magicprotection;
	public Sprite nostradamus;
	public Sprite ogmios;
	public Sprite papus;
	public Sprite paracelso;
	public Sprite sodabar;
	public Sprite summondragon;


	public Sprite SpriteForString(string name)
	{
		// Keys are lowercase; any other name returns null, which leaves the image empty.
		switch (name)
		{
			case "candymagic":
				{
					return candymagic;
				}
			case "elipha":
				{
					return elipha;
				}
			case "giordano":
				{
					return giordano;
				}
			case "magicprotection":
				{
					return magicprotection;
				}
			case "nostradamus":
				{
					return nostradamus;
				}
			case "ogmios":
				{
					return ogmios;
				}
			case "papus":
				{
					return papus;
				}
			case "paracelso":
				{
					return paracelso;
				}
			case "sodabar":
				{
					return sodabar;
				}
			case "summondragon":
				{
					return summondragon;
				}
			default:
				{
					return null;
				}
		}
	}


	void InitComponent(Spellbook spellbook)
	{
		// The name is lowercased before "spellbook_" is removed, because Replace is
		// case-sensitive; a name such as Spellbook_Papus becomes papus. The text keys use the
		// unchanged name plus _Name and _Cooked.
		InitComponent(SpriteForString(Spellbook.NameForType(spellbook.type).ToLower().Replace("spellbook_", "")), StringResources.GetThis().GetString(Spellbook.NameForType(spellbook.type) + "_Name"), StringResources.GetThis().GetString(Spellbook.NameForType(spellbook.type) + "_Cooked"), StringResources.GetThis().GetString("Shop_Empty_Ok"), this.gameObject, "Close");
	}

	void InitComponent(Warlock warlock)
	{
		// Warlock names are only lowercased to pick the sprite; their text comes from the _Name
		// and _Description keys.
		InitComponent(SpriteForString(Warlock.NameForType(warlock.type).ToLower()), StringResources.GetThis().GetString(Warlock.NameForType(warlock.type) + "_Name"), StringResources.GetThis().GetString(Warlock.NameForType(warlock.type) + "_Description"), StringResources.GetThis().GetString("Shop_Empty_Ok"), this.gameObject, "Close");
	}

	/// <summary>
	/// Both overloads pass only the first button, which targets this popup's own Close method.
	/// </summary>
	void InitComponent(Sprite illustrationFile, string title, string description, string firstButtonText, GameObject firstButtonTarget, string firstButtonSelector, string secondButtonText = null, GameObject secondButtonTarget = null, string secondButtonSelector = null)
	{
		LayerColor.Run(transform, Color.black, 1, 0, -1, false);

		Transform titleNode = transform.Find("item_name");
		Transform descriptionNode = transform.Find("item_description");
		Transform illustrationNode = transform.Find("image");

		TextUtilities.SetText(titleNode, title, false, 750);
		TextUtilities.SetColor(titleNode, new Color(1.0f, 0.843f, 0.482f));
		TextUtilities.SetText(descriptionNode, description, false, 900);
		TextUtilities.SetColor(descriptionNode, Color.white);

		MenuButton buttonA = transform.Find("first_button").GetComponent<MenuButton>();
		buttonA.Init(firstButtonTarget, firstButtonSelector, string.Empty);
		buttonA.SetText(firstButtonText, false, 400);
		buttonA.ActivateAnimations();

		MenuButton buttonB = null;



		popupMenu = new List<MenuButton>();
		popupMenu.Add(buttonA);

		Menu thisMenu = Menu.Init(this.gameObject, 2, 1, null);

		thisMenu.Add(buttonA, 0, 0);

		// The second button is shown only when a selector is given; otherwise the first button is
		// centred at y -400.
		if (!string.IsNullOrEmpty(secondButtonSelector))
		{
			buttonB = transform.Find("second_button").GetComponent<MenuButton>();
			buttonB.gameObject.SetActive(true);
			buttonB.Init(secondButtonTarget, secondButtonSelector, string.Empty);
			buttonB.SetText(secondButtonText, false, 400);
			buttonB.ActivateAnimations();
			popupMenu.Add(buttonB);

			thisMenu.Add(buttonB, 1, 0);
		}
		else
		{
			buttonA.transform.localPosition = new Vector3(0, -400, -3);
		}

		illustrationNode.GetComponent<SpriteRenderer>().sprite = illustrationFile;

		// A cached button aura is stretched to 1.9 by 0.92 over the illustration and set to z -3.
		MenuButtonAura aura = CacheManager.GetThis().GetFromCache("menu_button_aura", "objects").GetComponent<MenuButtonAura>();
		aura.transform.parent = transform;
		aura.transform.localScale = new Vector3(1.9f, 0.92f, 1.0f); ;
		aura.transform.position = illustrationNode.position;
		aura.Init(false, true);

		PositionUtilities.SetZ(aura.transform, -3, true);
	}

	public void SetOpacity(float opacity)
	{
		StartCoroutine(FadeTo.GetThis().Run(transform.Find("layer_color"), 0, opacity * LayerColor.backgroundLayerColorOpacity));
	}

	void Close()
	{
		AudioManager.PlaySound(SFX_menu_back, false, "SFX");

		DidClose();
	}

	void DidClose()
	{
		// SendMessage with the default options expects an ItemPopupDidClose receiver on the
		// parent, and Unity logs an error when there is none. Destruction follows with no delay.
		transform.parent.gameObject.SendMessage("ItemPopupDidClose");
		DelayDestroy.Run(this.gameObject, 0);
	}
}
