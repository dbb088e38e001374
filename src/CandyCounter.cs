/*
 * Drives a counter panel that shows candy totals per color plus two bomb items, read from a
 * PlayerData source. One of the two public Init methods must run first. It picks the background,
 * adds colorblind labels, gathers a hidden white aura for each candy label (and one for gum in
 * single-player), then fills in the numbers. SelectItem later shows and pulses the auras that
 * match a shop item, and the x2 methods float a short-lived badge beside a label. Every selection
 * routine shares the images list and one coroutine started by name, so the old pulse is stopped
 * before a new one begins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CandyCounter : MonoBehaviour
{
	public Sprite singleplayer;
	public Sprite multiplayer;
	bool isMultiplayer = false;
	public Sprite[] numbers;
	PlayerData candyDelegate;
	public GameObject[] candiesLabels;
	public Transform[] candiesAuras;
	Transform gumAura;
	/// <summary>
	/// Timing for the x2 badge. With these defaults the badge's whole sequence lasts 1.78 s (0.4*2
	/// + 0.3*1.6 + 0.5), which is also the delay passed to DelayDestroy.
	/// </summary>
	float candyItemsScaleDuration = 1.6f;
	float candyItemMovementDelay = 0.4f;
	float candyItemsScalePeriod = 0.5f;
	/// <summary>
	/// Peak aura opacity on a 0–255 scale; BlinkSpriteAnimation divides by 255, so 204 becomes 0.8.
	/// </summary>
	float battleButtonBlinkOnOpacity = 204.0f;
	/// <summary>
	/// Never assigned, so it keeps the C# default of 0 and each pulse fades the auras fully out.
	/// </summary>
	float battleButtonBlinkOffOpacity;
	float battleButtonBlinkSmallDelay = 0.3f;
	float battleButtonBlinkFadeDuration = 1.0f;

	Transform bomb1GumLabel;
	Transform bomb2IceCreamLabel;

	/// <summary>
	/// The auras that are currently pulsing; each Select method rebuilds this list, and
	/// BlinkSpriteAnimation reads it on every cycle.
	/// </summary>
	List<Transform> images = new List<Transform>();

	public CandyCounter InitCandyCounter()
	{
		Init(false);

		// Looks the component up by its type name, which returns this same instance so the caller
		// gets the initialized counter back.
		return (CandyCounter)GetComponent("CandyCounter");
	}

	public CandyCounter InitMultiplayerCandyCounter()
	{
		Init(true);

		return (CandyCounter)GetComponent("CandyCounter");
	}

	void Init(bool isMultiplayerInit)
	{
		isMultiplayer = isMultiplayerInit;
		bomb1GumLabel = transform.Find("bomb1_gum_label");
		bomb2IceCreamLabel = transform.Find("bomb2_icecream_label");

		if (isMultiplayer)
		{
			transform.Find("background").GetComponent<SpriteRenderer>().sprite = multiplayer;
		}
		else
		{
			transform.Find("background").GetComponent<SpriteRenderer>().sprite = singleplayer;
		}

		if (PlayerData.GetThis().colorBlindActivated)
		{
			// The loop includes kLastValidColor, so candiesLabels needs at least kLastValidColor +
			// 1 entries, the same count used to size candiesAuras.
			for (int i = 0; i <= (int)Config.GetThis().kLastValidColor; i++)
			{
				Transform label = Colorblind.Init(candiesLabels[i].transform, Config.GetThis().StringForColor((Config.SpriteColor)i), true);

				label.localScale = new Vector3(0.6f, 0.6f, 1.0f);
				label.localPosition = new Vector3(-40, 0, -1);
			}
		}

		candiesAuras = new Transform[(int)Config.GetThis().kLastValidColor + 1];

		for (int i = 0; i < candiesAuras.Length; i++)
		{
			// Reuses a child named candy_white when one exists; otherwise a cached candy_white
			// object is parented to the label. Either way the aura starts hidden until a selection
			// shows it.
			Transform aura = candiesLabels[i].transform.Find("candy_white");

			if (aura == null)
			{
				aura = CacheManager.GetThis().GetFromCache("candy_white", "objects").transform;
				aura.parent = candiesLabels[i].transform;
				aura.localPosition = new Vector3(-20, 30, -1);
			}

			aura.gameObject.SetActive(false);
			candiesAuras[i] = aura;
		}

		// gumAura is only assigned here, in single-player mode, and both SelectGum and BlinkSprite
		// read it.
		if (!isMultiplayer)
		{
			gumAura = bomb1GumLabel.transform.Find("candy_white");

			if (gumAura == null)
			{
				gumAura = CacheManager.GetThis().GetFromCache("candy_white", "objects").transform;
				gumAura.GetComponent<SpriteRenderer>().sprite = Resources.Load("images/bubblegum_white", typeof(Sprite)) as Sprite;
				gumAura.parent = bomb1GumLabel;
				gumAura.localPosition = new Vector3(-25, 40, -1);
			}
			gumAura.gameObject.SetActive(false);
		}

		// Defaults the source to the shared PlayerData; SetCandyDelegate can swap it later and
		// refreshes the numbers at once.
		candyDelegate = PlayerData.GetThis();
		UpdateLabels();
	}

	public void SetCandyDelegate(PlayerData candy)
	{
		candyDelegate = candy;
		UpdateLabels();
	}

	public void ReturnToCache()
	{
	}

	public void UpdateLabels()
	{
		for (int i = 0; i < candiesLabels.Length; i++)
		{
			// The label index doubles as the SpriteColor value, so candiesLabels must be ordered
			// by color.
			candiesLabels[i].GetComponent<Numbers>().SetValue(candyDelegate.CandiesforColor((Config.SpriteColor)i), true, 0.8f, 0);
		}
		bomb1GumLabel.GetComponent<Numbers>().SetValue(candyDelegate.chewingGum, true, 0.8f, 0);
		bomb2IceCreamLabel.GetComponent<Numbers>().SetValue(candyDelegate.undoItem, true, 0.8f, 0);
	}

	public void MultiplayerUpdateLabels()
	{
		for (int i = 0; i < candiesLabels.Length; i++)
		{
			candiesLabels[i].GetComponent<Numbers>().SetValue(candyDelegate.CandiesforColor((Config.SpriteColor)i), true, 0.8f, 0);
		}
		// Same candy refresh as UpdateLabels, but the two bomb labels show mpBombsA and mpBombsB
		// instead of chewingGum and undoItem.
		bomb1GumLabel.GetComponent<Numbers>().SetValue(candyDelegate.mpBombsA, true, 0.8f, 0);
		bomb2IceCreamLabel.GetComponent<Numbers>().SetValue(candyDelegate.mpBombsB, true, 0.8f, 0);
	}

	void SelectAllColors(bool select)
	{
		// Stopping by name only stops coroutines that were started by name, which is how
		// BlinkSprite starts the pulse.
		StopCoroutine("BlinkSpriteAnimation");
		images.Clear();

		foreach (Transform image in candiesAuras)
		{
			if (select)
			{
				image.gameObject.SetActive(true);
			}
			else
			{
				image.gameObject.SetActive(false);
			}
			images.Add(image);
		}
		BlinkSprite(select);
	}

	void SelectGum(bool select)
	{
		StopCoroutine("BlinkSpriteAnimation");
		images.Clear();

		if (select)
		{
			gumAura.gameObject.SetActive(true);
		}
		else
		{
			gumAura.gameObject.SetActive(false);
		}
		images.Add(gumAura);

		BlinkSprite(select);
	}

	void SelectCandy(Config.SpriteColor candyColor, bool select)
	{
		StopCoroutine("BlinkSpriteAnimation");
		images.Clear();

		if (select)
		{
			candiesAuras[(int)candyColor].gameObject.SetActive(true);
		}
		else
		{
			candiesAuras[(int)candyColor].gameObject.SetActive(false);
		}
		images.Add(candiesAuras[(int)candyColor]);

		BlinkSprite(select);
	}

	public void SelectItem(string itemName)
	{
		// These two calls clear any earlier highlight; each one stops the pulse and fades every
		// aura to zero. A key beginning "BagCandy" then lights every color, one beginning "Candy"
		// lights the one color ShopLayer maps it to, and "ChewingGum" lights the gum aura. Any
		// other key leaves everything hidden.
		SelectAllColors(false);
		SelectGum(false);

		if (itemName.StartsWith("Candy") || itemName.StartsWith("BagCandy"))
		{
			if (itemName.StartsWith("BagCandy"))
			{
				SelectAllColors(true);
			}
			else
			{
				Config.SpriteColor foodColor = Config.SpriteColor.kRed;

				foodColor = ShopLayer.CandyColorForItemKey(itemName);

				SelectCandy(foodColor, true);
			}

		}

		if (itemName.StartsWith("ChewingGum"))
		{
			SelectGum(true);
		}
	}

	public void Add2xForGum()
	{
		Addx2ForLabel(bomb1GumLabel);
	}

	public void UpdateIcecreams()
	{
		// The counts are used as indexes into numbers, so each must be below numbers.Length. This
		// reads the shared PlayerData, not candyDelegate.
		bomb2IceCreamLabel.GetComponent<SpriteRenderer>().sprite = numbers[PlayerData.GetThis().undoItem];
		bomb1GumLabel.GetComponent<SpriteRenderer>().sprite = numbers[PlayerData.GetThis().chewingGum];
	}

	public void AddX2ForCandy(Config.SpriteColor candyColor)
	{
		Addx2ForLabel(candiesLabels[(int)candyColor].transform);
	}

	public void AddX2ForAllCandies()
	{
		for (int i = 0; i <= (int)Config.GetThis().kLastValidColor; i++)
		{
			AddX2ForCandy((Config.SpriteColor)i);
		}
	}

	public void Addx2ForLabel(Transform label)
	{
		StartCoroutine(Addx2ForLabelIE(label));
	}

	IEnumerator Addx2ForLabelIE(Transform label)
	{
		GameObject x2 = CacheManager.GetThis().GetFromCache("item_x2", "objects");

		x2.transform.parent = transform;
		// The badge appears 60 units right of and 16 up from the label in this panel's local
		// space, 5 units lower on z. MoveBy then drifts it 120 units left over 1.2 s.
		x2.transform.localPosition = new Vector3(label.localPosition.x+60, label.localPosition.y + 16, label.localPosition.z - 5) ;
		// The badge starts invisible and at zero scale, so the timed fade and scale below grow it
		// in.
		StartCoroutine(FadeTo.GetThis().Run(x2.transform, 0, 0));
		StartCoroutine(ScaleTo.GetThis().Run(x2.transform, 0, 0));
		DelayDestroy.Run(x2, candyItemMovementDelay * 2 + 0.3f * candyItemsScaleDuration + candyItemsScalePeriod);
		StartCoroutine(MoveBy.Run(x2.transform, candyItemsScaleDuration - candyItemMovementDelay, new Vector3(-120, 0, 0)));

		// With the defaults the steps run in sequence: fade in 0.16 s, scale up 0.5 s, hold 0.32
		// s, spawn particles, wait 0.4 s, fade out 0.4 s. That totals 1.78 s.
		yield return StartCoroutine(FadeTo.GetThis().Run(x2.transform, 0.1f * candyItemsScaleDuration, 1));
		yield return StartCoroutine(ScaleTo.GetThis().Run(x2.transform, candyItemsScalePeriod, 1));
		yield return new WaitForSeconds(0.2f * candyItemsScaleDuration);

		GameObject particles = CacheManager.GetThis().GetFromCache("candy_counter_x2", "particles");
		particles.transform.parent = x2.transform;
		particles.transform.localPosition = new Vector3(0, 0, 2);
		DelayDestroy.Run(particles, candyItemMovementDelay * 2);

		yield return new WaitForSeconds(candyItemMovementDelay);
		yield return StartCoroutine(FadeTo.GetThis().Run(x2.transform, candyItemMovementDelay, 0));
	}

	void BlinkSprite(bool blink)
	{
		// Every aura, selected or not, is set to transparent at once; the pulse then animates only
		// the ones listed in images.
		foreach (Transform image in candiesAuras)
		{
			StartCoroutine(FadeTo.GetThis().Run(image, 0, 0));
		}
		StartCoroutine(FadeTo.GetThis().Run(gumAura, 0, 0));

		if (blink)
		{
			StartCoroutine("BlinkSpriteAnimation");
		}
	}

	IEnumerator BlinkSpriteAnimation()
	{
		// Repeats until stopped by name. Each cycle fades up to 0.8 over 1 s, waits 1 s, then
		// starts a 1 s fade to 0 and waits 1.3 s, leaving a 0.3 s dark pause, so one cycle lasts
		// 2.3 s.
		while (true)
		{
			foreach (Transform image in images)
			{
				StartCoroutine(FadeTo.GetThis().Run(image, battleButtonBlinkFadeDuration, 1 * battleButtonBlinkOnOpacity / 255));
			}

			yield return new WaitForSeconds(battleButtonBlinkFadeDuration);

			foreach (Transform image in images)
			{
				StartCoroutine(FadeTo.GetThis().Run(image, battleButtonBlinkFadeDuration, 1 * battleButtonBlinkOffOpacity / 255));
			}

			yield return new WaitForSeconds(battleButtonBlinkSmallDelay + battleButtonBlinkFadeDuration);
		}
	}

	public Vector3 PositionForLabel(GameObject label)
	{
		// Returns the label's world position moved 17 left and 33 up. Unlike the x2 badge, which
		// uses local coordinates, this works in world space.
		return new Vector3(label.transform.position.x - 17, label.transform.position.y + 33, label.transform.position.z);
	}

	public Vector3 PositionForCandy(Config.SpriteColor candyColor)
	{
		return PositionForLabel(candiesLabels[(int)candyColor]);
	}

	public Vector3 PositionForGum()
	{
		return PositionForLabel(bomb1GumLabel.gameObject);
	}

	public Vector3 PositionForIceCream()
	{
		return PositionForLabel(bomb2IceCreamLabel.gameObject); ;
	}
}
