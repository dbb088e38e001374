/*
 * Builds the spellbook room of the tower as a cached singleton. It places four spellbooks and the
 * crystal ball, and sends taps on them to dialogs on the owning towerLayer. It also plays the
 * cooking animation: CookSequence disables the menu and throws each ingredient sprite from the
 * witch along a curve in its own DropOut coroutine. When the last sprite in the list lands,
 * DropOut sends "SpellTremor" to this object, and SpellTremorIE plays the cauldron effects and
 * shakes the spellbook in chained DoTremor phases. It marks the book cooked, then re-enables the
 * menu and reports CookSequenceEnded. The transition hooks pause and resume the spellbooks, and
 * entering rebuilds the menu grid.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class TowerSpellbookLayer : TowerBaseLayer
{
	/// <summary>
	/// DropOut uses half of this, minus a random 0 to 0.5 s (integer Random.Range 0..5 divided by
	/// 10), as curve time, so each throw lasts between 0.5 and 1.0 s.
	/// </summary>
	private float ingredientDropOutDuration = 2.0f;
	/// <summary>
	/// ThrowItems spaces throws five times this apart (0.5 s per index after a 0.6 s lead), and the
	/// final fade and sink in DropOut also last this long.
	/// </summary>
	private float ingredientDropOutBaseDuration = 0.1f;
	/// <summary>
	/// DropOut adds a random 0 to 199 units (integer Random.Range excludes its max), so the throw
	/// distance ranges from 470 to 669.
	/// </summary>
	private float ingredientRadius = 470;

	/// <summary>
	/// Filled with four entries and indexed by Spellbook.Type value, so Spellbook.spellbookAmount
	/// above four would index past the list.
	/// </summary>
	private List<Vector3> spellbookPositions;
	/// <summary>
	/// Holds only books whose Init returned non-null; PrepareTransitionEnter reads entries 0 to 3
	/// by index and expects all four.
	/// </summary>
	private List<Spellbook> spellbookArray;

	private static TowerSpellbookLayer this_towerSpellbookLayer;
	/// <summary>
	/// Fetches the layer object from the cache on the first call only and keeps its component in
	/// the static field, so every later call returns the same instance.
	/// </summary>
	public static TowerSpellbookLayer GetThis() {
		if(this_towerSpellbookLayer == null) {
			GameObject towerGameObject = CacheManager.GetThis().GetFromCache("tower_spellbook_layer", "tower");
			this_towerSpellbookLayer = towerGameObject.GetComponent<TowerSpellbookLayer>();
		}
		return this_towerSpellbookLayer;
	}

	public static TowerSpellbookLayer Init(Transform parent) {
		TowerSpellbookLayer.GetThis().transform.parent = parent;
		// Uses the static field directly because GetThis on the line above has just set it.
		this_towerSpellbookLayer.InitComponent();
		return this_towerSpellbookLayer;
	}

	/// <summary>
	/// The title string, background and spellbooks are built only when still null, so repeated
	/// calls reuse them; the crystal-ball listeners below are registered on every call.
	/// </summary>
	public void InitComponent() {
		InitBase();

		// GUI
		if(cache["Tower_Room_Caldroom"] == null) {
			cache.Add("Tower_Room_Caldroom", StringResources.GetThis().GetString("Tower_Room_Caldroom", string.Empty));
		}
		TextUtilities.SetText(towerNameLabel, cache.GetKey<string>("Tower_Room_Caldroom"), false);

		// Background
		if(background == null) {
			background = TowerBackground.Init(TowerBackground.TowerRoom.Spellbook);
			background.transform.parent = transform;
		}
		background.transform.localPosition = new Vector3(0, 0, zTowerBackground);

		// Spells
		if(spellbookPositions == null) {
				spellbookPositions = new List<Vector3>();
				spellbookPositions.Add(new Vector3(-415, 300, zTowerElements));
				spellbookPositions.Add(new Vector3(+415, 300, zTowerElements));
				spellbookPositions.Add(new Vector3(+415, -160, zTowerElements));
				spellbookPositions.Add(new Vector3(-415, -160, zTowerElements));
		}
		if(spellbookArray == null) {
			spellbookArray = new List<Spellbook>();
			// The loop index doubles as the Spellbook.Type and as the index into
			// spellbookPositions.
			for (int i = 0; i < Spellbook.spellbookAmount; ++i) {
				Spellbook spellbook = Spellbook.Init((Spellbook.Type)i, spellbookPositions[i]);
				if(spellbook != null) {
					spellbook.transform.parent = transform;
					// Negative x scale mirrors the book horizontally after parenting.
					spellbook.transform.localScale = new Vector3(-1, 1, 1);
					spellbookArray.Add(spellbook);
					// A menu press and a released touch both reach Touch with the same transform,
					// so menu navigation and a direct tap open the same dialog; the lambda
					// captures this iteration's local spellbook.
					spellbook.GetComponent<MenuButton>().Init(() => {
						Touch(false, spellbook.transform);
					});
					InputManager.GetThis().AddTouchListener(spellbook.gameObject, (touch, pos) => {
						Touch(touch, spellbook.transform);
					});
				}
			}
		}
		// CrystalBall
		Transform crystalBall = background.transform.Find("crystalball");
		crystalBall.GetComponent<MenuButton>().Init(() => {
			Touch(false, crystalBall);
		});
		InputManager.GetThis().AddTouchListener(crystalBall.gameObject, (touch, pos) => {
			Touch(touch, crystalBall);
		});
	}

	/// <summary>
	/// Acts only on release (touch false): a Spellbook component opens the spell dialog, a
	/// transform named "crystalball" opens the crystal-ball dialog, and anything else is ignored.
	/// </summary>
	private void Touch(bool touch, Transform element) {
		if(touch) return;

		if(element.GetComponent<Spellbook>() != null) {
			towerLayer.ShowSpellDialog(element.GetComponent<Spellbook>());
		} else if(element.name == "crystalball") {
			towerLayer.ShowCrystalballDialog();
		}
	}
		
	// *****************************************************************************

	// Cook
	public AudioClip SFX_pokeball_aura;
	public AudioClip SFX_caldron_liquid;
	public AudioClip SFX_caldron_liquid2;
	public AudioClip SFX_caldron_bubble;
	public AudioClip SFX_caldron_explosion;
	public AudioClip SFX_shop_buy;
	public AudioClip SFX_card_fall;

	public void CookSequence(Spellbook spellbook, List<Sprite> itemSpritesArray) {
		// The menu stays disabled for the whole sequence and is re-enabled only in the last tremor
		// phase of SpellTremorIE.
		towerLayer.menu.SetEnabled(false);
		towerLayer.CookSequenceStarted();
		ThrowItems(itemSpritesArray, gameObject, "SpellTremor", spellbook);
	}

	/// <summary>
	/// Example with three sprites: delays are 0.6, 1.1 and 1.6 s, and only the third DropOut gets
	/// obj, method and spellbook to trigger the next stage.
	/// </summary>
	private void ThrowItems(List<Sprite> itemSpritesArray, GameObject obj, string method, Spellbook spellbook)
	{
		int index = 0;
		foreach(Sprite itemSprite in itemSpritesArray) {
			// Each ingredient gets its own hidden GameObject at the witch's position, one unit
			// nearer in z, and becomes visible only when its delay ends.
			GameObject temp = new GameObject();
			temp.name = "item";
			temp.transform.parent = transform;
			temp.gameObject.SetActive(false);

			SpriteRenderer spriteRendered = temp.AddComponent<SpriteRenderer>();
			spriteRendered.sprite = itemSprite;

			temp.transform.position = towerLayer.witch.transform.position;
			PositionUtilities.SetZ(temp.transform, zTowerElements - 1.0f);

			float delay = 0.6f + ingredientDropOutBaseDuration * 5 * index;
			if(index == itemSpritesArray.Count - 1) {
				StartCoroutine(DropOut(temp.transform, delay, obj, method, spellbook));
			} else {
				StartCoroutine(DropOut(temp.transform, delay));
			}
			index++;
		}
	}

	private IEnumerator DropOut(Transform sprite, float delay, GameObject obj = null, string method = "", Spellbook spellbook = null) {
		// Middle point sits at two thirds of the radius along 45 degrees, end point at the full
		// radius along 0 degrees (straight right); for radius 600 that is about (+283, +283) and
		// (+600, 0) from the start.
		float middleRadiusFactor = 2.0f / 3.0f;
		int middleAngleDelta = 45;

		float radius = ingredientRadius + UnityEngine.Random.Range(0, 200);
		float curveDuration = ingredientDropOutDuration / 2.0f - UnityEngine.Random.Range(0, 6) / 10.0f;
		Vector3 middlePoint = new Vector3(
			sprite.position.x + radius * middleRadiusFactor * Mathf.Cos(middleAngleDelta * Mathf.Deg2Rad),
			sprite.position.y + radius * middleRadiusFactor * Mathf.Sin(middleAngleDelta * Mathf.Deg2Rad),
			sprite.position.z);
		Vector3 endPoint = new Vector3(
			sprite.position.x + radius * (float)Math.Cos(0),
			sprite.position.y + radius * (float)Math.Sin(0),
			sprite.position.z);

		// The sprite starts at 0.4 scale and ScaleTo grows it to 0.85 over the curve.
		sprite.localScale = new Vector3(0.4f,0.4f,1.0f);
		yield return new WaitForSeconds(delay);
		AudioManager.PlaySound(SFX_card_fall);
		sprite.gameObject.SetActive(true);
		StartCoroutine(MoveTo.RunCurve(sprite, curveDuration, middlePoint, endPoint));
		StartCoroutine(ScaleTo.GetThis().Run(sprite, curveDuration, 0.85f));

		// Waits 90% of the curve time, so the splash starts just before the move ends; an 0.8 s
		// curve gives 0.72 s.
		yield return new WaitForSeconds((float)(curveDuration - curveDuration * (0.1)));
		GameObject temp = CacheManager.GetThis().GetFromCache("cauldron_ingredient", "particles");
		temp.transform.position = sprite.position;
		PositionUtilities.SetZ(temp.transform, zTowerElements);
		DelayDestroy.Run(temp, 1.0f);
		// The particles go after 1 s and the sprite after 2 s, well after the 0.1 s fade and
		// 10-unit downward move.
		DelayDestroy.Run(sprite.gameObject, 2.0f);
		AudioManager.PlaySound(SFX_caldron_bubble);
		StartCoroutine(FadeTo.GetThis().Run(sprite.transform, ingredientDropOutBaseDuration, 0.0f));
		StartCoroutine(MoveBy.Run(sprite.transform, ingredientDropOutBaseDuration, new Vector3(0.0f, -10.0f, 0.0f)));
		// Only the DropOut given a target and a non-empty method name forwards; SendMessage
		// reaches the private SpellTremor by name.
		if(obj != null && String.IsNullOrEmpty(method) == false) {
			obj.SendMessage(method, spellbook);
		}
	}

	// Spell
	private void SpellTremor(Spellbook spellbook) {
		StartCoroutine(SpellTremorIE(spellbook));
	}

	private IEnumerator SpellTremorIE(Spellbook spellbook) {
		const float spellbookTremorDelay = 0.1f;
		const float spellbookTremorTimes = 4;

		const float spellbookCauldronDelay = 1.5f;

		const float spellbookTremorOffsetA = 3;
		const float spellbookTremorOffsetB = 6;
		const float spellbookTremorOffsetC = 10;
		
		GameObject cauldronShineParticles = CacheManager.GetThis().GetFromCache("cauldron_shine", "particles");
		cauldronShineParticles.transform.parent = transform;
		cauldronShineParticles.transform.position = Vector3.zero;
		PositionUtilities.SetZ(cauldronShineParticles.transform, zTowerElements - 1.0f);

		AudioManager.PlaySound(SFX_pokeball_aura, true);
		AudioManager.PlaySound(SFX_caldron_liquid, true);
		background.liquidParticles.transform.GetComponent<Animator>().Play("spell_tremor");

		// Holds 4.5 s (1.5 times 3) with the looped aura and liquid sounds and the tremor
		// animation before the explosion.
		yield return new WaitForSeconds(spellbookCauldronDelay * 3.0f);

		GameObject cauldronExplosion = CacheManager.GetThis().GetFromCache("cauldron_explosion", "objects");
		cauldronExplosion.transform.parent = transform;
		cauldronExplosion.transform.localPosition = new Vector3(15, 225, zTowerElements - 2.0f);
		AudioManager.PlaySound(SFX_caldron_explosion);

		GameObject cauldronAura = CacheManager.GetThis().GetFromCache("cauldron_aura", "tower");
		cauldronAura.transform.parent = transform;
		cauldronAura.transform.position = new Vector3(0, 0, zTowerElements - 2);

		DelayDestroy.Run(cauldronExplosion, 2.0f);
		DelayDestroy.Run(cauldronAura, 2.0f);
		// The shine particles outlast the explosion and aura by one second.
		DelayDestroy.Run(cauldronShineParticles, 3.0f);

		AudioManager.StopLoopedSound(SFX_caldron_liquid);
		AudioManager.StopLoopedSound(SFX_pokeball_aura);

		// Each phase is awaited, so they run in order: 4 shakes of 3 units at 0.1 s, 6 of 6 at
		// about 0.067 s, 8 of 10 at 0.05 s then cooked, 2 of 3 at 0.1 s, 2 of 3 at 0.12 s then the
		// sequence ends.
		yield return StartCoroutine(DoTremor(spellbook.transform, (int)spellbookTremorTimes, spellbookTremorOffsetA, spellbookTremorDelay));
		yield return StartCoroutine(DoTremor(spellbook.transform, (int)(spellbookTremorTimes * 1.5f), spellbookTremorOffsetB, spellbookTremorDelay / 1.5f));
		yield return StartCoroutine(DoTremor(spellbook.transform, (int)(spellbookTremorTimes * 2.0f), spellbookTremorOffsetC, spellbookTremorDelay / 2.0f, () => {
			AudioManager.PlaySound(SFX_shop_buy);
			spellbook.SetCooked();
		}));
		yield return StartCoroutine(DoTremor(spellbook.transform, (int)(spellbookTremorTimes / 2.0f), spellbookTremorOffsetA, spellbookTremorDelay));
		yield return StartCoroutine(DoTremor(spellbook.transform, (int)(spellbookTremorTimes / 2.0f), spellbookTremorOffsetA, spellbookTremorDelay * 1.2f, () => {
			towerLayer.menu.SetEnabled(true);
			towerLayer.CookSequenceEnded(spellbook);
		}));
	}

	/// <summary>
	/// Each iteration shifts the transform by (position, position) instantly and then back by the
	/// same amount, so the offsets cancel; the run takes 2 × times × time seconds before action is
	/// invoked.
	/// </summary>
	private IEnumerator DoTremor(Transform spellbookTransform, int times, float position, float time, Action action = null) {
		for (int i = 0; i < times; ++i){
			StartCoroutine(MoveBy.Run(spellbookTransform, 0.0f, new Vector3(position, position, 0.0f)));
			yield return new WaitForSeconds(time);
			StartCoroutine(MoveBy.Run(spellbookTransform, 0.0f, -new Vector3(position, position, 0.0f)));
			yield return new WaitForSeconds(time);
		}
		if(action != null) {
			action();
		}
	}

	public override void PrepareTransitionExit() {
		// Stops the liquid loop that PrepareTransitionEnter starts.
		AudioManager.StopLoopedSound(SFX_caldron_liquid2);
		base.PrepareTransitionExit();

		background.PrepareTransitionExit();
		foreach (Spellbook spellbook in spellbookArray) {
			spellbook.PauseSchedulerAndActions();
		}
	}

	public override void PrepareTransitionEnter() {
		base.PrepareTransitionEnter();

		towerLayer.menu.Restart();
		AudioManager.PlaySound(SFX_caldron_liquid2, true);
		// Re-registers the four books and the crystal ball with the restarted menu at fixed grid
		// coordinates, reading spellbookArray by index.
		towerLayer.menu.Add(spellbookArray[0].transform, 3, 0);
		towerLayer.menu.Add(spellbookArray[1].transform, 1, 0);
		towerLayer.menu.Add(background.transform.Find("crystalball"), 2, 2);
		towerLayer.menu.Add(spellbookArray[2].transform, 1, 2);
		towerLayer.menu.Add(spellbookArray[3].transform, 3, 2);

		foreach (Spellbook spellbook in spellbookArray) {
			spellbook.ResumeSchedulerAndActions();
		}
		background.PrepareTransitionEnter();
	}
}
